// The game's own type: reads aloud the menu item that gets selected, when the menu voice is turned on.
using Logic.Speech;
using UnityEngine;

public class UISpeechCommander : BaseSpeechCommander
{
    public static UISpeechCommander Instance;

    [SerializeField] private bool readMenus;
    [SerializeField] private GameplaySpeechPlayer TextReader;

    private GameObject selected;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void SetActivation(bool active)
    {
        readMenus = active;
        if (!active)
            TextReader.StopAllDialogue();
    }

    public void OnSimulatedSelect(GameObject item)
    {
        selected = item;
        if (!readMenus || item == null || !item.TryGetComponent(out SpeakableUserInterfaceItem speakable))
            return;

        TextReader.ReceiveDialogueText(MakeTextSpeakable(speakable.GetSpeakableText()));
    }

    public void OnSimulatedDeselect(GameObject item)
    {
        if (selected != item)
            return;

        selected = null;
        TextReader.StopAllDialogue();
    }

    // Opening or closing the pause menu cuts what was being read.
    public void OnPause()
    {
        selected = null;
        TextReader.StopAllDialogue();
    }

    public void OnUnpause()
    {
        selected = null;
        TextReader.StopAllDialogue();
    }
}
