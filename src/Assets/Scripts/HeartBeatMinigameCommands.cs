/*
 * Debug panel for the heartbeat minigame that mirrors and edits the shared settings singleton.
 * Update copies the current flags into status labels every frame, and the toggle methods flip
 * settings directly. OnActivate copies the numeric settings into the input fields. RestartGame
 * parses those fields back, falling back to defaults on bad input, then reloads the test scene
 * additively so newly spawned objects read the new values.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeartBeatMinigameCommands : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI blackHeartsStatusTMP;
    [SerializeField] private TextMeshProUGUI fixedHeartsStatusTMP;
    [SerializeField] private TextMeshProUGUI gameModeStatusTMP;
    [SerializeField] private TextMeshProUGUI ignoreSmallPeaksStatusTMP;
    [SerializeField] private TextMeshProUGUI godmodeStatusTMP;
    [SerializeField] private TextMeshProUGUI tapBeatModeStatusTMP;
    [SerializeField] private Dropdown presetsDropdown;

    [SerializeField] private TMP_InputField blackHeartChance; 
    [SerializeField] private TMP_InputField duration; 
    [SerializeField] private TMP_InputField minGraphSpeed; 
    [SerializeField] private TMP_InputField graphSpeedIncrease; 
    [SerializeField] private TMP_InputField speedMultiplier; 
    [SerializeField] private TMP_InputField peakDistance;

    public void Update()
    {
        // The ?. operator makes these labels receive null text when no settings instance exists.
        blackHeartsStatusTMP.text = SingletonMB<HeartbeatMinigameSettings>.Instance?.isBlackHeartsEnabled.ToString();
        fixedHeartsStatusTMP.text = SingletonMB<HeartbeatMinigameSettings>.Instance?.isFixedHeartLocationsEnabled.ToString();
        gameModeStatusTMP.text = SingletonMB<HeartbeatMinigameSettings>.Instance?.gameMode.ToString();
        ignoreSmallPeaksStatusTMP.text = SingletonMB<HeartbeatMinigameSettings>.Instance?.isIgnoreSmallPeaks.ToString();
        godmodeStatusTMP.text = SingletonMB<HeartbeatMinigameSettings>.Instance.isGodMode.ToString();
        tapBeatModeStatusTMP.text = SingletonMB<HeartbeatMinigameSettings>.Instance.tapBeatMode.ToString();
    }

    /// <summary>
    /// Toggles only flip flags; path segments read the settings in Awake, so gameplay changes show
    /// once new segments spawn or the scene restarts.
    /// </summary>
    public static void ToggleBlackHearts() => SingletonMB<HeartbeatMinigameSettings>.Instance?.ToggleBlackHearts();
    public static void ToggleFixedHearts() => SingletonMB<HeartbeatMinigameSettings>.Instance?.ToggleFixedHearts();
    public static void ToggleGameMode() => SingletonMB<HeartbeatMinigameSettings>.Instance?.ToggleGameMode();
    /// <summary>
    /// Passes the selected option's text; the settings match it by substrings such as " A".
    /// </summary>
    public void SetPresets() => SingletonMB<HeartbeatMinigameSettings>.Instance?.SetPresets(presetsDropdown.options[presetsDropdown.value].text);
    public void RestartGame()
    {
        // The field holds a percent, so "25" becomes 0.25, "150" clamps to 1, and non-numeric text
        // gives 0; the applied value is written back as a percent.
        if (!float.TryParse(blackHeartChance.text, out float rate))
            rate = 0;
        rate = Mathf.Clamp(rate / 100, 0, 1);
        SingletonMB<HeartbeatMinigameSettings>.Instance.blackHeartSpawnRate = rate;
        blackHeartChance.text = (rate * 100).ToString();

        // Unparseable text falls back to 0.3, the same default the settings use.
        if (!float.TryParse(minGraphSpeed.text, out float spd))
            spd = 0.3f;
        SingletonMB<HeartbeatMinigameSettings>.Instance.minGraphSpeed = spd;
        minGraphSpeed.text = spd.ToString();

        if (!float.TryParse(graphSpeedIncrease.text, out float inc))
            inc = 0f;
        SingletonMB<HeartbeatMinigameSettings>.Instance.graphSpeedIncrease = inc;
        graphSpeedIncrease.text = inc.ToString();

        // TryParse writes straight into the settings field, setting it to 0 on failure before 15
        // overwrites it.
        if (!int.TryParse(duration.text, out SingletonMB<HeartbeatMinigameSettings>.Instance.duration))
        {
            SingletonMB<HeartbeatMinigameSettings>.Instance.duration = 15;
        }

        // Fallbacks of 1 here and 7.5 below match the settings' own defaults.
        if (!float.TryParse(speedMultiplier.text, out SingletonMB<HeartbeatMinigameSettings>.Instance.speedMultiplier))
        {
            SingletonMB<HeartbeatMinigameSettings>.Instance.speedMultiplier = 1f;
        }

        if (!float.TryParse(peakDistance.text, out SingletonMB<HeartbeatMinigameSettings>.Instance.peakDistance))
        {
            SingletonMB<HeartbeatMinigameSettings>.Instance.peakDistance = 7.5f;
        }
        // The old test scene is unloaded and a fresh copy loaded additively, so this panel's scene
        // stays loaded.
        SceneManager.UnloadSceneAsync("Hiding_V2_Test");
        SceneManager.LoadScene("Hiding_V2_Test", LoadSceneMode.Additive);
    }

    /// <summary>
    /// The spawn rate is shown as a percent, so 0.1 displays as 10.
    /// </summary>
    public void OnActivate()
    {
        blackHeartChance.text = (SingletonMB<HeartbeatMinigameSettings>.Instance.blackHeartSpawnRate * 100).ToString();
        minGraphSpeed.text = SingletonMB<HeartbeatMinigameSettings>.Instance.minGraphSpeed.ToString();
        graphSpeedIncrease.text = SingletonMB<HeartbeatMinigameSettings>.Instance.graphSpeedIncrease.ToString();
        duration.text = SingletonMB<HeartbeatMinigameSettings>.Instance.duration.ToString();
        speedMultiplier.text = SingletonMB<HeartbeatMinigameSettings>.Instance.speedMultiplier.ToString();
        peakDistance.text = SingletonMB<HeartbeatMinigameSettings>.Instance.peakDistance.ToString();
    }

    public void ToggleIgnoreSmallPeaks() => SingletonMB<HeartbeatMinigameSettings>.Instance?.ToggleIgnoreSmallPeaks();
    public void ToggleGodmode() => SingletonMB<HeartbeatMinigameSettings>.Instance.isGodMode = !SingletonMB<HeartbeatMinigameSettings>.Instance.isGodMode;
    public void ToggleTapBeatMode() => SingletonMB<HeartbeatMinigameSettings>.Instance.tapBeatMode = !SingletonMB<HeartbeatMinigameSettings>.Instance.tapBeatMode;
    /// <summary>
    /// Restores only rate, duration, multiplier and distance; minGraphSpeed, graphSpeedIncrease and
    /// the flags keep their values, and the input fields are neither read nor rewritten.
    /// </summary>
    public void ResetTweaksAndRestart()
    {
        SingletonMB<HeartbeatMinigameSettings>.Instance.blackHeartSpawnRate = 0.1f;
        SingletonMB<HeartbeatMinigameSettings>.Instance.duration = 15;
        SingletonMB<HeartbeatMinigameSettings>.Instance.speedMultiplier = 1f;
        SingletonMB<HeartbeatMinigameSettings>.Instance.peakDistance = 7.5f;
        SceneManager.UnloadSceneAsync("Hiding_V2_Test");
        SceneManager.LoadScene("Hiding_V2_Test", LoadSceneMode.Additive);
    }
}
