/*
 * Moves a chasing NPC along a NavMeshAgent and drives the music, footsteps and voice lines that
 * depend on where it is relative to Oswald. MoveTowardsPosition sets the destination, and a failed
 * destination snaps the agent back onto the mesh. FixedUpdate rewrites velocity, and Update picks
 * the moving or stop animation from whether a path exists. Outside chasing mode, Update also asks
 * the BonnieController singleton each frame whether the rooms match, and switches music and
 * footstep sets on the answer. CaughtOswald ends pursuit and raises a static event, and finished
 * animations report their paired actions to BonnieController.
 */
using ZALRIVAN.AI;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.Rendering;

public class SpringBonnie : AnimatronicNPC
{
    public static string CurrentRoom;

    /// <summary>
    /// Chance, in percent, that PlayVO's roll lets a nearby voice line play; 50 compares a 0–1
    /// random value against 0.5.
    /// </summary>
    [SerializeField, Range(0,100)] private float voFrequencyPercentage = 50;

    [SerializeField] private float chaseSpeed;
    [SerializeField, Tooltip("How near Bonnie has to get to catch Oswald.")] private float maxDistance = 0.5f;
    [SerializeField] private float searchSpeed;
    [SerializeField] private float patrolSpeed;

    [SerializeField] private string animIdle;
    [SerializeField] private string animChase;
    [SerializeField] private string animSuspicious;
    [SerializeField] private string animPatrol;
    [SerializeField] private string animSearch;
    [SerializeField] private string animAlerted;
    [SerializeField] private string animGrabOswald;
    [SerializeField] private string animGrabLook;
    [SerializeField] private string animGrabSlamWall;
    [SerializeField] private string animOpenDoorKnobHorizontal;
    [SerializeField] private string animOpenDoorKnobVertical;
    [SerializeField] private string animOpenDoorKnobSouth;
    [SerializeField] private string animOpenDoorDoubleVertical;
    [SerializeField] private string animTyingChild;
    [SerializeField] private string animStompNoiseMaker;
    [SerializeField] private string animSwingNoiseMaker;
    [SerializeField] private SerializableDictionary<string, ZALRIVAN.AI.AIActions[]> m_pairedActions;
    /// <summary>
    /// Static, so subscribers hear a catch from any instance. It is raised only after the NPC has
    /// stopped and disabled itself.
    /// </summary>
    public static event Action OnOswaldCaught;

    // sound
    public MixedAudioPlayer passiveIdleSFX;
    public MixedAudioPlayer passiveMoveSFX;
    public MixedAudioPlayer passiveChaseSFX;
    public MixedAudioPlayer wheezingSFX;
    public MixedAudioPlayer grabOswaldFoleySFX;
    public MixedAudioPlayer bonnieGrabsOswaldStinger;
    public AudioClipRandomizer laughSFX;
    public AudioClipRandomizer laughtMuffledSFX;
    public AudioClipRandomizer screamSFX;
    public AudioClipRandomizer screamMuffledSFX;

    public AudioClipRandomizer searchSFX;

    public AutoTimingEvent climbSFXtiming;

    public AudioClipRandomizer unlockSFX;
    [SerializeField] BonnieSoundEventIdentifier[] unlockDoorSFXCollection;
    /// <summary>
    /// Built in Start from unlockDoorSFXCollection, mapping each identifier to its event; it is
    /// null until Start runs, and shut-door events are filled the same way.
    /// </summary>
    public Dictionary<string, BonnieSoundEvent> LUT_UnlockDoorSFX;

    public AudioClipRandomizer shutDoorSFX;
    [SerializeField] BonnieSoundEventIdentifier[] shutDoorSFXCollection;
    public Dictionary<string, BonnieSoundEvent> LUT_ShutDoorSFX;

    public AudioClipRandomizer bonnieCaughtOswaldVO;
    public AudioClipRandomizer bonnieNearOswaldVO;
    public AudioClipRandomizer bonnieNearOswaldMuffledVO;

    public MixedAudioPlayer scaryTone;

    public FootstepNPC sameRoomFootsteps;
    public FootstepNPC generatorOffSameRoomFootsteps;
    public FootstepNPC otherRoomFootsteps;

