/*
 * A timing minigame where a marker slides back and forth between X bounds, and each interact press
 * must catch it inside a goal rect. Start sets up tries, speed, timer and goal, then enables input
 * once the scene fader finishes loading. Update runs the countdown, moves the marker and recolours
 * the timer, and reloads the scene on timeout. OnInteractInput scores each press: three hits win
 * and one miss loses. The result is written to the save's TasksCompleted under the
 * location-specific id that AutoCreakyDoorEvent reads back.
 */
using System;
using System.Collections.Generic;
using LazyMagic.LazyClasses;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using LazyMagic.LazyHelpers;


public class CreakyDoorMinigame : BaseMinigame
{
	[SerializeField] protected Image timerUI;
	/// <summary>
	/// Thresholds are seconds elapsed and must ascend; the timer colour blends between neighbouring
	/// entries, and the first entry's threshold is where blending starts.
	/// </summary>
	[SerializeField] protected TimerStateInfo[] colorStates = new TimerStateInfo[] {
		new TimerStateInfo("Yellow", Color.yellow, 0),
		new TimerStateInfo("Orange", LazyColor.orange, 5f),
		new TimerStateInfo("Red", Color.red, 7.5f),
	};
	[SerializeField] protected RectInfo goalInfo;
	[SerializeField] protected RectInfo oswaldInfo;

	[SerializeField] protected GameObject minigameEnd_win;
	[SerializeField] protected GameObject minigameEnd_lose;
	
	[SerializeField] protected MixedAudioPlayer[] ascending_audio_cues;

	[SerializeField] protected float minigameDuration;

	[SerializeField] protected float initialGoalWidth;
	/// <summary>
	/// Each hit multiplies the goal width by a value drawn from this range through
	/// goalWidthShrinkRange.Random().
	/// </summary>
	[SerializeField] protected FloatRange goalWidthShrinkRange;
	[SerializeField] protected float initialOswaldSpeed;

	protected bool isListeningForInput;
	protected bool oswaldToRight;
	protected float currentOswaldSpeed;
	protected float currentGoalWidth;

	protected Timer currentTimer;
	/// <summary>
	/// Hits still needed to win; Start sets it to 3.
	/// </summary>
	protected int triesLeft;
	/// <summary>
	/// Index of the next ascending cue; once it passes the array's end, further hits play nothing.
	/// </summary>
	protected int audioCuesPointer;

	public override int Priority { get { return 9000; } }
	public override bool DefaultInputConsumption { get { return true; } }

	protected override void OnEnable()
	{
		base.OnEnable();

		if(SingletonMB<GameManager>.Instance)
		{
			if(SingletonMB<BonnieController>.Instance)
			{
				SingletonMB<BonnieController>.Instance.enabled = false;
			}
			SingletonMB<GameManager>.Instance.Oswald.gameObject.SetActive(false);
			SingletonMB<GameManager>.Instance.SpringBonnie.gameObject.SetActive(false);		
			SingletonMB<GameManager>.Instance.DisableHUD();
		}	
	}

	protected virtual void Start()
	{
		if (!IsDebugMode)
		{
			// In debug mode the id is left as is, and the press handler never touches the save.
			EVENT_IDENTIFIER = StringHelperMethods.Combine(SingletonMB<LocationManager>.Instance.LocationPrefix, "Event_CreakyDoorMinigame", '_');
		}
		
		triesLeft = 3;
		audioCuesPointer = 0;
		currentOswaldSpeed = initialOswaldSpeed;
		currentTimer = new Timer(minigameDuration);

		UpdateTimerColor();
		SnapOswaldToTheLeft();
		// Width must be set before RandomizeGoalPosition, which insets the goal by half its
		// current width.
		goalInfo.transform.SetWidth(initialGoalWidth);
		RandomizeGoalPosition();
		
		
		// Presses during a scene fade-in are ignored, because input only opens after the fader
		// reports loading is done.
		this.InvokeDelayed(new WaitUntil(() => { return !SingletonMB<SceneFader>.Instance.LoadingScene; }), () => {
			isListeningForInput = true;
		});
	}

