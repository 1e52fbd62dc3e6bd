// The game's own type: a scoring hole of the skeeball lane; the ball entering it scores its points.
using System;
using UnityEngine;

public class SkeeballTarget : MonoBehaviour
{
    // The hole's position and its points.
    public static Action<Vector3, int> OnHit;

    [SerializeField] private int points = 10;

    public void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
            OnHit?.Invoke(transform.position, points);
    }
}
