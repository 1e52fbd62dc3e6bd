/*
 * Singleton carrying a single flag, ForceTopLayer, which defaults to false.
 */
using UnityEngine;

public class FlashlightModifier : SingletonMB<FlashlightModifier>
{
    public bool ForceTopLayer = false;
}
