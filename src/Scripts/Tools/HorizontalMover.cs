/*
 * Ping-pongs the object along its local x axis between offsets areaOfMovement.Min and Max while
 * DoMove is set. curPos tracks where it is as a 0 to 1 fraction of that span.
 */
using UnityEngine;

public class HorizontalMover : MonoBehaviour {

	


	/// <summary>
	/// Measured as a fraction of the span per second, so 0.5 crosses it in 2 seconds.
	/// </summary>
	[SerializeField]
	float moveSpeed = 10f;
	[SerializeField]
	FloatRange areaOfMovement = new FloatRange(0,0);
	[SerializeField]
	bool moveRight = true;
	[SerializeField]
	float startPos;

	Vector3 start;
	Vector3 end;

	float curPos;

    public bool DoMove = false;

	void Awake()
    {
		OnValidate();

		curPos = startPos;
		transform.localPosition = Vector3.Lerp(start, end, curPos);
	}

    void OnValidate()
    {
		// Endpoints are relative to the local position when Awake or OnValidate runs, and stay
		// fixed after that.
		start = transform.localPosition + Vector3.right * areaOfMovement.Min;
		end = transform.localPosition + Vector3.right * areaOfMovement.Max;
    }


	public void RandomPosition()
    {
		curPos = Random.Range(.1f, .9f);
    }

	public void RandomDirection()
    {
		moveRight = Random.Range(0, 2) == 1;
    }


	void Update()
    {
        if (!DoMove)
			return;

		if (moveRight)
        {
			curPos = Mathf.Min(curPos + Time.deltaTime * moveSpeed, 1);
		}
		else
        {
			curPos = Mathf.Max(curPos - Time.deltaTime * moveSpeed, 0);
		}

        if (curPos == 1)
        {
			moveRight = false;
        }
        else if(curPos ==0)
        {
			moveRight = true;
        }

		transform.localPosition = Vector3.Lerp(start, end, curPos);
    }
}
