/*
 * Restarts the current state of layer 0 at a random normalized time, so copies of the same
 * animation play out of step.
 */
using UnityEngine;

public class RandomizedAnimStart : MonoBehaviour
{
    Animator _animator;

    void Start()
    {
        _animator = GetComponent<Animator>();
        AnimatorStateInfo currentState = _animator.GetCurrentAnimatorStateInfo(0);
        _animator.Play (currentState.fullPathHash, 0, Random.Range(0f, 1f));
    }
}
