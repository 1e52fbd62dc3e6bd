/*
 * Tracks, in a static field, the most recently enabled dark-room tag. HasActiveTag stays true
 * until any tag is disabled.
 */
using UnityEngine;

public class HeartRateDarkRoomTag : MonoBehaviour
{
    static HeartRateDarkRoomTag ActiveTag;
    
    public static bool HasActiveTag => ActiveTag != null;

    private void OnEnable()
    {
        ActiveTag = this;
    }

    private void OnDisable()
    {
        ActiveTag = null;
    }
}
