// The game's own missing type: a quick-time event that QuickTimeController queues and feeds input to.
using UnityEngine.InputSystem;

public interface IQuickTimeHandle
{
    bool IsExpired { get; }
    bool ValidateInput(InputAction inputAction);
}
