using UnityEngine;

public class InsanityResetter : MonoBehaviour
{
    /// <summary>
    /// A public hook for resetting insanity.
    /// </summary>
    public void ResetInsanity()
    {
        SingletonMB<BaseInsanitySystem>.Instance.ResetInsanityRelatedOffsetsAndStuff();
    }
}