	/// <summary>
	/// Reloading the same scene restarts everything through Start, including tries, speed and goal
	/// width.
	/// </summary>
	protected virtual void ResetMinigame()
	{
		isListeningForInput = false;
		SingletonMB<SceneFader>.Instance.FadeToScene(gameObject.scene.name);
	}
	
	public override void EndMinigame()
    {
        base.EndMinigame();
		
    }
    public void EVENT_END_MINIGAME()
	{
		EndMinigame();
	}

	protected virtual void Update()
	{
		if(!isListeningForInput)
		{
			return;
		}

		// While Run() returns true the marker keeps moving; false is treated as running out of
		// time.
		if(currentTimer.Run())
		{
			DoMoveOswald();
		}
		else
		{
			// FAILED! OH NOES!!!
			ResetMinigame();
		}

		UpdateTimerColor();
	}

	protected void UpdateTimerColor()
	{
		// Fill drains from 1 to 0, e.g. maxSeconds 10 and elapsed 2.5 give (10 - 2.5) / 10 = 0.75.
		timerUI.fillAmount = (currentTimer.maxSeconds - currentTimer.elapsedSeconds) / currentTimer.maxSeconds;
		for(int i = 1; i < colorStates.Length; i++)
		{
			if(currentTimer.elapsedSeconds <= colorStates[i].threshold)
			{
				// With the defaults and elapsed 6: i=1 fails (6 > 5), i=2 passes (6 <= 7.5), t =
				// (6 - 5) / 2.5 = 0.4, so the colour is 40% from orange to red. Color.Lerp clamps
				// t to 0..1.
				var t = (currentTimer.elapsedSeconds - colorStates[i-1].threshold) / (colorStates[i].threshold - colorStates[i-1].threshold);
				timerUI.color = Color.Lerp(colorStates[i-1].color, colorStates[i].color, t);
				return;
			}
		}
		// Past the last threshold the colour stays red.
		timerUI.color = Color.red;
	}

	/// <summary>
	/// Moves the marker at currentOswaldSpeed units per second toward its current side. On reaching
	/// a bound it reverses, mirrors its sprite and is moved back by its overshoot as measured on
	/// localPosition.x.
	/// </summary>
	protected void DoMoveOswald()
	{
		if(oswaldToRight)
		{
			oswaldInfo.transform.anchoredPosition += Vector2.right * currentOswaldSpeed * Time.deltaTime;
			if(oswaldInfo.transform.anchoredPosition.x >= oswaldInfo.boundaryX.Max)
			{
				oswaldToRight = !oswaldToRight;
				// Scale x is 1 when heading right and -1 when heading left.
				oswaldInfo.transform.localScale = new Vector3(oswaldToRight ? 1 : -1, 1, 1);
				oswaldInfo.transform.anchoredPosition += Vector2.left * (oswaldInfo.transform.localPosition.x - oswaldInfo.boundaryX.Max);
			}
		}
		else
		{
			oswaldInfo.transform.anchoredPosition += Vector2.left * currentOswaldSpeed * Time.deltaTime;
			if(oswaldInfo.transform.anchoredPosition.x <= oswaldInfo.boundaryX.Min)
			{
				oswaldToRight = !oswaldToRight;
				oswaldInfo.transform.localScale = new Vector3(oswaldToRight ? 1 : -1, 1, 1);
				oswaldInfo.transform.anchoredPosition += Vector2.left * (oswaldInfo.transform.localPosition.x - oswaldInfo.boundaryX.Min);
			}
		}
	}

	protected void SnapOswaldToTheLeft()
	{
		SetOswaldPosition(0);
	}

	protected void SnapOswaldToTheRight()
	{
		SetOswaldPosition(1);
	}

    /// <summary>
    /// normal_distance 0 puts the marker at boundaryX.Min and 1 at Max, keeping its y. For example,
    /// bounds -200..200 with 0.5 give x 0. Mathf.Lerp clamps values outside 0..1.
    /// </summary>
    protected void SetOswaldPosition(float normal_distance)
    {
        oswaldInfo.transform.anchoredPosition = Vector2.zero + ((Vector2)(Vector3.right * Mathf.Lerp(oswaldInfo.boundaryX.Min, oswaldInfo.boundaryX.Max, normal_distance)) + (Vector2.up * oswaldInfo.transform.anchoredPosition.y));
    }

