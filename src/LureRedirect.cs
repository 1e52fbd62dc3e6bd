/*
 * Singleton that reports its own world position through GetPosition.
 */
using ZALRIVAN;
using UnityEngine;

public class LureRedirect : SingletonMB<LureRedirect>
{
    public Vector3 GetPosition()
    {
        return transform.position;
    }
}
