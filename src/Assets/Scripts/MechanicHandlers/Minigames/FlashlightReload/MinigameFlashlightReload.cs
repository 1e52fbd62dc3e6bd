/*
 * Handles hold-to-reload for the flashlight. StartInput begins timing only if a battery and a
 * flashlight are owned. A hold past commitDuration shows the fill bar, and a hold reaching
 * reloadDuration spends one battery and fires OnComplete. Both coroutines check isInputDown each
 * frame, so Clear and ReleaseInput end them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MinigameFlashlightReload : MonoBehaviour
{
    [SerializeField] private Image FillBar;
    [SerializeField] private GameObject ReloadUi;

    [SerializeField] private bool isInputDown;
    [SerializeField] private bool isHoldCommited;
    /// <summary>
    /// Measured from StartTime, which only StartInput sets.
    /// </summary>
    private float HeldLength {
        get {
            return Time.time - StartTime;
        }
    }

    [SerializeField] private float StartTime;

    [Tooltip("Hold this long to show you want to reload.")]
    [SerializeField] private float commitDuration = 0.2f;

    [Tooltip("Takes this long to change battery. Should be greater than commitDuration.")]
    private float reloadDuration = 3f;

    [SerializeField] private bool ClearInventoryNotifOnDestory = true;
    

    public System.Action OnComplete;

    public bool IsReloading { get { return isInputDown; } }

    public void Clear()
    {
        isInputDown = false;
        isHoldCommited = false;
        StopAllCoroutines();
        ReloadUi.SetActive(false);
    }

    public bool StartInput()
    {
        // Returns true when no reload can start (no save, no battery or no flashlight) and false
        // once a hold has begun.
        if (GameSave.Current == null || 
            GameSave.Current.GetOwnedAmount("Battery") == 0 ||
            GameSave.Current.GetOwnedAmount("Flashlight") == 0)
        {
            return true;
        }

        StartTime = Time.time;
        isInputDown = true;
        StartCoroutine(ProcessInputStarted());
        return false;
    }

    public bool ReleaseInput()
    {
        if (!isInputDown)
            return false;

        Clear();

        // A release before commitDuration is reported as a tap and returns true. Example: 0.1 s
        // against the default 0.2 s returns true.
        if (HeldLength < commitDuration)
            return true;
        else
            return false;
    }

    private IEnumerator ProcessInputStarted()
    {
        while (isInputDown)
        {
            if (HeldLength >= commitDuration && !isHoldCommited)
            {
                isHoldCommited = true;
                StartCoroutine(ProcessReload());
                yield break;
            }
            yield return null;
        }
    }
    private IEnumerator ProcessReload()
    {
        ReloadUi.SetActive(true);
        while (isInputDown)
        {
            // Fill is the whole held time over reloadDuration, so the bar already reads about 0.07
            // when it appears at 0.2 s of 3 s.
            FillBar.fillAmount = Mathf.Clamp01(HeldLength/reloadDuration);
            if (HeldLength >= reloadDuration)
            {
                CompleteReload();
                yield break;
            }
            yield return null;
        }
    }

    private void CompleteReload()
    {
        isInputDown = false;
        isHoldCommited = false;
        ReloadFlashlight();
        ReloadUi.SetActive(false);

        OnComplete?.Invoke();
    }

    private void ReloadFlashlight()
    {
        // The first owned item whose key contains Battery is used. With one or fewer left its
        // entry is removed; otherwise its amount is decremented.
        GameSave.SavedItem battery = GameSave.Current.GetOwnedItems().FirstOrDefault(x => x.Key.Contains("Battery")).Value;
        string key = GameSave.Current.GetOwnedItems().FirstOrDefault(x => x.Key.Contains("Battery")).Key;

        if (battery.amount <= 1)
        {
            GameSave.Current.GetOwnedItems().Remove(key);
        } else
        {
            battery.amount--;
        }

        ItemGetController.ExplicitInventoryChange?.Invoke("Battery", -1);
        SingletonMB<BatterySystem>.Instance.AddBatteryBar();
        SingletonMB<BatterySystem>.Instance.OnFlashlightReloaded?.Invoke();
    }

    private void OnDestroy()
    {
        if (ClearInventoryNotifOnDestory)
            ItemGetController.Clear?.Invoke();
    }
}
