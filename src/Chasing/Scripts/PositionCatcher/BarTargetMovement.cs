using UnityEngine;

/// <summary>
/// Moves along local X in chained LeanTween moves, each starting from the completion of the last,
/// so motion never ends.
/// </summary>
public class BarTargetMovement : MonoBehaviour
{
	[Tooltip("Movement speed")]
	public float secondsPerUnit = 10;
	
	[Tooltip("Go at least this before getting another target")] 
	public float minimumMove = 2; // box size is 12, so half the fail grace zone
	
	[Tooltip("Maximum extents for both sides")]
	public float bounds = 106;
	
	//The tween system is parameterized by travel time
	
	//The guard just won't make snappy moves murdering the feeling and atmosphere
	//assume 12 is how big the box is
	
	[Tooltip("Go the opposite way a short distance")]
	[SerializeField][Min(0)] float extraTwitchChance = 0.3f;

	[SerializeField] private int currentDirection;
	
    
    void Start()
    {
	    TweenToRandomForever(); // start moving
    }

	private LTDescr TweenToRandomForever()
	{
		float currentPoint = transform.localPosition.x;
		float targetPoint;
		
		// force direction if too close to a border
		if (currentPoint < -bounds + 12)
	    {
		    targetPoint = Random.Range(-bounds + 20, bounds);
	    }
		else if (currentPoint > bounds - 12)
		{
			targetPoint = Random.Range(bounds - 20, -bounds);
		}
		else // did not hit an edge
		{
			if (Random.Range(0f, 1f) < extraTwitchChance)
			{
				// Twitches back against the last direction by minimumMove to 12 units. While
				// currentDirection is still 0 this gives no distance, and the minimum-move step
				// below then pushes right.
				targetPoint = currentPoint + Random.Range(minimumMove, 12) * -currentDirection;	// go some unit distance in opposite direction
			}
			else // standard move
			{
				targetPoint = Random.Range(-bounds, bounds);
			}	
		}

		currentDirection = targetPoint < currentPoint ? -1 : 1;
		
		//lower limit grace
		if (Mathf.Abs(currentPoint - targetPoint) < minimumMove) // if destination too close
		{
			targetPoint = currentPoint + minimumMove * currentDirection; // force in given direction
			
			//clamp
			targetPoint = Mathf.Clamp(targetPoint, -bounds, bounds);
		}

		PointInDirection(targetPoint);

		//go somewhere
		return LeanTween.moveLocalX(this.gameObject, targetPoint, GetTravelTime(targetPoint)).setOnComplete(() =>
		{
			TweenToRandomForever(); //queue next move
		});
	}

	private float GetTravelTime(float endPoint)
	{
		float distance = Mathf.Abs(transform.localPosition.x - endPoint);

		// Time is linear in distance: secondsPerUnit 10 over 6 units gives 60 s.
		return secondsPerUnit * distance;
	}

	private void PointInDirection(float target)
	{
		if (target < transform.localPosition.x) // to the left
		{
			// A 180° turn about Z faces the target left.
			transform.localRotation = Quaternion.Euler(0, 0, 180);
		}
		else // right direction
		{
			transform.localRotation = Quaternion.identity;
		}
	}
  
}
