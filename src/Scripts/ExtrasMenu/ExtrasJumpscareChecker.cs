/*
 * Lists the jumpscares unlocked in the global save and lets the player page through them, playing
 * each one's sprite sheet and showing its title. On Start, each configured event fires exactly one
 * of its success or fail events, depending on whether its FNAF/Jumpscares flag equals 1, and the
 * unlocked ones are collected in order. The arrow buttons step a wrapping index through that list.
 */
using UnityEngine;
using UnityEngine.Events;
using TMPro;
using System.Collections.Generic;


[System.Serializable]
public class JumpscareEvent
{
    public string identifier;
    public string title;
    public string spriteSheet;
    public UnityEvent onEventSuccess;
    public UnityEvent onEventFail;
}

public class ExtrasJumpscareChecker : MonoBehaviour
{
    [SerializeField] private List<JumpscareEvent> jumpscareEvents;

    public List<JumpscareEvent> JumpscareEvents {  get { return jumpscareEvents; } }
    [SerializeField] VFXPlayer VFXPlayer;
    [SerializeField] private TextMeshProUGUI jumpscareTitle;

    private List<JumpscareEvent> unlockedJumpscares = new List<JumpscareEvent>();

    private int counter = 0;
    private JumpscareEvent currentJumpscare;

    private void Start()
    {
        GetUnlockedJumpscares();

        // With nothing unlocked, no jumpscare is shown and arrow clicks do nothing.
        if (unlockedJumpscares.Count <= 0)
        {
            return;
        }

        currentJumpscare = unlockedJumpscares[counter];

        if (currentJumpscare != null)
        {
            ShowJumpscare();
        }
        else
        {
            Debug.Log("Alex - None");
        }
    }

    private void GetUnlockedJumpscares()
    {
        foreach (var jumpscareEvent in jumpscareEvents)
        {
            string prefsKey = $"{ExtraMenuManager.JUMPSCARES_PREFIX_MAIN}/{jumpscareEvent.identifier}";

            int jumpscareValue = GlobalSave.Current.GetInt(prefsKey, 0);


            if (GlobalSave.Current.HasInt(prefsKey) && jumpscareValue == 1)
            {
                unlockedJumpscares.Add(jumpscareEvent);
                jumpscareEvent.onEventSuccess?.Invoke();
            }
            else
            {
                jumpscareEvent.onEventFail?.Invoke();
            }


        }
    }

    public void OnClickArrowButton(int value)
    {
        if (unlockedJumpscares.Count > 0)
        {
            // Adding Count keeps single steps non-negative before %, and Clamp covers larger
            // negative steps. Example with 3 unlocked and counter 0: value -1 gives (0 - 1 + 3) %
            // 3 = 2, while value -5 gives -2, which is clamped to 0.
            counter = (counter + value + unlockedJumpscares.Count) % unlockedJumpscares.Count;
            counter = Mathf.Clamp(counter, 0, unlockedJumpscares.Count - 1);
            currentJumpscare = unlockedJumpscares[counter];

            // Ensure the counter wraps around and doesn't cross boundaries
            ShowJumpscare();

        }
    }

    private void ShowJumpscare()
    {
        // An empty sprite sheet or title skips that part, so the previous title stays on screen.
        if (currentJumpscare.spriteSheet != "")
        {
            VFXPlayer.Play(currentJumpscare.spriteSheet);
            
        }

        if (currentJumpscare.title != "")
        {
            jumpscareTitle.text = currentJumpscare.title;
        }
    }
}
