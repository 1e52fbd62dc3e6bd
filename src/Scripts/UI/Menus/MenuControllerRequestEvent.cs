/*
 * Invokes the UnityEvent stored under a given name. It returns true whenever the name is present,
 * and false when the dictionary or the name is missing.
 */
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.Events;

public class MenuControllerRequestEvent : MonoBehaviour
{
    [SerializeField] private SerializableDictionary<string, UnityEvent> OnMenuEventList;

    public bool TryInvokeEvent(string eventname)
    {
        if(OnMenuEventList != null && OnMenuEventList.TryGetValue(eventname, out UnityEvent value))
        {
            value?.Invoke();
            return true;
        }
        return false;
    }
}
