/*
 * TurnOffMonitor starts a coroutine that polls every 0.1 seconds for a MonitorSelection and
 * disables its camera events once one exists.
 */
using System.Collections;
using UnityEngine;

public class CCTVConditions : MonoBehaviour
{
    public void TurnOffMonitor()
    {
        StartCoroutine(WaitForMonitorSelection());
    }
    IEnumerator WaitForMonitorSelection()
    {
        MonitorSelection monitorSelection = null;
        // Ends on the first pass that finds one, after that pass's wait; if none ever appears it
        // keeps polling.
        while (monitorSelection == null)
        {
            monitorSelection = FindObjectOfType<MonitorSelection>();
            if (monitorSelection != null)
                monitorSelection.DisableCameraEvents();
            yield return new WaitForSeconds(.1f);
        }
    }
}
