/*
 * Drives the singleton dialogue box. Show(IEnumerable<Message>) keeps an enumerator over the lines
 * and DisplayNext advances it. Show(Message) resolves each line's speaker, portrait, animations,
 * audio and event. Display localizes and colors the text and hands it to the TextAnimatorPlayer
 * typewriter. Interact input goes to ProgressDialogue, which first completes a line still being
 * typed and only then advances, hiding the box when the enumerator runs out. Finished dialogues
 * can be recorded in the current save as name/text snapshots.
 */
using RenveDor.SoundSystems;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Febucci.UI;
using RenveDor;
using RenveDor.Localization;
using Newtonsoft.Json;
using NoxLibrary;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary> A box which appears on screen showing a specific message. </summary>
public class TextBox : SingletonInputListener<TextBox>
{
    [Tooltip("How many seconds it takes for the text box to be fully visible (0 disables scale animation)")] [SerializeField]
    protected float transitionTime;

    /// <summary>
    /// Hide's delayed callback returns early if the box is back in view, so a Display within this
    /// window keeps the content active.
    /// </summary>
    [Tooltip("Time to wait for new Display call, before applying Hide Tween")] [FormerlySerializedAs("cdBeforeHiding")] [SerializeField]
    private float hideDelay = 0.025f;

    /// <summary>
    /// Hide copies this into CurrentInteractionBlockerDelay unless overrideBlockerDelay is
    /// non-zero.
    /// </summary>
    [Tooltip("Time after text box is done but interaction input is still blocked")] [SerializeField]
    private float interactionBlockerDelay = 1f;

    /// <summary>
    /// Holds a serializable, order-sensitive list of name/text snapshots with value equality: two
    /// dialogues are equal only when their messages match pairwise in the same order.
    /// </summary>
    [Serializable]
    public class Dialogue : IEnumerable<SimpleMessage>, IEquatable<Dialogue>
    {
        [JsonProperty]
        private List<SimpleMessage> messages;

        /// <summary>
        /// The sequence is copied into a new list, so later changes to the source do not affect
        /// this dialogue; a null source throws.
        /// </summary>
        public Dialogue(IEnumerable<SimpleMessage> messages) => this.messages = new List<SimpleMessage>(messages ?? throw new ArgumentNullException(nameof(messages)));

        /// <summary>
        /// A null sequence already throws inside Select, before the other constructor's null check
        /// runs.
        /// </summary>
        public Dialogue(IEnumerable<Message> messages) : this(messages.Select(m => new SimpleMessage(m))) { }

        /// <summary>
        /// Message hashes are added in order, so reordered messages usually hash differently; null
        /// entries add a null value.
        /// </summary>
        public override int GetHashCode()
        {
            var hash = new System.HashCode();

            foreach (var m in messages)
                hash.Add(m?.GetHashCode());
            
            return hash.ToHashCode();
        }

        public IEnumerator<SimpleMessage> GetEnumerator() => messages.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => messages.GetEnumerator();
        
        public override bool Equals(object obj) => this.Equals(obj as Dialogue);

        public bool Equals(Dialogue other) => other != null && messages.SequenceEqual(other.messages);

        /// <summary>
        /// EqualityComparer handles nulls: two null dialogues compare equal, and one null side
        /// compares unequal.
        /// </summary>
        public static bool operator ==(Dialogue left, Dialogue right) => EqualityComparer<Dialogue>.Default.Equals(left, right);

        public static bool operator !=(Dialogue left, Dialogue right) => !(left == right);
    }

    /// <summary>
    /// Snapshots a message as plain strings, so a saved dialogue keeps no reference to scene
    /// objects.
    /// </summary>
    [Serializable]
    public class SimpleMessage : IEquatable<SimpleMessage>
    {
        [JsonProperty]
        private string speaker;

        [JsonProperty]
        private string text;
        
