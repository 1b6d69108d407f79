/*
 * Groups keyed predicates over T and reports whether an object passes all of them, logging the key
 * of each failure. Implementing IEnumerable together with Add lets validators be listed in a
 * collection initializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using PrimeFramework.Utilities.Extends;
using UnityEngine;

namespace PrimeFramework.Semantic
{
	public sealed class Validation<T> : IValidation, IEnumerable<Validator<T>> where T : class
	{
		private readonly IList<Validator<T>> _validators;

		public Validation()
		{
			_validators = new List<Validator<T>>();
		}

		public void Add(Validator<T> validator)
		{
			_validators.Add(validator);
		}

		public bool Valid(object data)
		{
			// A validation with no validators fails. An empty validation list in ActiveRecord, by
			// contrast, passes.
			if (_validators.Count == 0)
			{
				Debug.Log("not set validator.");
				return false;
			}
			
			var parsed = data.ToCast<T>();
			if (!parsed.IsSuccess)
			{
				Debug.LogError(string.Format("Casting failed:{0} key:{1}", typeof(T), _validators.First().Key));
				return false;
			}
			
			// All stops at the first false, so the validators after it neither run nor log.
			return _validators.All(validator =>
			{
				var result = validator.Validation(parsed.Result);
				if (!result)
				{
					
					Debug.LogError(string.Format("validate failed key:{0}", validator.Key));
				}
				return result;
			});
		}

		public IEnumerator<Validator<T>> GetEnumerator()
		{
			return _validators.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return _validators.GetEnumerator();
		}
	}

	public sealed class Validator<T>
	{
		public string 			Key;
		public Func<T, bool> 	Validation;
	}
}
