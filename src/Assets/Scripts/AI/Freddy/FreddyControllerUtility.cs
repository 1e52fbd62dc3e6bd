/*
 * Wrappers that switch Freddy's peek behaviour on or off through the FreddyController singleton.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Util script to help with managing freddy's AI.
/// </summary>
public class FreddyControllerUtility : MonoBehaviour
{
    public void DisableFreddy()
    {
        // Acts only when the singleton and its FreddyBlock both exist, because the controller
        // calls the block without a null check.
        if (SingletonMB<FreddyController>.Instance && SingletonMB<FreddyController>.Instance.FreddyBlockBehavior)
        {
            SingletonMB<FreddyController>.Instance.DisableFreddyBehavior();
        }
    }

    public void EnableFreddy()
    {
        if (SingletonMB<FreddyController>.Instance && SingletonMB<FreddyController>.Instance.FreddyBlockBehavior)
        {
            SingletonMB<FreddyController>.Instance.EnableFreddyBehavior();
        }
    }
}
