/*
 * Plays audio-visual effects from AllEffects one at a time, by index. QueueEffect holds a single
 * pending index, and Update starts it only after the current effect's duration has passed. If an
 * effect has played, StopAllEffects stops its sound loop, drops the pending one and disables the
 * component so Update no longer runs.
 */
using UnityEngine;

public class AudioVisualFeedbackManager : MonoBehaviour
{
	private int nextEffectIndex = -1;
	
	private float currentEffectStartTime = -10;
	
	private int currentEffectIndex = -1;
	
	public Effect[] AllEffects;

	public const int NONE = -1;

	public void StopAllEffects()
	{
		if (currentEffectIndex != NONE)
		{
			AllEffects[currentEffectIndex].Stop();

			nextEffectIndex = NONE;
			
			this.enabled = false;
		}
	}

    public void QueueEffect(int effect)
    {
	    // Queueing the effect that is already playing cancels any pending one.
	    if (effect == currentEffectIndex)
	    {
		    nextEffectIndex = NONE;

		    return;
	    }
	    
	    // A pending effect is replaced when the new one's priority is equal or higher. For
	    // example, pending priority 2 blocks priority 1 but gives way to 2 or 3.
	    if (nextEffectIndex == NONE) //if nothing queued yet
	    {
		    nextEffectIndex = effect;
	    }
	    else if (AllEffects[effect].priority >= AllEffects[nextEffectIndex].priority) // higher priority or later every time
	    {
		    nextEffectIndex = effect;
	    }
    }
    
	public void Update()
	{
		if (nextEffectIndex == NONE) // nothing to do...
		{
			return;
		}
		
		// The NONE check lets the first queued effect play at once, whatever
		// currentEffectStartTime holds.
		if (currentEffectIndex != NONE && (Time.time - currentEffectStartTime) < AllEffects[currentEffectIndex].duration ) // not ready yet
		{
			return;
		}
		
		currentEffectIndex = nextEffectIndex;
		nextEffectIndex = -1; // reset
			
		//reset duration
		currentEffectStartTime = Time.time;

		//play all feedback
		AllEffects[currentEffectIndex].Play();
	}
	
	
	[System.Serializable]
	public class Effect
	{
		public string name;

		public MixedAudioPlayer Sound;
		public Animator Animator;
		public string animationBool;
		public bool animationValue;

		public float duration;
		public int priority = 0; // higher priority overwrites lower ones
		
		public void Play()
		{
			if (Sound != null) Sound.PlayAudio();
			if (Animator != null) Animator.SetBool(animationBool, animationValue);
		}

		public void Stop()
		{
			if (Sound != null)
			{
				// Stop ends only the sound loop; the animator boolean keeps the value Play set.
				Sound.mixedAudio.StopLoop();
			}
		}
	}
}
