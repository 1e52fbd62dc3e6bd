/*
 * Raises OnGutter with zero points when a collider tagged Player enters this trigger.
 */
using System;
using UnityEngine;

public class SkeeballGutter : MonoBehaviour
{
    public static Action<int> OnGutter;

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            OnGutter?.Invoke(0);
        }
    }
}
