/*
 * Capture asks Steam, through Steamworks.NET, to take a screenshot of the game.
 */
using Steamworks;
using UnityEngine;
using UnityEngine.Serialization;

public class ScreenshotTaker : MonoBehaviour
{
    [SerializeField]
    [Tooltip("Should give context, i.e. Skeeball")]
    private string FilenamePrefix;
    const string folderName = "Screenshots/";

    public void Capture()
    {
        SteamScreenshots.TriggerScreenshot();
    }
}
