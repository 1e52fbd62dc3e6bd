using UnityEngine;

/// <summary>
/// The static reference to if the game is paused.
/// </summary>
public class PausedTag : MonoBehaviour
{
    /// <summary>
    /// The static reference of the script that's in the scene, if it exists.
    /// </summary>
    public static PausedTag Instance { get; private set; }

    /// <summary>
    /// The game counts as paused while Instance is set. If several tags wake, the last one wins.
    /// </summary>
    private void Awake()
    {
        // Assign the static Instance property.
        Instance = this;
    }

    private void OnDestroy()
    {
        // When the script is destroyed, we destroy the static Instance property in turn.
        Instance = null;
    }
}
