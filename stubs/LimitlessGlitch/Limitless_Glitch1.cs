// Stand-in for the Limitless Glitch asset: the Glitch1 volume override, its settings kept as set; nothing is drawn.
using UnityEngine.Rendering;

public class Limitless_Glitch1 : VolumeComponent
{
    public FloatParameter bMultiplier = new FloatParameter(1f);
}
