/*
 * On enable, fires OnRoomLit or OnRoomUnlit based on whether the named room is lit. It fires
 * neither when a grandparent CinematicsController has AutoFixGenerator set while a GeneratorSystem
 * exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class AutoEventLightState : MonoBehaviour
{
    /// <summary>
    /// FormerlySerializedAs keeps values that were saved under the field name Room.
    /// </summary>
    [FormerlySerializedAs("Room")]
    public string m_room;
    public UnityEvent OnRoomLit;
    public UnityEvent OnRoomUnlit;

    private void OnEnable()
    {
        // Expects both a parent and a grandparent transform.
        if (transform.parent.parent.TryGetComponent<CinematicsController>(out var cinematic))
        {
            if (cinematic && cinematic.AutoFixGenerator && SingletonMB<GeneratorSystem>.Instance)
            {
                return;
            }
        }

        // Lit requires a LocationManager, IsRoomLit true and Room.GeneratorFlag set. Then either
        // an active GeneratorSystem, or no GeneratorSystem at all, confirms it.
        if (SingletonMB<LocationManager>.Instance && SingletonMB<LocationManager>.Instance.IsRoomLit(m_room) && Room.GeneratorFlag)
        {
            if (SingletonMB<GeneratorSystem>.Instance && SingletonMB<GeneratorSystem>.Instance.m_IsActive || SingletonMB<GeneratorSystem>.Instance == null)
            {
                OnRoomLit?.Invoke();
                return;
            }
        }
        OnRoomUnlit?.Invoke();
    }
}
