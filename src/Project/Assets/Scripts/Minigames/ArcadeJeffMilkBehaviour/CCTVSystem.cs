using System;
using ZALRIVAN;
using UnityEngine;

[Serializable]
public class CCTVSystem
{
    /// <summary>
    /// Static state outlives scene loads. Cleanup resets the names but not IsExiting or _isRunning.
    /// </summary>
    public static string CurrentNight = string.Empty;
    public static string CurrentRoomScene = string.Empty;
    public static string RoomSceneToExit = string.Empty;
    public static bool IsExiting = false;

    public static bool IsRunning => _isRunning;
    public static bool _isRunning = false;
    /// <summary>
    /// Call it to globalise the run state of CCTV system and run it.
    /// </summary>
    public static void Run()
    {
        // Without a LocationManager, nothing changes and no scene loads.
        if (SingletonMB<LocationManager>.Instance)
        {
            _isRunning = true;
            LocationManager.RoomLoadType = RoomLoadType.CCTV;

            // Exit previous room when loading CCTV
            RoomSceneToExit = SingletonMB<LocationManager>.Instance.GetCurrentRoomScene();

            // A new night is detected by config name. The same night resumes the last viewed room
            // instead of the default.
            var nightConfig = LocationManager.LoadedNightConfig.name;
            // Open CCTV from a whole new night
            if (CurrentNight != nightConfig)
            {
                CurrentNight = nightConfig;
                // Load default room
                CurrentRoomScene = SingletonMB<LocationManager>.Instance.GetRoomScene(DataCCTVSystemScript.DefaultRoomToLoad);
            }

            SingletonMB<SceneFader>.Instance?.FadeToScene(CurrentRoomScene);
        }
    }

    public static void UpdateCamera(string newRoomScene)
    {
        var locationManager = SingletonMB<LocationManager>.Instance;
        // An empty scene name leaves the current camera unchanged.
        if (locationManager != null && locationManager != null && newRoomScene != string.Empty)
        {
            CurrentRoomScene = newRoomScene;
            SingletonMB<SceneFader>.Instance?.FadeToScene(CurrentRoomScene);
        }
    }

    public static void Exit()
    {
        // Blocks repeated exits and exits while a scene is still loading.
        if (IsExiting || SingletonMB<SceneFader>.Instance.LoadingScene)
            return;

        IsExiting = true;
        _isRunning = false;

        // Set before the fade starts so the returning room load sees Playable.
        LocationManager.RoomLoadType = RoomLoadType.Playable;
        SingletonMB<SceneFader>.Instance?.FadeToScene(RoomSceneToExit);

    }

    /// <summary>
    /// Call it when going to main menu, to make sure it's all cleaned.
    /// </summary>
    public static void Cleanup()
    {
        CurrentNight = string.Empty;
        CurrentRoomScene = string.Empty;
        RoomSceneToExit = string.Empty;
    }

}
