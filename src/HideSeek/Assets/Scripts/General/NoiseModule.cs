/*
 * Turns interactions with a scene object into noise for NoiseSystem and into audio. The Emit
 * methods resolve an amount, either the serialized noiseValue or a per-type value from
 * NoiseLevelByType that depends on whether the room is lit, and pass it to AddNoise. During a
 * chase, AddNoise plays the activation sound instead of adding noise. A persistent module
 * registers as NoiseSystem.PersistentNoise and takes its AdventureInteractable out of use until
 * StopPersistentNoise restores it. Lure modules follow the generator through GeneratorSystem
 * events and, when breakable, are disabled and reskinned once their identifier is absent from the
 * save's available noise-maker list.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

/// <summary>
/// Names of the environment sounds used for a module's activation, loop and deactivation, with an
/// optional mix override.
/// </summary>
[System.Serializable]
public struct PersistentNoiseAudio
{
    public enum Mode
    {
        Activation,
        Loop,
        Deactivation,
        StopAll
    }

    public Mode DefaultMode;
    public AudioMix MixOverride;
    
    public string OnNoiseActivation;
    public string OnNoiseLoop;
    public string OnNoiseDeactivation;

    public bool IsEmpty => OnNoiseActivation == string.Empty && OnNoiseLoop == string.Empty && OnNoiseDeactivation == string.Empty;
    /// <summary>
    /// A value with all three sound names empty, Activation mode and no mix override.
    /// </summary>
    public static PersistentNoiseAudio Empty => new PersistentNoiseAudio { MixOverride = null, DefaultMode = Mode.Activation, OnNoiseActivation = string.Empty, OnNoiseDeactivation = string.Empty, OnNoiseLoop = string.Empty };
}

public class NoiseModule : MonoBehaviour
{
    [SerializeField] private string identifier;
    [SerializeField] AdventureInteractable attachedTo;
    [SerializeField] NoiseType noiseType;
    [SerializeField, Tooltip("Tick if noise maker is unaffected by the generator.")] bool isGeneratorUnaffected;
    [SerializeField] private Sprite brokenNoiseMakerSprite;
    [SerializeField, Tooltip("Game Objects that need to be disabled if broken")] private GameObject[] brokenNoiseMakerAttachments;
    [SerializeField] private bool isNoiseMakerBreakSwing;
    [SerializeField] float noiseValue;
    [SerializeField] bool useModuleAsPosition;
    [SerializeField] bool isPersistent;
    [SerializeField] bool isRise;
    [SerializeField] bool isOneShot;
    [SerializeField] PersistentNoiseAudio noiseAudioInfo;
    
    VFXPlayer vfxPlayer;
    
    bool showAudioInfo => isPersistent || isOneShot;
    bool IsTypeLure => noiseType == NoiseType.Lure;
    /// <summary>
    /// Only lures with a non-empty identifier can break.
    /// </summary>
    bool IsBreakable => IsTypeLure && !string.IsNullOrEmpty(identifier);
    bool IsTypeCustom => noiseType == NoiseType.Custom;
    bool IsTypeCustomMutable => noiseType == NoiseType.CustomMutable;
    
    public bool UseCustomPosition => useModuleAsPosition;
    public AdventureInteractable AttachedTo => attachedTo;
    public PersistentNoiseAudio NoiseAudioInfo => noiseAudioInfo;
    public bool IsNoiseMakerBreakSwing => isNoiseMakerBreakSwing;
    public string Identifier => identifier;

    void Start()
    {
        if(!attachedTo)
        {
            // Falls back to the parent's AdventureInteractable, so the module needs a parent when
            // none is assigned.
            attachedTo = transform.parent.GetComponent<AdventureInteractable>();
        }

        // Resumes a persistent noise that NoiseSystem reports as active for this interactable's
        // identifier. Passing false makes LocationManager get UpdateNoiseModule instead of a fresh
        // start.
        if (isPersistent && NoiseSystem.IsPersistentNoiseIsActive && AttachedTo.Identifier.Equals(NoiseSystem.PersistentNoiseIdentifier))
        {
            var startOnFrame = GetComponent<CA_StartOnFrame>();
            if(startOnFrame != null)
                startOnFrame.enabled = true;
            StartPersistentNoise(false);
        }

        if (AttachedTo)
        {
            if (AttachedTo.GetCustomAnimator is VFXPlayer vfx)
            {
                vfxPlayer = vfx;
            }

            // The OnEnable listeners react to later power changes; this applies a generator that
            // is already off at Start.
            if (IsTypeLure && !isGeneratorUnaffected && !GeneratorSystem.IsActive)
            {
                SetGeneratorDisabled();
            }
        }
        
        CheckBrokenNoiseMaker();
    }

    void Update()
    {
        if (isRise)
        {
            // Adds noise every frame in proportion to the frame time; see RiseNoise.
            RiseNoise(Time.deltaTime, noiseValue);
        }
    }

    void OnEnable()
    {
        // Subscribes under the same conditions OnDisable uses to unsubscribe, so the listeners
        // stay paired.
        if (noiseType == NoiseType.Lure && !isGeneratorUnaffected && SingletonMB<GeneratorSystem>.Instance)
        {
            SingletonMB<GeneratorSystem>.Instance.OnGeneratorPowered.AddListener(SetGeneratorEnabled);
            SingletonMB<GeneratorSystem>.Instance.OnGeneratorShutdown.AddListener(SetGeneratorDisabled);
        }
    }

    void OnDisable()
    {
        if (noiseType == NoiseType.Lure && !isGeneratorUnaffected && SingletonMB<GeneratorSystem>.Instance)
        {
            SingletonMB<GeneratorSystem>.Instance.OnGeneratorPowered.RemoveListener(SetGeneratorEnabled);
            SingletonMB<GeneratorSystem>.Instance.OnGeneratorShutdown.RemoveListener(SetGeneratorDisabled);
        }
    }

    protected void OnValidate()
    {
        if (!attachedTo)
        {
            attachedTo = transform.parent.GetComponent<AdventureInteractable>();
        }

        // In the editor, a second search covers an interactable on a sibling rather than on the
        // parent itself.
        if (!attachedTo)
        {
            attachedTo = transform.parent.GetComponentInChildren<AdventureInteractable>();
        }

        if (IsPersistent)
        {
            // Persistent and one-shot are exclusive, and persistent wins.
            isOneShot = false;
        }
    }

    public void StartPersistentNoise(bool InitialStart=true)
    {
        // Becomes the active persistent noise, disables the AdventureInteractable, keeps its
        // animator playing and clears its prompt from Oswald.
        NoiseSystem.PersistentNoise = this;
        if (AttachedTo)
        {
            AttachedTo.enabled = false;
            if (AttachedTo.GetCustomAnimator)
            {
                AttachedTo.GetCustomAnimator.IsPlaying = true;
            }
            if(AttachedTo.TryGetComponent<ManagedInteractable>(out var managedInteractable))
            {
                managedInteractable.InteractableOutOfRange();
            }
            // InitialStart picks the LocationManager call: DisablePersistantAudioAfter10Seconds
            // for a new start, UpdateNoiseModule for a resume from Start.
            if(InitialStart)
                SingletonMB<LocationManager>.Instance?.DisablePersistantAudioAfter10Seconds(this);
            else
            {
                SingletonMB<LocationManager>.Instance?.UpdateNoiseModule(this);
            }
        }
    }

    public void StopPersistentNoise()
    {
        NoiseSystem.PersistentNoise = null;
        if (AttachedTo)
        {
            AttachedTo.enabled = true;
            var CA = AttachedTo.GetCustomAnimator;
            if (CA is not null)
            {
                // Rewinds the animator to frame 0, redraws it and stops it; a VFXPlayer is also
                // told that its current action is over.
                CA.Frame = 0;
                CA.UpdateSprite();
                CA.IsPlaying = false;
                if (CA is VFXPlayer vfxPlayer)
                {
                    vfxPlayer.onAnyActionOver?.Invoke(vfxPlayer.Action);
                }
            }
        }
    }

    public void PlayOneShot()
    {
        // Picks a weighted random clip for the activation sound name and spawns it at the attached
        // interactable's position.
        SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, noiseAudioInfo.OnNoiseActivation, out var audioClip, PlayMode.SingleFromMultipleRandomByWeight);
        var spawnAudio = DirectionalAudioSystem.SpawnAudio(AttachedTo.Position, audioClip, false, noiseAudioInfo.MixOverride, false);
        if (AttachedTo.TryGetComponent<ManagedInteractable>(out var managedInteractable))
        {
            managedInteractable.InteractableOutOfRange();
        }
        if (vfxPlayer)
        {
            // When the spawned audio expires, the VFX is redrawn and reset to frame 0.
            spawnAudio.OnExpirationEvent += () =>
            {
                vfxPlayer.UpdateSprite();
                vfxPlayer.SetFrameAndStop(0);
            };
        }
    }
    
    public bool IsPersistent => isPersistent;

    public float GetNoiseValue(NoiseType type)
    {
        // Ignored types yield 0. Otherwise the table value is returned, with the second argument
        // true only when a LocationManager exists and the current room is unlit.
        if (SingletonSO<NoiseLevelByType>.Instance.CheckIfIgnoreNoise(type)) return 0f;
        
        return
            SingletonSO<NoiseLevelByType>.Instance.GetNoiseValue(type,
                SingletonMB<LocationManager>.Instance && !SingletonMB<LocationManager>.Instance.IsCurrentRoomLit());
    }
    
    public void AddNoise(NoiseType type)
    {
        AddNoise(GetNoiseValue(type));
    }
    
    public void AddNoise(float noiseLevel)
    {
        if (SingletonMB<NoiseSystem>.Instance)
        {
            // During a chase the sound plays instead of feeding the noise meter.
            if (SingletonMB<BonnieController>.Instance.IsChasingMode)
            {
                PlayOneShot();
            }
            else
            {
                SingletonMB<NoiseSystem>.Instance.AddNoise(noiseLevel, this, 0);
            }
        }
        
        if (isOneShot)
        {
            PlayOneShot();
        }

        // A breakable lure queues a break object on Bonnie only when the difficulty option is on
        // and its identifier is still available.
        if (IsBreakable && GameSave.Current.Difficulty_BreakableNoiseMakers && GameSave.Current.Difficulty_AvailableNoiseMakers.Contains(identifier))
        {
            SingletonMB<BonnieController>.Instance.NoiseMakerBreakObjects.Push(new NoiseMakerBreakObject(identifier, IsNoiseMakerBreakSwing, transform.position));
        }
    }
    
    public void EmitNoiseWithDelay(float delay_in_seconds)
    {
        if (SingletonMB<NoiseSystem>.Instance)
        {
            // Always uses the type lookup, even for Custom modules, and passes the delay through
            // to NoiseSystem.
            SingletonMB<NoiseSystem>.Instance.AddNoise(GetNoiseValue(noiseType), this, delay_in_seconds);
        }
    }

    public void EmitNoiseByInteraction() => AddNoise(NoiseType.Interaction);
    public void EmitNoiseByObjectTaken() => AddNoise(NoiseType.TakingAnObject);
    public void EmitNoiseByLure() => AddNoise(NoiseType.Lure);
    public void EmitNoiseByFailAction() => AddNoise(NoiseType.FailAction);
    
    public void EmitNoise()
    {
        // Custom modules use the raw noiseValue; every other type, CustomMutable included, goes
        // through the type lookup.
        if (IsTypeCustom)
        {
            AddNoise(noiseValue);
            return;
        }
        
        AddNoise(noiseType);
    }

    public void EmitNoiseMutable()
    {
        // Applies active noise reduction. For example, noiseValue 10 under a total reduction of
        // 0.25 adds 10 × 0.75 = 7.5.
        AddNoise((IsTypeCustomMutable || IsTypeCustom ? noiseValue : GetNoiseValue(noiseType)) * (1f - NoiseEffectors.ActiveNoiseReductionPercent));
    }
    
    public void RiseNoise(float delta, float value)
    {
        // The amount scales with frame time: value 6 over a 0.02 s frame adds 8.333333 × 6 × 0.02
        // ≈ 1.
        AddNoise(8.333333f * value * delta);
    }

    private void SetGeneratorEnabled()
    {
        // LateUpdate in ManagedInteractable hides the prompts while isGeneratorDisabled is set.
        if (AttachedTo.TryGetComponent<ManagedInteractable>(out var managedInteractable))
        {
            managedInteractable.isGeneratorDisabled = false;
        }
    }
    
    private void SetGeneratorDisabled()
    {
        if (AttachedTo.TryGetComponent<ManagedInteractable>(out var managedInteractable))
        {
            managedInteractable.isGeneratorDisabled = true;
        }
    }

    private void CheckBrokenNoiseMaker()
    {
        // Applies only to breakable lures whose identifier is missing from the save's available
        // noise makers.
        if (IsBreakable && !GameSave.Current.Difficulty_AvailableNoiseMakers.Contains(identifier))
        {
            if (AttachedTo && AttachedTo.TryGetComponent<ManagedInteractable>(out var managedInteractable))
            {
                managedInteractable.fullyDisableInteractable = true;
                if (managedInteractable.InteractableVisual.TryGetComponent<SpriteRenderer>(out var spriteRenderer))
                {
                    // Without a broken sprite assigned, the interactable is disabled but keeps its
                    // look and attachments.
                    if (brokenNoiseMakerSprite)
                    {
                        spriteRenderer.sprite = brokenNoiseMakerSprite;
                        
                        foreach (GameObject brokenNoiseMakerAttachment in brokenNoiseMakerAttachments)
                        {
                            brokenNoiseMakerAttachment.SetActive(false);
                        }

                        if (spriteRenderer.TryGetComponent<SpriteMask>(out var spriteMask))
                        {
                            spriteMask.sprite = brokenNoiseMakerSprite;
                        }

                        if (spriteRenderer.TryGetComponent<CustomAnimator>(out var customAnimator))
                        {
                            customAnimator.enabled = false;
                        }
                    }
                }
            }
        }
    }
    
    public IEnumerator DelayCheckBrokenNoiseMaker(float delaytoBreak)
    {
        // Waits before re-running the broken check, for callers that remove the identifier from
        // the save after a delay.
        yield return new WaitForSeconds(delaytoBreak);
        CheckBrokenNoiseMaker();
    }
}
