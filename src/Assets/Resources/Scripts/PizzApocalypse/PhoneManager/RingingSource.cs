/*
 * Wraps one AudioSource for RingController, scaling volume fades by maxVolume and letting another
 * source take over a ring mid-play.
 */
using UnityEngine;

public class RingingSource : MonoBehaviour
{
    [SerializeField]
    private AudioSource source;

    [SerializeField]
    private float maxVolume = 1f;

    public void set()
    {
        // Rewinds to the start and jumps to full volume.
        source.time = 0f;
        source.volume = maxVolume;
    }

    public void ring()
    {
        source.Play();
    }

    public void stop()
    {
        source.Stop();
    }

    public void adjustPitch(float amount)
    {
        // Additive, so each call leaves the pitch raised further.
        source.pitch += amount;
    }

    public void lerpVolume(float duration, float target, AnimationCurve fade)
    {
        if (source == null) return;

        lerpVolume(duration, source.volume, target, fade);
    }
    public void customLerp(float duration, float target)
    {
        if (source == null) return;

        lerpVolume(duration, source.volume, target, null);
    }
    /// <summary>
    /// start is an absolute volume while target is a fraction of maxVolume: with maxVolume 0.6,
    /// start 0 and target 1, the tween runs from 0 to 0.6.
    /// </summary>
    public void lerpVolume(float duration, float start, float target, AnimationCurve fade)
    {
        void changeVolume(float v) => source.volume = v;
        
        if (source == null) return;

        // Volume jumps to start at once, so the fade begins there rather than from the old volume.
        source.volume = start;

        if (fade == null)
        {
            LeanTween.value(source.gameObject, changeVolume, start, (target * maxVolume), duration);
        }
        else
        {
            LeanTween.value(source.gameObject, changeVolume, start, (target * maxVolume), duration).setEase(fade);
        }
    }

    public float getProgress()
    {
        return source.time;
    }

    public void playSound(RingingSource predecessor)
    {
        // Copies playback position and pitch from the predecessor so the ring continues without
        // restarting.
        source.time = predecessor.source.time;
        source.pitch = predecessor.source.pitch;

        Debug.Log("[RingingSource] Ring from " + this.source.gameObject.name);
        source.Play();
    }

    public void playSound(float time)
    {
        source.time = time;
        source.Play();

        Debug.Log("[RingingSource] Ring from " + this.source.gameObject.name);

    }

    public bool isPlaying()
    {
        return source.isPlaying;
    }
}
