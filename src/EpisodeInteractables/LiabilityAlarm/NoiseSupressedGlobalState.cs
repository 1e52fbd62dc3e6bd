/*
 * Waits after enable until the HUD is initialized, the noise system exists and the meter is
 * showing, then hides the noise meter; EnableNoiseMeter shows it again.
 */
using UnityEngine;

public class NoiseSupressedGlobalState : SingletonMB<NoiseSupressedGlobalState>
{
    protected void OnEnable()
    {
        this.InvokeDelayed(new WaitUntil(() => MainHUDHandler.Instance && MainHUDHandler.Instance.IsInitialized && SingletonMB<NoiseSystem>.Instance && MainHUDHandler.Instance.NoiseIsVisible && MainHUDHandler.Instance.GetNoiseVisibility()), () =>
        {
            MainHUDHandler.Instance.SetNoiseVisibility(false);
        });
    }

    public void EnableNoiseMeter()
    {
        MainHUDHandler.Instance.SetNoiseVisibility(true);
    }
}
