/*
 * Plays the Normal state on enable and sets the Fake trigger whenever OnFakeObjective is raised,
 * listening only while enabled.
 */
using UnityEngine;

public class FakeObjectiveUI : MonoBehaviour
{
    [SerializeField] private Animator _anim;

    private void OnEnable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.OnFakeObjective += TriggerGlitch;
        _anim.Play("Normal");
    }

    private void OnDisable()
    {
        SingletonMB<BaseInsanitySystem>.Instance.OnFakeObjective -= TriggerGlitch;
    }

    private void TriggerGlitch()
    {
        _anim.SetTrigger("Fake");
    }
}
