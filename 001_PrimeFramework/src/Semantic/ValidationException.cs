/*
 * Signals through OnError that a save or load validation failed.
 */
using System;

namespace PrimeFramework.Semantic
{
	public class ValidationException: Exception
	{
	}
}
