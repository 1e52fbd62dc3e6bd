// SerializableCollections (the maker's own library): SerializableList, a list that Unity's serializer keeps as a
// class of its own (the inspector draws it as one foldout); its items live in one serialized list.
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
[JsonObject(MemberSerialization.Fields)]
public class SerializableList<T> : IEnumerable<T>
{
    [SerializeField] List<T> list = new List<T>();

    public int Count => list.Count;

    public T this[int index]
    {
        get => list[index];
        set => list[index] = value;
    }

    public void Add(T item) => list.Add(item);

    public void Clear() => list.Clear();

    // The first item that matches, or default.
    public T Find(Predicate<T> match) => list.Find(match);

    public IEnumerator<T> GetEnumerator() => list.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
