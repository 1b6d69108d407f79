/*
 * Returns the attribute of type T on a type, or null if the type has none.
 */
using System;
using System.Reflection;

namespace PrimeFramework.Utilities.Attribute
{
	public static class CustomAttributer
	{
		public static T GetAttribute<T>(Type t) where T : System.Attribute
		{
			return (T) System.Attribute.GetCustomAttribute(t, typeof(T));
		}
	}
}