    public MixedAudioPlayer luredMusic;
    public MixedAudioPlayer sameRoomMusic;

    public MixedAudioPlayer screamSFXMixedAudio;

   

    public AnimatronicDoorInteraction doorInteraction;

    public enum SpringBonnieMode
    {
        Patrol,
        Luring,
        Chasing,
        Retreat
    }

    public enum SpringBonnieState
    {
        Idle,
        Chasing,
        Searching,
    }

    /// <summary>
    /// Lets inspector-wired sounds be fired by identifier; Invoke does nothing when the event is
    /// null.
    /// </summary>
    [Serializable]
    public class BonnieSoundEvent
    {
        [SerializeField] UnityEvent OnEvent;

        public void Invoke()
        {
            OnEvent?.Invoke();
        }
    }

    [Serializable]
    public struct BonnieSoundEventIdentifier
    {
        public string Identifier;
        public BonnieSoundEvent Event;
    }

    public SpringBonnieMode aiMode;
    SpringBonnieState aiState;
    private Vector3 searchPosition;

    private Collider m_collider;

    /// <summary>
    /// Set by PlayVO once an in-range attempt is made and cleared only through hasPlayedVO(false).
    /// While it is set, PlayVO plays nothing.
    /// </summary>
    private bool isVoPlaying;
    /// <summary>
    /// Remembers the last same-room result, so the music fade happens only on the frame Oswald
    /// leaves the room.
    /// </summary>
    private bool isOswaldInTheSameRoom;
    private AudioSource scaryMusicSrc;

    public override string StopAnimName { get => animStop; set => animStop = value; }
    public override string MoveAnimName { get => animMoving; set => animMoving = value; }

    public float ChaseSpeed => chaseSpeed;
    public float MaxDistance => maxDistance;
    public float SearchSpeed => searchSpeed;
    public float PatrolSpeed => patrolSpeed;
    public string IdleAnimName => animIdle;
    public string SuspiciousAnimName => animSuspicious;
    public string AlertedAnimName => animAlerted;
    public string ChaseAnimName => animChase;
    public string PatrolAnimName => animPatrol;
    public string SearchAnimName => animSearch;
    public string GrabAnimName => animGrabOswald;
    public string GrabLookAnimName => animGrabLook;
    public string GrabSlamAnimName => animGrabSlamWall;
    public string TyingChildAnimName => animTyingChild;
    public string StompNoiseMakerAnimName => animStompNoiseMaker;
    public string SwingNoiseMakerAnimName => animSwingNoiseMaker;
    public string AnimOpenDoorKnobHorizontal => animOpenDoorKnobHorizontal;
    public string AnimOpenDoorKnobVertical => animOpenDoorKnobVertical;
    public string AnimOpenDoorKnobSouth => animOpenDoorKnobSouth;
    public string AnimOpenDoorDoubleVertical => animOpenDoorDoubleVertical;
    public Collider GetCollider => m_collider == null ? m_collider = GetComponent<Collider>() : m_collider;

    public bool IsVOPlaying => isVoPlaying;
    public float VOFrequencyPercentage => voFrequencyPercentage;

    public string currentRoom => CurrentRoom;
    public void StopNavMesh()
    {
        navigationAgent.enabled = false;
    }

    public void CaughtOswald()
    {
        // When the save records the "OswaldTag" interaction, the catch is refused. The sprite
        // renderer under the GameManager's SpringBonnie is shown again and nothing else changes.
        if (GameSave.Current.InteractedObjects.Contains("OswaldTag"))
        {
            SingletonMB<GameManager>.Instance.SpringBonnie.GetComponentInChildren<SpriteRenderer>().enabled=true;
            Debug.LogError("Don't Caught");
            return;
        }
        // Movement and the agent are stopped and this component is disabled, so Update and
        // FixedUpdate no longer run, before listeners are told of the catch.
        Stop();
        StopNavMesh();
        SafeSetAction(animStop);
        enabled = false;
        OnOswaldCaught?.Invoke();
    }

