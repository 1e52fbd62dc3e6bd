/*
 * Drives the security-camera monitor. On enable it finds the visible room, highlights it, sets the
 * camera filter and shows a button prompt, and then input arrives through the listener overrides.
 * Tab inputs step a wrapping room index and switch the feed through CCTVSystem, move input pans
 * the visible room's tracker in Update, and cancel exits. Input is ignored during scene loads,
 * until initialCooldown expires and when controlsEnabled is false, and pressCooldown spaces out
 * tab and exit presses.
 */
using LazyMagic.LazyClasses;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using System.Collections;

public class MonitorSelection : SingletonInputListener<MonitorSelection>
{
    [SerializeField] private GameObject[] Rooms;
    [SerializeField] private GameObject[] roomHighlights;
    [SerializeField] private TextMeshProUGUI currentRoom;
    [SerializeField] private GameObject normalCCTVFilter;
    [SerializeField] private GameObject disabledCCTVFilter;
    public GameObject buttonPrompt;
    public Timer pressCooldown;
    private Timer initialCooldown;
    /// <summary>
    /// Index into both Rooms and roomHighlights. At -1, no highlight is lit.
    /// </summary>
    private int selectedIndex = -1;
    Vector3 Input = Vector3.zero;
    /// <summary>
    /// Null counts as enabled, so only an explicit false blocks input.
    /// </summary>
    public bool? controlsEnabled;
    private OswaldTracker camTrack;
    private float speed = 5;
    [SerializeField] private MixedAudioPlayer navigationSFX;
    public UnityEvent onBrokenCam;
    public UnityEvent onPartyRoom;
    private GameObject cameraTutorial;

    protected override void OnEnable()
    {
        base.OnEnable();
        pressCooldown = new Timer(0.2f, 1);                    //cooldown in between camera switching and exitting the system
        initialCooldown = new Timer(1);

        // Rooms must contain an object named like the visible room, with an IntegerHolder whose
        // integer is that room's position in Rooms and roomHighlights.
        selectedIndex = Rooms.Where(Room => Room.name == LocationManager.Instance.VisibleRoomName).FirstOrDefault().GetComponent<IntegerHolder>().integer;
        currentRoom.text = Rooms[selectedIndex].name.Replace("Past", "") ?? string.Empty;
        UpdateHighlight();

        // Indices above 3 get the disabled filter and onBrokenCam, while lower ones get the normal
        // filter.
        if (selectedIndex > 3)
        {
            DisableCameraEvents();
        }
        else
        {
            disabledCCTVFilter.SetActive(false);
            normalCCTVFilter.SetActive(true);
        }
        if (selectedIndex == 6)
        {
            onPartyRoom?.Invoke();
        }

        //Button Prompt
        cameraTutorial = GameObject.Find("Security Cam Tutorial");
        // The prompt stays hidden while an object named "Security Cam Tutorial" exists. The
        // coroutine shows it once that object is destroyed, or on its first check if no such
        // object was found.
        buttonPrompt.SetActive(!cameraTutorial);

        StartCoroutine(TurnOnButtonPrompt());
    }

    public void DisableCameraEvents()
    {
        disabledCCTVFilter.SetActive(true);
        normalCCTVFilter.SetActive(false);
        onBrokenCam?.Invoke();
    }

    IEnumerator TurnOnButtonPrompt()
    {
        yield return new WaitUntil(() => !cameraTutorial);
        buttonPrompt.SetActive(true);
    }

    /// <summary>
    /// Clicking on certain room to be shown on main screen
    /// </summary>
    /// <param name="index"></param>
    public void SelectCamera(int index)
    {
        if (!IsInputAllowed) return;
        selectedIndex = index;
        // Passes an empty scene name when LocationManager is missing or returns null for the room.
        CCTVSystem.UpdateCamera(LocationManager.Instance?.GetRoomScene(Rooms[selectedIndex].name) ?? string.Empty);
        UpdateHighlight();
    }

