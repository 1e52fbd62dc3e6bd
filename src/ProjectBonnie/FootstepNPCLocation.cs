/*
 * Holds a footstep table for one location, which NPC step methods ask to play a step before they
 * use their own clips. TryDoFootstepSFX looks up the id, or "default", in a lookup built in Start
 * and plays it spatially when DirectionalAudioSystem exists, or through the caller's player
 * otherwise. A true result tells the caller the step was handled.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class FootstepNPCLocation : MonoBehaviour
{
    [SerializeField] private FootstepData[] FootstepDataList;
    Dictionary<string, int> FootstepDataListLUT;
    private const string DEFAULT_FOOT_ID = "default";
    /// <summary>
    /// True when the table holds an entry that compares equal to the "default" id.
    /// </summary>
    private bool HasDefault => FootstepDataList != null && FootstepDataList.Length > 0 && FootstepDataList.Where(dat => dat == DEFAULT_FOOT_ID).Count() > 0;

    private void Start()
    {
        FootstepDataListLUT = new Dictionary<string, int>();
        
        for (int i = 0; i < FootstepDataList.Length; i++)
        {
            FootstepDataListLUT.Add(FootstepDataList[i], i);
        }
    }

    /// <summary>
    /// Appends a "default" entry when none exists; the lookup is built in Start from the array, so
    /// the entry is only found through it if this runs before Start.
    /// </summary>
    private void Initialize()
    {
        if(!HasDefault)
        {
            FootstepDataList = FootstepDataList.Append(new FootstepData(DEFAULT_FOOT_ID)).ToArray();
        }
    }

    public bool TryDoFootstepSFX(string footid, ref MixedAudioPlayer audioPlayer, Vector3 position, AudioMix mix = null)
    {
        // A disabled component reports false so the caller falls through to its own clips.
        if(!enabled)
        {
            return false;
        }

        if(FootstepDataListLUT.ContainsKey(footid))
        {
            
            if (SingletonMB<DirectionalAudioSystem>.Instance != null)
            {
                // The caller's player supplies the mix when it is non-null; otherwise the mix
                // argument is used.
                DirectionalAudioSystem.SpawnAudio(position, FootstepDataList[FootstepDataListLUT[footid]], false, audioPlayer ? audioPlayer.mixedAudio.Mix : mix);
            }
            else
            {
                // Without the directional system the caller's player is required, and its clip is
                // left set to this table's entry.
                audioPlayer.mixedAudio.Clip = FootstepDataList[FootstepDataListLUT[footid]];
                audioPlayer.PlayAudio();
            }

            return true;
        }

        if(FootstepDataListLUT.ContainsKey(DEFAULT_FOOT_ID))
        {
            if (SingletonMB<DirectionalAudioSystem>.Instance != null)
            {
                DirectionalAudioSystem.SpawnAudio(position, FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]], false, audioPlayer ? audioPlayer.mixedAudio.Mix : mix);
            }
            else
            {
                audioPlayer.mixedAudio.Clip = FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]];
                audioPlayer.PlayAudio();
            }
            return true;
        }
        return false;
    }
}
