/*
 * Shows item gain and loss notifications on the HUD using a fixed pool of slots. Reward events
 * from Interaction and the static ExplicitInventoryChange hook both go through NotifyInstance.
 * NotifyInstance first lets PeriodManager decide whether to restart at slot 0, then has Display
 * fill the current slot, then advances the index with wraparound. Display resolves the item's menu
 * text and sprite through ItemIconDatabase. For gains it may also show a view prompt and record
 * the item in ItemPickedUp.
 */
using RenveDor.Localization;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ItemGetController : MonoBehaviour
{
    [SerializeField] private float animationSeconds = 1.67f;
    [SerializeField] private Notification[] notifications;
    [SerializeField] private int poolIndex;

    private float firstItemTime;
    private float recentItemTime;

    /// <summary>
    /// These static hooks let other code raise a notification or clear the HUD without holding a
    /// reference. Each instance subscribes in Awake and unsubscribes in OnDestroy.
    /// </summary>
    public static Action<string, int> ExplicitInventoryChange;
    public static Action Clear;
    private Notification tempNotif;

    [Serializable]
    public class Notification
    {
        public ItemNotification Reference;
        public GameObject buttonPrompt;
        public Animator animationController;
        public TMP_Text nameUI;
        public TMP_Text operationUI;
        public TMP_Text amountUI;
        public Image icon;
    }

    public void Awake()
    {
        Interaction.onGiveReward += NotifyInstance;
        ExplicitInventoryChange += NotifyInstance;
        Clear += ClearItemNotifications;
    }

    public void OnDestroy()
    {
        Interaction.onGiveReward -= NotifyInstance;
        ExplicitInventoryChange -= NotifyInstance;
        Clear -= ClearItemNotifications;
    }

    /// <summary>
    /// Disabling calls Deactivate on each slot, which also drops that slot's inventory input
    /// handler. ClearItemNotifications, by contrast, only hides the slots and resets their
    /// animators.
    /// </summary>
    private void OnDisable() => ClearAll();

    private void NotifyInstance(string itemName, int amount)
    {
        PeriodManager();
        Display(poolIndex, itemName, amount);
        IncrementIndex();
    }

    /// <summary>Clears all the hud notifications</summary>
    public void ClearItemNotifications()
    {
        foreach(var n in this.notifications)
        {
            n.Reference.gameObject.SetActive(false);

            // Toggling the Animator off and on resets its state, so the next Begin trigger starts
            // fresh.
            n.animationController.enabled = false;
            n.animationController.enabled = true;
        }
    }

    /// <summary>Displays the item acquire text</summary>
    /// <param name="index">The currently selected slot</param>
    private void Display(int index, string itemID, int amount)
    {
        // An empty id falls back to the text New Item, which is then looked up like any other id.
        if (string.IsNullOrEmpty(itemID))
        {
            itemID = "New Item";
            Debug.LogWarning("Item was not given an identifier. Check auto interaction's reward!");
        }

        Notification itemToDisplay = this.notifications[index];
        tempNotif = this.notifications[index];

        // Copy this into temp
        tempNotif = itemToDisplay;

        // Start with the animation
        tempNotif.Reference.gameObject.SetActive(true);
        tempNotif.animationController.SetTrigger("Begin");

        ItemIconDatabase iconDatabase = ItemIconDatabase.Instance;
        // The menu text from the database is used as the display key. When it comes back empty,
        // the raw item id is used for localization and for Activate.
        iconDatabase.TryGetMenu(itemID, out string extractedText);
        if (extractedText == "")
            extractedText = itemID;

        tempNotif.nameUI.text = LocalizationManager.Get(extractedText);
        tempNotif.Reference.Activate(extractedText);

        iconDatabase.TryGetSprite(itemID, out Sprite spr);
        if (!spr)
        {
            tempNotif.icon.enabled = false;
        }
        else
        {
            tempNotif.icon.sprite = spr;
            tempNotif.icon.enabled = true;
        }

        if (amount > 0)
        {
            tempNotif.operationUI.text = "+";
            // Find returns the first entry whose Menu matches the resolved text. That entry's
            // shouldNotShowCheckItemPopup flag decides whether the prompt appears and whether
            // ItemPickedUp records the item.
            ItemIconDatabase.SpriteData sprData = iconDatabase.SpriteDatabase.Find((spr) => spr.Menu.Equals(extractedText));

            tempNotif.buttonPrompt.SetActive(!sprData.shouldNotShowCheckItemPopup);
            if (!sprData.shouldNotShowCheckItemPopup)
                ItemPickedUp.itemPickedup = extractedText;

            if (tempNotif.buttonPrompt.activeSelf)
                tempNotif.buttonPrompt.GetComponent<ItemNotifButtonPrompt>().InitializeButtonPrompt(sprData.ItemMenuType);
        }
        else
        {
            tempNotif.operationUI.text = "-";
            tempNotif.buttonPrompt.SetActive(false);
        }

        // The count is shown only for magnitudes above 1. For example, +3 shows 3, while +1 or -1
        // shows just the sign. A zero amount takes the loss branch and gets a minus.
        if (amount > 1 || amount < -1)
        {
            tempNotif.amountUI.gameObject.SetActive(true);
            tempNotif.amountUI.text = Mathf.Abs(amount).ToString();
        }
        else
        {
            tempNotif.amountUI.gameObject.SetActive(false);
        }
    }

    private void ClearAll()
    {
        foreach (var notification in notifications)
        {
            notification.Reference.Deactivate();
        }
    }

    /// <summary>Increments a counter to track our notification pool</summary>
    private void IncrementIndex()
    {
        // Wraps to 0 after the last slot, so with 3 slots the index runs 0, 1, 2, 0.
        poolIndex++;
        if (poolIndex >= notifications.Length)
        {
            poolIndex = 0;
        }
    }

    ///<summary>Periodically resets the notifications back</summary>
    private void PeriodManager()
    {
        // At slot 0, only the start time of a burst is recorded; recentItemTime is left unchanged
        // on this path.
        if (poolIndex == 0)
        {
            firstItemTime = Time.time;
            return;
        }
        // Restarts at slot 0 once more than animationSeconds have passed since both the previous
        // item and the burst start. For example, with 1.67 s, items at t=0 and t=1 fill slots 0
        // and 1. At t=3, the time exceeds 1+1.67, so that item reuses slot 0.
        if (Time.time > recentItemTime + animationSeconds && Time.time > firstItemTime + animationSeconds)
        {
            poolIndex = 0;
        }
        recentItemTime = Time.time;
    }
}
