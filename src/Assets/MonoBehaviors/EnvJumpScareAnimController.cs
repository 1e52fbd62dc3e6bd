/*
 * Plays randomly chosen animator triggers at random intervals. Each time the accumulated frame
 * time reaches a delay drawn between _minDelay and _maxDelay, the timer resets and a new delay is
 * drawn. One entry of _animStateInfo is then picked, which sets its trigger and invokes its event.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public struct EnvJumpscareAnimStateInfo
{
    public string AnimState;
    public UnityEvent OnStateStart;

    public void StartState(Animator anim)
    {
        anim.SetTrigger(AnimState);
        OnStateStart?.Invoke();
    }
}

public class EnvJumpScareAnimController : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private float _minDelay = 0.1f;
    [SerializeField] private float _maxDelay = 10f;
    [SerializeField] private EnvJumpscareAnimStateInfo[] _animStateInfo; 

    private float _delayTimer;
    private float _delay;
    private void OnEnable()
    {
        _delay = Random.Range(_minDelay, _maxDelay);
    }

    private void Update()
    {
        _delayTimer += Time.deltaTime;
        if (_delayTimer >= _delay)
        {
            _delayTimer = 0f;
            _delay = Random.Range(_minDelay, _maxDelay);
            
            // The integer Random.Range excludes its upper bound, so any index from 0 to Length-1
            // can be picked; the array must not be empty.
            _animStateInfo[Random.Range(0, _animStateInfo.Length)].StartState(_animator);
        }
    }
}
