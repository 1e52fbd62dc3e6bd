/*
 * A heart travels in a straight line toward a catcher, at a speed scaled by the active composer of
 * HeartbeatMinigameScript. Each frame, Update sorts its distance from the goal into the catcher's
 * perfect, acceptable and detection bands. It tells the catcher when the heart enters or leaves
 * detection, and fires the catcher's white-heart events on entering the inner bands. Pop settles
 * the outcome from captured and isBadHeart and reports misses to the minigame's HeartMissed.
 */
using UnityEngine;
using UnityEngine.Events;

public class Heart : MonoBehaviour
{
    public bool isBadHeart;

    enum CaptureType {
        OutOfRange,
        Perfect,
        Acceptable,
        Miss
    }
    CaptureType captureType;

    /// <summary>
    /// Update compares this value before and after its step to detect when the heart leaves the
    /// inner bands.
    /// </summary>
    public bool withinCatcherRange => captureType == CaptureType.Perfect || captureType == CaptureType.Acceptable;

    public bool captured;
    public HeartCatcher AssignedHeartCatcher;

    float speed;
    float distanceTravelled;
	Vector3 direction = Vector2.zero;

    float distanceGoal = 1f;
	float distanceExcess;
	float distanceMax = 1f;

    public bool invoked = false;
	
	[SerializeField] private UnityEvent OnHeartSpawned;
	[SerializeField] private UnityEvent OnHeartCaptured;
	[SerializeField] private UnityEvent OnHeartCapturePerfect;
	[SerializeField] private UnityEvent OnHeartCaptureAcceptable;
	[SerializeField] private UnityEvent OnHeartMissed;
	[SerializeField] private UnityEvent OnPop;

    /// <summary>
    /// AssignedHeartCatcher must be set before this call, because it reads detectionRadius. For
    /// example, start (0,0) and end (3,4) give distanceGoal 5 and direction (0.6, 0.8).
    /// </summary>
    public void Initialize(float speed, Vector2 start, Vector2 end)
	{
		captureType = CaptureType.OutOfRange;
		this.speed = speed;
		this.distanceGoal = Vector2.Distance(start, end);
		distanceExcess = (AssignedHeartCatcher.detectionRadius * 0.5f);
		this.distanceMax = this.distanceGoal + distanceExcess;
		this.direction = (end - start).normalized;
		OnHeartSpawned?.Invoke();

		name = "Heart " + GetInstanceID();
	}

    private void Update()
    {
        bool oldWithinCatcherRange = withinCatcherRange;

        // Check for within catcher range
        if(AssignedHeartCatcher)
		{
			// Bands are tested narrowest first. For example, with radii 0.1, 0.3 and 1, a gap of
			// 0.2 falls in Acceptable. The gap uses the previous frame's distance, since movement
			// happens after this check.
			if(Mathf.Abs(distanceGoal - distanceTravelled) < AssignedHeartCatcher.perfectCaptureRadius)
			{
				// Fires only on entering the band, and never for bad hearts.
				if(captureType != CaptureType.Perfect && !isBadHeart) { AssignedHeartCatcher.OnWhiteHeartInPerfectRange?.Invoke(); }
				captureType = CaptureType.Perfect; 
			}
			else if(Mathf.Abs(distanceGoal - distanceTravelled) < AssignedHeartCatcher.acceptableCaptureRadius)
			{
				if(captureType != CaptureType.Acceptable && !isBadHeart) { AssignedHeartCatcher.OnWhiteHeartInAcceptableRange?.Invoke(); }
				captureType = CaptureType.Acceptable; 
			}
			else if(Mathf.Abs(distanceGoal - distanceTravelled) < AssignedHeartCatcher.detectionRadius)
			{
				// HeartInRange fires only when coming from OutOfRange, so moving between the inner
				// bands does not notify the catcher again.
				if(captureType == CaptureType.OutOfRange)
				{
					AssignedHeartCatcher.HeartInRange(this);
				}
				captureType = CaptureType.Miss; 
			}
			else 
			{
				if(captureType != CaptureType.OutOfRange)
				{
					AssignedHeartCatcher.HeartOutOfRange(this);
				}
				captureType = CaptureType.OutOfRange; 
			}
		}

        var minigame = SingletonMB<BaseMinigame>.Instance as HeartbeatMinigameScript;
        distanceTravelled += (speed * Time.deltaTime * minigame.ActiveComposer.GetSpeedScale());
        // Distance and position advance by the same scaled amount, so distanceTravelled tracks the
        // length of the path.
        transform.localPosition += speed * direction * Time.deltaTime * minigame.ActiveComposer.GetSpeedScale();

        // When this triggers Pop for a heart leaving the inner bands, captureType is already Miss
        // or OutOfRange. Perfect and acceptable outcomes therefore come only from Pop calls made
        // while the heart is still inside those bands. The invoked flag limits this path to one
        // call.
        if(!invoked && ((oldWithinCatcherRange && !withinCatcherRange)|| (isBadHeart && distanceTravelled > distanceGoal)))
        {
            invoked = true;
            Pop();
        }
    }


	/// <summary>
	/// A captured good heart fires its capture events, and counts as a miss only in the Miss band.
	/// A captured bad heart or an uncaptured good heart counts as a miss, while an uncaptured bad
	/// heart does not. Every call releases the heart from its catcher and fires OnPop.
	/// </summary>
	public void Pop()
	{
		AssignedHeartCatcher?.HeartOutOfRange(this);
		if(captured && !isBadHeart)
		{
			OnHeartCaptured?.Invoke();
			if(captureType == CaptureType.Perfect)
			{
				OnHeartCapturePerfect?.Invoke();
			}
			else if(captureType == CaptureType.Acceptable)
			{
				OnHeartCaptureAcceptable?.Invoke();
			}
			else if(captureType == CaptureType.Miss)
			{
                var minigame = SingletonMB<BaseMinigame>.Instance as HeartbeatMinigameScript;
                if (minigame != null)
                {
                    minigame.HeartMissed();
                    OnHeartMissed?.Invoke();
                }
			}
            
		}
		else if((captured && isBadHeart) || (!captured && !isBadHeart))
    	{
            var minigame = SingletonMB<BaseMinigame>.Instance as HeartbeatMinigameScript;
            if (minigame != null)
            {
                minigame.HeartMissed();
                OnHeartMissed?.Invoke();
            }
		}
		OnPop?.Invoke();
	}

    public void DestroyHeart()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Destroys the heart after the given delay in seconds.
    /// </summary>
    public void DestroyHeart(float seconds)
    {
        Destroy(gameObject, seconds);
    }
}
