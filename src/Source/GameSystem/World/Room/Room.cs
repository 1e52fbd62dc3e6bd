/*
 * Sets up a room scene and drives its lights. When opened without a LocationManager, it records
 * its scene and loads the start scene; otherwise Start registers it as the current room and snaps
 * the minimap to it once that exists. Light state lives in LocationManager, keyed by room name,
 * and is always gated by GeneratorFlag: ToggleLights applies a requested state and notifies every
 * RoomLightEvents handler, while ValidateLight reapplies the stored state silently. OnValidate and
 * CopyFrom move doors and interactables between rooms in the editor.
 */
using LazyMagic;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class Room : MonoBehaviour
{
    public List<AutoMusic> MusicToLoad = new List<AutoMusic>();
    [SerializeField] Transform m_oswaldSpawnNode = null;

    public float offsetY;

    [SerializeField] GameObject m_lightingContainer = null;
    [SerializeField] GameObject m_spritesContainer = null;

    [SerializeField] GameObject m_collidersContainer = null;
    public RoomColliders m_roomCollidersContainer = null;

    [SerializeField] GameObject m_doorsContainer = null;
    [SerializeField] GameObject m_ventsContainer = null;
    [SerializeField] GameObject m_interactableContainer = null;

    [SerializeField] RoomPersistentNoiseHandler m_roomPersistentNoiseHandler = null;

    [SerializeField] Camera m_roomCamera = null;
    [SerializeField] OswaldTracker m_oswaldTracker = null;

    [SerializeField] GameObject m_lightOn;
    [SerializeField] GameObject m_lightOff;

    private Room toBeCopied;

    public GameObject LightingContainer { get => m_lightingContainer; }
    public OswaldTracker Tracker => m_oswaldTracker;
    /// <summary>
    /// Returns the first Global Light2D under the lighting container, including inactive children.
    /// </summary>
    public Light2D GlobalLight => m_lightingContainer?.GetComponentsInChildren<Light2D>(true).Where(l => l.lightType == Light2D.LightType.Global).FirstOrDefault() ?? null;
    public Volume GlobalVolumeLight => m_lightingContainer?.GetComponentInChildren<Volume>(true) ?? null;

    /// <summary>
    /// Builds a new array on each access, which is empty when no doors container is assigned.
    /// Inactive doors are included.
    /// </summary>
    public InteractableDoor[] InteractableDoors
    {
        get
        {
            if (!m_doorsContainer)
            {
                return new InteractableDoor[0];
            }
            return m_doorsContainer.GetComponentsInChildren<InteractableDoor>(true);
        }
    }

    public VentInteractable[] InteractableVents
    {
        get
        {
            if (!m_ventsContainer)
            {
                return new VentInteractable[0];
            }
            return m_ventsContainer.GetComponentsInChildren<VentInteractable>(true);
        }
    }

    /// <summary>
    /// Falls back to the room's own position when no spawn node is set.
    /// </summary>
    public Vector3 OswaldSpawnLocation
    {
        get
        {
            if (!m_oswaldSpawnNode)
            {
                return transform.position;
            }
            return m_oswaldSpawnNode.transform.position;
        }
    }

    public Camera RoomCamera { get => m_roomCamera; }
    /// <summary>
    /// Fetches the handler from this object once and caches it in the field.
    /// </summary>
    public RoomPersistentNoiseHandler RoomPersistentNoiseHandler { get => !m_roomPersistentNoiseHandler ? m_roomPersistentNoiseHandler = GetComponent<RoomPersistentNoiseHandler>() : m_roomPersistentNoiseHandler; }

    private void OnEnable()
    {
        // A room started directly with no LocationManager stores its scene name in
        // DEBUG_RoomLoadInfo, then boots through "ScreenStart_FromScene".
        if (!SingletonMB<LocationManager>.Instance)
        {
            LocationManager.DEBUG_RoomLoadInfo = new RoomLoadInfo() { sceneRoom = gameObject.scene.name };
            SceneFader.LoadScene("ScreenStart_FromScene");
        }
    }
   
    public UnityEvent OnRoomLoaded;
    public void Start()
    {
        // Assumes m_roomCamera is assigned.
        offsetY = m_roomCamera.transform.localPosition.y;
    
        if (SingletonMB<LocationManager>.Instance)
        {
            SingletonMB<LocationManager>.Instance.SetCurrentRoom(this);
        }

        // The minimap may not exist yet, so the snap waits until its instance appears.
        this.InvokeDelayed(new WaitUntil(() => SingletonMB<HUDMinimap>.Instance), () =>
        {
            SingletonMB<HUDMinimap>.Instance.SnapToRoom(name);
        });
    }

    /// <summary>
    /// With a GeneratorSystem and at least one of GeneratorCanTrip or GeneratorCinematic, the
    /// static GeneratorSystem.IsActive decides. With no GeneratorSystem but both of those present,
    /// GeneratorCinematic.IsActive decides. Every other case gives true, for example no generator
    /// objects at all.
    /// </summary>
    public static bool GeneratorFlag
    {
        get
        {
            if (!SingletonMB<GeneratorSystem>.Instance || (!SingletonMB<GeneratorCanTrip>.Instance && !SingletonMB<GeneratorCinematic>.Instance))
            {
                if (SingletonMB<GeneratorCanTrip>.Instance && SingletonMB<GeneratorCinematic>.Instance)
                {
                    return SingletonMB<GeneratorCinematic>.Instance.IsActive;
                }
                return true;
            }
            else
            {
                return GeneratorSystem.IsActive;
            }
        }
    }

    /// <summary>
    /// Ignores the generator and does nothing unless both light objects are assigned.
    /// </summary>
    public void ToggleFakeLights(bool light)
    {
        if (m_lightOn != null && m_lightOff != null)
        {
            m_lightOn.SetActive(light);
            m_lightOff.SetActive(!light);
        }
    }

    public void ToggleLights(bool flag)
    {
        // Lights on only when asked, when the on object exists and when GeneratorFlag holds.
        // Otherwise the off object is shown; with no off object assigned, nothing changes here.
        if ((m_lightOn != null && flag) && GeneratorFlag == true)
        {
            m_lightOn.SetActive(true);
            if (m_lightOff != null) m_lightOff.SetActive(false);
        }
        else if (m_lightOff != null)
        {
            m_lightOff.SetActive(true);
            if (m_lightOn != null) m_lightOn.SetActive(false);
        }

        // Handlers get flag && GeneratorFlag whether or not the light objects exist.
        for (int i = 0; i < RoomLightEvents.ActiveEventHandlers.Count; i++)
        {
            RoomLightEvents.ActiveEventHandlers[i].InvokeEvent(flag && GeneratorFlag);
        }
    }

    /// <summary>
    /// Same selection as ToggleLights, but driven by LocationManager's stored state, and it
    /// notifies no handlers.
    /// </summary>
    public void ValidateLight()
    {
        bool flag = IsRoomLit();
        if (m_lightOn != null && flag && GeneratorFlag == true)
        {
            m_lightOn.SetActive(true);
            if (m_lightOff != null) m_lightOff.SetActive(false);
        }
        else if (m_lightOff != null)
        {
            m_lightOff.SetActive(true);
            if (m_lightOn != null) m_lightOn.SetActive(false);
        }
    }
    public void OnSwitchToggleLight()
    {
        LocationManager.ToggleLights(this?.name ?? string.Empty);
    }

    public bool IsRoomLit()
    {
         return SingletonMB<LocationManager>.Instance.IsRoomLit(this?.name ?? string.Empty) && GeneratorFlag;
    }

    /// <summary>
    /// Matches by substring of the door's name, so "Hall" also finds "Door_Hallway". The first
    /// match in hierarchy order wins.
    /// </summary>
    public bool TryFindDoorTo(string room, out InteractableDoor result)
    {
        result = null;
        foreach (InteractableDoor door in InteractableDoors)
        {
            if (door.name.Contains(room))
            {
                result = door;
                return true;
            }
        }

        return false;
    }

    private void OnValidate()
    {
        // Copies once, then clears the reference so later validations do nothing.
        if (toBeCopied)
        {
            CopyFrom(this, toBeCopied);
            toBeCopied = null;
        }
    }

    /// <summary>
    /// Moves rather than duplicates: doors and interactable children are reparented from other into
    /// current. Only active doors are moved, because GetComponentsInChildren is called without
    /// includeInactive.
    /// </summary>
    public static void CopyFrom(Room current, Room other)
    {
        if (current && other)
        {
            current.transform.position = other.transform.position;
            //Copy doors and interactables
            foreach (var item in other.m_doorsContainer.transform.GetComponentsInChildren<InteractableDoor>())
            {
                item.transform.SetParent(current.m_doorsContainer.transform);
            }
            // Children are collected first because reparenting during the loop would shift
            // childCount and the indices.
            List<Transform> children = new List<Transform>();
            for (int i = 0; i < other.m_interactableContainer.transform.childCount; i++)
            {
                children.Add(other.m_interactableContainer.transform.GetChild(i));

            }
            foreach (var child in children)
            {
                child.SetParent(current.m_interactableContainer.transform);
            }
        }
    }
    public class RoomLoadInfo
    {
        public string sceneRoom;
    }
}
