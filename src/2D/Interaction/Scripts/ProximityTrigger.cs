/*
 * Fires the onTriggerEnter and onTriggerExit UnityEvents as the player character
 * AdventurePC.Instance comes within range or leaves it, polling every frame instead of using
 * physics. Range means within triggerDistance and, optionally, within an arc around the facing of
 * an AdventureNPC on this object; any AdditionalTrigger whose check passes also counts.
 * IsInTrigger holds the last state, and Update changes it only on a transition. Events fire only
 * when OswaldConditionMet holds, while state tracking continues regardless. Start waits for the
 * player instance before setting the initial state.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using static ProximityTrigger;

public class ProximityTrigger : MonoBehaviour
{
    [Serializable]
    public struct OswaldTriggerSettings
    {
        public bool enabled;
        public bool isHiding;
        public bool isCarryingLadder;

        /// <summary>
        /// Both flags must equal the player's current state: isHiding=false with
        /// isCarryingLadder=true passes only while not hiding and carrying a ladder. It returns
        /// false when the player is not an Oswald.
        /// </summary>
        public bool GetConditionsFulfilled()
        {
            if(AdventurePC.Instance is Oswald oswald)
            {
                if((oswald.IsHiding && isHiding) || (!oswald.IsHiding && !isHiding))
                {
                    if ((oswald.IsCarryingLadder && isCarryingLadder) || (!oswald.IsCarryingLadder && !isCarryingLadder))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
    public UnityEvent onTriggerEnter;
    public UnityEvent onTriggerExit;
    [SerializeField] protected OswaldTriggerSettings oswaldTriggerCondition;
    /// <summary>
    /// Zero turns the distance test off, leaving only additionalTriggers.
    /// </summary>
    [Min(0)] public float triggerDistance;
    [SerializeField] protected AdditionalTrigger[] additionalTriggers;
    /// <summary>
    /// The full arc width in degrees; 90 allows 45 on each side, and 0 means no arc restriction.
    /// </summary>
    [SerializeField, Range(0, 180)] protected int triggerArc;
    [SerializeField] protected bool InvokeAtStart;

    protected AdventureNPC myNPC;
    public bool IsInTrigger { get; protected set; }
    public float MaxDistance
    {
        get => triggerDistance;
        set => triggerDistance = value;
    }

    public bool OswaldConditionMet
    {
        // With the settings disabled this is always true, so events are never suppressed.
        get => !oswaldTriggerCondition.enabled || (oswaldTriggerCondition.enabled && oswaldTriggerCondition.GetConditionsFulfilled());
    }

    protected virtual void Start()
    {
        // Once AdventurePC.Instance is set, the initial state is recorded. With InvokeAtStart, the
        // matching event fires without checking OswaldConditionMet.
        this.InvokeDelayed(new WaitUntil(() => AdventurePC.Instance), () =>
        {
            IsInTrigger = AdventurePC.Instance && checkTrigger();

            if(InvokeAtStart && IsInTrigger)
            {
                onTriggerEnter?.Invoke();
            }
            else if (InvokeAtStart && !IsInTrigger)
            {
                onTriggerExit?.Invoke();
            }
        }); // we use Start() instead of Awake() to give AdventurePC.Awake() a chance to run
    }

    protected virtual void Update()
    {
        if (!AdventurePC.Instance)
            return;


        // The state flips even when the Oswald condition blocks the event, so a suppressed enter
        // is not fired later while the player stays inside.
        if (!IsInTrigger && checkTrigger())
        {
            IsInTrigger = true;
            if (OswaldConditionMet)
            {
                onTriggerEnter?.Invoke();
            }
        }
        else if (IsInTrigger && !checkTrigger())
        {
            IsInTrigger = false;
            if (OswaldConditionMet)
            {
                onTriggerExit?.Invoke();
            }
        }
    }

    /// <summary>
    /// Forces the state to outside and fires exit, subject to the Oswald condition, whether or not
    /// the player was inside.
    /// </summary>
    private void OnDisable()
    {
        IsInTrigger = false;
        if (OswaldConditionMet)
        {
            onTriggerExit?.Invoke();
        }
    }

    #region Messages
    private void OnValidate()
    {
        if (!myNPC)
        {
            myNPC = GetComponent<AdventureNPC>();
        }
    }
    #endregion

    private bool checkTrigger()
    {
        // The distance is full 3D and the test is strict, so a player exactly at triggerDistance
        // is outside; the arc is checked only when the player is within that distance.
        if (triggerDistance != 0 && Vector3.Distance(AdventurePC.Instance.Position, transform.position) < triggerDistance && isInArc())
        {
            return true;
        }
        if (additionalTriggers != null)
        {
            foreach (AdditionalTrigger t in additionalTriggers)
            {
                if (t.check())
                {
                    return true;
                }
            }
        }
        return false;
    }
    private bool isInArc()
    {
        // No arc, or no AdventureNPC to give a facing, means no angular restriction.
        if (triggerArc <= 0)
            return true;
        if (!myNPC)
            myNPC = GetComponent<AdventureNPC>();
        if (!myNPC)
            return true;
        // The facing vector maps onto the XZ plane, and the y of toPC is zeroed so height is
        // ignored. Example: facing (0,1) gives (0,0,1); with triggerArc 90, a player at offset
        // (1,0,1) is at 45°, which passes.
        Vector2Int v = new AbsoluteDirection(myNPC.FacingDirection).GetVector;
        Vector3 toPC = AdventurePC.Instance.Position - transform.position;
        toPC.y = 0;
        return Vector3.Angle(new Vector3(v.x, 0, v.y), toPC) <= triggerArc / 2.0f;
    }
    /// <summary>
    /// The arc branch reads myNPC, which is filled by OnValidate or by isInArc.
    /// </summary>
    protected virtual void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;

        if (triggerArc > 0)
        {
            Vector2Int v = new AbsoluteDirection(myNPC.FacingDirection).GetVector;
            Vector3 dir = new Vector3(v.x, 0, v.y).normalized;

            float heading = Mathf.Atan2(dir.y, dir.z);
            float halfAngle = Mathf.Deg2Rad * (triggerArc / 2.0f);

            // Draw line for angle range:
            Gizmos.DrawRay(transform.position, (new Vector3(Mathf.Cos(heading - halfAngle), Mathf.Sin(heading - halfAngle), 0)) * triggerDistance);
            Gizmos.DrawRay(transform.position, (new Vector3(Mathf.Cos(heading + halfAngle), Mathf.Sin(heading + halfAngle), 0)) * triggerDistance);
        }
        else
            Gizmos.DrawWireSphere(transform.position, triggerDistance);
    }
    #region  Debug
    /// <summary>
    /// Debug helpers invoke the events directly, without touching IsInTrigger or checking any
    /// condition.
    /// </summary>
    private void EnterTriggerTest()
    {
        onTriggerEnter?.Invoke();
    }

    private void ExitTriggerTest()
    {
        onTriggerExit?.Invoke();
    }
    #endregion
}
