/*
 * Serializable holder for one readonly MultiDictionary keyed by ActorCommonInformation with string
 * values, created together with the object.
 */
using System;
using PrimeFramework.Actor.CommonOperator;
using PrimeFramework.Utilities;

namespace PrimeFramework.Semantic
{
	[Serializable]
	public sealed class BinaryActorList
	{
		public readonly MultiDictionary<ActorCommonInformation, string> MultiDictionary = new MultiDictionary<ActorCommonInformation, string>();
	}
}
