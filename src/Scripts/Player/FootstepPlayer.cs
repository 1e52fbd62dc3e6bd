/*
 * Plays the player character's footsteps whenever DoFootstepSFX is called with a foot id. The
 * trigger callbacks track the footstep zones the player stands in and the nearest one, and a
 * room-loaded subscription drops zones that have been destroyed. A step fires every play-along
 * zone, then lets the nearest zone and the FootstepPlayerLocation singleton claim it in turn. Only
 * when neither claims it does the step play this component's own clip for the id or for "default",
 * with that entry's mix override.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MixedAudioPlayer))]
public class FootstepPlayer : MonoBehaviour
{
    List<FootstepZone> FootstepZonesInRange = new List<FootstepZone>();
    private FootstepZone NearestOverrideZone;

    [SerializeField] private FootstepData[] Data;
    private Dictionary<string, int> DataLUT;

    private const string DEFAULT_FOOT_ID = "default";

    [SerializeField] private MixedAudioPlayer AudioPlayer;

    IEnumerable<FootstepZone> PlayAlongFootstepZonesInRange => FootstepZonesInRange.Where(zone => zone.IsPlayAlong);
    
    public AudioMix Mix => AudioPlayer?.mixedAudio?.Mix;

     void Start()
    {
        DataLUT = new Dictionary<string, int>();

        for (int i = 0; i < Data.Length; i++)
        {
            DataLUT.Add(Data[i], i);
        }

        AudioPlayer = GetComponent<MixedAudioPlayer>();

        if (SingletonMB<LocationManager>.Instance)
        {
            // Removes destroyed zones each time a room loads; the subscription is only made if
            // LocationManager exists at Start.
            SingletonMB<LocationManager>.Instance.OnRoomLoaded += CleanNullZones;

        }
    }

    private void OnDestroy()
    {
        if (SingletonMB<LocationManager>.Instance)
        {
            // Unsubscribes so the room-loaded event no longer calls into a destroyed component.
            SingletonMB<LocationManager>.Instance.OnRoomLoaded -= CleanNullZones;
        }
    }

    void CleanNullZones()
    {
        // Unity's equality treats destroyed zones as null, so this removes both destroyed and null
        // entries.
        FootstepZonesInRange.RemoveAll(zone => zone == null);
    }

     void OnTriggerEnter(Collider col)
     {
         FootstepZone zone = col.GetComponent<FootstepZone>();
         if (zone != null)
         {
             FootstepZonesInRange.Add(zone);
             
             NearestOverrideZone = FootstepZonesInRange[0];

             for (int i = 1; i < FootstepZonesInRange.Count; i++)
             {
                 if ((FootstepZonesInRange[i].transform.position - transform.position).sqrMagnitude < ((NearestOverrideZone.transform.position - transform.position).sqrMagnitude))
                 {
                     NearestOverrideZone = FootstepZonesInRange[i];
                 }
             }
         }
     }
     void OnTriggerExit(Collider col)
     {
         FootstepZone zone = col.GetComponent<FootstepZone>();
         if (zone != null)
         {
             FootstepZonesInRange.Remove(zone);
             NearestOverrideZone = null;
             if (FootstepZonesInRange.Count < 1)
             {
                 return;
             }
             
             NearestOverrideZone = FootstepZonesInRange[0];

             for (int i = 1; i < FootstepZonesInRange.Count; i++)
             {
                 if ((FootstepZonesInRange[i].transform.position - transform.position).sqrMagnitude < ((NearestOverrideZone.transform.position - transform.position).sqrMagnitude))
                 {
                     NearestOverrideZone = FootstepZonesInRange[i];
                 }
             }
         }
     }

     public void DoFootstepSFX(string footID)
     {
         foreach (var zone in PlayAlongFootstepZonesInRange)
         {
             zone.TryDoPlayerFootstepSFX(footID, ref AudioPlayer, transform.position, Mix);
         }
         
         // Unity's bool conversion also skips a destroyed nearest zone, which CleanNullZones does
         // not clear.
         if(NearestOverrideZone && NearestOverrideZone.TryDoPlayerFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
         {
             return;
         }
 
         if(SingletonMB<FootstepPlayerLocation>.Instance && SingletonMB<FootstepPlayerLocation>.Instance.TryDoFootstepSFX(footID, ref AudioPlayer, transform.position, Mix))
         {
             return;
         }

         if (DataLUT.ContainsKey(footID))
         {
             AudioPlayer.mixedAudio.Clip = Data[DataLUT[footID]];
             // The entry's MixOverride replaces the player's mix before playback, and it stays in
             // place for later steps.
             AudioPlayer.mixedAudio.Mix = Data[DataLUT[footID]].MixOverride;
             AudioPlayer.PlayAudio();
         }
         else if (DataLUT.ContainsKey(DEFAULT_FOOT_ID))
         {
             AudioPlayer.mixedAudio.Clip = Data[DataLUT[DEFAULT_FOOT_ID]];
             AudioPlayer.mixedAudio.Mix = Data[DataLUT[DEFAULT_FOOT_ID]].MixOverride;
             AudioPlayer.PlayAudio();
         }
     }
}
