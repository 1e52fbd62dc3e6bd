/*
 * Holds what one parallax panel needs: its transform, scroll info, lights and emission sprite.
 */
using UnityEngine;

public class ParallaxPanel : MonoBehaviour
{
    public Transform cachedTransform;
    public ParallaxScroll.ParallaxPanelInformation currentInfo;
    public Transform[] Lights;
    public SpriteRenderer Emission;
}
