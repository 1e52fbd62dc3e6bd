/*
 * Fires one of two serialized events once at Start, choosing left or right from a side flag, and
 * places two nodes horizontally relative to the player character's current position.
 */
using UnityEngine;
using UnityEngine.Events;

public class ArcadeJeffSpawnPosition : MonoBehaviour
{
    [SerializeField] protected UnityEvent onEventL;
    [SerializeField] protected UnityEvent onEventR;

    [SerializeField] GameObject nodeLeft;
    [SerializeField] GameObject nodeRight;


    bool _isLeftSide = true;

    private void Start()
    {
        if (_isLeftSide)
        {
            onEventL?.Invoke();
        }
        else
        {
            onEventR?.Invoke();
        }
    }

    /// <summary>
    /// Changes which event fires only if it is called before Start runs; the flag starts as left.
    /// </summary>
    public void IsLeftSide(bool isLeftSide)
    {
        _isLeftSide = isLeftSide;
    }


	public void SetOffsetLeft(float x) // Called on unity events of char
    {
		Vector3 newX = AdventurePC.Instance.transform.position;
		newX.x += x;
        nodeLeft.transform.position = newX;
	}

	public void SetOffsetRight(float x) // Called on unity events of char
	{
		// With the player at x = 5 and x = 2, nodeRight lands at x = 3, while SetOffsetLeft would
		// put nodeLeft at x = 7.
		Vector3 newX = AdventurePC.Instance.transform.position;
		newX.x -= x;
		nodeRight.transform.position = newX;
	}
}