        [JsonIgnore]
        public string Speaker => speaker;

        [JsonIgnore]
        public string Text => text;
        
        [JsonConstructor]
        public SimpleMessage(string speaker, string text)
        {
            this.speaker = speaker;
            this.text    = text;
        }

        /// <summary>
        /// The name is nameOverride when it is non-empty, otherwise the speaker GameObject's name,
        /// otherwise null. A null message yields a null name and null text.
        /// </summary>
        public SimpleMessage(Message message) : this(!string.IsNullOrEmpty(message?.nameOverride) ? message.nameOverride : message?.speaker ? message.speaker.name : null, message?.text) { }

        public override int GetHashCode() => HashCode.Combine(Speaker, Text);

        public override bool Equals(object obj) => this.Equals(obj as SimpleMessage);

        public bool Equals(SimpleMessage other) => other != null && Speaker == other.Speaker && Text == other.Text;

        public static bool operator ==(SimpleMessage left, SimpleMessage right) => EqualityComparer<SimpleMessage>.Default.Equals(left, right);

        public static bool operator !=(SimpleMessage left, SimpleMessage right) => !(left == right);
    }

    [Serializable]
    public class Message
    {
        public Sprite Portrait => speaker ? speaker.GetPortrait : null;

        [SerializeField]
        public AdventureInteractable speaker;

        [SerializeField]
        [Tooltip (("If set, displays this instead of speaker GO's name"))]
        public string nameOverride;

        [SerializeField]
        public AudioSource playAudio;

        [TextArea]
        public string text;

        [FormerlySerializedAs("animation")]
        [SerializeField]
        public string playOnceAnimation = "Default_Talk";

        [SerializeField]
        public string returnAnimation = "Default_Idle";

        [SerializeField]
        public UnityEvent onPlayEvent;

        /// <summary>
        /// Unlike the SimpleMessage constructor, this requires speaker to be set whenever
        /// nameOverride is empty.
        /// </summary>
        public string getName()
        {
            if (nameOverride != null && nameOverride != "")
                return nameOverride;
            return speaker.name;
        }
        public override int GetHashCode() => HashCode.Combine(speaker ? speaker.name : null, text);

        /// <summary>
        /// Each size band is false for null text, and the last band is open-ended above 190
        /// characters.
        /// </summary>
        protected bool TextWithinNoneSize => text != null && Mathn.Within(text.Length, 100, 129);
        protected bool TextWithinInfoSize => text != null && Mathn.Within(text.Length, 130, 159);
        protected bool TextWithinWarningSize => text != null && Mathn.Within(text.Length, 160, 189);
        protected bool TextWithinErrorSize => text != null && text.Length > 190;
    }

    [SerializeField] 
    protected GameObject content;
    [SerializeField]
    protected Animator textBoxAnimator;
    [SerializeField]
    protected TextMeshProUGUI messageTMP;
    [SerializeField]
    protected Image portrait;
    [SerializeField]
    protected Image arrow;
    [SerializeField]
    protected GameObject continueButton;
    [SerializeField]
    protected GameObject arrowKeyInstruction;
    [SerializeField]
    protected TextAnimatorPlayer textAnimatorPlayer;

    [SerializeField]
    protected FauxVO fauxVO;

    [SerializeField] 
    protected MixedAudioClip textBoxSkipWriting;

    [SerializeField]
    protected MixedAudioClip textBoxAppearsClip;

    [SerializeField]
    protected MixedAudioClip textBoxShowNextClip;

    [SerializeField]
    protected MixedAudioClip textBoxCloseClip;
    
    /// <summary>
    /// This is the full line sequence kept until the dialogue ends so that DisplayNext can record
    /// it once in the save.
    /// </summary>
    private static IEnumerable<Message> currentDialogue;
    protected IEnumerator<Message> dialogueElements;

    public GameObject Content => content;

