/*
 * Drives the ringing phone's audio cues and glow pulses for PhoneGuyController. While ringing,
 * Update rings again every rate seconds and pings the VisualIndicator every worldNoiseInterval
 * seconds. Once warn has been called, the next cycle plays a higher-pitched warning ring, reports
 * warningBegun to the controller and stops the loop. pickup and end fade the glow in and out
 * around a call.
 */
using UnityEngine;

public class PhoneEffects : MonoBehaviour
{
    public GameObject visualGlow;

    public SpriteRenderer glowRenderer;
    [SerializeField]
    private float glowTweenDuration = 5f;


    [Tooltip("Adjust to the audio clip's duration. The lower the value, the earlier the clip will stop playing.")]
    public float rate = 6f;

    private bool isRinging = false;
    /// <summary>
    /// Set by warn; PhoneGuyController reads it so that warn is requested only once.
    /// </summary>
    public bool isWarning = false;
    [SerializeField]
    private float stopwatch;

    private LTSeq ringSequence;

    [SerializeField]
    private PhoneGuyController Controller;
    [SerializeField]
    private AnimationCurve ringAnimation;
    [SerializeField]
    private AnimationCurve ringAnimationWarning;
    private float warningDurartion = 2.5f;

    [SerializeField]
    private float worldNoiseInterval = 0.5f;
    private float worldNoiseTimer;

    public void Start()
    {
        // Creates an initial sequence so pickup has an id to cancel even if no pulse has run yet.
        ringSequence = LeanTween.sequence();
    }
    public void deactivate()
    {
        // Keeps glowRenderer's colour but sets alpha to zero on visualGlow's renderer.
        Color noPower = new Color(glowRenderer.color.r, glowRenderer.color.g, glowRenderer.color.b, 0f);
        visualGlow.GetComponent<SpriteRenderer>().color = noPower;
    }

    public void ring()
    {
        isRinging = true;
        singleEffect();

    }

    public void warn(float warningDuration)
    {
       
        // Restarting the stopwatch means the warning ring plays rate seconds later.
        stopwatch = 0f;
        isWarning = true;

    }

    public void pickup()
    {
        isRinging = false;
        Controller.ringController.stop();
        // Cancels the latest glow pulse so it cannot override the pickup fade to full alpha.
        LeanTween.cancel(ringSequence.id);
        LeanTween.alpha(visualGlow, 1f, 0.25f);
    }

    public void end()
    {
        LeanTween.alpha(visualGlow, 0f, 0.25f);
    }

    public void quickStop()
    {
        isRinging = false;

    }
    private void Update()
    {
        
        if (!isRinging) return;

        stopwatch += Time.deltaTime;

        if (stopwatch >= rate)
        {
            // The loop stops after the warning ring, so no more rings or pings follow until ring
            // is called again.
            if (isWarning) 
            {
                warningEffect();
                Controller.warningBegun();
                isRinging = false;
                return;
            }
            singleEffect();
            stopwatch = 0f;
        }

        // worldNoiseTimer starts at zero, so the first ping comes on the first ringing frame.
        if (Time.time > worldNoiseTimer)
        {
            worldNoiseTimer = Time.time + worldNoiseInterval;
            SingletonMB<VisualIndicator>.Instance.Ping(this.transform.position, 2, false);
        }
    }

    private void warningEffect()
    {
        // The pitch raise accumulates on the current source and is not undone here.
        Controller.ringController.adjustPitch(0.06f);
        Controller.ringController.ring();
        glowPulse(warningDurartion, ringAnimationWarning);
    }

    private void singleEffect()
    {
        Controller.ringController.ring();
        glowPulse(glowTweenDuration, ringAnimation);
    }


    public void glowPulse(float duration, AnimationCurve curve)
    {
        // Each pulse replaces ringSequence, so pickup cancels only the most recent pulse.
        ringSequence = LeanTween.sequence();
        ringSequence.append(LeanTween.alpha(visualGlow, 1f, glowTweenDuration).setEase(curve));
    }   



}
