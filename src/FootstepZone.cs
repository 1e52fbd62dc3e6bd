/*
 * Does the same footstep lookup as the player-location version, but per zone: it builds its own
 * id-to-index dictionary in Start, uses the same "default" fallback, and can randomly skip steps.
 * The player method always plays through the MixedAudioPlayer it is given. The NPC method instead
 * spawns positional audio through DirectionalAudioSystem when that singleton exists. Both return
 * false when the step is skipped or no entry matches.
 */
using System.Collections.Generic;

using UnityEngine;

using Random = UnityEngine.Random;


public class FootstepZone : MonoBehaviour
{
    [SerializeField] private FootstepData[] FootstepDataList;
    private Dictionary<string, int> FootstepDataListLUT;

    /// <summary>
    /// These are inspector slider bounds only; SetPlayChance writes the field without clamping.
    /// </summary>
    [SerializeField, Range(0.1f, MAX_PLAY_CHANCE)]
    private float PlayChance = MAX_PLAY_CHANCE;
    [SerializeField] private bool PlayAlong = false;

    private const byte MAX_PLAY_CHANCE = 100;
    private const string DEFAULT_FOOT_ID = "default";


    void Start()
    {
        FootstepDataListLUT = new Dictionary<string, int>();
        for (int i = 0; i < FootstepDataList.Length; i++)
        {
            FootstepDataListLUT.Add(FootstepDataList[i], i);
        }
    }

    public bool IsPlayAlong => PlayAlong;

    public bool TryDoPlayerFootstepSFX(string footid, ref MixedAudioPlayer audioPlayer, UnityEngine.Vector3 location, AudioMix mix = null)
    {
        // The skip roll runs only when PlayAlong is set and PlayChance is below 100. With
        // PlayChance 30, a float roll of 45 exceeds it and the step is dropped, so about 70
        // percent of steps are skipped.
        if (PlayAlong && PlayChance < MAX_PLAY_CHANCE && Random.Range(0.0f, MAX_PLAY_CHANCE) > PlayChance)
            return false;

        if (FootstepDataListLUT.ContainsKey(footid))
        {
            audioPlayer.mixedAudio.Clip = FootstepDataList[FootstepDataListLUT[footid]];
            audioPlayer.mixedAudio.Mix = FootstepDataList[FootstepDataListLUT[footid]].MixOverride;
            audioPlayer.PlayAudio();
            return true;
        }
        if (FootstepDataListLUT.ContainsKey(DEFAULT_FOOT_ID))
        {
            audioPlayer.mixedAudio.Clip = FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]];
            audioPlayer.mixedAudio.Mix = FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]].MixOverride;
            audioPlayer.PlayAudio();
            return true;
        }
        return false;
    }

    public bool TryDoNPCFootstepSFX(string footid, ref MixedAudioPlayer audioPlayer, Vector3 location, AudioMix mix = null)
    {
        // This call takes integer arguments, so the roll is 0 to 99. With PlayChance 30, the
        // values 31 to 99 (69 of 100) skip the step.
        if (PlayAlong && PlayChance < MAX_PLAY_CHANCE && Random.Range(0, MAX_PLAY_CHANCE) > PlayChance)
            return false;

        if (FootstepDataListLUT.ContainsKey(footid))
        {
            // When a DirectionalAudioSystem is present, the clip plays at location. Its mix comes
            // from the player's current mix, or from the mix argument when the player is null. The
            // entry's MixOverride is not applied on this path.
            if (SingletonMB<DirectionalAudioSystem>.Instance)
            {
                DirectionalAudioSystem.SpawnAudio(location, FootstepDataList[FootstepDataListLUT[footid]], false, audioPlayer ? audioPlayer.mixedAudio.Mix : mix, false);
            }
            else
            {
                audioPlayer.mixedAudio.Clip = FootstepDataList[FootstepDataListLUT[footid]];
                audioPlayer.mixedAudio.Mix = FootstepDataList[FootstepDataListLUT[footid]].MixOverride;
                audioPlayer.PlayAudio();
            }
            return true;
        }
        if (FootstepDataListLUT.ContainsKey(DEFAULT_FOOT_ID))
        {
            if (SingletonMB<DirectionalAudioSystem>.Instance)
            {
                DirectionalAudioSystem.SpawnAudio(location, FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]], false, audioPlayer ? audioPlayer.mixedAudio.Mix : mix, false);
            }
            else
            {
                audioPlayer.mixedAudio.Clip = FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]];
                audioPlayer.mixedAudio.Mix = FootstepDataList[FootstepDataListLUT[DEFAULT_FOOT_ID]].MixOverride;
                audioPlayer.PlayAudio();
            }
            return true;
        }
        return false;
    }

    public void SetPlayChance(float value)
    {
        PlayChance = value;
    }
}
