// SerializableCollections (the maker's own library): SerializableDictionary, a dictionary that Unity's serializer
// keeps (and so the inspector, prefabs and Instantiate): its pairs live in two serialized lists, keys and values.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObject(MemberSerialization.Fields)]
public class SerializableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>
{
    [SerializeField] List<TKey> keys = new List<TKey>();
    [SerializeField] List<TValue> values = new List<TValue>();
    [NonSerialized] Dictionary<TKey, int> m_Index;

    public int Count => keys.Count;

    public IEnumerable<TKey> Keys => keys;

    public TValue this[TKey key]
    {
        get => TryGetValue(key, out TValue value) ? value : throw new KeyNotFoundException($"The key {key} is not in the dictionary.");
        set
        {
            if (Index.TryGetValue(key, out int i)) values[i] = value;
            else Append(key, value);
        }
    }

    public void Add(TKey key, TValue value)
    {
        if (!TryAdd(key, value)) throw new ArgumentException($"An item with the key {key} has already been added.");
    }

    public bool TryAdd(TKey key, TValue value)
    {
        if (Index.ContainsKey(key)) return false;
        Append(key, value);
        return true;
    }

    public bool Remove(TKey key)
    {
        if (!Index.TryGetValue(key, out int i)) return false;
        keys.RemoveAt(i);
        values.RemoveAt(i);
        m_Index = null;
        return true;
    }

    public bool TryGetValue(TKey key, out TValue value)
    {
        if (key != null && Index.TryGetValue(key, out int i))
        {
            value = values[i];
            return true;
        }
        value = default;
        return false;
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        for (int i = 0; i < keys.Count; i++) yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
    }

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    void Append(TKey key, TValue value)
    {
        Index[key] = keys.Count;
        keys.Add(key);
        values.Add(value);
    }

    // Position of each key in the lists, rebuilt after the lists were loaded or copied; a key listed twice keeps its first value.
    Dictionary<TKey, int> Index
    {
        get
        {
            if (m_Index != null) return m_Index;
            m_Index = new Dictionary<TKey, int>();
            while (values.Count < keys.Count) values.Add(default);
            for (int i = 0; i < keys.Count; i++)
                if (keys[i] != null) m_Index.TryAdd(keys[i], i);
            return m_Index;
        }
    }
}
