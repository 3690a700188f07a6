/*
 * Wraps a Dictionary so that its indexer never misses: an absent key gets a new TValue, which is
 * stored and then returned.
 */
using System;
using System.Collections.Generic;

namespace EvlaLia.Collections
{
    public class AutoDictionary<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> Dictionary = new Dictionary<TKey, TValue>();

        public TValue this[TKey key]
        {
            get
            {
                TValue value;
                if (!Dictionary.TryGetValue(key, out value))
                {
                    // TValue must be a value type or have a public parameterless constructor, or
                    // CreateInstance throws.
                    Dictionary[key] = value = (TValue) Activator.CreateInstance(typeof (TValue));
                }
                return value;
            }
        }
    }
}
