// EasyUnityInternals (the maker's own library): EasyPool, copies of a template object under a parent, reused
// once they are returned (ReturnAll) or once ReturnCriteria says they are free.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class EasyPool<T> where T : Component
{
    readonly T m_Template;
    readonly Transform m_Parent;
    readonly List<T> m_InUse = new List<T>();
    readonly Stack<T> m_Free = new Stack<T>();

    // Tells whether an object in use may be taken back (for instance: it has deactivated itself).
    public Func<T, bool> ReturnCriteria;

    public EasyPool(T template, Transform parent)
    {
        m_Template = template;
        m_Parent = parent;
    }

    // A free copy, or a new one; it comes active and last among its siblings.
    public T Get()
    {
        ReclaimFinished();
        T item = null;
        while (m_Free.Count > 0 && item == null) item = m_Free.Pop();
        if (item == null) item = Object.Instantiate(m_Template, m_Parent);
        m_InUse.Add(item);
        item.transform.SetAsLastSibling();
        item.gameObject.SetActive(true);
        return item;
    }

    // Takes every copy back, deactivated.
    public void ReturnAll()
    {
        foreach (T item in m_InUse)
        {
            if (item == null) continue;
            item.gameObject.SetActive(false);
            m_Free.Push(item);
        }
        m_InUse.Clear();
    }

    void ReclaimFinished()
    {
        if (ReturnCriteria == null) return;
        for (int i = m_InUse.Count - 1; i >= 0; i--)
        {
            T item = m_InUse[i];
            if (item == null) m_InUse.RemoveAt(i);
            else if (ReturnCriteria(item))
            {
                m_InUse.RemoveAt(i);
                m_Free.Push(item);
            }
        }
    }
}
