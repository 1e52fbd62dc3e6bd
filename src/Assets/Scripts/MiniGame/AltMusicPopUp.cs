/*
 * Shows a reward popup with a title. It waits until no item popup is active, then sets the title
 * text and plays a sound. It then tweens the window to the outside point, holds it there, and
 * tweens it back to the inside point. All durations come from the shared achievement popup
 * settings.
 */
using UnityEngine;
using UnityEngine.Events;

public class AltMusicPopUp : SingletonMB<AltMusicPopUp>
{
    [SerializeField] string TitleNodePath = "Title";
    [SerializeField] RectTransform PopupWindow;
    [SerializeField] RectTransform PopupOutsidePoint;
    [SerializeField] RectTransform PopupInsidePoint;

    [SerializeField] MixedAudioPlayer PopupAudio;

    protected void OnEnable()
    {
        // Every enable puts the window back at the inside point, so a tween cut off by disabling
        // does not leave it stranded.
        PopupWindow.anchoredPosition = PopupInsidePoint.anchoredPosition;
    }

    public void RewardPopUp(string title)
    {
        // A missing item popup manager counts as no active popup, so the reward shows at once.
        this.InvokeDelayed(new WaitWhile(() => SingletonMB<ItemPopupManager>.Instance?.IsPopupActive ?? false), () =>
            {
                PopupWindow.Find(TitleNodePath)?.GetComponent<TMPro.TMP_Text>()?.SetText(title);
                PopupAudio.PlayAudio();
                // Ignoring time scale lets the popup animate while the game is paused.
                LeanTween.moveLocal(PopupWindow.gameObject, PopupOutsidePoint.anchoredPosition, SingletonSO<AchievementPopupSettings>.Instance.InTransitionDuration)
                    .setEase(LeanTweenType.easeOutQuint).setIgnoreTimeScale(true)
                    .setIgnoreTimeScale(true)
                    .setOnComplete(() =>
                    {
                        LeanTween.moveLocal(PopupWindow.gameObject, PopupInsidePoint.anchoredPosition,
                                SingletonSO<AchievementPopupSettings>.Instance.OutTransitionDuration)
                            .setEase(LeanTweenType.easeOutQuint)
                            .setIgnoreTimeScale(true)
                            .setIgnoreTimeScale(true)
                            .setDelay(SingletonSO<AchievementPopupSettings>.Instance.PopupWindowStayDuration)
                            .setOnComplete(() =>
                            {
                                //do nothing for now
                            });
                    });
            });
    }

}