    /// <summary>
    /// This is the last line passed to Show(Message), which RelocalizeCurrent shows again after a
    /// language change.
    /// </summary>
    protected static Message currentMessage;
    public bool IsWriting { get; protected set; }
    public override int Priority => TextBoxPriority;
    public int TextBoxPriority { get => textBoxPriority; set => textBoxPriority = value; }
    
    /// <summary>
    /// If true, text box is "open" (visible on scene)
    /// </summary>
    public bool IsInView { get; protected set; }

    public float CurrentInteractionBlockerDelay { get; protected set; }

    /// <summary>
    /// Input is consumed by default only while the box is open and BlockPlayerInput is set.
    /// </summary>
    public override bool DefaultInputConsumption => BlockPlayerInput && IsInView;

    public const float DEFAULT_Y_OUTSIDE = -138;

    private bool FirstShow = false;

    /// <summary>
    /// This is raised on every Display call with the raw, unlocalized name and message.
    /// </summary>
    public static Action<string, string> OnDialogueBegun;
    public static Action OnDialogueClosed;

    public static bool AutoSkipTypewriter { get; set; }

    public static bool AutoSkipDialogues { get; set; }

    public Animator TextBoxAnimator => textBoxAnimator;

    /// <summary>
    /// Cancel input is claimed only when the priority is raised above this default of 10000.
    /// </summary>
    private int textBoxPriority = 10000;
    
    public virtual bool BlockPlayerInput { get; set; } = true;

    public bool allowPrompts = true;

