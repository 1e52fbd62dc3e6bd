/*
 * Fires enter and exit events as AdventurePC's position moves into or out of an axis-aligned box
 * centred on this transform, with length on x, height on y and width on z. Transitions happen only
 * while OswaldConditionMet holds, and SetInTrigger turns each change into exactly one event. The
 * box is computed in Start, OnValidate and CopyValues, not every frame, so moving the object needs
 * a CalculateBoundingBox call.
 */
using UnityEngine;

public class BoxProximityTrigger : ProximityTrigger
{
	/// <summary>
	/// Static, so it applies to every instance at once.
	/// </summary>
	public static bool allowOnExitTrigger = true;

	// dimensions for this trigger.
	[SerializeField, Min(0)] protected float triggerLength;
	[SerializeField, Min(0)] protected float triggerWidth;
	[SerializeField, Min(0)] protected float triggerHeight;

	protected Bounds boundingBox;

	public void SetLength(float length) => triggerLength = length;
	public void SetWidth(float width) => triggerWidth = width;
	public void SetHeight(float height) => triggerHeight = height;

	/// <summary>
	/// Use through CalculateBoundingBox()
	/// </summary>
	public Bounds CalculatedBoundingBox => boundingBox;

	[System.Serializable]
	public struct CubeDimension
	{
		public float distance;
		public float length;
		public float width;
		public float height;

		/// <summary>
		/// Each flag is true for any nonzero value, negative ones included.
		/// </summary>
		public bool hasDistance => distance != 0;
		public bool hasLength => length != 0;
		public bool hasWidth => width != 0;
		public bool hasHeight => height != 0;
	}

	// Start is called before the first frame update
	protected override void Start()
	{
		CalculateBoundingBox();
		// Hidden wait until because some (boss) triggers are initialised before AdventurePC is initialised
		this.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () =>
		{
			// The initial state is set directly. Events fire here only when InvokeAtStart is on,
			// matching whichever side the player starts on.
			IsInTrigger = AdventurePC.Instance && boundingBox.Contains(AdventurePC.Instance.Position);

			if (InvokeAtStart && IsInTrigger && OswaldConditionMet)
			{
				onTriggerEnter?.Invoke();
			}
			else if (InvokeAtStart && !IsInTrigger && OswaldConditionMet)
			{
				onTriggerExit?.Invoke();
			}
		});
	}

	// Update is called once per frame
	protected void Update()
	{
		// Door triggers: while a text box is in view or Oswald is inactive, exit fires on every
		// frame if allowOnExitTrigger is set. Normal detection is skipped, and IsInTrigger keeps
		// its value.
		if (transform.parent != null && transform.parent.gameObject.GetParent().CompareTag("Door"))
		{
			if (SingletonMB<TextBox>.Instance.IsInView || !SingletonMB<GameManager>.Instance.Oswald.isActiveAndEnabled)
			{
				if (allowOnExitTrigger)
				{
					onTriggerExit?.Invoke();
				}
				return;
			}
		}

		if (!AdventurePC.Instance)
		{
			return;
		}

		bool containsPlayer = boundingBox.Contains(AdventurePC.Instance.Position);
		if (!IsInTrigger && containsPlayer && OswaldConditionMet)
		{
			SetInTrigger(true);
		}
		else if (IsInTrigger && !containsPlayer && OswaldConditionMet)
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

	public virtual void CalculateBoundingBox()
	{
		// Bounds takes the full size, so a length of 4 spans x from -2 to +2 around the position.
		boundingBox = new Bounds(transform.position, new Vector3(triggerLength, triggerHeight, triggerWidth));
	}

	protected virtual void OnDrawGizmos()
	{
		if (!ZALRIVAN.Debug.Flags.DrawTriggerBox)
		{
			return;
		}
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position, boundingBox.size);
		Gizmos.color = Color.green;
		Vector3 groundSize = boundingBox.size;
		groundSize.y = 0;
		Gizmos.DrawWireCube(transform.position, groundSize);
	}

	protected override void OnDrawGizmosSelected()
	{
		// Skipped when the flag is on, because OnDrawGizmos already draws the box for every
		// trigger.
		if (ZALRIVAN.Debug.Flags.DrawTriggerBox)
		{
			return;
		}
		Gizmos.color = Color.magenta;
		Gizmos.DrawWireCube(transform.position, boundingBox.size);
		Gizmos.color = Color.green;
		Vector3 groundSize = boundingBox.size;
		groundSize.y = 0;
		Gizmos.DrawWireCube(transform.position, groundSize);
	}

	/// <summary>
	/// The box is rebuilt around the destination's own position.
	/// </summary>
	public static void CopyValues(BoxProximityTrigger from, BoxProximityTrigger to)
	{
		to.triggerLength = from.triggerLength;
		to.triggerWidth = from.triggerWidth;
		to.triggerHeight = from.triggerHeight;
		to.CalculateBoundingBox();
	}
}
