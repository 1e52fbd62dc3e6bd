// The game's own type: the control scheme names of the input actions asset, as GameInput reports them.
public static class Constants
{
    public const string KEYBOARD_CONTROL_SCHEME = "KeyboardMouse";
    public const string GAMEPAD_CONTROL_SCHEME = "Gamepad";
    public const string DUALSHOCK_CONTROL_SCHEME = "Gamepad_Dualshock";
    public const string DUALSENSE_CONTROL_SCHEME = "Gamepad_Dualsense";
    public const string SWITCH_CONTROL_SCHEME = "Switch";
    public const string ATARI_CONTROL_SCHEME = "Atari";
}
