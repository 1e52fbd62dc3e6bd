/*
 * Test prop for the directional audio system. It holds a distance of whole rooms plus an extra
 * step of 0–3 and plays its AudioSource clip at the volume DirectionalAudioSystem.CalculateVolume
 * returns, once or on a repeating coroutine. Each play copies that volume into any
 * Audio2DSpatialSimulation on the object and enables it; Stop halts the loop and source and
 * disables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DirectionAudioTestProp : MonoBehaviour
{
    [Range(1.0f, 10.0f)]
    public int RoomsAway = 1;
    [Range(0.0f, 3.0f)]
    public float ExtraDistance;
    public bool DoEcho;

    public FloatRange LoopInterval;

    private Coroutine CurrentLoopCoroutine;

    private IEnumerator LoopPlay()
    {
        while(true)
        {
            this.PlayAudio();

            // Waits for LoopInterval converted to a float, and keeps looping until PlayOneshot,
            // PlayLoop or Stop stops the coroutine.
            yield return new WaitForSeconds((float)LoopInterval);
        }
    }

    private void IncreaseDistance()
    {
        // Carries into a room once the extra would exceed 3; example: Extra 3 with Rooms 1 becomes
        // Extra 0 with Rooms 2.
        if ((this.ExtraDistance + 1) > 3)
        {
            this.RoomsAway += 1;
            this.ExtraDistance -= 3;
        }
        else
        {
            this.ExtraDistance += 1;
        }
    }

    private void DecreaseDistance()
    {
        if ((this.ExtraDistance - 1) < 0)
        {
            // Borrows a room when the extra would drop below 0, so Rooms 2 with Extra 0 becomes
            // Rooms 1 with Extra 3; at one room the extra is set to 0 instead.
            if (this.RoomsAway > 1)
            {
                this.RoomsAway -= 1;
                this.ExtraDistance += 3;
            }
            else
            {
                this.ExtraDistance = 0;
            }
        }
        else
        {
            this.ExtraDistance -= 1;
        }
    }

    private void PlayOneshot()
    {
        if (this.CurrentLoopCoroutine != null)
            this.StopCoroutine(this.CurrentLoopCoroutine);

        this.PlayAudio();
    }

    private void PlayLoop()
    {
        // Stopping the previous loop first means only one loop coroutine runs at a time.
        if (this.CurrentLoopCoroutine != null)
            this.StopCoroutine(this.CurrentLoopCoroutine);

        this.CurrentLoopCoroutine = this.StartCoroutine(this.LoopPlay());
    }

    private void PlayAudio()
    {
        var source = this.GetComponent<AudioSource>();

        if (source != null)
        {
            // attr is passed by ref, so CalculateVolume may change it.
            var attr = this.DoEcho ? SND_ATTR.ECHO : SND_ATTR.NONE;
            source.volume = DirectionalAudioSystem.CalculateVolume(this.RoomsAway, this.ExtraDistance, ref attr);

            var spatialSim = this.GetComponent<Audio2DSpatialSimulation>();
            if (spatialSim != null)
            {
                spatialSim.volume = source.volume;
                spatialSim.enabled = true;
            }

            source.PlayOneShot(source.clip);
        }
    }

    private void Stop()
    {
        if (this.CurrentLoopCoroutine != null)
            this.StopCoroutine(this.CurrentLoopCoroutine);

        var source = this.GetComponent<AudioSource>();
        if (source != null)
        {
            source.Stop();
        }

        var spatialSim = this.GetComponent<Audio2DSpatialSimulation>();
        if (spatialSim != null) spatialSim.enabled = false;
    }
}
