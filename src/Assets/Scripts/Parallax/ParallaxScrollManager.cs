/*
 * Collects child ParallaxScroll components when enabled and on Inspector changes, and switches
 * them all on or off together; disabling a scroller stops its Update, which freezes its panels in
 * place.
 */
using UnityEngine;

public class ParallaxScrollManager : MonoBehaviour
{
    public ParallaxScroll[] ParallaxScrollers;

    private void OnEnable()
    {
        ParallaxScrollers = GetComponentsInChildren<ParallaxScroll>();
    }

    public void EnableParallax()
    {
        if (ParallaxScrollers == null || ParallaxScrollers.Length < 1) return;

        foreach (var scroller in ParallaxScrollers)
        {
            scroller.enabled = true;
        }
    }

    public void DisableParallax()
    {
        if (ParallaxScrollers == null || ParallaxScrollers.Length < 1) return;

        foreach (var scroller in ParallaxScrollers)
        {
            scroller.enabled = false;
        }
    }

    private void OnValidate()
    {
        ParallaxScrollers = GetComponentsInChildren<ParallaxScroll>();
    }
}
