/*
 * Instance wrappers around MapPanel's static open and close calls, logging each open.
 */
using UnityEngine;

public class MapPanelCommands : MonoBehaviour
{
    public void OpenWorldMap()
    {
        Log.Message("Opening World Map");

        MapPanel.OpenWorldMap();
    }

    public void CloseWorldMap()
    {
        MapPanel.CloseWorldMap();
    }
}
