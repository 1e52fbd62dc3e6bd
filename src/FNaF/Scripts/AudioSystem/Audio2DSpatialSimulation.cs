/*
 * Drives an AudioSource's stereo pan and volume each frame to give a 2D sound a sense of
 * direction. LateUpdate takes a pan and an excess value from DirectionalAudio2DCurveData for this
 * object's position against the main camera, picks a StereoPanMode, and VerifyStereoPan turns that
 * mode into the final pan. In scenes whose name contains OSH_Night the mode is then overridden
 * from a table of Oswald's room against SpringBonnie's room, where some entries apply only while
 * Bonnie performs a noise-maker action. Volume is scaled by the excess, fixed in day scenes, and
 * forced to full with a low-pass filter for sounds identified as breaks.
 */
using ZALRIVAN.AI;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using static ZALRIVAN.AI.AIActions;


public class Audio2DSpatialSimulation : MonoBehaviour
{
    float lerpDuration = 2f; 
    /// <summary>
    /// Base volume; outside OSH_Day scenes LateUpdate divides it by one plus the curve's excess.
    /// </summary>
    public float volume;
    float timeElapsed = 0f;

    /// <summary>
    /// When true, each frame starts from Balance (centred pan) instead of Adaptive, before any
    /// night-scene override.
    /// </summary>
    public bool stereoPan2D;
    /// <summary>
    /// Only Right, Left, Adaptive, Balance, MiddleRight and MiddleLeft have a case in
    /// VerifyStereoPan; setting any other mode leaves the pan as it already is.
    /// </summary>
    private enum StereoPanMode
    {
        Right,
        Left,
        Adaptive,
        Balance,
        BalanceToRight,
        BalanceToLeft,
        RighToBalance,
        LeftToBalance,
        RightBalanceLeft,
        LeftBalanceRight,
        MiddleRight,
        MiddleLeft
    }
    /// <summary>
    /// Recomputed from stereoPan2D at the start of every LateUpdate, so a mode chosen on one frame
    /// does not carry into the next.
    /// </summary>
    StereoPanMode stereoPanMode;


    string BonnieTargetRoom
    {
        get
        {
            return SingletonMB<GameManager>.Instance?.BonnieController.GeneratedPatrolPath.TargetRoomName;
        }
    }

    /// <summary>
    /// Sets the mode only when Bonnie's patrol target room equals targetRoom and his current action
    /// equals actionName; otherwise the mode is left unchanged.
    /// </summary>
    void ClarifySoundDirection(string targetRoom, AIActions actionName, StereoPanMode spMode)
    {
        if (SingletonMB<GameManager>.Instance?.BonnieController.GeneratedPatrolPath.TargetRoomName == targetRoom)
        {
            if (SingletonMB<GameManager>.Instance?.BonnieController.GetCurrentAction == actionName)
            {
                stereoPanMode = spMode;
            }
        }
    }

    /// <summary>
    /// Lets a table entry depend on Bonnie's current action: when it does not match, the mode keeps
    /// whatever stereoPan2D chose earlier in the frame.
    /// </summary>
    void OnAction(AIActions actionName, StereoPanMode spMode)
    {
        if (SingletonMB<GameManager>.Instance?.BonnieController.GetCurrentAction == actionName)
        {
            stereoPanMode = spMode;
        
        }

    }

