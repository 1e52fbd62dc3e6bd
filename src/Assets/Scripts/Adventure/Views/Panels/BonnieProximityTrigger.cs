/*
 * Fires onTriggerEnter when SpringBonnie comes closer than triggerDistance to this object, and
 * onTriggerExit when it moves farther away. Start waits for the needed singletons, then sets
 * IsInTrigger without raising an event, so a character who starts inside triggers no enter.
 */
using UnityEngine;
using UnityEngine.Events;

public class BonnieProximityTrigger : MonoBehaviour
{
	[SerializeField, Min(0f)] protected float triggerDistance;
	[SerializeField, Range(0, 180)] protected int triggerArc;

	public UnityEvent onTriggerEnter;
	public UnityEvent onTriggerExit;

	protected AdventureNPC myNPC;
	public bool IsInTrigger { get; protected set; }
	public float MaxDistance { get => triggerDistance; set => triggerDistance = value; }

	protected void Start()
	{
		this.InvokeDelayed(
			new WaitUntil(
				() => SingletonMB<GameManager>.Instance
					&& SingletonMB<GameManager>.Instance.SpringBonnie
					&& SingletonMB<BonnieController>.Instance
			),
			() =>
			{
				IsInTrigger = Vector3.Distance(SingletonMB<GameManager>.Instance.SpringBonnie.Position, transform.position) < triggerDistance;
			}
		);
	}

	protected void Update()
	{
		if (!SingletonMB<GameManager>.Instance.SpringBonnie)
		{
			return;
		}

		// A distance exactly equal to triggerDistance changes nothing, so the state holds at the
		// boundary.
		if (!IsInTrigger && (Vector3.Distance(SingletonMB<GameManager>.Instance.SpringBonnie.Position, transform.position) < triggerDistance))
		{
			IsInTrigger = true;
			onTriggerEnter?.Invoke();
		}
		else if (IsInTrigger && (Vector3.Distance(SingletonMB<GameManager>.Instance.SpringBonnie.Position, transform.position) > triggerDistance))
		{
			IsInTrigger = false;
			onTriggerExit?.Invoke();
		}
	}

	private void OnValidate()
	{
		if (!myNPC)
		{
			// Cached so the gizmo can read the NPC's facing direction.
			myNPC = GetComponent<AdventureNPC>();
		}
	}

	protected virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.magenta;

		// With an arc set, draws two rays at half the arc on either side of the facing direction;
		// otherwise draws a sphere of radius triggerDistance.
		if (triggerArc > 0)
		{
			Vector2Int vector = new AbsoluteDirection(myNPC.FacingDirection).GetVector;
			Vector3 Dir = new Vector3(vector.x, 0f, vector.y).normalized;

			float angleRad = Mathf.Atan2(Dir.y, Dir.z);
			float halfArcRad = Mathf.Deg2Rad * (triggerArc / 2f);

			Gizmos.DrawRay(transform.position, new Vector3(Mathf.Cos(angleRad - halfArcRad), Mathf.Sin(angleRad - halfArcRad), 0f) * triggerDistance);
			Gizmos.DrawRay(transform.position, new Vector3(Mathf.Cos(angleRad + halfArcRad), Mathf.Sin(angleRad + halfArcRad), 0f) * triggerDistance);
		}
		else
		{
			Gizmos.DrawWireSphere(transform.position, triggerDistance);
		}
	}
}
