/*
 * Plays one configured sound through a MixedAudioClip as a one-shot, a Play call or a loop,
 * placing it under a container transform and routing it to the assigned mixer group or, when none
 * is set, the SFX group from AudioMixerReferenceScript. Every play method first copies Is2D into
 * the clip and calls UpdateAudio, so the clip source chosen by clipUsage is refreshed before
 * playback. With singleInstance, isPlaying blocks new requests until a delayed callback clears it
 * after one clip length, which in the non-loop paths also fires OnAudioDone. Looping sources are
 * recorded in AudioManager.Instance.loopingSFXs, and OnDestroy either stops, keeps or fades out a
 * still-looping source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using NoxLibrary;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public class MixedAudioPlayer : MonoBehaviour
{
	/// <summary>
	/// When left unassigned, every play call falls back to the SFX group of
	/// AudioMixerReferenceScript.
	/// </summary>
	[SerializeField]
	public AudioMixerGroup mixerTarget;

	/// <summary>
	/// Selects how UpdateAudio refreshes mixedAudio.Clip before each play.
	/// </summary>
	[SerializeField]
	private MixedAudioPlayer.AudioClipMode clipUsage;

	[SerializeField]
	public MixedAudioClip mixedAudio;

	[SerializeField]
	public AudioClipInfo audioClipInfo;

	[SerializeField]
	public string audioIdentifier;

	/// <summary>
	/// When true, play requests made while isPlaying is set are ignored.
	/// </summary>
	[SerializeField]
	private bool singleInstance;

	[SerializeField]
	private bool useParentAsContainer;

	[SerializeField]
	private Transform targetContainer;

	/// <summary>
	/// When true, the play calls receive this transform's position; otherwise the overload without
	/// a position is used.
	/// </summary>
	[SerializeField]
	private bool useCurrentPosition;

	[SerializeField]
	private bool Is2D;

	[SerializeField]
	[Tooltip("If checked, the audio clip will start playing at a random time in the clip instead of from the beginning.")]
	private bool PlayRandomStart;

	/// <summary>
	/// Makes PlayLoop start at volume 0 and ramp up instead of starting at Mix.Volume.
	/// </summary>
	[SerializeField]
	private bool GradualVolumeIncrease;

	/// <summary>
	/// Seconds for the ramp from 0 to 1; the ramp adds Time.deltaTime / VolumeIncreaseDuration per
	/// frame, so 2 gives about two seconds.
	/// </summary>
	[SerializeField]
	private float VolumeIncreaseDuration;

	/// <summary>
	/// Lets OnDestroy leave a looping source playing, except on the ScreenTitle scene.
	/// </summary>
	[SerializeField]
	private bool DontDestroyLoop;

	/// <summary>
	/// Makes AudioLooping.Instance the container, and in the non-single PlayLoop path also hands
	/// the clip to AudioLooping.PlayLoopingMusic.
	/// </summary>
	[SerializeField]
	private bool ParentToAudioLooping;

	/// <summary>
	/// Volume lost per second during a fade; any value above 0 turns the fade properties on, and
	/// 0.5 takes a full-volume source to silence in two seconds.
	/// </summary>
	[SerializeField]
	[Min(0f)]
	private float FadeProperty_FadeSpeed;

	/// <summary>
	/// Fraction of the clip length to wait before fading, so 0.75 on a 4 second clip starts the
	/// fade at 3 seconds.
	/// </summary>
	[SerializeField]
	[Range(0f, 1f)]
	private float FadeProperty_StartFade;

	/// <summary>
	/// Raised one clip length after a non-loop play; PlayLoop never raises it.
	/// </summary>
	[SerializeField]
	private UnityEvent OnAudioDone;

	private bool EnableFadeProperties => FadeProperty_FadeSpeed > 0;

	/// <summary>
	/// Only PlayAudiov2 checks this flag; the other play methods ignore it.
	/// </summary>
	public void CantPlay() => cannotPlay = true;

	public void CanPlay() => cannotPlay = false;

	private bool cannotPlay;

	/// <summary>
	/// Set when a single-instance play starts; cleared after one clip length, or right away when no
	/// delayed reset can be scheduled, so the player is not blocked for good.
	/// </summary>
	private bool isPlaying;

	private enum AudioClipMode
	{
		AudioClip,
		AudioClipInfo,
		SoundDatabaseClip
	}

	private bool isUsageClip => clipUsage == AudioClipMode.AudioClip;

	private bool isUsageAudioClipInfo => clipUsage == AudioClipMode.AudioClipInfo;

	private bool isUsageSoundDatabaseClip => clipUsage == AudioClipMode.SoundDatabaseClip;

	/// <summary>
	/// Chooses where spawned sources are parented, in this priority: AudioLooping, this object's
	/// parent, targetContainer, AudioManager, then this object.
	/// </summary>
	private Transform IdealSoundContainer
	{
		get
		{
			if (ParentToAudioLooping)
				return AudioLooping.Instance.transform;

			if (useParentAsContainer)
				return transform.parent;
			
			if (targetContainer)
				return targetContainer;
			
			if (AudioManager.Instance)
				return AudioManager.Instance.transform;
			
			return transform;
		}
	}

	/// <summary>
	/// A source that is already looping at start is registered in loopingSFXs after destroyed
	/// entries are pruned.
	/// </summary>
	private void Start()
	{
		if (mixedAudio.PlayingSource && mixedAudio.PlayingSource.loop)
		{
			// The == null test also matches destroyed Unity objects, because UnityEngine.Object
			// overloads equality.
			AudioManager.Instance?.loopingSFXs.RemoveAll(sfx => sfx == null);
			AudioManager.Instance?.loopingSFXs.Add(mixedAudio.PlayingSource);
		}
	}

	/// <summary>
	/// AudioClip mode keeps the assigned clip; AudioClipInfo mode picks a random clip and keeps the
	/// current one when the info or its result is null; database mode looks up an Environment entry
	/// by audioIdentifier and keeps the current clip when the lookup fails.
	/// </summary>
	public void UpdateAudio()
	{
		if (isUsageClip)
		{
			return;
		}

		if (isUsageAudioClipInfo)
		{
			mixedAudio.Clip = audioClipInfo?.RandomClip() ?? mixedAudio.Clip;
		}
		else if (isUsageSoundDatabaseClip)
		{
			if (SoundDatabaseDataScript.TryGetAudioByType(AudioDatabaseType.Environment, this.audioIdentifier, out var projectAudioResult))
			{
				mixedAudio.Clip = projectAudioResult;
			}
		}
	}
	
	/// <summary>
	/// Uses MixedAudioClip.Play rather than PlayOneShot, prefers the AudioManager transform over
	/// IdealSoundContainer, and is the only play method gated by cannotPlay.
	/// </summary>
	public void PlayAudiov2()
	{
		if (cannotPlay)
			return;

		mixedAudio.is2D = Is2D;
		UpdateAudio();

		if (singleInstance)
		{
			if (isPlaying == false)
			{
				isPlaying = true;

				if (useCurrentPosition)
				{
					mixedAudio?.Play(AudioManager.Instance?.transform ?? IdealSoundContainer, transform.position,
					                 mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
				}
				else
				{
					mixedAudio?.Play(AudioManager.Instance?.transform ?? IdealSoundContainer,
					                 mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
				}

				// The reset is scheduled only for a known clip on an active object; otherwise
				// isPlaying is cleared at once.
				if (mixedAudio is not null && mixedAudio.Clip is not null && this.gameObject.activeInHierarchy)
				{
					this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () =>
					{
						isPlaying = false;
						OnAudioDone?.Invoke();
					});
				}
				else
				{
					isPlaying = false;
				}
			}
		}
		else
		{
			// Only reached with singleInstance false, so the guards choose between the positioned
			// and unpositioned call.
			switch (singleInstance)
			{
				case false when useCurrentPosition:
					mixedAudio?.Play(AudioManager.Instance?.transform ?? IdealSoundContainer, transform.position,
					                 mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
					break;
				case false:
					mixedAudio?.Play(AudioManager.Instance?.transform ?? IdealSoundContainer,
					                 mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
					break;
			}
			
			if (mixedAudio is not null && mixedAudio.Clip is not null && this.gameObject.activeInHierarchy)
			{
				if (mixedAudio.PlayingSource)
				{
					// Keeps the spawned source alive across scene loads.
					DontDestroyOnLoad(mixedAudio.PlayingSource.gameObject);
				}
				this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () => 
				{
					isPlaying = false;
					OnAudioDone?.Invoke();
				});
				
				// Example: a 4 second clip with StartFade 0.5 and FadeSpeed 1 starts fading at 2
				// seconds and is silent at 3, since the source volume is clamped at 0.
				if (EnableFadeProperties)
				{
					EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(FadeProperty_StartFade * mixedAudio.Clip.length, () =>
					{
						// The source and speed are captured when the delay ends, so the fade keeps
						// working on that source even if PlayingSource is later replaced.
						var src = mixedAudio.PlayingSource;
						var fc = FadeProperty_FadeSpeed;

						EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
						{
							if (src == null) return true;
							return (src.volume -= fc * Time.deltaTime) == 0;
						}), () =>
						{
						});
					});
				}
			}
		}
	}

	/// <summary>
	/// Same single-instance handling as PlayAudio, but always positioned at target, which must not
	/// be null, and with no rolloff or doppler changes.
	/// </summary>
	public void PlayAudioAt(Transform target)
	{
		mixedAudio.is2D = Is2D;
		UpdateAudio();

		if (singleInstance)
		{
			if (isPlaying == false)
			{
				isPlaying = true;
				mixedAudio?.PlayOneShot(IdealSoundContainer, target.position,
				                        mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);

				if (mixedAudio is not null && mixedAudio.Clip is not null && this.gameObject.activeInHierarchy)
				{
					this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () =>
					{
						isPlaying = false;
						OnAudioDone?.Invoke();
					});
				}
				else
				{
					isPlaying = false;
				}
			}
		}
		else
		{
			mixedAudio?.PlayOneShot(IdealSoundContainer, target.position,
			                        mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);

			if (mixedAudio is not null && mixedAudio.Clip is not null && this.gameObject.activeInHierarchy)
			{
				this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () => 
				{
					isPlaying = false;
					OnAudioDone?.Invoke();
				});
			}
		}
	}
	
	/// <summary>
	/// One-shot playback under IdealSoundContainer; when the mix asks for linear rolloff, its min
	/// and max ranges are copied onto the new source.
	/// </summary>
	public void PlayAudio()
	{
		mixedAudio.is2D = Is2D;
		UpdateAudio();
		if (singleInstance)
		{
			if (isPlaying == false)
			{
				isPlaying = true;
				if (useCurrentPosition)
				{
					mixedAudio?.PlayOneShot(IdealSoundContainer, transform.position,
					                        mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
				}
				else
				{
					mixedAudio?.PlayOneShot(IdealSoundContainer,
					                        mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
				}

				if (mixedAudio is not null && mixedAudio.Mix is not null && mixedAudio.Mix.LinearRolloff)
				{
					mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
					mixedAudio.PlayingSource.minDistance = mixedAudio.Mix.minRolloffRange;
					mixedAudio.PlayingSource.maxDistance = mixedAudio.Mix.maxRolloffRange;
				}

				if (mixedAudio is not null && mixedAudio.Clip is not null && this.gameObject.activeInHierarchy)
				{
					this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () =>
					{
						isPlaying = false;
						OnAudioDone?.Invoke();
					});
				}
				else
				{
					isPlaying = false;
				}
			}
		}
		else
		{
			switch (singleInstance)
			{
				case false when useCurrentPosition:
					mixedAudio?.PlayOneShot(IdealSoundContainer, transform.position,
					                        mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
					// Doppler is switched off only for positioned one-shots outside
					// single-instance mode.
					mixedAudio.PlayingSource.dopplerLevel = 0f;
					break;
				case false:
					mixedAudio?.PlayOneShot(IdealSoundContainer,
					                        mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup);
					break;
			}

			if (mixedAudio is not null && mixedAudio.Mix is not null && mixedAudio.Mix.LinearRolloff)
			{
				mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
				mixedAudio.PlayingSource.minDistance = mixedAudio.Mix.minRolloffRange;
				mixedAudio.PlayingSource.maxDistance = mixedAudio.Mix.maxRolloffRange;
			}
			
			if (mixedAudio is not null && mixedAudio.Clip is not null && this.gameObject.activeInHierarchy)
			{
				this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () => 
				{
					isPlaying = false;
					OnAudioDone?.Invoke();
				});
			}
		}
	}

	/// <summary>
	/// Starts a loop and records its source in loopingSFXs; in single-instance mode the block ends
	/// after one clip length, without OnAudioDone.
	/// </summary>
	public void PlayLoop()
	{
		mixedAudio.is2D = Is2D;
		UpdateAudio();
		var position = transform.position;

		if (singleInstance)
		{
			if (isPlaying == false)
			{
				// This runs before PlayLoop, so it applies to whatever source the clip held from
				// an earlier call.
				if (mixedAudio.PlayingSource)
				{
					DontDestroyOnLoad(mixedAudio.PlayingSource.gameObject);
				}
				isPlaying = true;

				if (useCurrentPosition)
				{
					// Mix must be non-null here, since its Volume is read whenever
					// GradualVolumeIncrease is off.
					mixedAudio?.PlayLoop(IdealSoundContainer, position, 
					                     mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup, 
					                     GradualVolumeIncrease ? 0 : mixedAudio.Mix.Volume, PlayRandomStart);
				}
				else
				{
					mixedAudio?.PlayLoop(IdealSoundContainer, 
					                     mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup, 
										 GradualVolumeIncrease ? 0 : mixedAudio.Mix.Volume, PlayRandomStart);
				}

				if (mixedAudio is not null && mixedAudio.Mix is not null && mixedAudio.Mix.LinearRolloff)
				{
					mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
					mixedAudio.PlayingSource.minDistance = mixedAudio.Mix.minRolloffRange;
					mixedAudio.PlayingSource.maxDistance = mixedAudio.Mix.maxRolloffRange;
				}

				if (mixedAudio is not null && mixedAudio.Clip is not null)
				{
					this.InvokeDelayed(new WaitForSeconds(mixedAudio.Clip.length), () =>
					{
						isPlaying = false;
					});
				}
				else
				{
					isPlaying = false;
				}
			}
		}
		else
		{
			// Applies only to the non-single path; the single-instance path never calls
			// PlayLoopingMusic.
			if(ParentToAudioLooping)
				AudioLooping.Instance.PlayLoopingMusic(mixedAudio);
			
			switch (singleInstance)
			{
				case false when useCurrentPosition:
					mixedAudio?.PlayLoop(IdealSoundContainer, position, 
					                     mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup, 
					                     GradualVolumeIncrease ? 0 : mixedAudio.Mix.Volume, PlayRandomStart);
					break;
				case false:
					mixedAudio?.PlayLoop(IdealSoundContainer, 
					                     mixerTarget ? mixerTarget : SingletonSO<AudioMixerReferenceScript>.Instance.GetSFXGroup, 
										 GradualVolumeIncrease ? 0 : mixedAudio.Mix.Volume, PlayRandomStart);
					break;
			}

			if (mixedAudio is not null && mixedAudio.Mix is not null && mixedAudio.Mix.LinearRolloff)
			{
				mixedAudio.PlayingSource.rolloffMode = AudioRolloffMode.Linear;
				mixedAudio.PlayingSource.minDistance = mixedAudio.Mix.minRolloffRange;
				mixedAudio.PlayingSource.maxDistance = mixedAudio.Mix.maxRolloffRange;
			}
		}

		// Lies outside the single-instance guard, so it also runs when that guard skipped
		// playback.
		if (GradualVolumeIncrease)
		{
			this.InvokeDelayed(new WaitUntil(() =>
			{
				var src = mixedAudio.PlayingSource;
				return (src.volume += Time.deltaTime / VolumeIncreaseDuration) >= 1;
			}), () =>
			{
			});
		}

		// The source is added only when not already listed, then destroyed entries are pruned.
		bool found = false;
		foreach (var AS in AudioManager.Instance?.loopingSFXs)
		{
			if (mixedAudio.PlayingSource == AS)
			{
				found = true;
				break;
			}
		}

		if (!found)
		{
			AudioManager.Instance?.loopingSFXs.Add(mixedAudio.PlayingSource);
			AudioManager.Instance?.loopingSFXs.RemoveAll(sfx => sfx == null);
		}
	}

	/// <summary>
	/// Runs as a coroutine on this component, so it stops if this object is disabled or destroyed
	/// before the delay ends.
	/// </summary>
	public void PlayAudioWithDelay(float delayTime)
	{
		StartCoroutine(DelayPlay(delayTime));
	}

	private IEnumerator DelayPlay(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);
		PlayAudio();
	}

	/// <summary>
	/// Switching to AudioClip mode stops UpdateAudio from replacing the given clip; the delayed
	/// reset uses that clip's length, because it is read while PlayAudio runs, and both settings
	/// are restored afterwards.
	/// </summary>
	public void PlayAudio(AudioClip clip)
	{
		var stored = mixedAudio.Clip;
		var storedUsage = clipUsage;
		mixedAudio.Clip = clip;
		clipUsage = AudioClipMode.AudioClip;
		PlayAudio();
		clipUsage = storedUsage;
		mixedAudio.Clip = stored;
	}

	/// <summary>
	/// Only a still-looping source is handled: on the ScreenTitle scene it stops at once, with
	/// DontDestroyLoop it is left playing, and otherwise it fades by fade properties or by
	/// onDestroyFadeTime.
	/// </summary>
	private void OnDestroy()
	{
		AudioManager.Instance?.loopingSFXs.RemoveAll(sfx => sfx == null);
		if (mixedAudio.PlayingSource && mixedAudio.PlayingSource.loop)
		{
			if (SceneFader.CurrentSceneName == "ScreenTitle")
			{
				DestroyActiveSound();
				return;
			}
			
			if (DontDestroyLoop)
			{
				return;
			}
			
			if (EnableFadeProperties)
			{
				SlowDestroyActiveSoundFadeProperties();
			}
			else
			{
				SlowDestroyActiveSound(onDestroyFadeTime);
			}
		}
	}

	/// <summary>
	/// Seconds for the linear fade OnDestroy applies when the fade properties are off.
	/// </summary>
	[SerializeField] 
	private float onDestroyFadeTime = 1f;

	public void DestroyActiveSound()
	{
		mixedAudio?.StopLoop();
	}

	/// <summary>
	/// The source is detached from mixedAudio at once, so HasActiveSound turns false while the
	/// delayed fade and destroy run on EasySingleton; Clip must be non-null to compute the delay.
	/// </summary>
	public void SlowDestroyActiveSoundFadeProperties()
	{
		if (mixedAudio.PlayingSource)
		{
			var src = mixedAudio.PlayingSource;
			var delay = FadeProperty_StartFade * mixedAudio.Clip.length;
			var fc = FadeProperty_FadeSpeed;

			EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(delay, () =>
			{
				EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
				{
					if (src == null) return true;
					return (src.volume -= fc * Time.deltaTime) == 0;
				}), () =>
				{
					if (src)
					{
						Destroy(src.gameObject);
					}
				});
			});

			mixedAudio.SetAudioSource(null);
		}
	}
	
	/// <summary>
	/// Each frame removes Time.deltaTime / seconds from the volume, so a full source with seconds 2
	/// fades in two seconds and one at 0.5 in one; the wait runs on EasySingleton when it exists,
	/// otherwise on this component.
	/// </summary>
	public void SlowDestroyActiveSound(float seconds = 1f)
	{
		if (mixedAudio.PlayingSource)
		{
			var src = mixedAudio.PlayingSource;
			
			if (EasyUnityInternals.EasySingleton.GetInstance)
			{
				EasyUnityInternals.EasySingleton.GetInstance.InvokeDelayed(new WaitUntil(() =>
				{
					if (src == null) return true;
					return (src.volume -= Time.deltaTime * (1f / seconds)) <= 0;
				}), () =>
				{
					if (src)
					{
						Destroy(src.gameObject);
					}
				});
			}
			else
			{
				this.InvokeDelayed(new WaitUntil(() =>
				{
					if (src == null) return true;
					return (src.volume -= Time.deltaTime * (1f / seconds)) <= 0;
				}), () =>
				{
					if (src)
					{
						Destroy(src.gameObject);
					}
				});
			}

			mixedAudio.SetAudioSource(null);
		}
	}

	/// <summary>
	/// Destroy is deferred to the end of the frame, so PlayAudio spawns its source before this
	/// object goes.
	/// </summary>
	public void PlayOnceDestroy()
	{
		PlayAudio();
		Destroy(gameObject);
	}

	/// <summary>
	/// Uses Unity's null check, so a destroyed or detached source counts as inactive.
	/// </summary>
	public bool HasActiveSound()
	{
		return mixedAudio.PlayingSource != null;
	}
}
