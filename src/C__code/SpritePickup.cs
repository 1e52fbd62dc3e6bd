/*
 * Data-only component holding a force-hide flag and an onPickup event, with no logic of its own.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpritePickup : MonoBehaviour
{
    public bool forceHideOnPickup;
    public UnityEvent onPickup;
}
