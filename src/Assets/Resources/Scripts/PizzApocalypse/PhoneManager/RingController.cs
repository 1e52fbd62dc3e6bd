/*
 * Chooses which RingingSource carries the phone's ring based on the active scene. scenes and
 * sources are parallel arrays, and the first scenes entry contained in the active scene's name
 * selects the source at the same index. The check runs on each active-scene change and every
 * checkRate frames. A switch hands the ringing over with its playback time and pitch. The class
 * also fades ringing out in scenes treated as silent and sets hasPlayerApproached, which starts
 * PhoneGuyController's too-late timer.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class RingController : MonoBehaviour
{
    /// <summary>
    /// Checks every fifth frame, on top of the check on each scene change.
    /// </summary>
    private int checkRate = 5;

    public string[] scenes;
    public RingingSource[] sources;

    public bool hasPlayerApproached;

    [SerializeField]
    private RingingSource currentSource;
    public RingingSource previousSource;
    public string previousSceneName;

    public bool canHearSound;

    public AnimationCurve customFade;


    [SerializeField] 
    private string currentLoadedScene;
    private void Awake()
    {
        SceneManager.activeSceneChanged += updateCurrentSceneOnSceneChange;
    }

    private void OnDestroy()
    {
        SceneManager.activeSceneChanged -= updateCurrentSceneOnSceneChange;
    }

    private void updateCurrentSceneOnSceneChange(Scene current, Scene next)
    {
        updateCurrentRoom();
    }

    public void Update()
    {
        if (Time.frameCount % checkRate == 0)
            updateCurrentRoom();
    }

    public void updateCurrentRoom()
    {
        Scene scene = SceneManager.GetActiveScene();

        // Nothing changes until the active scene name differs from the last one seen.
        if (scene.name == currentLoadedScene)
        {
            currentLoadedScene = scene.name;
            return;
        }

        currentLoadedScene = scene.name;
        // Main scenes are recorded but otherwise ignored, so the current source is left as it was.
        if (currentLoadedScene.Contains("Main"))
        {
            return;
        }

        if (isAtNoRingingScene())
        {
            // Fades the current source to silence over one second.
            lerpRingingVolume(currentSource, 1, 0);
        }
        else
        {
            int index = -1;
            for (int i = 0; i < scenes.Length; i++)
            {
                // Substring match where the first hit wins: with scenes {"Hall", "Hallway"}, a
                // scene named "Hallway2" picks index 0, so array order matters.
                if (currentLoadedScene.Contains(scenes[i]))
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
            {
                previousSource = currentSource;
                currentSource = sources[index];

                if (previousSource == null)
                {
                    currentSource.set();
                }
                else
                {
                    // A ring in progress continues on the new source from the same time and pitch,
                    // fading in from 0 over 0.25 seconds while the old source stops.
                    if (previousSource.isPlaying())
                    {
                        currentSource.set();
                        currentSource.lerpVolume(0.25f, 0, 1, customFade);
                        currentSource.playSound(previousSource);
                        previousSource.stop();
                    }
                    else
                    {
                        currentSource.set();
                    }
                }
                canHearSound = true;
                // Once set, this stays true; nothing here resets it.
                hasPlayerApproached = true;

                // Returns the ring to full volume over one second when previousSceneName contains
                // "Cine".
                if (previousSceneName.Contains("Cine"))
                    lerpRingingVolume(currentSource, 1, 1);

            }
            else
            {
                canHearSound = false;
                // Fades the old source out over 0.25 seconds and clears currentSource, so ring,
                // stop and adjustPitch do nothing until a listed scene is entered.
                if(currentSource != null)currentSource.customLerp(0.25f, 0);
                currentSource = null;

            }
        }
    }

    private bool isAtNoRingingScene()
    {
        // Ringing counts as silent while the CCTV system runs, in scenes whose names start with
        // "CIN" in any case, or when the current room's scene contains "Future".
        if (!CCTVSystem.IsRunning)
        {
            if (SceneManager.GetActiveScene().name.ToUpper().Substring(0, 3) == "CIN")
            {
                   return true;
            }
            else
            {
                if (LocationManager.Instance.GetCurrentRoomScene().Contains("Future"))
                {
                    return true;
                }
            }
        }
        else
        {
            return true;
        }
        return false;
    }

    public void lerpVolume(float duration, float end)
    {
        currentSource.customLerp(duration, end);
    }

    private void lerpRingingVolume(RingingSource source, float duration, float target)
    {
        if (source == null) return;


        source.customLerp(duration, target);
    }



    public void ring()
    {
        if (!canHearSound) return;
        if (currentSource == null) return;

        // Each ring restarts the clip from the beginning.
        currentSource.playSound(0f);
    }

    public void stop()
    {
        if (currentSource == null) return;

        currentSource.stop();
    }

    public void adjustPitch(float amount)
    {
        if (currentSource == null) return;

        currentSource.adjustPitch(amount);
    }


}
