// The game's own missing type: counts the colliders touching this object; raises OnCollidersEnter on the first contact and OnCollidersExit when the last one leaves.
using System;
using UnityEngine;

public class CollisionCounter : MonoBehaviour
{
    public event Action OnCollidersEnter;
    public event Action OnCollidersExit;

    private int count;

    private void OnCollisionEnter(Collision collision)
    {
        if (count++ == 0)
            OnCollidersEnter?.Invoke();
    }

    private void OnCollisionExit(Collision collision)
    {
        if (count == 0)
            return;
        if (--count == 0)
            OnCollidersExit?.Invoke();
    }
}
