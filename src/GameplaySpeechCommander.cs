using ZALRIVAN;
using Logic.Speech;
using UnityEngine;

/// <summary>
/// Specialized methods, member fields and properties for GameObjects that appear during the gameplay.
/// </summary>
public class GameplaySpeechCommander : BaseSpeechCommander
{
    /// <summary>
    /// Awake sets this to the latest instance, and it is not cleared in OnDestroy.
    /// </summary>
    public static GameplaySpeechCommander Instance;
    
    [Header("Settings")]
    [SerializeField] private float volume;
    [SerializeField] private bool readDialogue;
    [SerializeField] private bool readPopups;

    [Header("Popup text")]
    [SerializeField] private string ObjectiveText = "Objective";
    [SerializeField] private string InventoryLostText = "removed from inventory";
    [SerializeField] private string InventoryGainText = "added to inventory";
    [SerializeField] private string AchievementText = "Achievement";
    
    [SerializeField] private GameplaySpeechPlayer TextReader;

    private string dialogueSpeaker;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Every subscription here is undone in OnDestroy, so keep the two lists matched.
        TextBox.OnDialogueBegun += SubscribeToDialogue;
        TextBox.OnDialogueClosed += SubscribeDialogueQuit;

        // The objective listener is added only if ObjectiveSystem exists at Start.
        SingletonMB<ObjectiveSystem>.Instance?.OnObjectiveTextUpdate.AddListener(SubscribeToObjectiveChange);
        Interaction.onGiveReward += SubscribeToInventoryChange;
        AchievementManager.OnAchievementUnlocked += SubscribeToAchievementUnlocked;

        //Check if we can read the text
        SetActivationDialogue();
        // The flags are read from settings at start. Saved values override the serialized fields.
        SetActivationHUD();

        //Subscribe to pause menu for checking if we can read the text
        if (SingletonMB<PauseMenu>.Instance != null)
        {
            // The flags are re-read on unpause, so TTS toggles changed in the pause menu take
            // effect.
            SingletonMB<PauseMenu>.Instance.OnUnPause += SetActivationDialogue;
            SingletonMB<PauseMenu>.Instance.OnUnPause += SetActivationHUD;
        }
    }

    private void OnDestroy()
    {
        TextBox.OnDialogueBegun -= SubscribeToDialogue;
        TextBox.OnDialogueClosed -= SubscribeDialogueQuit;
        
        SingletonMB<ObjectiveSystem>.Instance?.OnObjectiveTextUpdate.RemoveListener(SubscribeToObjectiveChange);
        Interaction.onGiveReward -= SubscribeToInventoryChange;
        AchievementManager.OnAchievementUnlocked -= SubscribeToAchievementUnlocked;
        
        //Unsubscribe from the pause menu (just incase)
        if (SingletonMB<PauseMenu>.Instance != null)
        {
            SingletonMB<PauseMenu>.Instance.OnUnPause -= SetActivationDialogue;
            SingletonMB<PauseMenu>.Instance.OnUnPause -= SetActivationHUD;
        }
    }

    #region Subscribe methods

    public void SetActivationDialogue(bool b) { readDialogue = b; }
    public void SetActivationHUD(bool b) { readPopups = b; }

    /// <summary>
    /// Only a stored value of 1 enables reading. A missing key defaults to off.
    /// </summary>
    private void SetActivationDialogue() { SetActivationDialogue(SettingsSave.Current.GetInt("TTSDialogue", 0) == 1); }
    private void SetActivationHUD() { SetActivationHUD(SettingsSave.Current.GetInt("TTSHUD", 0) == 1); }
    
    private void SubscribeToDialogue(string speaker, string text)
    {
        if (!readDialogue) return;
        // The speaker's name is spoken only when the speaker changes. For example, two lines from
        // one speaker give "Name.Line1" and then "Line2".
        if (dialogueSpeaker != speaker)
        {
            dialogueSpeaker = speaker;
            SpeakDialogue(dialogueSpeaker + "." + text);
        }
        else
            SpeakDialogue(text);
    }

    private void SubscribeToObjectiveChange(string text)
    {
        if (!readPopups) return;
        // An empty objective text is not spoken.
        if (text == "") return;
        SpeakPopup(ObjectiveText + ", " + text);
    }

    private void SubscribeToInventoryChange(string text, int amount)
    {
        if (!readPopups) return;
        string textToSpeak = "";

        int absAmount = Mathf.Abs(amount);

        // The count is omitted for ±1. Otherwise it is prefixed with no space: -3 with "Key" gives
        // "3Key, removed from inventory". An amount of 0 reads as a removal.
        if (absAmount != 1)
        {
            textToSpeak += absAmount;
        }

        textToSpeak += text;

        if (amount > 0)
        {
            textToSpeak = textToSpeak + ", " + InventoryGainText;
        }
        else
        {
            textToSpeak = textToSpeak + ", " + InventoryLostText;
        }

        SpeakPopup(textToSpeak);
    }

    private void SubscribeToAchievementUnlocked(string text)
    {
        if (!readPopups) return;
        SpeakPopup(AchievementText + ", " + text);
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// [Public callable] Sends speakable format of the dialogue box text to the TTS AI
    /// </summary>
    /// <param name="text">The text to send, before the conversion to the speakable format</param>
    public void SendDialogue(in string text)
    {
        // The public entry points still honour the settings flags.
        if (!readDialogue) return;
        
        SpeakDialogue(text);
    }
    
    /// <summary>
    /// [Public callable] Sends speakable format of the popup text to the TTS AI
    /// </summary>
    /// <param name="text">The text to send, before the conversion to the speakable format</param>
    public void SendPopup(in string text)
    {
        if (!readPopups) return;
        
        SpeakPopup(text);
    }

    #endregion

    #region Privates

    private void SpeakDialogue(string text)
    {
        TextReader.ReceiveDialogueText(MakeTextSpeakable(in text));
    }

    private void SpeakPopup(string text)
    {
        TextReader.ReceivePopupText(MakeTextSpeakable(in text));
    }

    private void SubscribeDialogueQuit()
    {
        // The speaker is cleared so the next dialogue announces its speaker again.
        dialogueSpeaker = string.Empty;
        TextReader.StopAllDialogue();
    }

    #endregion
}
