using UnityEngine;

/// <summary>
/// An little Entity in a cinematic. 
/// </summary>
public class CinematicActor : CinematicBehaviour
{
    #region Unity Callbacks
    /// <summary>
    /// Empty callbacks, but Unity still calls them on every enabled instance.
    /// </summary>
    void Start()
    {
    }

    // Update is called once per frame
    private void Update()
    {

    }
    #endregion
}
