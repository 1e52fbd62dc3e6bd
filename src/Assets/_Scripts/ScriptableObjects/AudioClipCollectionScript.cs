/*
 * Keeps named groups of weighted audio clips in an asset. AudioClipInfo picks from its own clips
 * and remembers the last index between calls. AudioClipCollectionScript builds a name-to-group
 * dictionary the first time a lookup finds it null. It then picks with its own switch over the
 * same play modes, without repeat avoidance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AudioClipInfo
{
    public string Name = string.Empty;
    public AudioClipWeightWrapper[] Clips = new AudioClipWeightWrapper[0];
    public bool UseWeight;

    /// <summary>
    /// Not serialized and starts at 0, so with two or more clips the first random pick can never be
    /// index 0.
    /// </summary>
    private int _lastPlayedIndex = 0;
    /// <summary>
    /// UseWeight chooses between the weighted and the plain random mode.
    /// </summary>
    public AudioClip RandomClip() => RandomClip((UseWeight ? PlayMode.SingleFromMultipleRandomByWeight : PlayMode.SingleFromMultipleRandom));
    public AudioClip RandomClip(PlayMode mode)
    {
        // An empty or null clip array returns null in every mode.
        if (Clips == null || Clips.Length < 1)
        {
            return null;
        }


        AudioClip result = null;
        switch (mode)
        {
            case PlayMode.SingleFirst:
                {
                    if (Clips.Length > 0)
                    {
                        result = Clips[0].Value;
                    }
                }
                break;
            case PlayMode.SingleFromMultipleRandom:
                // The int overload excludes its upper bound. A draw equal to the last index moves
                // up by one and wraps to 0. For example, with 3 clips and last index 2, a draw of
                // 2 becomes 3 and wraps to 0. With one clip, index 0 always repeats.
                var rng = UnityEngine.Random.Range(0, Clips.Length);

                if (_lastPlayedIndex == rng)
                {
                    rng++;
                }

                if (rng >= Clips.Length)
                {
                    rng = 0;
                }

                result = Clips[rng].Value;

                _lastPlayedIndex = rng;
                break;
            case PlayMode.SingleFromMultipleRandomByWeight:
                if (Clips.Length > 1)
                {
                    // The float overload includes both ends. The loop takes the first clip whose
                    // running total reaches the draw. For example, with weights 1 and 3, a draw of
                    // 2.5 passes 1 and stops at 4, giving the second clip.
                    var rndValue = UnityEngine.Random.Range(0f, Clips.Select(c => c.Weight).Sum());

                    var sum = 0f;
                    foreach (var clip in Clips)
                    {
                        sum += clip.Weight;
                        if (rndValue <= sum)
                        {
                            result = clip.Value;
                            break;
                        }
                    }

                    // Also reached when the matched entry's clip is null, in which case a uniform
                    // pick replaces it.
                    if (result == null)
                    {
                        result = Clips[UnityEngine.Random.Range(0, Clips.Length)].Value;
                    }
                }
                else if (Clips.Length > 0)
                {
                    result = Clips[0].Value;
                }
                break;
        }

        return result;
    }
}

[Serializable]
public class AudioClipWeightWrapper
{
    public AudioClip Value;
    /// <summary>
    /// Every clip weighs 1 unless set otherwise, and the constructor resets the weight to 1.
    /// </summary>
    public float Weight = 1f;

    public AudioClipWeightWrapper(AudioClip clip)
    {
        Value = clip;
        Weight = 1f;
    }
}

[CreateAssetMenu(fileName = "AudioClipData", menuName = "Scriptable Object/Audio Clip Collection")]
public class AudioClipCollectionScript : ScriptableObject
{
    [SerializeField]
    protected List<AudioClipInfo> AudioClips;

    /// <summary>
    /// Not serialized. It is rebuilt from AudioClips whenever it is found null.
    /// </summary>
    private Dictionary<string, AudioClipInfo> AudioClipCollection;

    public string[] GetNames => AudioClips?.Select(clip => clip.Name).ToArray() ?? new string[0];

    /// <summary>
    /// Dictionary.Add throws on a repeated Name, so names must be unique. Lookups are ordinal and
    /// case-sensitive.
    /// </summary>
    protected virtual void Start()
    {
        AudioClipCollection = new Dictionary<string, AudioClipInfo>();
        foreach (var item in AudioClips)
        {
            AudioClipCollection.Add(item.Name, item);
        }
    }

    public Dictionary<string, AudioClipInfo> GetAudioClipCollection()
    {
        if (AudioClipCollection == null)
        {
            Start();
        }
        return AudioClipCollection;
    }

    /// <summary>
    /// Defaults to SingleFirst, unlike AudioClipInfo.RandomClip. The clip converts through
    /// UnityEngine.Object's bool operator, so a missing name or an empty group gives false.
    /// </summary>
    public virtual bool TryGetClip(string name, out AudioClip clip, PlayMode mode = PlayMode.SingleFirst) => clip = GetClip(name, mode);
    /// <summary>
    /// Uses the mode argument rather than the group's UseWeight, and does not touch the group's
    /// last-played index. An unknown name returns null.
    /// </summary>
    public virtual AudioClip GetClip(string name, PlayMode mode = PlayMode.SingleFirst)
    {
        if (AudioClipCollection == null)
        {
            Start();
        }
        if (AudioClipCollection.TryGetValue(name, out AudioClipInfo list))
        {
            switch (mode)
            {
                case PlayMode.SingleFirst:
                    {
                        if (list.Clips.Length > 0)
                        {
                            return list.Clips[0].Value;
                        }
                    }
                    break;
                case PlayMode.SingleFromMultipleRandom:
                    if (list.Clips.Length > 1)
                    {
                        // Plain uniform pick, so the same clip can play twice in a row.
                        return list.Clips[UnityEngine.Random.Range(0, list.Clips.Length)].Value;
                    }
                    else if(list.Clips.Length > 0)
                    {
                        return list.Clips[0].Value;
                    }
                    break;
                case PlayMode.SingleFromMultipleRandomByWeight:
                    if(list.Clips.Length > 1)
                    {
                        var rndValue = UnityEngine.Random.Range(0f, list.Clips.Select(c => c.Weight).Sum());

                        var sum = 0f;
                        foreach (var clip in list.Clips)
                        {
                            sum += clip.Weight;
                            if(rndValue <= sum)
                            {
                                return clip.Value;
                            }
                        }

                        // A uniform pick is the fallback when the loop ends without reaching the
                        // draw.
                        return list.Clips[UnityEngine.Random.Range(0, list.Clips.Length)].Value;
                    }
                    else if(list.Clips.Length > 0)
                    {
                        return list.Clips[0].Value;
                    }
                    break;
                default:
                    break;
            }
        }
        return null;
    }
}
