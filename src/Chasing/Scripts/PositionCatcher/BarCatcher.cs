/*
 * Moves a bar along a horizontal track and tracks whether a target object stays within the bar's
 * half-width. Each frame, Update drifts the bar left by DecayRate per second, and Push moves it
 * right by PushPower in one step. CheckTargetCaught then runs a stopwatch of time spent out of
 * range. The catch state flips to lost only after failureThresholdSeconds out of range, and each
 * flip fires OnTargetCaught or OnTargetLost and sets the bar animator. Both the clamp and the
 * range test read CurrentWidth, so SetWidth changes both.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using MoreMountains.Feedbacks;

public class BarCatcher : MonoBehaviour
{
	
	public float PushPower = 10;
	public float DecayRate = 10;
	public float Bounds = 116;
	/// <summary>
	/// Seconds the target may stay outside the bar before the catch state turns to lost.
	/// </summary>
	private float failureThresholdSeconds = 0.4f;

	[Header("Graphics")] public Color FailColor = Color.red;
	public Color CaughtColor = Color.green;

	[Header("Events")]
	public UnityEvent OnTargetLost;
	public UnityEvent OnTargetCaught;
	
	[SerializeField] private float CurrentWidth;
	
	[SerializeField] private float failureStopwatch;
	[SerializeField] private float startTime;
	
	[SerializeField] private bool HasTargetBeenCaught = true;
	[SerializeField] private bool isCaught = false;

	[SerializeField] private GameObject Target;
	
	[SerializeField] private GameObject Border;
	
	[SerializeField] private GameObject Background;
	[SerializeField] private Image BackgroundImage;


	[SerializeField] public Animator BarAnim;
	[SerializeField] public Animator TargetAnim;

	public void SetWidth(float newWidth)
	{
		// The background is drawn narrower than the border, while CurrentWidth keeps the full
		// width used for clamping and range tests.
		Background.SetWidth(newWidth*0.92478f); //position corrected through trial and error to fit inner border
		CurrentWidth = newWidth;

		Border.SetWidth(newWidth);
	}

	public void Start()
	{
		// Starting at 1 is above the 0.4 threshold. The first check therefore reports lost, firing
		// OnTargetLost, unless the target is already in range, which resets the stopwatch.
		failureStopwatch = 1;
		StartAtLeft();
		isCaught = true; //just assume the target has been caught at start, bar border snaps to bar every frame so no additional problem here
		CheckTargetCaught();
	}

	public void Update()
	{
		DecayPosition();
		isCaught = CheckTargetCaught();
	}
	
	public void Push()
	{
		ChangePosition(PushPower);
	}

	private void DecayPosition()
	{
		ChangePosition(-DecayRate * Time.deltaTime);
	}

	private void ChangePosition(float amount)
	{
		// The clamp keeps the whole bar inside ±Bounds. For example, with Bounds 116 and width 40,
		// the centre stays between -96 and 96.
		float newPos =
			Mathf.Clamp(transform.localPosition.x + amount, -Bounds + CurrentWidth / 2, Bounds - CurrentWidth / 2);
		
		transform.localPosition = new Vector3(newPos, 0, 0);
		
		Background.transform.localPosition = new Vector3(newPos, 0, 0);
	}

	private void StartAtLeft()
	{
		// The clamp turns -1000 into the left limit, -Bounds + CurrentWidth / 2.
		ChangePosition(-1000);	//hack to spawn it at the farthest left
		HasTargetBeenCaught = true;
		
		UpdateGraphics(true);
	}

	private bool CheckTargetCaught()
	{
		bool targetInRange = IsTargetInRange();
		if (!targetInRange)
		{
			// Out-of-range time builds up across frames, and any single frame in range clears it.
			failureStopwatch += Time.deltaTime;
		}
		else
		{
			failureStopwatch = 0;
		}
			
		// With the 0.4 threshold, the state becomes lost on the first frame the built-up
		// out-of-range time reaches 0.4 seconds.
		bool nowCaught = failureStopwatch < failureThresholdSeconds;

		if (nowCaught != HasTargetBeenCaught) //transition, start cooldown
		{
			failureStopwatch += Time.deltaTime; //threshold duration past
			if (nowCaught) //onCaught
			{
				SetTargetCaught();
			}
			else //onLost
			{
				SetTargetLost();
			}
		}

		HasTargetBeenCaught = nowCaught;
		
		// The colour and target animation follow the raw in-range result each frame, while the
		// events and the bar animator follow the delayed catch state.
		UpdateGraphics(targetInRange);
		
		return nowCaught;
	}
	
	public bool IsTargetInRange()
	{
		// The edges count as in range, because the test uses at most half the bar width.
		return Mathf.Abs(transform.transform.localPosition.x - Target.transform.localPosition.x) <= CurrentWidth / 2;
	}

	private void SetTargetCaught()
	{
		OnTargetCaught?.Invoke();
		BarAnim.SetBool("IsCaught", true);
	}
	
	private void SetTargetLost()
	{
		OnTargetLost?.Invoke();
		BarAnim.SetBool("IsCaught", false);
	}

	private void UpdateGraphics(bool isCaught)
	{
		if (isCaught)
		{
			BackgroundImage.color = CaughtColor;
		}
		else
		{
			BackgroundImage.color = FailColor;
		}
		TargetAnim.SetBool("IsCaught", isCaught);
	}
}