    private void LateUpdate()
    {
        var src = this.GetComponent<AudioSource>();
        if(src != null)
        {
            // get our data
            DirectionalAudio2DCurveData.AdjustedValue v = SingletonSO<DirectionalAudio2DCurveData>.Instance.GetAdjustedStereoPan(transform.position, Camera.main.transform.position);

            // set our panning stereo
            src.panStereo = v.adjustedPan;

            if (stereoPan2D)
            {
                stereoPanMode = StereoPanMode.Balance;
            }
            else
            {
                stereoPanMode = StereoPanMode.Adaptive;

            }

            // Applied once here so scenes without the night override get their final pan; night
            // scenes apply it again after the override below.
            VerifyStereoPan(src, v);

            if (SceneManager.GetActiveScene().name.Contains("OSH_Night"))
            {
                // When both are in one room the curve's own pan is kept (Adaptive).
                if (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom == SingletonMB<GameManager>.Instance?.Oswald.currentRoom) 
                {
                    stereoPanMode = StereoPanMode.Adaptive;
                }

                else
                {

                    // Room pairs with no case here keep the Balance or Adaptive mode set from
                    // stereoPan2D. For example Oswald in Hallway 1 Night with SpringBonnie in
                    // Kitchen Night forces Right, so a pan of -0.3 becomes 0.3.
                    switch (SingletonMB<GameManager>.Instance?.Oswald.currentRoom)
                    {

                        case "Dining Room Night":

                            switch (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom)
                            {
                                case "Master Bedroom Night":
                                case "Hallway 2 Night":
                                    stereoPanMode = StereoPanMode.Right;
                                    break;
                                case "Hallway 1 Night":
                                    OnAction(NoiseMakerSwing, StereoPanMode.Adaptive);
                                    OnAction(NoiseMakerStomp, StereoPanMode.Adaptive);
                                    break;
                            }

                            break;
                        case "Hallway 1 Night":

                            switch (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom)
                            {
                                case "Dining Room Night":
                                    OnAction(NoiseMakerSwing, StereoPanMode.Balance);
                                    OnAction(NoiseMakerStomp, StereoPanMode.Balance);
                                    break;
                                case "Kitchen Night":
                                    stereoPanMode = StereoPanMode.Right;
                                    break;
                                case "Living Room Night":
                                    stereoPanMode = StereoPanMode.Left;
                                    break;
                            }

                            break;
                        case "Hallway 2 Night":

                            switch (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom)
                            {
                                case "Hallway 1 Night":
                                case "Dining Room Night":
                                case "Living Room":
                                    stereoPanMode = StereoPanMode.Left;
                                    break;
                                case "Kitchen Night":
                                    OnAction(NoiseMakerSwing, StereoPanMode.MiddleLeft);
                                    OnAction(NoiseMakerStomp, StereoPanMode.MiddleLeft);
                                    break;
                            }

                            break;
                        case "Kitchen Night":

                            switch (SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom)
                            {
                                case "Hallway 1 Night":
                                case "Dining Room Night":
                                    stereoPanMode = StereoPanMode.Left;
                                    break;
                                case "Hallway 2 Night":
                                    OnAction(NoiseMakerSwing, StereoPanMode.Balance);
                                    OnAction(NoiseMakerStomp, StereoPanMode.Balance);
                                    break;
                            }

                            break;
                    }
                }    
                // Applies the overridden mode; this second pass replaces the pan set by the first
                // call.
                VerifyStereoPan(src, v);
            }

            if (!SceneManager.GetActiveScene().name.Contains("OSH_Day"))
            {
                // Example: volume 0.8 with excess 1 gives 0.8 / 2 = 0.4; zero excess keeps the
                // full 0.8.
                src.volume = this.volume * (1.0f / (1.0f + v.excess));
            }
            else
            {
                src.volume = 0.7f;
            }

            // Break sounds replace the volume computed above with 1. The filter is added on first
            // use and reused afterwards; 8000 Hz muffles the sound when Oswald and SpringBonnie
            // are in different rooms, 22000 Hz leaves it essentially open when they share one.
            if (this.GetComponent<ManagedAudioSource>().Identifier.Contains("Break"))
            {
                src.volume = 1.0f;
                AudioLowPassFilter lowPass = src.GetComponent<AudioLowPassFilter>();
                if (lowPass == null)
                {
                    lowPass = src.gameObject.AddComponent<AudioLowPassFilter>();
                }
                if (SingletonMB<GameManager>.Instance?.Oswald.currentRoom != SingletonMB<GameManager>.Instance?.SpringBonnie.currentRoom)
                { 
                    lowPass.cutoffFrequency = 8000f;
                }
                else
                {
                    lowPass.cutoffFrequency = 22000f;
                }
            }

        }
    }

    /// <summary>
    /// Turns stereoPanMode into src.panStereo, starting from the pan already on the source.
    /// </summary>
    void VerifyStereoPan(AudioSource src, DirectionalAudio2DCurveData.AdjustedValue v)
    {
        switch (stereoPanMode)
        {
            // Right forces the pan non-negative: 0.4 stays 0.4 and -0.4 becomes 0.4.
            case StereoPanMode.Right:
                src.panStereo = (src.panStereo > 0) ? src.panStereo : src.panStereo *= -1;

                break;
            // Left forces it non-positive: 0.4 becomes -0.4 and -0.4 stays -0.4.
            case StereoPanMode.Left:
                src.panStereo = src.panStereo > 0 ? -src.panStereo : src.panStereo *= 1;

                break;
            case StereoPanMode.Adaptive:
                src.panStereo = v.adjustedPan;
                break;
            case StereoPanMode.Balance:
                src.panStereo = 0;

                break;

            // The middle modes pin the pan halfway to one side regardless of the curve.
            case StereoPanMode.MiddleRight:
                src.panStereo = (0.5f);

                break;
                case StereoPanMode.MiddleLeft:
                      src.panStereo = (-0.5f);
                break;
        }
    }
}
