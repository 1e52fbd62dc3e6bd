/*
 * Implements the cat's states for CatStateMachine, which builds each state once and switches
 * between them by key; EnterState restarts that state's timer. Idle fires a random animation
 * trigger each time its timer expires, meows at most once per cooldown, and faces a noise that
 * reached Bonnie. Hissing fires the Hiss trigger on its own timer. Both states choose their next
 * state from the context's IsBonnieNear.
 */
using UnityEngine;
using LazyMagic.LazyClasses;

public abstract class CatState_Base
{
    //fields
    protected CatStateMachine.CatStateKeys _stateKey;
    protected CatStateMachine _context;
    protected Animator _animator;

    //abstract methods
    public abstract void EnterState();
    public abstract void ExitState();
    public abstract void UpdateState();
    public abstract CatStateMachine.CatStateKeys GetNextState();

    //Constructor
    public CatState_Base(CatStateMachine.CatStateKeys key, CatStateMachine context, Animator animator)
    {
        _stateKey = key;
        _context = context;
        _animator = animator;
    }

    //properties
    public CatStateMachine.CatStateKeys GetStateKey { get { return _stateKey; } }
}

public class CatState_Idle : CatState_Base
{
    /// <summary>
    /// Gate for meows: once a meow plays, cooldownTime must count down to zero before another is
    /// allowed.
    /// </summary>
    private bool isSfxPlayed;
    private float cooldownTime;
    private Timer _idleTimer;

    public CatState_Idle(CatStateMachine.CatStateKeys key, CatStateMachine context, Animator animator) : base(key, context, animator) { }

    public override void EnterState()
    {
        _animator.Play("Idle");
        // Each entry draws a fresh duration from GroomingInterval, so re-entering Idle restarts
        // the wait.
        _idleTimer = new Timer(_context.GroomingInterval.Random(), 1.0f);
        isSfxPlayed = false;
    }

    public override void ExitState()
    {
    }

    public override void UpdateState()
    {
        _idleTimer.Run();
        if (_idleTimer.isExpired)
        {
            _idleTimer = new Timer(_context.GroomingInterval.Random(), 1.0f);
            // Random.value lies in [0, 1], so each trigger gets roughly a third: 0.2 grooms, 0.5
            // licks, 0.9 stretches.
            float action = Random.value;
            if (action < 0.33f)
            {
                _animator.SetTrigger("Grooming");
            }
            else if(action < 0.66f)
            {
                _animator.SetTrigger("Licking");
            }
            else
            {
                _animator.SetTrigger("Stretch");
            }

            if (!isSfxPlayed)
            {
                isSfxPlayed = true;
                _context.CatSFX.OnMeowEvent();
                cooldownTime = 3f;
            }
        }
        MeowCooldown();
        // Runs every frame, so a noise keeps the cat facing the noise position while the noise
        // system reports that it reached Bonnie.
        CheckNoiseMaker();
    }

    /// <summary>
    /// Leaves Idle as soon as the context reports Bonnie near.
    /// </summary>
    public override CatStateMachine.CatStateKeys GetNextState()
    {
        if (_context.IsBonnieNear)
        {
            return CatStateMachine.CatStateKeys.Hissing;
        }
        return _stateKey;
    }

    private void CheckNoiseMaker()
    {
        if (NoiseSystem.Instance == null) return;
        if (NoiseSystem.Instance.NoiseReachedBonnie)
        {
          FaceNoiseMaker();
        }  
    }

    private void FaceNoiseMaker()
    {
        _context.LookAt(NoiseSystem.NoisePosition);
        if (!isSfxPlayed)
        {
            isSfxPlayed = true;
            _context.CatSFX.OnMeowEvent();
            cooldownTime = 3f;
        }
    }

    /// <summary>
    /// Counts down by frame time; the first frame it is at or below zero clears the gate. A
    /// 3-second cooldown at 60 fps lasts about 180 frames.
    /// </summary>
    public void MeowCooldown()
    {
        if(cooldownTime > 0f)
        {
            cooldownTime -= Time.deltaTime;
        }
        else
        {
            isSfxPlayed = false;
        }
    }
}

public class CatState_Hissing : CatState_Base
{
    private Timer _hissingTimer;

    public CatState_Hissing(CatStateMachine.CatStateKeys key, CatStateMachine context, Animator animator) : base(key, context, animator) { }

    public override void EnterState()
    {
        // No Hiss trigger on entry: with the default 7–10 second interval, the first hiss comes 7
        // to 10 seconds after entering.
        _hissingTimer = new Timer(_context.HissingInterval.Random(), 1f);
    }

    public override void ExitState()
    {
    }

    public override void UpdateState()
    {
        _hissingTimer.Run();
        if (_hissingTimer.isExpired)
        {
            _hissingTimer = new Timer(_context.HissingInterval.Random(), 1f);
            _animator.SetTrigger("Hiss");
        }
    }

    /// <summary>
    /// Returns to Idle on the first frame IsBonnieNear is false.
    /// </summary>
    public override CatStateMachine.CatStateKeys GetNextState()
    {
        if (_context.IsBonnieNear)
        {
            return _stateKey;
        }
        return CatStateMachine.CatStateKeys.Idle;
    }
}
