/*
 * On enable, sets the related VFXPlayer to a chosen action and frame, refreshes its sprite and
 * stops playback, holding that pose. SetAction and SetFrame only store values, which apply at the
 * next enable.
 */
using EasyUnityInternals;
using UnityEngine;

public class FreezeToAnimation : MonoBehaviour
{
    [SerializeField]
    private VFXPlayer relatedAnimator;

    [SerializeField]
    private string action;
    [SerializeField]
    private int frame;


    public void SetAction(string action)
    {
        this.action = action;
    }

    public void SetFrame(int frame)
    {
        this.frame = frame;
    }

    protected void OnEnable()
    {
        if(relatedAnimator)
        {
            relatedAnimator.SetAction(action);
            relatedAnimator.Frame = frame;
            relatedAnimator.UpdateSprite(false);
            relatedAnimator.IsPlaying = false;
        }
    }
}
