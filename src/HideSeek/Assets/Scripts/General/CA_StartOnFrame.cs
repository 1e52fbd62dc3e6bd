// The game's own missing class: when enabled, puts the CustomAnimator on its object or above at a set frame of its action, to play on from there.
using UnityEngine;

public class CA_StartOnFrame : MonoBehaviour
{
    [SerializeField] private CustomAnimator customAnimator;
    [SerializeField] private int startFrame;

    private void OnEnable()
    {
        if (!customAnimator)
            customAnimator = GetComponentInParent<CustomAnimator>();
        if (!customAnimator)
            return;
        customAnimator.Frame = startFrame;
        customAnimator.UpdateSprite(false);
    }
}
