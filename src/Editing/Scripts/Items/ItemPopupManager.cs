/*
 * Singleton that shows the item pickup popup. ShowPopup(item) sets the icon and label for a known
 * PopupItem and then sets the animator's Play bool to start the popup. Any other item value leaves
 * the previous icon and text in place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemPopupManager : SingletonMB<ItemPopupManager>
{
    [SerializeField] private Animator animator;
    [SerializeField] private Image IconBG;

    [SerializeField] private TextMeshProUGUI textBox;
    [SerializeField] private Image icon;
    [SerializeField] private Sprite laptopSprite, videoTapeSprite;

    public void ShowPopup()
    {
        animator.SetBool("Play", true);
    }

    public void ShowPopup(PopupItem item)
    {
        SetItem(item);
        ShowPopup();
    }

    /// <summary>
    /// Reports active while the icon background has any fill, so it follows the animation rather
    /// than the Play flag.
    /// </summary>
    public bool IsPopupActive => IconBG.fillAmount > 0;
    
    private void SetItem(PopupItem item)
    {
        switch (item)
        {
            case PopupItem.VideoTape:
                AchievementHelperMethods.SetSprite(icon, videoTapeSprite);
                textBox.text = "Video Tape";
                break;
            case PopupItem.Laptop:
                AchievementHelperMethods.SetSprite(icon, laptopSprite);
                textBox.text = "Laptop";
                break;
            default:
                break;
        }
    }

    private void DebugShowPopup()
    {
        ShowPopup(PopupItem.Laptop);
    }

    private void DebugShowVideoTape()
    {
        ShowPopup(PopupItem.VideoTape);
    }
}
