// The game's listener of control scheme changes, registered with GameInput.Register(handle).
public interface IControlsChangedHandle
{
    void OnControlsChanged();
}
