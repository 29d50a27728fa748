/*
 * Lets a Dictionary lookup give the type's default, such as null or 0, for a missing key instead
 * of throwing.
 */
using System.Collections.Generic;

namespace Caldelor.Terminology
{
    internal static class DictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this Dictionary<TKey, TValue> dictionary, TKey key)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : default(TValue);
        }
    }
}
