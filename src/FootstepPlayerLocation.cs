/*
 * Plays a footstep sound chosen by surface id on a MixedAudioPlayer the caller passes in. Each
 * FootstepData entry converts implicitly to its id string and to one of its clips, picked at
 * random. Start builds a dictionary from id to array index, so TryDoFootstepSFX can only run after
 * Start. An unknown id falls back to the entry with id "default", and the method returns false
 * when neither exists.
 */
using System.Linq;

using System.Collections.Generic;
using UnityEngine;

using Random = UnityEngine.Random;

[System.Serializable]
public struct FootstepData
{
    [SerializeField] private string Id;
    [SerializeField] private AudioMix _MixOverride;
    [SerializeField] private AudioClip[] Clips;


    public AudioMix MixOverride => _MixOverride;

    public static implicit operator string(FootstepData footprint) => footprint.Id;
    public static implicit operator AudioClip(FootstepData footprint)
    {
        if (footprint.Clips == null)
            return null;

        // Integer Random.Range excludes its upper bound, so with three clips the index is 0, 1 or
        // 2. A null array yields no clip; a non-null array must also be non-empty.
        return footprint.Clips.ElementAt(Random.Range(0, footprint.Clips.Count()));
    }
    public FootstepData(string Id)
    {
        this.Id = Id;
        _MixOverride = null;
        Clips = null;
    }
}
public class FootstepPlayerLocation : SingletonMB<FootstepPlayerLocation>
{
    [SerializeField] private FootstepData[] FootstepDataList;
    private Dictionary<string, int> FootstepDataListLUT;

    private const string DEFAULT_FOOT_ID = "default";

    void Start()
    {
        FootstepDataListLUT = new Dictionary<string, int>();
        for (int i = 0; i < FootstepDataList.Length; i++)
        {
            // Dictionary.Add throws on a repeated or null id, so each entry needs a unique,
            // non-null id.
            FootstepDataListLUT.Add(FootstepDataList[i], i);
        }
    }

    public bool TryDoFootstepSFX(string footid, ref MixedAudioPlayer audioPlayer, Vector3 position, AudioMix mix = null)
    {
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

}
