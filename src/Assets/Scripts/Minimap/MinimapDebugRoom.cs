/*
 * Holds a single room name, set in the editor, and has no behaviour.
 */
using UnityEngine;

public class MinimapDebugRoom : MonoBehaviour
{
    public string room;
}
