/*
 * Static entry points that resolve the ApiModule bound to ApiManager in the DI container and
 * expose it, or its authenticated Api, as observables.
 */
using System;
using _SQ.Scripts.Api;
using PrimeFramework.DI;
using PrimeFramework.Utilities;
using UniRx;
using UnityEngine;

namespace JALRERA.Manager
{
	public class ApiManager : DontDestroyedManager
	{
		public static IObservable<Api> AuthAsObservable =>
			Container
				.Bind<ApiManager, ApiModule>()
				.SelectMany(module => module.AuthAsObservable());

		public static IObservable<ApiModule> GetApiModule =>
			Container
				.Bind<ApiManager, ApiModule>()
				.Select(module => module);
	}
}
