using NoxLibrary;
using UnityEngine;

/// <summary>
/// Overrides the default footstep audio with an in-game reference.
/// This bypasses the need for permanent referencing in the Footstep Module GameObject Prefab.
/// </summary>
public class FootstepAudioOverride : MonoBehaviour
{
    public OnFrameAnimationEvent frameAnimationEvent;
    public FootstepPlayer footstepPlayer;

    /// <summary>
    /// Overrides the default footstep audio by:
    /// 1. Assigning the relevant component to the Footstep Module GameObject (Finding the GameObject of Oswald as reference)
    /// 2. Disabling the original Footsteps AudioSource GameObject
    /// 3. Enabling the Component that we assigned earlier
    /// </summary>
    public void OverrideFootsteps()
    {
        this.GetAnimator();

        if (this.frameAnimationEvent.Reference == null)
        {
            return;
        }

        // Disable the original footsteps AudioSource GameObject
        // Then, enable our override
        SingletonMB<GameManager>.Instance.Oswald.gameObject.transform.FindDeepChild("Footstep Module").gameObject.SetActive(value: false);
        this.footstepPlayer.enabled = true;
    }

    /// <summary>
    /// Helper function that gets the animator used for the footstep early on (when Oswald spawns at Bonnie's Bedroom).
    /// This allows footstep sounds to not be affected in cutscenes, such as when Oswald walks onto the Fazer.
    /// </summary>
    private void GetAnimator()
    {
        this.frameAnimationEvent.Reference = SingletonMB<GameManager>.Instance.Oswald.GetCustomAnimator;
    }
}
