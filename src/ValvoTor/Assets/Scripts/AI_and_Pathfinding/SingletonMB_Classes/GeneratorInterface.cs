/*
 * Connects scene objects to the generator system. Each enabled instance sits in a static list that
 * GeneratorSystem walks to invoke OnGeneratorPowered or OnGeneratorShutdown. On enable, each
 * instance also fires one post-room-load event matching the current power state.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

public class GeneratorInterface : MonoBehaviour
{
    public static List<GeneratorInterface> ActiveEventHandlers = new List<GeneratorInterface>();
    public UnityEvent OnGeneratorPowered;
    public UnityEvent OnGeneratorShutdown;
    public UnityEvent PostRoomLoadGeneratorActive;
    public UnityEvent PostRoomLoadGeneratorInactive;


    /// <summary>
    /// The static list is rebuilt if null before this object adds itself. GeneratorSystem.IsActive
    /// is true when no generator system exists, so the active event fires then.
    /// </summary>
    private void OnEnable()
    {
        if (ActiveEventHandlers == null)
            ActiveEventHandlers = new List<GeneratorInterface>();
        ActiveEventHandlers?.Add(this);
        if (GeneratorSystem.IsActive) PostRoomLoadGeneratorActive?.Invoke();
        else PostRoomLoadGeneratorInactive?.Invoke();
    }
    private void OnDisable() => ActiveEventHandlers?.Remove(this);

    /// <summary>
    /// Routes through the generator system so its events, save state and handler list stay in step.
    /// Without a system, IsActive reads true and the shutdown call is skipped.
    /// </summary>
    public void TogglePower()
    {
        if (GeneratorSystem.IsActive) GeneratorSystem.Instance?.DoGeneratorShutdown();
        else GeneratorSystem.Instance?.DoGeneratorPowered();
    }
}
