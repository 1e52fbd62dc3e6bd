/*
 * Uses the same box test as BoxProximityTrigger, but follows any assigned target transform instead
 * of the player, with no Oswald condition and no start events. Start waits until a target exists
 * and sets IsInTrigger without an event. Update then fires enter or exit on each change through
 * SetInTrigger.
 */
using UnityEngine;
using UnityEngine.Events;

public class TargetBoxProximityTrigger : ProximityTrigger
{
	// dimensions for this trigger.
	[SerializeField, Min(0)] protected float triggerLength;
	[SerializeField, Min(0)] protected float triggerWidth;
	[SerializeField, Min(0)] protected float triggerHeight;

	protected Bounds boundingBox;

	[SerializeField] private Transform target;
	/// <summary>
	/// When set, the box is recomputed every frame so it follows this object's transform.
	/// </summary>
	[SerializeField] private bool isMoving;

	/// <summary>
	/// Use through CalculateBoundingBox()
	/// </summary>
	public Bounds CalculatedBoundingBox => boundingBox;

	public void SetTarget(Transform target) => this.target = target;

	// Start is called before the first frame update
	protected void Start()
	{
		CalculateBoundingBox();
		this.InvokeDelayed(new WaitUntil(() => target), () =>
		{
			IsInTrigger = boundingBox.Contains(target.position);
		});
	}

	// Update is called once per frame
	protected void Update()
	{
		// With no target, nothing is checked and IsInTrigger keeps its last value.
		if (!target)
		{
			return;
		}

		if (isMoving)
		{
			CalculateBoundingBox();
		}

		bool containsPlayer = boundingBox.Contains(target.position);
		if (!IsInTrigger && containsPlayer)
		{
			SetInTrigger(true);
		}
		else if(IsInTrigger && !containsPlayer)
		{
			SetInTrigger(false);
		}
	}

	protected virtual void SetInTrigger(bool is_in_trigger)
	{
		if (IsInTrigger == is_in_trigger)
		{
			return;
		}

		IsInTrigger = is_in_trigger;
		if (IsInTrigger)
		{
			onTriggerEnter?.Invoke();
		}
		else
		{
			onTriggerExit?.Invoke();
		}
	}

	private void OnValidate()
	{
		CalculateBoundingBox();
	}

	protected virtual void CalculateBoundingBox()
	{
		boundingBox = new Bounds(transform.position, new Vector3(triggerLength, triggerHeight, triggerWidth));
	}

	protected override void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position, boundingBox.size);
	}

	/// <summary>
	/// Copies only the dimensions; target and isMoving stay as they were.
	/// </summary>
	public static void CopyValues(TargetBoxProximityTrigger from, TargetBoxProximityTrigger to)
	{
		to.triggerLength = from.triggerLength;
		to.triggerWidth = from.triggerWidth;
		to.triggerHeight = from.triggerHeight;
		to.CalculateBoundingBox();
	}
}