    public void OnAnimationEnd(string anim)
    {
        if (m_pairedActions == null || m_pairedActions.Count < 1)
            return;
        if (m_pairedActions.TryGetValue(anim, out ZALRIVAN.AI.AIActions[] actions))
        {
            SingletonMB<BonnieController>.Instance?.BonnieActionEnded(actions);
        }
    }

    protected override void Start()
    {
        base.Start();
        navigationAgent.autoTraverseOffMeshLink = false;
        LUT_UnlockDoorSFX = new();
        // A null array leaves the dictionary empty. Identifiers must be unique and non-null,
        // because Dictionary.Add throws on a repeated or null key.
        if (unlockDoorSFXCollection != null)
        {
            foreach (BonnieSoundEventIdentifier i in unlockDoorSFXCollection)
            {
                LUT_UnlockDoorSFX.Add(i.Identifier, i.Event);
            }

        }

        LUT_ShutDoorSFX = new();
        if (shutDoorSFXCollection != null)
        {
            foreach (BonnieSoundEventIdentifier i in shutDoorSFXCollection)
            {
                LUT_ShutDoorSFX.Add(i.Identifier, i.Event);
            }

        }
    }
    public override void MoveTowardsPosition(Vector3 targetPos)
    {
        TargetPosition = targetPos;
        if (!navigationAgent.enabled)
        {
            navigationAgent.enabled = true;
        }
        if (navigationAgent.isActiveAndEnabled)
        {
            // When SetDestination fails, the agent is warped to the nearest NavMesh point within 2
            // units of where it stands, in any area. The destination is not requested again in
            // this call.
            if (!navigationAgent.SetDestination(targetPos))
            {
                if (NavMesh.SamplePosition(navigationAgent.transform.position, out NavMeshHit hit, 2.0f, NavMesh.AllAreas))
                {
                    navigationAgent.Warp(hit.position);
                }
            }
        }
    }
    protected override void FixedUpdate()
    {
        if (navigationAgent.isActiveAndEnabled && IsMoving)
        {
            navigationAgent.velocity = new Vector3(navigationAgent.desiredVelocity.x * SPEED_SCALE_X, navigationAgent.desiredVelocity.y, navigationAgent.desiredVelocity.z);     
        }
    }
    /// <summary>
    /// Unlike the other NPC, this reads and writes the agent's own speed, so assigning it changes
    /// how fast the agent travels.
    /// </summary>
    public override float MoveSpeed { get => navigationAgent.speed; set => navigationAgent.speed = value; }
    public override Vector3 Velocity { get => !navigationAgent ? new Vector3() : navigationAgent.velocity; set { } }
    public override bool IsMoving => navigationAgent.hasPath;
 
    void Update()
    {

        if (navigationAgent.isOnNavMesh)
        {
            if (IsMoving)
            {
                if(!soundTesting.Run())
                {
                    soundTesting.Reset();
                    SingletonMB<DirectionalAudioSystem>.Instance.TEST_SpawnAudioOneshot(Position);
                }
                SafeSetAction(animMoving);
                if (navigationAgent.velocity.x != 0)
                    SetFacingDirection(new AbsoluteDirection(navigationAgent.velocity.x, 0, AbsoluteDirectionType.Any));
            }
            else
            {
                GetCustomAnimator.Speed = 1f;
                soundTesting.Reset();
                SafeSetAction(animStop);
            }
        }
        // Music and footsteps are updated only outside chasing mode; during a chase they keep
        // whatever state they last had.
        if (!SingletonMB<BonnieController>.Instance.IsChasingMode)
        {
            SameRoomPlayMusic();
        }
    }

