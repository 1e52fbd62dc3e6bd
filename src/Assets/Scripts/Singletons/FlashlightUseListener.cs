// The game's own type: whether the flashlight button is shut off; the transition screen clears it.
public static class FlashlightUseListener
{
    public static bool DisableFlashlightButton { get; set; }

    public static void Reset() => DisableFlashlightButton = false;
}