    /// <summary>
    /// Exit monitor system
    /// </summary>
    public void ExitMonitorSystem()
    {
        if (!IsInputAllowed) return;
        CCTVSystem.Exit();
    }

    protected virtual void Update()
    {
        pressCooldown.Run();
        initialCooldown.Run();

        // Fetches the visible room's tracker once, when it first becomes available, and reuses it
        // afterwards.
        if (camTrack == null && LocationManager.Instance && LocationManager.Instance.VisibleRoom)
        {
            camTrack = LocationManager.Instance.VisibleRoom.Tracker;
        }

        if (Input != Vector3.zero)
        {
            camTrack?.MoveByDelta(Input, speed, out bool insideBoundaries);
        }
    }

    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started && IsInputAllowed)
        {
            var inputValue = ctx.ReadValue<Vector2>();
            // Maps the stick's x and y to the x and z axes. Only the start of the action is read,
            // so that direction is held until cancel clears it.
            Input = new Vector3() { x = inputValue.x, z = inputValue.y };
        }
        else if (ctx.canceled)
        {
            Input = Vector3.zero;
        }
        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        // Starting the cooldown here blocks another exit or tab press until the cooldown stops
        // running.
        if (ctx.started && !pressCooldown.isRunning && IsInputAllowed)
        {
            pressCooldown.Reset();
            pressCooldown.Run();
            ExitMonitorSystem();
        }
        return DefaultInputConsumption;
    }
    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        return false; // this method is not implementing anything, so we should not consume the input
    }
    public override bool OnChangeTabInput(InputAction.CallbackContext ctx)
    {
        return OnTabNextInput(ctx);
    }

    /// <summary>
    /// Navigate to the next room tab
    /// </summary>
    /// <param name="ctx"></param>
    /// <returns></returns>
    public override bool OnTabNextInput(InputAction.CallbackContext ctx)
    {
        // Refreshes the highlight on every tab event, including ones the checks below ignore.
        UpdateHighlight();
        if (ctx.started && !pressCooldown.isRunning && IsInputAllowed)
        {
            pressCooldown.Reset();
            pressCooldown.Run();
            // Wraps both ways. With 7 rooms, next from 6 gives (6+1+7)%7 = 0, and previous from 0
            // gives (0-1+7)%7 = 6.
            selectedIndex = (selectedIndex + 1 + Rooms.Length) % Rooms.Length;
            SelectCamera(selectedIndex);
            navigationSFX?.PlayAudio();
        }
        return DefaultInputConsumption;
    }

    /// <summary>
    /// Navigate to the previous room tab
    /// </summary>
    /// <param name="ctx"></param>
    /// <returns></returns>
    public override bool OnTabPreviousInput(InputAction.CallbackContext ctx)
    {
        UpdateHighlight();
        if (ctx.started && !pressCooldown.isRunning && IsInputAllowed)
        {
            pressCooldown.Reset();
            pressCooldown.Run();
            selectedIndex = (selectedIndex - 1 + Rooms.Length) % Rooms.Length;
            SelectCamera(selectedIndex);
            navigationSFX?.PlayAudio();
        }
        return DefaultInputConsumption;
    }

    public void UpdateHighlight()
    {
        for (int i = 0; i < roomHighlights.Count(); i++)
        {
            // Lights only the highlight at selectedIndex. At -1 or an index past the array, none
            // is lit.
            roomHighlights[i].SetActive(selectedIndex == i);
        }
    }

    public override int Priority => 700000;

    public override bool DefaultInputConsumption => true;

    /// <summary>
    /// Whether or not to allow input when monitor system is viewed.
    /// </summary>
    private bool IsInputAllowed
    {
        get
        {
            // Before OnEnable creates initialCooldown, the null fallback keeps input disallowed.
            if (SceneIsLoading) return false;
            if (!(initialCooldown?.isExpired ?? false)) return false;
            return controlsEnabled ?? true;
        }
    }

    /// <summary>
    /// Without a SceneFader instance, the scene counts as not loading.
    /// </summary>
    private bool SceneIsLoading => SingletonMB<SceneFader>.Instance?.LoadingScene ?? false;
}
