/*
 * Static entry points that run screenshot feedback on the scene's singleton: showing the frame,
 * and playing the flash animations and sound. Each logs an error and does nothing when no instance
 * exists.
 */
using UnityEngine;

public class ScreenshotFeedbackControl : SingletonMB<ScreenshotFeedbackControl>
{
    [SerializeField]
    GameObject Frame;
    [SerializeField]
    Animator FlashAnimator;
    [SerializeField]
    Animator NotificationAnimator;
    [SerializeField]
    AudioSource ScreenshotSound;

    public static void ActivateFrame()
    {
        if(Instance == null)
        {
            Log.Error("Screenshot: Frame singleton is null");
            return;
        }

        Instance.Frame.SetActive(true);
    }

    public static void Feedback()
    {
        if (Instance == null)
        {
            Log.Error("Screenshot: Frame singleton is null");
            return;
        }

        Instance.NotificationAnimator.Play("Flash");
        Instance.FlashAnimator.Play("Flash");
        Instance.ScreenshotSound.Play();
    }
}
