/*
 * Runs a first-time tutorial for the breathing minigame, only when it is enabled and not in
 * automatic play. The breathing system and lung UI stay off until the watcher enters. From then
 * on, LateUpdate compares the held input with the watcher's presence. While the player is wrong it
 * sets Time.timeScale to 0 and shows the tutorial effect, and once both flags are false it
 * restores time and stops checking. Breath hold, release and gasp events from BreathingSystem
 * switch the guide between hold and release prompts.
 */
using System.Collections;
using UnityEngine;

public class BreathingGameTutorial : MonoBehaviour
{
    [SerializeField] float defaultDuration = 2.0f;

    [SerializeField] bool enableFirstTimeTutorial = false;
    [SerializeField] ControlGuideGraphics UI;
    [SerializeField] GameObject LungUI;
    [SerializeField] BreathGameMechanics MinigameMechanics;
    [SerializeField] HidingTutorialEffect TutorialEffect;
    [SerializeField] bool isGoldBonnieOnscreen;
    [SerializeField] bool isInputHeld;
    [SerializeField] bool checkFreezeConditions;

    void Start()
    {
        // The same guard opens each public and lifecycle entry point, so a disabled tutorial never
        // subscribes, unsubscribes or changes the time scale.
        if(!enableFirstTimeTutorial || MinigameMechanics.PlayAutomatic) return;

        UI.Hide();
        BreathingSystem.OnHoldBreath.AddListener(onBreathHeld);
        BreathingSystem.OnReleaseBreath.AddListener(onBreathReleased);
        BreathingSystem.OnGasp.AddListener(OnGasp);
        setBreathActivation(false);
    }

    void OnDestroy()
    {
        if(!enableFirstTimeTutorial || MinigameMechanics.PlayAutomatic) return;

        BreathingSystem.OnHoldBreath.RemoveListener(onBreathHeld);
        BreathingSystem.OnReleaseBreath.RemoveListener(onBreathReleased);
        BreathingSystem.OnGasp.RemoveListener(OnGasp);
    }

    void setBreathActivation(bool v)
    {
        SingletonMB<BreathingSystem>.Instance.gameObject.SetActive(v);
        LungUI.SetActive(v);
    }


    public void HandleBonnieEntrance()
    {
        if(!enableFirstTimeTutorial || MinigameMechanics.PlayAutomatic) return;

        setBreathActivation(true);
        isGoldBonnieOnscreen = true;
        UI.StandardEffect();
        UI.SetHold();
        UI.Enter();

        checkFreezeConditions = true;
    }

    public void HandleBonnieExit()
    {
        if(!enableFirstTimeTutorial || MinigameMechanics.PlayAutomatic) return;

        isGoldBonnieOnscreen = false;

        // After the watcher leaves, a breath that is still held brings up the release prompt.
        if(SingletonMB<BreathingSystem>.Instance.isHoldingBreath)
        {
            UI.StandardEffect();
            UI.SetRelease();
            UI.Enter();
        }
    }

    void onBreathHeld()
    {
        isInputHeld = true;
        if(isGoldBonnieOnscreen)
        {
            UI.Exit();
            
        }
    }
    void onBreathReleased()
    {
        isInputHeld = false;
        // Letting go while watched is a mistake and brings back the hold prompt; letting go
        // otherwise just clears the guide.
        if(isGoldBonnieOnscreen)
        {
            UI.SetHold();
            UI.Enter();
            UI.MistakeEffect();
        }
        else
        {
            UI.Exit();
        }
    }

    void OnGasp()
    {
        if(!isGoldBonnieOnscreen)
        {
            UI.SetRelease();
            UI.Enter();
            UI.MistakeEffect();
            // The release prompt clears itself after defaultDuration seconds unless the watcher
            // has come on screen meanwhile. WaitForSeconds uses scaled time, so the wait pauses
            // while time is frozen.
            StartCoroutine(automaticallyExitRelease());
        }
    }

    IEnumerator automaticallyExitRelease()
    {
        yield return new WaitForSeconds(defaultDuration); 
        if(!isGoldBonnieOnscreen)
        {
            UI.Exit();
        }            
    }

    void LateUpdate()
    {
        if(checkFreezeConditions)
            FreezeForInput();
    }



    void FreezeForInput()
    {
        if(!enableFirstTimeTutorial || MinigameMechanics.PlayAutomatic) return;

        // Watched and held is right. Watched but not held, or held but not watched, is wrong and
        // freezes time. Neither ends the checks until the next entrance.
        if(isGoldBonnieOnscreen || isInputHeld)
        {
            if(isInputHeld && isGoldBonnieOnscreen) // player was right
            {
                Time.timeScale = 1;
                TutorialEffect.Disappear();
            }
            else //player was wrong
            {
                Time.timeScale = 0;
                TutorialEffect.Appear();
            }
        }
        else
        {
            Time.timeScale = 1;
            TutorialEffect.Disappear();
            checkFreezeConditions = false;
        }
      
    }
}
