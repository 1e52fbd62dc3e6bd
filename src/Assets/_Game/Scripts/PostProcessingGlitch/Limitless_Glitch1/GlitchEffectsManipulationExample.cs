using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;

public class GlitchEffectsManipulationExample : MonoBehaviour
{
    public Volume volume;
    Limitless_Glitch1 m_Glitch;
    void Start()
    {
        if (volume == null)
        {
            return;
        }
        // get the Glitch effect inside your scene volume
        volume.profile.TryGet(out m_Glitch);
        if (m_Glitch is null)
        {
            Debug.Log("Add Glitch1 effect to your Volume component to make Manipulation Example work");
            return;
        }
        // activate the Glitch effect
        m_Glitch.active = true;
    }
    private void FixedUpdate()
    {
        // demo example of what respectively you can do with Glitch1 effect
        if(volume == null)
        {
            return;
        }
        if(m_Glitch is null)
        {
            return;
        }
        // A new value is rolled every physics step, so the multiplier jitters between -2 and 2 at
        // the fixed timestep rate rather than once per rendered frame.
        m_Glitch.bMultiplier.value = Random.Range(-2f, 2f);
    }
}