    /// <summary>
    /// Same sampling as the other NPC: up to samples tries at area mask 1 within 1 unit, falling
    /// back to the current Position and false.
    /// </summary>
    public bool TryGetRandomPosition(Vector3 center, float range, out Vector3 result, float samples = 30f)
    {
        for (int i = 0; i < samples; i++)
        {
            Vector3 randomPoint = center + UnityEngine.Random.insideUnitSphere * range;
            if (NavMesh.SamplePosition(randomPoint, out NavMeshHit hit, 1.0f, 1))
            {
                result = hit.position;
                return true;
            }
        }
        result = Position;
        return false;
    }


    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(Position, 0.05f);
    }

    /// <summary>
    /// Sets isVoPlaying and returns the new value; passing false lets PlayVO play again.
    /// </summary>
    public bool hasPlayedVO(bool val)
    {
        return isVoPlaying = val;
    }

    private bool scatter = true;
    private LazyMagic.LazyClasses.Timer busySearchingTimer = new(2f, 1f, false);
    LazyMagic.LazyClasses.Timer soundTesting = new(2f, 1f, false);

    bool canPlayVO = true;
    public void PlayVO(float _distance, float _distancetoTrigger)
    {

        if (!canPlayVO)
            return;

        // The cooldown starts before the distance check, so even an out-of-range call blocks
        // further calls for a second.
        StartCoroutine(VOCooldown());

        if (_distance <= _distancetoTrigger && !IsVOPlaying)
        {
            // Random.value lies in [0, 1], so at 50 a roll of 0.42 passes (0.42 <= 0.5) and a roll
            // of 0.61 does not.
            bool canPlay = UnityEngine.Random.value <= (VOFrequencyPercentage / 100);
            Debug.LogWarning("VO Can Play? : " + canPlay);
            if (canPlay &&
                !SingletonMB<LocationManager>.Instance.CurrentRoomName.Contains("Ballpit Future"))
            {
                bonnieNearOswaldVO?.PlayDelayed();
            }
            // Set whether or not the roll and the room check let the line play, so a failed roll
            // still blocks further attempts until hasPlayedVO(false) is called.
            isVoPlaying = true;
        }


    }

    private void SameRoomPlayMusic()
    {
        // While the rooms match, the loop is requested again every frame. Leaving triggers a
        // single fade, because the flag is cleared at that moment.
        if (SingletonMB<BonnieController>.Instance.MatchingRoom)
        {
            isOswaldInTheSameRoom = true;
            PlayWrathMusic();
        }
        else if (isOswaldInTheSameRoom && !SingletonMB<BonnieController>.Instance.MatchingRoom)
        {
            isOswaldInTheSameRoom = false;
            FadeScaryMusic();
        }

        UpdateFootsteps(isOswaldInTheSameRoom);
    }

    private void UpdateFootsteps(bool _sameRoom)
    {
        if (_sameRoom)
        {
            // With a GeneratorSystem present and inactive, only the generator-off set is enabled,
            // and the other two sets keep their previous state. A missing GeneratorSystem is
            // treated like an active one.
            if (SingletonMB<GeneratorSystem>.Instance && !SingletonMB<GeneratorSystem>.Instance.m_IsActive)
            {
                generatorOffSameRoomFootsteps.FootstepsCanPlay(true);
            }
            else
            {
                sameRoomFootsteps.FootstepsCanPlay(true);
                otherRoomFootsteps.FootstepsCanPlay(false);
                generatorOffSameRoomFootsteps.FootstepsCanPlay(false);

            }
        }
        else
        {
            sameRoomFootsteps.FootstepsCanPlay(false);
            otherRoomFootsteps.FootstepsCanPlay(true);
            generatorOffSameRoomFootsteps.FootstepsCanPlay(false);
        }
    }

    private void FadeScaryMusic()
    {
        sameRoomMusic.SlowDestroyActiveSoundFadeProperties();
    }

    private void PlayWrathMusic()
    {
        sameRoomMusic.PlayLoop();
    }

    /// <summary>
    /// The log always names the normal randomizer, even when the muffled one played.
    /// </summary>
    public void Randomizer_PlayVO(AudioClipRandomizer normalVO, AudioClipRandomizer muffledVO, bool isActiveInTheSameRoom)
    {
        if (isActiveInTheSameRoom)
        {
            normalVO.Play();
        }
        else
        {
            muffledVO.Play();
        }
        Debug.Log("[SpringBonnie] Play Randomizer VO: " + normalVO.gameObject.name);
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so a zero time scale keeps PlayVO closed.
    /// </summary>
    private IEnumerator VOCooldown()
    {
        canPlayVO = false;
        yield return new WaitForSeconds(1f);
        canPlayVO = true;
    }
}
