/*
 * Holds one static Func<T> per type argument; it stays null until something assigns it.
 */
using System;

namespace PrimeFramework.Utilities
{
    //高速なコンストラクタアクセス
    public static class GenericCache<T>
    {
        public static Func<T> Cache;
    }
}
