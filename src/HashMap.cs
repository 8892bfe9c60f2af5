using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// A map that keeps its keys in order: insertion order until SortByKey reorders them. Values
/// are reached by key or by the index of their key.
/// </summary>
public class HashMap<TKey, TValue>
{
    private List<TKey> mKeys = new List<TKey>();
    private readonly Dictionary<TKey, TValue> mValues = new Dictionary<TKey, TValue>();

    /// <summary>Adds a new key at the end; an existing key keeps its place and gets the new value.</summary>
    public void Add(TKey key, TValue value)
    {
        if (!mValues.ContainsKey(key))
        {
            mKeys.Add(key);
        }
        mValues[key] = value;
    }

    public bool ContainsKey(TKey key)
    {
        return mValues.ContainsKey(key);
    }

    /// <summary>The value of key, or default when the key is absent.</summary>
    public TValue GetValueFromKey(TKey key)
    {
        TValue value;
        mValues.TryGetValue(key, out value);
        return value;
    }

    public int GetCount()
    {
        return mKeys.Count;
    }

    /// <summary>The value of the index-th key in the current order.</summary>
    public TValue GetValueFromKeyIndex(int index)
    {
        return mValues[mKeys[index]];
    }

    /// <summary>Orders the keys by comparison (stable: keys comparing equal keep their order).</summary>
    public void SortByKey(Comparison<TKey> comparison)
    {
        mKeys = mKeys.OrderBy(k => k, Comparer<TKey>.Create(comparison)).ToList();
    }
}
