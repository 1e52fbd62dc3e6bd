// The game's chase effect: the post-processing object (a vignette) that is shown while Oswald is chased.
using UnityEngine;

public class ChaseEffectManager : MonoBehaviour
{
    public GameObject postProcessProfile;

    public void ShowChaseEffect()
    {
        if (postProcessProfile) postProcessProfile.SetActive(true);
    }

    public void HideChaseEffect()
    {
        if (postProcessProfile) postProcessProfile.SetActive(false);
    }
}
