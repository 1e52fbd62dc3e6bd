/*
 * Shows a no-battery panel when the player owns a flashlight but its charge is empty, along with a
 * battery count and an instruction that appears only while spare batteries are owned. It listens
 * to battery drain and reload, room loads, table escapes, and reward or inventory events, and it
 * rechecks or updates the panel on each. Each subscription has its own flag, so repeated adds or
 * removes never double a handler. While the panel is shown, flashlight reloading is allowed; in
 * scenes whose name contains Day, the panel never shows.
 */
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;

public class NoBatteryHud : MonoBehaviour
{
    [SerializeField]
    private GameObject UiPanel;

    [SerializeField]
    private TMP_Text NumBatteriesText;

    [SerializeField]
    private GameObject Instruction;

    [SerializeField]
    private bool isShowing = false;

    [Header("Animators")]
    [SerializeField]
    private Animator MainAnimator;

    [SerializeField]
    private Animator InstructionAnimator;

    [SerializeField]
    private Animator CounterAnimator;

    /// <summary>
    /// Each flag records one subscription, so addListeners, which is called from both OnEnable and
    /// Start, never adds a handler twice.
    /// </summary>
    private bool areBatteryListenersSet = false;
    private bool isRoomListenerSet = false;
    private bool isRewardListenerSet = false;
    private bool isTableListenerSet = false;
    private bool isNotificationListenerSet = false;

    // Start is called before the first frame update
    void Start()
    {
        // OnEnable runs before Start, so this second call subscribes to singletons that didn't
        // exist yet at OnEnable; the current state is then checked.
        addListeners();
        HandleLocationLoad();
    }

    private void OnEnable()
    {
        addListeners();
        updateUi();
    }

    private void OnDisable()
    {
        // Unsubscribing on disable stops the static events, such as Interaction.onGiveReward, from
        // calling this disabled object.
        removeListeners();
    }

    private void addListeners()
    {
        if (SingletonMB<BatterySystem>.Instance != null && !areBatteryListenersSet)
        {
            SingletonMB<BatterySystem>.Instance.OnBatteryDrained.AddListener(HandleBatteryDrained);
            SingletonMB<BatterySystem>.Instance.OnFlashlightReloaded.AddListener(HandleBatteryReloaded);
            areBatteryListenersSet = true;
        }

        if (SingletonMB<LocationManager>.Instance != null && !isRoomListenerSet)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += HandleLocationLoad;
            isRoomListenerSet = true;
        }

        if (!isRewardListenerSet)
        {
            Interaction.onGiveReward += HandleReward;
            isRewardListenerSet = true;
        }

        if (!isTableListenerSet)
        {
            TableReactionHidingMinigame.PlayerMustEscape += HandleTableExit;
            isTableListenerSet = true;
        }

        if (!isNotificationListenerSet)
        {
            ItemGetController.ExplicitInventoryChange += HandleReward;
            isNotificationListenerSet = true;
        }
    }

    private void removeListeners()
    {
        // When the singleton no longer exists, no removal is attempted and its flag stays set.
        if (SingletonMB<BatterySystem>.Instance != null && areBatteryListenersSet)
        {
            SingletonMB<BatterySystem>.Instance.OnBatteryDrained.RemoveListener(HandleBatteryDrained);
            SingletonMB<BatterySystem>.Instance.OnFlashlightReloaded.RemoveListener(HandleBatteryReloaded);
            areBatteryListenersSet = false;
        }

        if (SingletonMB<LocationManager>.Instance != null && isRoomListenerSet)
        {
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= HandleLocationLoad;
            isRoomListenerSet = false;
        }

        if (isRewardListenerSet)
        {
            Interaction.onGiveReward -= HandleReward;
            isRewardListenerSet = false;
        }

        if (isTableListenerSet)
        {
            TableReactionHidingMinigame.PlayerMustEscape -= HandleTableExit;
            isTableListenerSet = false;
        }

        if (isNotificationListenerSet)
        {
            ItemGetController.ExplicitInventoryChange -= HandleReward;
            isNotificationListenerSet = false;
        }
    }

    private void HandleBatteryDrained()
    {
        showUi();
        updateUi();
    }

    private void HandleBatteryReloaded()
    {
        hideUi();
    }

    /// <summary>
    /// Leaving the table rechecks the same conditions as a room load; the bool argument isn't used.
    /// </summary>
    private void HandleTableExit(bool b)
    {
        HandleLocationLoad();
    }
    
    private void HandleLocationLoad()
    {
        
        // With no current save, the flashlight counts as owned; the panel shows only when a
        // flashlight is owned and the charge is 0 or below.
        var hasFlashlight = GameSave.Current == null || GameSave.Current.GetOwnedAmount("Flashlight") > 0;
        var hasCharge = SingletonMB<BatterySystem>.Instance.currentBattery > 0f;

        if (hasFlashlight && !hasCharge)
        {
            showUi();
            updateUi();
        }
        else
        {
            hideUi();
        }
    }

    private void HandleReward(string name, int count)
    {
        // Reward and inventory-change events both land here; only changes named Battery refresh
        // the count.
        if (name == "Battery")
        {
            updateUi();
        }
    }

    private void showUi()
    {
        // Skips when the panel is already showing, when no animator is set, or in any scene whose
        // name contains Day.
        if (isShowing || MainAnimator == null || SceneManager.GetActiveScene().name.Contains("Day"))
            return;

        MainAnimator.SetBool("IsActive", true);
        isShowing = true;

        if (SingletonMB<BatterySystem>.Instance != null)
        {
            SingletonMB<BatterySystem>.Instance.AllowFlashlightReload = true;
        }
    }

    private void updateUi()
    {
        if (GameSave.Current == null || NumBatteriesText == null || InstructionAnimator == null)
            return;

        int battery = GameSave.Current.GetOwnedAmount("Battery");

        NumBatteriesText.text = battery.ToString();

        // The reload instruction shows only while at least one battery is owned.
        if (battery > 0)
        {
            InstructionAnimator.SetBool("IsActive", true);
        }
        else
        {
            InstructionAnimator.SetBool("IsActive", false);
        }
    }

    private void hideUi()
    {
        // Only a panel that is showing gets hidden, so isShowing and the animator's IsActive stay
        // in step.
        if (!isShowing)
            return;

        MainAnimator.SetBool("IsActive", false);

        isShowing = false;
    }
}
