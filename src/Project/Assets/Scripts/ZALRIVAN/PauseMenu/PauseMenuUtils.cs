/*
 * Forwards calls to the pause menu and inventory slider singletons, and each method does nothing
 * when its singleton is absent.
 */
using UnityEngine;

public class PauseMenuUtils : MonoBehaviour
{
    public static void TryOpenPausePanel(string Panel)
    {
        if(SingletonMB<PauseMenu>.Instance)
           SingletonMB<PauseMenu>.Instance.TryOpenPanel(Panel);
    }

    public void DisablePauseInputForLength(float Length)
    {
        if (SingletonMB<PauseMenu>.Instance)
            SingletonMB<PauseMenu>.Instance.ReadyDelayCall(Length);
    }

    /// <summary>
    /// This single-argument form passes true so that the slider waits on selection.
    /// </summary>
    public void EnableInventorySliderWaitForSelection(ManagedInteractable Int)
    {
        EnableInventorySlider(Int, true);
    }

    public void EnableInventorySlider(ManagedInteractable Int, bool WaitOnSliderSelection = false)
    {
        // The slider opens only when the interactable requires an item and the slider is not
        // already active.
        if (SingletonMB<InventorySlider>.Instance && Int.CheckItemRequired() && !SingletonMB<InventorySlider>.Instance.SliderActive())
        {
            Int.ActivateInventorySliderAtThisInteractable(WaitOnSliderSelection);
        }
    }
}