    /// <summary>
    /// Keeps the whole goal inside its bounds by insetting the random centre by half the goal
    /// width. For example, bounds -300..300 with width 100 allow centres from -250 to 250.
    /// </summary>
    protected void RandomizeGoalPosition()
	{
		float offset = goalInfo.transform.sizeDelta.x * 0.5f;
		var range = new FloatRange(goalInfo.boundaryX.Min + offset, goalInfo.boundaryX.Max - offset);
		goalInfo.transform.localPosition = new Vector3(UnityEngine.Random.Range(range.Min, range.Max), goalInfo.transform.localPosition.y, goalInfo.transform.localPosition.z);
	}

	protected void IncrementSpeed()
	{
		// Compounds by 10% per hit; after two hits the speed is 1.21 times the initial speed.
		currentOswaldSpeed *= 1.1f;
	}

	protected void ShrinkGoal()
	{
		goalInfo.transform.SetWidth(goalInfo.transform.sizeDelta.x * goalWidthShrinkRange.Random());
	}

	protected bool IsOswaldWithinGoal()
	{
		// The goal spans its centre plus or minus half its width, and the marker's x is tested
		// against that span.
		return RangeHelper.Contains(new FloatRange(goalInfo.transform.anchoredPosition.x - goalInfo.transform.sizeDelta.x * 0.5f, goalInfo.transform.anchoredPosition.x + goalInfo.transform.sizeDelta.x * 0.5f), oswaldInfo.transform.anchoredPosition.x);
	}

	/// <summary>
	/// Only the started phase of a press is scored. While input is closed, the input is still
	/// reported as consumed.
	/// </summary>
	public override bool OnInteractInput(InputAction.CallbackContext ctx)
	{
		if(!isListeningForInput)
		{
			return true;
		}

		if(ctx.started)
		{
			if(IsOswaldWithinGoal())
			{
				// The third hit drops triesLeft to 0; the goal is then left unchanged and the win
				// block below runs.
				triesLeft--;
				if(ascending_audio_cues != null && ascending_audio_cues.Length > 0
				&& audioCuesPointer < ascending_audio_cues.Length)
				{
					ascending_audio_cues[audioCuesPointer++].PlayAudio();
				}

				if(triesLeft > 0)
				{
					ShrinkGoal();
					IncrementSpeed();
					RandomizeGoalPosition();
				}
			}
			else
			{
				// A single miss ends the game as a loss and removes the task id, so
				// AutoCreakyDoorEvent later takes its failure path.
				isListeningForInput = false;
				ActiveMinigameSuccess = false;
				OverrideRoom = null;
				
					if (!IsDebugMode) {GameSave.Current.TasksCompleted.Remove(EVENT_IDENTIFIER); }
					minigameEnd_lose?.SetActive(true);
			}
			
			// A miss leaves triesLeft at 1 or more, so one press never produces both a loss and a
			// win.
			if(triesLeft <= 0)
			{
				isListeningForInput = false;
				ActiveMinigameSuccess = true;
					if (!IsDebugMode) {GameSave.Current.TasksCompleted.Add(EVENT_IDENTIFIER); }
					minigameEnd_win?.SetActive(true);
			}
		}

		return DefaultInputConsumption;
	}

	/// <summary>
	/// Pairs a UI rect with the X range it is allowed to occupy.
	/// </summary>
	[Serializable]
	public struct RectInfo
	{
		public RectTransform transform;
		public FloatRange boundaryX;
	}

	/// <summary>
	/// Name is only a label; colour and threshold drive UpdateTimerColor.
	/// </summary>
	[Serializable]
	public struct TimerStateInfo
	{
		public string name;
		public Color color;
		public float threshold;
		public TimerStateInfo(string n, Color c, float t)
		{
			name = n;
			color = c;
			threshold = t;
		}
	}
}
