/*
 * Drives the breathing hiding minigame: the player holds breath through the BreathingSystem while
 * a watcher looks. The game fails when breath is let go too long during a look, or when the
 * BreathingSystem reports a gasp. The look cycle arrives from outside through OnBonniePrepareLook,
 * OnBonnieBeginLook and OnBonnieEndLook. In automatic play those calls hold and release breath
 * themselves and no fail time is counted. The difficulty methods pick the allowed fail time from a
 * three-entry table.
 */
using System;
using UnityEngine;

public class BreathGameMechanics : MechanicHidingMinigame
{
    [Tooltip("Wrong for this long in one pass means you lose")]
    [SerializeField] float failSecondsThreshold = 1.0f; // what is allowed before you fail

    /// <summary>
    /// DifficultyLevel1 to 3 read index 0 to 2 of this table, replacing failSecondsThreshold.
    /// </summary>
    [SerializeField] float[] failSecondsThreshold_DifficultyLevels = {3.0f, 2.0f, 0.5f};

    [SerializeField] float totalFailSeconds;
    [SerializeField] bool isBonnieLooking;

    public static Action OnGoldBonnieAlmostLook;
    public static Action OnGoldBonnieStopLooing;

    public override int Priority {get{return 700000;}}
    public override bool DefaultInputConsumption {get{return true;}}

    
    private bool canBreathe = true;

    protected override void Initialize()
    {
        BreathingSystem.OnGasp.AddListener(OnGasp);
        SingletonMB<AudioManager>.Instance?.AddLoopAudio("Minigame Heavy Breathing");
    }
    
    public void OnBonnieBeginLook()
    {
       // Fail time is counted per look, so each new look starts from zero.
       totalFailSeconds = 0; //resetting
       isBonnieLooking = true;
    }

    public void OnBonniePrepareLook()
    {
        if (PlayAutomatic)
            SingletonMB<BreathingSystem>.Instance?.HoldBreath();
        OnGoldBonnieAlmostLook?.Invoke();
    }

    public void OnBonnieEndLook()
    {
        isBonnieLooking = false;
        if (PlayAutomatic)
            SingletonMB<BreathingSystem>.Instance?.ReleaseBreath();

        OnGoldBonnieStopLooing?.Invoke();
	}
	
    protected override void UpdateCode()
    {
        // Fail time grows only while a look is active and breath is not held, and holding again
        // does not reset it within the same look. For example, with 2 seconds allowed, letting go
        // for 1.2 s and then 0.9 s in one look reaches 2.1 and fails.
        if(!PlayAutomatic && isBonnieLooking && !SingletonMB<BreathingSystem>.Instance.isHoldingBreath)
        {
            totalFailSeconds += Time.deltaTime;
            if(totalFailSeconds >= failSecondsThreshold)
            {
                Fail();
            }
        }

        if(!canBreathe)
        {
            SingletonMB<AudioManager>.Instance?.DefaultSnapshot();
        }  
    }

    protected override void OnDestroy()
    {
        canBreathe = true;
        base.OnDestroy();
        // Breathing resumes through OnUnpauseGame only when the game ended without failing.
        if(SingletonMB<BreathingSystem>.Instance && !HasFailed)
            SingletonMB<BreathingSystem>.Instance.OnUnpauseGame();
        BreathingSystem.OnGasp.RemoveListener(OnGasp);
    }

    void OnGasp()
    {
        Fail();
    }

    public override void Clear()
    {
        base.Clear();
        SingletonMB<BreathingSystem>.Instance?.ReleaseBreath();
    }

    public override void OnApplicationFocus(bool hasFocus)
    {
        SingletonMB<BreathingSystem>.Instance?.ReleaseBreath();
    }

 
    #region Difficulty
    protected override void DifficultyLevel1()
    {  
        failSecondsThreshold = failSecondsThreshold_DifficultyLevels[0];
    }

    protected override void DifficultyLevel2()
    {
        failSecondsThreshold = failSecondsThreshold_DifficultyLevels[1];
    }

    protected override void DifficultyLevel3()
    {
        failSecondsThreshold = failSecondsThreshold_DifficultyLevels[2];
    }

    #endregion

    #region InputSystem Control Methods
    public override bool OnHoldBreathInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx) 
    {
        OnGameInput(ctx);
        // In automatic play the input is left unconsumed. Before the game begins it is consumed
        // without touching breath.
        if(PlayAutomatic) return false;
        if(!hasBegun) return DefaultInputConsumption;

        // Once ResetSnapshotOnFail clears canBreathe, new presses no longer hold breath, but
        // releases still go through.
        if(ctx.started && canBreathe){
            SingletonMB<BreathingSystem>.Instance?.HoldBreath();}
        else if(ctx.canceled)
            SingletonMB<BreathingSystem>.Instance?.ReleaseBreath();
            
        return base.OnHoldBreathInput(ctx);
    }

    public void ResetSnapshotOnFail() {
        canBreathe = false;
        GameObject.Find("Audio_Breathing Minigame - Heavy Breathing Loop").GetComponent<AudioSource>().mute = true;
    }
    #endregion
}
