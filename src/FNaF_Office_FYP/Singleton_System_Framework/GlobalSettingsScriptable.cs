/*
 * Singleton asset that holds menu range values and drives brightness through the gamma of Lift
 * Gamma Gain overrides in a set of volume profiles. SetBrightness writes the value into the
 * gamma's w component of every profile that has the override. GetBrightness reads it back from the
 * first such profile, and OnDestroy sets it back to 1.
 */
using MoreMountains.Feedbacks;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

[CreateAssetMenu(fileName = "GlobalSettings", menuName = "Scriptable Object Singleton/Global Settings")]
public class GlobalSettingsScriptable : SingletonSO<GlobalSettingsScriptable>
{
    public float mainMenuMin = -0.5f;
    public float mainMenuMax = 1f;
    public float titleMin = -0.5f;
    public float titleMax = 1f;
    public float gameOverMin = -2.5f;
    public float gameOverMax = 1f;
    [SerializeField] private VolumeProfile[] AffectedVolumes;

    public void SetBrightness(float brightness)
    {
        if (AffectedVolumes == null || AffectedVolumes.Length == 0)
        {
            return;
        }
        foreach(VolumeProfile volume in AffectedVolumes)
        {
            if(volume.TryGet(out LiftGammaGain liftGammaGain))
            {
                // Only w changes: gamma (1, 1, 1, 1) with brightness 0.5 becomes (1, 1, 1, 0.5);
                // Override also marks the parameter as overridden.
                liftGammaGain.gamma.Override(new Vector4(liftGammaGain.gamma.value.x, liftGammaGain.gamma.value.y, liftGammaGain.gamma.value.z, brightness));
            }
        }
    }

    public float GetBrightness()
    {
        if (AffectedVolumes != null && AffectedVolumes.Length > 0)
        {
            foreach (VolumeProfile volume in AffectedVolumes)
            {
                if (volume.TryGet(out LiftGammaGain liftGammaGain))
                {
                    // Returns the value from the first profile holding the override; 0 when none
                    // do or the array is empty.
                    return liftGammaGain.gamma.value.w;
                }
            }
        }

        return 0f;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Profiles are assets, so the brightness written by SetBrightness stays on them until w is
        // reset to 1 here.
        if (AffectedVolumes != null && AffectedVolumes.Length > 0)
        {
            foreach (VolumeProfile volume in AffectedVolumes)
            {
                if (volume.TryGet(out LiftGammaGain liftGammaGain))
                {
                    if(volume.name == "Main Camera Profile")
                    {
                        Vector4 ogGamma = liftGammaGain.gamma.value;
                        ogGamma.w = 1f;
                        liftGammaGain.gamma.Override(ogGamma);
                    }
                    else
                    {
                        Vector4 ogGamma = liftGammaGain.gamma.value;
                        ogGamma.w = 1f;
                        liftGammaGain.gamma.Override(ogGamma);
                    }
                }
            }
        }
    }

}