    /// <summary>
    /// Only the started phase advances the dialogue. Otherwise the input is reported as handled
    /// while the blocker countdown after Hide is still positive.
    /// </summary>
    public override bool OnInteractInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx)
    {
        if (IsInView && ctx.started)
        {
            ProgressDialogue();
            return true;
        }

        return CurrentInteractionBlockerDelay > 0;
    }

    public override bool OnCancelInput(UnityEngine.InputSystem.InputAction.CallbackContext ctx) => 10000 < TextBoxPriority;

    public event Action OnFinishedWriting;

    protected override void Awake()
    {
        base.Awake();

        // This forces the CanvasGroup fully visible at startup, whatever alpha it was saved with.
        if (GetComponent<CanvasGroup>())
            GetComponent<CanvasGroup>().alpha = 1;

        BlockPlayerInput = true;

        if (!textAnimatorPlayer)
        {
            // The assignment inside the condition caches the child TextAnimatorPlayer; without
            // one, the box cannot work, so Awake throws.
            if (!(textAnimatorPlayer = GetComponentInChildren<TextAnimatorPlayer>()))
            {
                throw new NullReferenceException($"TextBox has no TextAnimatorPlayer on any of its children");
            }
        }

        textAnimatorPlayer.onCharacterVisible.AddListener(OnCharacterVisible);

        // Clearing IsWriting on onTextShowed is what lets the next ProgressDialogue call advance
        // instead of skipping the typewriter.
        textAnimatorPlayer.onTextShowed.AddListener(() =>
        {
            IsWriting = false;
        });
        textAnimatorPlayer.onTextShowed.AddListener(() => OnFinishedWriting?.Invoke());
        
        OnFinishedWriting += ShowArrow;
        OnFinishedWriting += SetContinueSFX;

    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The most recently enabled box becomes the singleton, and OnDisable clears it only if
        // this box still holds it.
        if (Instance != this)
            Instance = this;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (Instance == this)
            Instance = null;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // This removes the language subscription in case the box is destroyed while it is still
        // open.
        LocalizationManager.LANGUAGE_CHANGED_EVENT -= RelocalizeCurrent;
    }

    /// <summary>
    /// The countdown runs on unscaled time so that pausing does not freeze it, and negative values
    /// mean no blocking.
    /// </summary>
    private void Update() => CurrentInteractionBlockerDelay -= Time.unscaledDeltaTime;

    private bool canPlayScrollSFX = true;
    /// <summary>
    /// Runs for each revealed character and plays the faux voice briefly, stopping it after 0.05 s
    /// through the shared fauxCoroutine.
    /// </summary>
    protected virtual void OnCharacterVisible(char c)
    {
        // This unbraced check guards only the faux voice block: the voice plays only once the
        // box's X scale is above 0.1.
        if(transform.localScale.x > .1f)
        if (fauxVO ||
            (fauxVO = FauxVO.FindInScene()))
        {
            fauxVO.Play();
            EasyCoroutine.StartNew(ref fauxCoroutine, new WaitForSeconds(0.05f), fauxVO.Stop);
        }

        if (canPlayScrollSFX)
        {
            canPlayScrollSFX = false;
            this.InvokeDelayedUnscaled(.725F, () => canPlayScrollSFX = true);
        }
    }

    /// <summary>
    /// Called for every line. The appear sound and the language subscription happen only when the
    /// box was closed, which pairs with the removal in Hide.
    /// </summary>
    public virtual void Display(string name, string message, Sprite portrait, bool CallPromptDisable = true)
    {
        OnDialogueBegun?.Invoke(name,message);
        if (!IsInView)
        {
            if(!PausedTag.Instance)
                textBoxAppearsClip?.PlayOneShot(transform);
            
            canPlayScrollSFX = true;
        }

        content.SetActive(true);
        
        if (FirstShow)
        {
            FirstShow = false;
        }

        if (!IsInView)
        {
            LocalizationManager.LANGUAGE_CHANGED_EVENT += RelocalizeCurrent;
            IsInView = true;
            ShowUpTween();
        }

        // The name becomes a bold tag colored from NameColorDataScript, for example
        // <b><color=#hex>LocalizedName: </color></b>, placed in front of the text.
        string speakerColor = "";

        if (!string.IsNullOrEmpty(name))
        {
            NameColorDataScript.Instance.TryGetHexColor(name, out var hexColor);
            speakerColor = $"<b><color=#{hexColor}>" + LocalizationManager.Get(name)+": </color></b>";
        }

        // Literal backslash-n sequences become real newlines before the localization lookup.
        string endResult = speakerColor + LocalizationManager.Get(message.Replace("\\n","\n"));
        textAnimatorPlayer.ShowText(endResult);
        IsWriting = true;
        HideArrow();

        // A null portrait keeps the previous sprite rather than clearing it.
        if (portrait != null)
            this.portrait.sprite = portrait;

        if (AutoSkipTypewriter)
        {
            SkipTypewriter();
        }
    }

    /// <summary>
    /// This does nothing when no instance is registered, and the skip sound is muted while paused.
    /// </summary>
    public static void SkipTypewriter()
    {
        if (Instance)
        {
            Instance.textAnimatorPlayer.SkipTypewriter();

            if(!PausedTag.Instance)
                Instance.textBoxSkipWriting?.PlayOneShot(Instance.transform);
        }
    }

    public virtual void Hide()
    {
        // The early return keeps OnDialogueClosed and the blocker setup from running twice for one
        // close.
        if(!IsInView) return;
        
        OnDialogueClosed?.Invoke();
        LocalizationManager.LANGUAGE_CHANGED_EVENT -= RelocalizeCurrent;
        IsInView = false;

        if (GameManager.Instance &&
            GameManager.Instance.Oswald)
            GameManager.Instance.Oswald.ResetStumbleState();

        HideTween();

        // A non-zero override is used for this one close and then reset to zero once it has
        // elapsed.
        if (overrideBlockerDelay != 0)
        {
            CurrentInteractionBlockerDelay = overrideBlockerDelay;
            this.InvokeDelayedUnscaled(overrideBlockerDelay, () => overrideBlockerDelay = 0);
        }
        else
        {
            CurrentInteractionBlockerDelay = interactionBlockerDelay;
        }
        
        // Content is deactivated only if no Display reopened the box within hideDelay.
        this.InvokeDelayedUnscaled(hideDelay, () =>
        {
            if (IsInView) return;
            
            IsWriting = false;

            if(!PausedTag.Instance)
                textBoxCloseClip?.PlayOneShot(transform);
            
            content.SetActive(false);
        });
    }

    [HideInInspector]
    public float overrideBlockerDelay;

    /// <summary>
    /// Shows the enumerator's current element again without advancing it.
    /// </summary>
    public void DisplayCurrent()
    {
        if (dialogueElements != null)
        {
            Show(dialogueElements.Current);
        }
    }

    /// <summary>
    /// Because this replays Show, it also reruns the line's animation, audio, onPlayEvent and
    /// auto-skip.
    /// </summary>
    private void RelocalizeCurrent()
    {
        if (currentMessage != null)
        {
            Show(currentMessage);
        }
    }

    /// <summary>
    /// The first press while text is typing reveals it all; the next press advances, or closes the
    /// box after the last line. The next-line sound plays in both cases.
    /// </summary>
    public void ProgressDialogue()
    {
        if (IsWriting)
        {
            SkipTypewriter();
            return;
        }

        if (!DisplayNext())
        {
            Hide();
            
            if(!PausedTag.Instance)
                textBoxShowNextClip?.PlayOneShot(transform);
        }
        else
        {
            if(!PausedTag.Instance)
                textBoxShowNextClip?.PlayOneShot(transform);
        }
    }

    public virtual bool DisplayNext()
    {
        // A null enumerator counts as the end of the dialogue.
        if (dialogueElements?.MoveNext() ?? false)
        {
            Show(dialogueElements.Current);
            return true;
        }
        else if (currentDialogue != null && (!CinematicsController.Instance || CinematicsController.Instance.DisableSkip))
        {
            // The finished dialogue is added to the save's day log only when a save exists.
            // currentDialogue is then cleared so it is not recorded twice.
            if (GameSave.TryGetCurrent(out _))
                GameSave.Current.AddDayDialogue(new Dialogue(currentDialogue));
            currentDialogue = null;
        }

        return false;
    }

    /// <summary>
    /// Takes an int, so only whole alpha values such as 0 or 1 can be set.
    /// </summary>
    public void setAplphaValue(int val)
    {
        if(GetComponent<CanvasGroup>() != null)
            GetComponent<CanvasGroup>().alpha = val;
    }

    /// <summary>
    /// A null line is ignored. The instance must exist. Lines whose speaker has an IDialogueSpeaker
    /// take their name, portrait and animation target from it, and may delegate to another Speaker.
    /// </summary>
    public static void Show(Message dialogueElement, bool allowAutoSkip = true, bool hasChoice = true)
    {
        if (dialogueElement != null)
        {
            currentMessage = dialogueElement;
            
            if (dialogueElement.speaker &&
                dialogueElement.speaker.TryGetComponent(out IDialogueSpeaker speaker))
            {
                // Turning toward Oswald dereferences GameManager.Instance directly, so it must
                // exist here.
                if (speaker is NPCSpeaker npcSpeaker && npcSpeaker.FaceToOswaldOnSpeaking)
                {
                    if (GameManager.Instance.Oswald)
                        dialogueElement.speaker.GetCustomAnimator.FaceTo(GameManager.Instance.Oswald.transform);
                }

                Instance.Display(speaker.Name, dialogueElement.text,
                    speaker.HasSpeaker ? speaker.Speaker.GetPortrait : dialogueElement.speaker.GetPortrait);
                // The animation runs on the delegated Speaker when one exists, with both animation
                // names passed through GetCorrectedAnimation.
                if (!string.IsNullOrEmpty(dialogueElement.playOnceAnimation))
                    (speaker.HasSpeaker ? speaker.Speaker : dialogueElement.speaker).PlayAnimationOnce(
                        speaker.GetCorrectedAnimation(dialogueElement.playOnceAnimation),
                        speaker.GetCorrectedAnimation(dialogueElement.returnAnimation));

                dialogueElement.onPlayEvent?.Invoke();

                if (dialogueElement.playAudio)
                {
                    dialogueElement.playAudio.Play();
                }

                // Auto-advance hides the box when DisplayNext finds no further line.
                if (AutoSkipDialogues && allowAutoSkip)
                {
                    Instance.InvokeDelayedUnscaled(0.1f, () =>
                    {
                        if (!Instance.DisplayNext())
                        {
                            Instance.Hide();
                        }
                    });
                }
            }
            else if (dialogueElement.speaker)
            {
                // Speakers without IDialogueSpeaker use getName and their own portrait. Here the
                // audio plays before onPlayEvent, the reverse of the branch above.
                Instance.Display(dialogueElement.getName(), dialogueElement.text, dialogueElement.speaker.GetPortrait);
                
                if (!string.IsNullOrEmpty(dialogueElement.playOnceAnimation))
                    dialogueElement.speaker.PlayAnimationOnce(dialogueElement.playOnceAnimation, dialogueElement.returnAnimation);

                if (dialogueElement.playAudio)
                {
                    dialogueElement.playAudio.Play();
                }
                
                dialogueElement.onPlayEvent?.Invoke();
                
                if (AutoSkipDialogues && allowAutoSkip)
                {
                    Instance.InvokeDelayedUnscaled(0.1f, () =>
                    {
                        if (!Instance.DisplayNext())
                        {
                            Instance.Hide();
                        }
                    });
                }
            }
            else
            {
                // A line with no speaker shows its text alone, with no animation, audio, event or
                // auto-skip.
                Instance.Display(null, dialogueElement.text, null);
                Log.Warning($"The following dialogue on scene {UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} has no speaker set: {dialogueElement.text}");
            }
        }
    }
    /// <summary>
    /// A null dialogue throws at GetEnumerator. For an empty one, ShowNext displays nothing and,
    /// when recorded, saves an empty Dialogue straight away.
    /// </summary>
    public static void Show(IEnumerable<Message> dialogue)
    {
        Instance.FirstShow = true;
        // The previous enumerator is disposed before being replaced, so an interrupted dialogue is
        // abandoned without being recorded.
        Instance.dialogueElements?.Dispose();
        Instance.dialogueElements = dialogue.GetEnumerator();

        // The sequence is kept for saving only when no CinematicsController exists or its
        // DisableSkip is set; DisplayNext rechecks the same condition.
        if (!CinematicsController.Instance || CinematicsController.Instance.DisableSkip)
            currentDialogue = dialogue;

        ShowNext();
    }
    public static bool ShowNext() => Instance.DisplayNext();

    /// <summary>
    /// The bool argument is not read; this only forwards to the instance Hide.
    /// </summary>
    public static void Hide(bool a) => Instance.Hide();

    protected EasyCoroutine fauxCoroutine;
    
    protected virtual void ShowUpTween()
    {
        textBoxAnimator.Play("DialogueBox");
    }

    protected virtual void HideTween()
    {
        textBoxAnimator.Play("DialogueOut");
        HideArrow();
    }

    private bool canPlayContinueSFX;
    public void SetContinueSFX()
    {
        canPlayContinueSFX = true;
    }

    /// <summary>
    /// The continue indicator is the continueButton object, not the arrow Image.
    /// </summary>
    public virtual void ShowArrow()
    {
        continueButton.SetActive(true);
    }

    public virtual void HideArrow()
    {
        continueButton.SetActive(false);
    }
    
    /// <summary>
    /// This stays true during hideDelay after Hide, whereas IsInView turns false immediately.
    /// </summary>
    public bool IsDialogueActive()
    {
        return content.gameObject.activeSelf;
    }
}
