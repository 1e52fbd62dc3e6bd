/*
 * Adds Time.deltaTime × Speed × Amount insanity each frame, which is 0.5 per second with the
 * defaults.
 */
using UnityEngine;

public class InsanityAccumulator : MonoBehaviour
{
    public float Speed = 0.5f;

    public float Amount = 1f;

    private void Update()
    {
        SingletonMB<BaseInsanitySystem>.Instance.AddInsanity(Time.deltaTime * Speed * Amount);
    }
}
