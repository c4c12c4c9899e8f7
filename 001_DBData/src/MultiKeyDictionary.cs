/*
 * Stores values under two keys as nested dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

public class MultiKeyDictionary<T1, T2, T3> : Dictionary<T1, Dictionary<T2, T3>> 
{
	public MultiKeyDictionary() {}

	/// <summary>
	/// A read on a missing first key adds an empty inner dictionary and returns it instead of
	/// throwing.
	/// </summary>
	public Dictionary<T2, T3> this [T1 key]
	{
		get
		{
			if (!ContainsKey(key))
			{
				Add(key, new Dictionary<T2, T3>());
			}
            Dictionary<T2, T3> ret;
            TryGetValue(key, out ret);
            return ret;
		}
	}

    public bool ContainsKey(T1 key1, T2 key2)
    {
        Dictionary<T2, T3> first;
        TryGetValue(key1, out first);
        if (first == null)
            return false;
        return first.ContainsKey(key2);
    }
}
