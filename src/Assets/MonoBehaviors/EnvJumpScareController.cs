/*
 * Shows an environmental jump scare. A coroutine turns the sprite on, waits a configurable delay,
 * then enables the Animator and plays a state from its start. It then polls layer 0 until one full
 * pass ends, firing each phase's UnityEvent in turn. SetAnimation jumps straight to a point in the
 * default state, and DisableJumpscare hides both parts again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class EnvJumpScareController : MonoBehaviour
{
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Animator _animator;
    [SerializeField] private float _delay;

    public UnityEvent OnTimerStart;
    public UnityEvent OnAnimationStart;
    public UnityEvent OnAnimationEnd;

    public void PlayAnimation()
    {
        StartCoroutine(PlayingAnimation());
    }

    public void PlayAnimation(string animName)
    {
        StartCoroutine(PlayingAnimation(animName));
    }

    public void SetTrigger(string triggerName)
    {
        _animator.SetTrigger(triggerName);
        Debug.Log("ENV JUMPSCARE: " + triggerName);
    }

    private IEnumerator PlayingAnimation(string animName = "Animation")
    {
        OnTimerStart?.Invoke();
        _spriteRenderer.enabled = true;
        yield return new WaitForSeconds(_delay);

        _animator.enabled = true;
        _animator.Play(animName, 0, 0f);
        OnAnimationStart?.Invoke();

        // normalizedTime reaches 1 at the end of the first pass, so this waits for one full run of
        // the clip even when the clip loops.
        while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
        {
            yield return null;
        }

        OnAnimationEnd?.Invoke();
    }
    
    public void SetAnimation(float time = 0f)
    {
        _spriteRenderer.enabled = true;
        _animator.enabled = true;
        _animator.Play("Animation", 0, time);
    }

    public void DisableJumpscare()
    {
        _spriteRenderer.enabled = false;
        _animator.enabled = false;
    }
}
