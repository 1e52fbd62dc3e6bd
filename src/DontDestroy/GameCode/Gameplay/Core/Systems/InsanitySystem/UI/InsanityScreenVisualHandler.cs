/*
 * Every frame, drives an overlay animator from the highest insanity percentage. The animator and
 * all images are off whenever there is no current room. Otherwise it plays High at 75 or more,
 * Medium at 50, Low at 25 and None below that.
 */
using UnityEngine;
using UnityEngine.UI;

public class InsanityScreenVisualHandler : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Image[] _objects;
    private float _insanity;
    private bool _show;

    private void Update()
    {
        _show = SingletonMB<LocationManager>.Instance?.CurrentRoom != null;
        _animator.enabled = _show;
        for(int i = 0; i < _objects.Length; i++)
        {
            _objects[i].enabled = _show;
        }
        if(!_show)
        {
            // Resets to None before hiding, so the overlay starts from None when it shows again.
            _animator.Play("None");
            return;
        }
        // For example, 60 is below 75 but at least 50, so Medium plays.
        _insanity = SingletonMB<BaseInsanitySystem>.Instance.GetMaxInsanityPercentage();
        if(_insanity >= 75)
        {
            _animator.Play("High");
        }
        else if(_insanity >= 50)
        {
            _animator.Play("Medium");
        }
        else if(_insanity >= 25)
        {
            _animator.Play("Low");
        }
        else
        {
            _animator.Play("None");
        }
    }
}
