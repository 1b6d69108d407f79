/*
 * Returns the first element whose selected key equals the minimum, or the maximum, of all keys.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace JALRERA.Utility
{
	public static class IEnumerableExtensions
	{
		public static TSource FindMin<TSource, TResult>(this IEnumerable<TSource> self, Func<TSource, TResult> selector)
		{
			// Min is recomputed for each element tested, so the source is enumerated repeatedly;
			// an empty source throws.
			return self.First(c => selector(c).Equals(self.Min<TSource, TResult>(selector)));
		}

		public static TSource FindMax<TSource, TResult>(this IEnumerable<TSource> self, Func<TSource, TResult> selector)
		{
			return self.First(c => selector(c).Equals(self.Max<TSource, TResult>(selector)));
		}
	}
}
