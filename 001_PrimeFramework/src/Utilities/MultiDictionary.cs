using System.Collections.Generic;

namespace PrimeFramework.Utilities
{
    /// <summary>
    /// Dictionary that keeps several values under one key.
    /// </summary>
    public class MultiDictionary<TKey, TValue> : Dictionary<TKey, List<TValue>>
    {
        public void Add(TKey key, TValue value)
        {
            List<TValue> values;
            if (!TryGetValue(key, out values))
            {
                values = new List<TValue>();
                Add(key, values);
            }

            values.Add(value);
        }

    }
}
