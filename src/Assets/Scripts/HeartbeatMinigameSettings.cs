/*
 * Singleton holding the minigame's tuning values, which path segments read and the debug panel
 * edits. In debug mode, Start loads the test scene additively unless it is already loaded. The
 * toggle methods flip single flags, and SetPresets maps a preset name to a pair of fixed-location
 * setting and game mode.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeartbeatMinigameSettings : SingletonMB<HeartbeatMinigameSettings>
{
    public bool isBlackHeartsEnabled = true;
    public bool isFixedHeartLocationsEnabled = false;
    public HeartBeatMinigameMode gameMode = HeartBeatMinigameMode.FastToSlow;
    public float minGraphSpeed = 0.3f;
    public float graphSpeedIncrease = 0f;
    public float blackHeartSpawnRate = 0.1f;
    public bool isIgnoreSmallPeaks = true;
    public bool isGodMode = false;
    public bool tapBeatMode = false;
    public int duration = 15;
    public float speedMultiplier = 1f;
    public float peakDistance = 7.5f;
    public bool isDebugMode = false;

    private void Start()
    {
        // The loaded check stops a second additive copy of the test scene.
        if(isDebugMode)
            if(!SceneManager.GetSceneByName("Hiding_V2_Test").isLoaded)
            {
                SceneManager.LoadScene("Hiding_V2_Test", LoadSceneMode.Additive);
            }
    }
    private void Update()
    {
    }

    public void ToggleBlackHearts() => isBlackHeartsEnabled = !isBlackHeartsEnabled;
    public void ToggleFixedHearts() => isFixedHeartLocationsEnabled = !isFixedHeartLocationsEnabled;

    public void ToggleGameMode()
    {
        // Only the two listed modes swap; any other enum value is left unchanged.
        switch (gameMode)
        {
            case HeartBeatMinigameMode.FastToSlow:
                gameMode = HeartBeatMinigameMode.SlowToFast;
                break;
            case HeartBeatMinigameMode.SlowToFast:
                gameMode = HeartBeatMinigameMode.FastToSlow;
                break;
        }
    }

    public void SetPresets(string preset)
    {
        // Checks run in order A, B, C, D by substring, so the first match wins and a name matching
        // none changes nothing; for example "Preset C" turns fixed locations on with FastToSlow.
        if (preset.Contains(" A"))
        {
            isFixedHeartLocationsEnabled = false;
            gameMode = HeartBeatMinigameMode.FastToSlow;
        }
        else if (preset.Contains(" B"))
        {
            isFixedHeartLocationsEnabled= false;
            gameMode= HeartBeatMinigameMode.SlowToFast;
        }
        else if (preset.Contains(" C"))
        {
            isFixedHeartLocationsEnabled = true;
            gameMode = HeartBeatMinigameMode.FastToSlow;
        }
        else if (preset.Contains(" D"))
        {
            isFixedHeartLocationsEnabled=true;
            gameMode = HeartBeatMinigameMode.SlowToFast;
        }
    }

    public void ToggleIgnoreSmallPeaks() => isIgnoreSmallPeaks = !isIgnoreSmallPeaks;
}
