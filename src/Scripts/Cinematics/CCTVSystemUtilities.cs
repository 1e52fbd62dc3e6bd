using UnityEngine;

public class CCTVSystemUtilities : MonoBehaviour
{
    public void OpenCamera() => CCTVSystem.Run();
    public void ExitCamera() => CCTVSystem.Exit();

    /// <summary>
    /// Sets the CCTV monitor system's controls enabled or disabled
    /// </summary>
    /// <param name="flag">Value to set the controls as</param>
    public void ToggleControls(bool flag)
    {
        // Does nothing when no MonitorSelection instance exists, so the controls keep their
        // current state.
        var cctvSystem = MonitorSelection.Instance;
        if (cctvSystem != null)
            cctvSystem.controlsEnabled = flag;
    }
}
