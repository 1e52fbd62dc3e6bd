/*
 * Runs one in-game phone call. startRinging waits activationDelay, then enables the answer
 * interaction and has PhoneEffects ring. pickupPhone plays the voice-over with synced
 * SubtitleController subtitles and hangs up once the clip's length has passed. While the phone
 * rings unanswered, checkIfTooLate times the ring once RingController reports the player has
 * approached, asks PhoneEffects to warn, and, after PhoneEffects calls back warningBegun, closes
 * the call off with the too-late interaction. Scene load and unload events fade or pause the
 * voice-over around the phone scene and the dialing scene, and PhonesManager cuts and restores
 * power through losePower and regainPower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Interaction;

using static Subtitle;
public class PhoneGuyController : MonoBehaviour
{
    /// <summary>
    /// Fixed grace period in seconds between warningBegun and the too-late outcome; it is also
    /// passed to PhoneEffects.warn.
    /// </summary>
    private float warningDuration = 5f;
    
    [SerializeField]
    private string phoneScene;
    [SerializeField]
    private GameObject AnswerPhone;
    [SerializeField]
    private AdventureInteractable Interaction;
    [SerializeField]
    private BoxProximityTrigger InteractionTrigger;
    [SerializeField]
    private ManagedInteractable ManagedInteraction;
    [SerializeField]
    private GameObject InteractionAnswerUI;
    [SerializeField]
    private GameObject tooLateInteraction;
    [SerializeField]
    private GameObject hangupInteraction;

    [SerializeField]
    private GameObject vfxSprite;
    [SerializeField]
    private AudioSource voiceOver;
    [SerializeField]
    private AudioClip hangUpSFX;
    
    [SerializeField]
    private PhoneEffects Effects;
    public RingController ringController;

    [SerializeField]
    private float activationDelay = 1.5f;
    /// <summary>
    /// Seconds of unanswered ringing before the warning starts, counted only after the player has
    /// approached.
    /// </summary>
    [SerializeField]
    private float ringingDuration = 120f;

    [SerializeField]
    private bool isRinging = false;
    [SerializeField]
    private Subtitle[] subtitles;

    /// <summary>
    /// Serves both phases of checkIfTooLate: it first counts toward ringingDuration, then is reset
    /// when warn is requested and again by warningBegun so it can count the grace period.
    /// </summary>
    [SerializeField]
    private float ringingStopwatch = 0f;
    [SerializeField]
    private bool isPhoneActive = false;


    /// <summary>
    /// Set by warningBegun; once true, checkIfTooLate ends the chance to answer after
    /// warningDuration more seconds.
    /// </summary>
    private bool warningState = false;
    public Subtitle[] Subtitles { get => subtitles;}
    public void losePower()
    {
        // Deactivating the GameObject halts Update and any running coroutines, including
        // autoHangup and a pending beginDelay.
        this.gameObject.SetActive(false);
        Effects.deactivate();

        if (isRinging)
        {
            this.hangupInteraction.SetActive(false);
        }
    }

    public void regainPower()
    {
        // A phone that lost power mid-call still has isPhoneActive true, so it stays inactive
        // here.
        if (!isPhoneActive)
        {           
            this.gameObject.SetActive(true);
        }
    }

    
    public void Awake()
    {
        this.vfxSprite.GetComponent<SpriteRenderer>().enabled = false;
        // These are static SceneManager events, so OnDestroy must unsubscribe or they would keep
        // calling into a destroyed controller.
        SceneManager.sceneLoaded += sceneLoaded;
        SceneManager.sceneUnloaded += sceneUnloaded;
    }

    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= sceneLoaded;
        SceneManager.sceneUnloaded -= sceneUnloaded;
    }

    private void sceneUnloaded(Scene scene)
    {
        if (!isPhoneActive) return;

        // Leaving the phone scene fades the voice-over to 0 over one second.
        if (scene.name.Equals(this.phoneScene))
        {
            lerpVoiceoverVolume(1f, 0);
        }

        // Leaving the dialing scene clears isUsingPhone so PauseVoiceOver can resume playback, and
        // fades the voice back to full over 0.3 seconds.
        if(scene.name.Equals("Mechanic_PhoneDialing"))
        {
            isUsingPhone = false;
            lerpVoiceoverVolume(0.3f, 1f);
            SubtitleController.Singleton.ShowSubtitles();
        }
    }

    private void sceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (!isPhoneActive) return;


        // Entering the phone scene fades the voice in and shows subtitles; any other scene hides
        // them.
        if (scene.name.Equals(this.phoneScene))
        {
            lerpVoiceoverVolume(0.3f, 1f);
            SubtitleController.Singleton.ShowSubtitles();
            return;
        }
        else
        {
            SubtitleController.Singleton.HideSubtitles();

        }

        // While the dialing scene is loaded the voice stays paused, because isUsingPhone stops
        // PauseVoiceOver from resuming it each frame.
        if (scene.name.Equals("Mechanic_PhoneDialing"))
        {
            isUsingPhone = true;
            this.voiceOver.Pause();
        }

    }

    private void lerpVoiceoverVolume(float duration, float target)
    {
        // Tweens from the current volume, so a new fade starts wherever the last one left off;
        // every step goes through setVolume.
        LeanTween.value(this.gameObject, setVolume, this.voiceOver.volume, target, duration);
    }

    private void setVolume(float v)
    {
        this.voiceOver.volume = v;
        // Subtitle alpha follows the voice volume, so fading the voice fades the subtitles with
        // it.
        SubtitleController.setAlphStatic(v);
    }

    public void startRinging()
    {
        // The actual setup happens in beginDelay after activationDelay seconds.
        StartCoroutine(beginDelay());
    }

    public void stopRinging()
    {
        stopAnswerability();
        Effects.quickStop();
    }

    public void pickupPhone()
    {
        phoneDialogue.SetActive(true);
        this.voiceOver.Play();
        Effects.pickup();
        setVolume(1f);
        SubtitleController.beginStatic(subtitles, this.voiceOver);
        this.isPhoneActive = true;
        // stopAnswerability also clears isRinging, which stops checkIfTooLate's timer for this
        // call.
        stopAnswerability();
        // Hangs up once the voice clip's length has passed, unless the call has already ended.
        StartCoroutine(autoHangup());
    }

    private void hangUpPhone()
    {
        this.Effects.end();
        this.voiceOver.Stop();
        voiceOver.PlayOneShot(hangUpSFX);
        this.vfxSprite.SetActive(false);
        SubtitleController.endStatic();
        this.isPhoneActive = false;
        phoneDialogue.SetActive(false);
        // The hang-up interaction stays visible for 2 seconds before it is hidden.
        StartCoroutine(closeHangupInteractionDelay());


    }

    private void Update()
    { 
        // Enables the VFX sprite in three past rooms and disables it in any other room; it is left
        // unchanged while no room is current.
        if(LocationManager.Instance.CurrentRoom != null)
        {
            if(LocationManager.Instance.CurrentRoom.name == "Security Room Past" || LocationManager.Instance.CurrentRoom.name == "Kitchen Past" || LocationManager.Instance.CurrentRoom.name == "Entrance Hall Past")
            {
                vfxSprite.GetComponent<SpriteRenderer>().enabled = true;
            }
        }

        if(LocationManager.Instance.CurrentRoom != null && LocationManager.Instance.CurrentRoom.name != "Security Room Past" && LocationManager.Instance.CurrentRoom.name != "Kitchen Past" && LocationManager.Instance.CurrentRoom.name != "Entrance Hall Past")
        {
            vfxSprite.GetComponent<SpriteRenderer>().enabled = false;
        }

        checkIfStopNeeded();
        checkIfTooLate();
        PauseVoiceOver();
    }

    private void PauseVoiceOver()
    {
        // Paused while the pause panel is open; otherwise resumed, unless the dialing scene is
        // holding it paused.
        if (!PauseMenu.Instance.IsPausePanelCleared)
        {
            voiceOver.Pause();
        }
        else if(!isUsingPhone) 
        {
            voiceOver.UnPause();
        }       
    }

    private void checkIfTooLate()
    {
        // Counts only while the phone rings unanswered and after the player has reached a ringing
        // scene.
        if (!isRinging || isPhoneActive || !ringController.hasPlayerApproached) return;

        ringingStopwatch += Time.deltaTime;

        // First phase: with ringingDuration 120, warn is requested after 120 counted seconds and
        // the stopwatch restarts; isWarning keeps this from repeating.
        if (ringingStopwatch > ringingDuration && !Effects.isWarning)
        {
            Effects.warn(warningDuration);
            ringingStopwatch = 0f;
            return;
        }

        // Second phase: warningBegun reset the stopwatch, so 5 seconds later the phone stops being
        // answerable; stopAnswerability clears isRinging, so this runs once.
        if(warningState && ringingStopwatch > warningDuration)
        {
            stopAnswerability();
            tooLateInteraction.SetActive(true);
        }
    }

    /// <summary>
    /// PhoneEffects calls this when the warning ring actually plays, which can be up to
    /// PhoneEffects.rate seconds after warn.
    /// </summary>
    public void warningBegun()
    {
        ringingStopwatch = 0f;
        warningState = true;
    }
    /// <summary>
    /// Turns off every way to answer along with the flashing prompt; pickup, stopRinging and the
    /// too-late path all share it.
    /// </summary>
    private void stopAnswerability()
    {
        this.Interaction.enabled = false;
        this.InteractionTrigger.enabled = false;
        this.ManagedInteraction.enabled = false;
        this.ManagedInteraction.InteractableVisual.StopFlashing();
        InteractionAnswerUI.SetActive(false);
        this.AnswerPhone.SetActive(false);
        isRinging = false;
    }

    /// <summary>
    /// Reverses stopAnswerability and also clears isPhoneActive for a fresh ring.
    /// </summary>
    private void setup()
    {
        this.Interaction.enabled = true;
        this.InteractionTrigger.enabled = true;
        this.ManagedInteraction.enabled = true;
        isRinging = true;
        isPhoneActive = false;
        InteractionAnswerUI.SetActive(true);
        this.AnswerPhone.SetActive(true);
    }
    private void checkIfStopNeeded()
    {
        if (!isRinging) return;

    }


    IEnumerator beginDelay()
    {
        yield return new WaitForSeconds(activationDelay);
        setup();
        Effects.ring();
    }

    IEnumerator autoHangup()
    {
        // The isPhoneActive check skips hanging up if the call has already ended.
        yield return new WaitForSeconds(voiceOver.clip.length);
        if (isPhoneActive)
            hangUpPhone();
    }
    IEnumerator closeHangupInteractionDelay()
    {
        yield return new WaitForSeconds(2f);
        hangupInteraction.SetActive(false);
    }

    [SerializeField]
    private Reward rewardAfterMessage;

    public GameObject phoneDialogue;    // dialogue box that appears when pickup the phone
    /// <summary>
    /// True while the dialing scene is loaded; the scene callbacks set and clear it.
    /// </summary>
    private bool isUsingPhone;
}
