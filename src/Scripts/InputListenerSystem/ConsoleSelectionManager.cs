/// <summary>
/// Not much to do here really.
/// </summary>
public class ConsoleSelectionManager : SelectionManager {

    /// <summary>
    /// A very high priority so it overrules UI, but not all.
    /// </summary>
    public override int Priority => 99999;
    
    /// <summary>
    /// These only register and deregister events, and the base OnEnable and OnDisable are not
    /// called.
    /// </summary>
    protected override void OnEnable() {
        RegisterEvents();
    }

    protected override void OnDisable() {
        DeregisterEvents();
    }
}
