/*
 * Capture slot the player taps. It collects heart colliders entering its trigger, and TriggerHeart
 * judges all of them in a single tap. A white heart is a hit, graded perfect or acceptable by
 * squared distance; a black heart marks the tap as failed. Every judged collider is deactivated. A
 * tap with no hits or any black heart goes to HeartPathSpawnerScript.DecreaseDelay, and a running
 * total of two black hearts ends the game through HidingV2Script.MinigameFailure. FixedUpdate
 * keeps the slot at the height where an upward ray from RayGun hits, and PlayBeat plays heartbeat
 * clips when tap-beat mode is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

public class HeartSlotV2Script : MonoBehaviour
{
    /// <summary>
    /// Static handle set in Awake, so the last instance to wake wins. MissHitboxScript reaches the
    /// slot through it.
    /// </summary>
    public static HeartSlotV2Script Instance;
    Rigidbody2D body;
    [SerializeField]
    Collider2D colliderEasy;
    [SerializeField]
    Collider2D colliderHard;
    Collision2D currentCollision;
    public GameObject HeartImage;
    public GameObject RayGun;

    /// <summary>
    /// Colliders currently inside the trigger. Entries can become null after their objects are
    /// destroyed, hence the null check in TriggerHeart.
    /// </summary>
    List<Collider2D> heartCollisions;

    public HeartPathSpawnerScript HeartPathSpawnerScript;

    public HidingV2Script hidingV2Script;

    public UnityEvent OnDetectSuccess;
    public UnityEvent OnDetectFailed;
    public AudioClip heartBeatUpClip;
    public AudioClip heartBeatDownClip;
    public AudioClip heartBeatClip;
    public MixedAudioPlayer heartnormalSFX;
    public MixedAudioPlayer heartblackSFX;
    public MixedAudioPlayer heartBeatPlayer;
    public AudioMixerGroup mixer;
    bool hasExit = false;
    /// <summary>
    /// Alternates between the up and down clips when halfBeat is true. It starts false, so the
    /// first beat is the up clip.
    /// </summary>
    bool leftBeat = false;
    bool halfBeat = true;
    /// <summary>
    /// Counts black hearts across all taps in the game; it is not reset per tap.
    /// </summary>
    int blackHitCount = 0;
    /// <summary>
    /// Keeps this script from sending MinigameFailure more than once.
    /// </summary>
    bool failureSent = false;

    public UnityEvent OnHeartInRangeWhite;
    public UnityEvent OnHeartInRangeBlack;
    public UnityEvent OnHeartOutOfRangeWhite;
    public UnityEvent OnHeartOutOfRangeBlack;

    [SerializeField]
    GameObject HeartPulse;

    /// <summary>
    /// The easy collider starts active and the hard collider disabled.
    /// </summary>
    void Awake()
    {
        Instance = this;
        colliderEasy.enabled = true;
        colliderHard.enabled = false;
        body = GetComponent<Rigidbody2D>();
        heartCollisions = new List<Collider2D>();
    }
 
    public void TriggerHeart()
    {
        int hitCount = 0;
        bool blackHit = false;
        Vector3 hitLocation = new Vector3();
        for (int i = 0; i < heartCollisions.Count; i++)
        {
            if (heartCollisions[i] != null)
            {
                HeartBeatV2Script validHeart = heartCollisions[i].GetComponent<HeartBeatV2Script>();
                if (validHeart != null)
                {
                    if (validHeart.isBlack)
                    {
                        heartblackSFX?.PlayAudio();
                        blackHitCount++;
                        blackHit = true;
                        validHeart.ShowRedParticleEffect();
                    }
                    else
                    {
                        hitLocation = validHeart.gameObject.transform.position;
                        heartnormalSFX?.PlayAudio();
                        validHeart.ShowParticleEffect();
                        // Compares squared distance to the setting, so the threshold is in squared
                        // units. Hearts 0.3 apart give 0.09.
                        if (Vector3.SqrMagnitude(validHeart.transform.position - transform.position) < SingletonSO<HeartDataScriptableObject>.Instance.V2_PerfectCaptureDistance)
                        {
                            validHeart.OnPerfectTap?.Invoke();
                        }
                        else
                        {
                            validHeart.OnAcceptableTap?.Invoke();
                        }
                    }
                }

                // HasBeat is set before deactivation, and OnTriggerExit2D skips PlayBeat for
                // hearts that have it set.
                var heartcomp = heartCollisions[i].GetComponent<HeartBeatV2Script>();
                if(heartcomp != null)
                {
                    heartcomp.HasBeat = true;
                }

                // Any overlapping collider is deactivated and counted as a hit, heart or not.
                heartCollisions[i].gameObject.SetActive(false);
                    hitCount++;
            }
        }
        // A single black heart fails the whole tap, even if white hearts were hit too. For
        // example, one white plus one black calls DecreaseDelay(true).
        if (hitCount <= 0 || blackHit)
        {
                HeartPathSpawnerScript.DecreaseDelay(blackHit);
                OnDetectFailed?.Invoke();
                PlayBeat();
                // Two black hearts in one tap also reach 2. No failure is sent after the minigame
                // has already been won.
                if (blackHitCount >= 2 && !failureSent && !BaseMinigame.ActiveMinigameSuccess)
                {
                    failureSent = true;
                    hidingV2Script.MinigameFailure();
                }
        }
        else
        {
            // The pulse appears at the position of the last white heart judged in this tap.
            Instantiate(HeartPulse, hitLocation, Quaternion.identity);
            OnDetectSuccess?.Invoke();
            PlayBeat();
        }
    }

    /// <summary>
    /// Keeps the retriever in a fixed position
    /// </summary>
    private void FixedUpdate()
    {
        int layerMask = 1 << 11;
        layerMask = ~layerMask;
        // ~layerMask undoes the earlier inversion, so the ray only hits layer 11.
        RaycastHit2D hit = Physics2D.Raycast(RayGun.transform.position, Vector2.up, Mathf.Infinity, ~layerMask);
        // hit.point stays at zero when nothing is hit. If either coordinate is exactly zero, the
        // slot does not move this step.
        if(hit.point.x != 0 && hit.point.y != 0)
        {
        Vector3 transform = body.transform.position;
        transform.y = hit.point.y;

        body.transform.position = transform;
        }
        
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Every entering collider is recorded, not just hearts, and TriggerHeart deactivates them
        // all.
        heartCollisions.Add(collision);
        HeartBeatV2Script validHeart = collision.GetComponent<HeartBeatV2Script>();
        if (validHeart != null)
        {
            if (!validHeart.isBlack)
            {
                OnHeartInRangeWhite?.Invoke();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        heartCollisions.Remove(collision);
        HeartBeatV2Script validHeart = collision.GetComponent<HeartBeatV2Script>();
        if (validHeart && validHeart.isLeft == false)
        {
            hidingV2Script.HidePrompt();
        }
        // A heart leaving without being tapped still plays a beat, so the heartbeat sound keeps
        // time.
        if(validHeart && !validHeart.HasBeat)
        {
            PlayBeat();
        }
        HeartBeatV2Script validHeart2 = collision.GetComponent<HeartBeatV2Script>();
        if (validHeart2 != null)
        {
            if (validHeart2.isBlack)
            {
                OnHeartOutOfRangeBlack?.Invoke();
            }
            else
            {
                OnHeartOutOfRangeWhite?.Invoke();
            }
        }
    }

    /// <summary>
    /// Does nothing unless settings.tapBeatMode is on. With halfBeat the clips alternate up, down,
    /// up; otherwise the single heartBeatClip plays.
    /// </summary>
    void PlayBeat()
    {
        if(!SingletonMB<HeartbeatMinigameSettings>.Instance.tapBeatMode)
        {
            return;
        }

        if (halfBeat)
        {
            if (leftBeat)
            {
                heartBeatPlayer.PlayAudio(heartBeatDownClip);
            }
            else
            {
                heartBeatPlayer.PlayAudio(heartBeatUpClip);
            }
            leftBeat = !leftBeat;
        }
        else
        {
            heartBeatPlayer.PlayAudio(heartBeatClip);
        }
    }

    /// <summary>
    /// Plays the beat on the static Instance. MissHitboxScript calls it when a black heart reaches
    /// the miss hitbox.
    /// </summary>
    public void PlayBlackHeartBeat(HeartBeatV2Script heartBeatV2Script)
    {
        Instance?.PlayBeat();
    }
}
