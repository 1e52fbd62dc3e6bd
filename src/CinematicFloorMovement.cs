/*
 * Moves this object along the nodes of a CinematicFloorMovementPoints set and reports its progress
 * through UnityEvents. Each Move method stops any running traversal and starts MoveCoroutine with
 * the set's nodes in forward or reversed order. The ByNearest variants first skip ahead to the
 * node closest to the current position. MoveCoroutine steps toward each node frame by frame, fires
 * the next and reached events, and can pause on a node until that node's WaitOnNode flag is
 * cleared. While this component is enabled, every CFM_VFXPlayerAssistant on this object or its
 * children is subscribed to the node events.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// A base class for floor movement in 2.5D cinematics. 
/// </summary>
public class CinematicFloorMovement : MonoBehaviour
{
    #region Events
    public UnityEvent OnStart;
    public UnityEvent OnEnd;
    public UnityEvent OnStop;

    public UnityEvent<CinematicFloorMovementPointsNode> OnNodeNext;
    public UnityEvent<CinematicFloorMovementPointsNode> OnNodeReached;

    public UnityEvent<Transform> OnNodeNextTrans;
    public UnityEvent<Transform> OnNodeReachedTrans;
    #endregion

    #region Fields
    /// <summary>
    /// This is compared against a squared distance, so 0.001 means the object counts as arrived
    /// once it is within about 0.0316 units of the node.
    /// </summary>
    public float DistanceThreshold = 0.001f;
    /// <summary>
    /// Holds the coroutine started by the last Move call so StopMovement can end it. It is not
    /// cleared when the traversal finishes.
    /// </summary>
    Coroutine ActiveCoroutine;
    #endregion

    #region Unity Callbacks
    private void OnEnable()
    {
        // Only CFM_VFXPlayerAssistant instances are subscribed; other VFXPlayerAssistant types are
        // ignored. OnDisable removes the same listeners, so disabling and re-enabling does not add
        // them twice.
        var VFXComps = GetComponentsInChildren<VFXPlayerAssistant>();
        if (VFXComps != null && VFXComps != null)
        {
            foreach (VFXPlayerAssistant comp in VFXComps)
            {
                if (comp is CFM_VFXPlayerAssistant)
                {
                    OnNodeNext.AddListener(((CFM_VFXPlayerAssistant)comp).OnNodeNext);
                    OnNodeReached.AddListener(((CFM_VFXPlayerAssistant)comp).OnNodeReached);
                }
            }
        }
    }

    private void OnDisable()
    {
        var VFXComps = GetComponentsInChildren<VFXPlayerAssistant>();
        if (VFXComps != null && VFXComps != null)
        {
            foreach (VFXPlayerAssistant comp in VFXComps)
            {
                if (comp is CFM_VFXPlayerAssistant)
                {
                    OnNodeNext.RemoveListener(((CFM_VFXPlayerAssistant)comp).OnNodeNext);
                    OnNodeReached.RemoveListener(((CFM_VFXPlayerAssistant)comp).OnNodeReached);
                }
            }
        }
    }
    #endregion

    #region Properties
    public Vector3 position { get => transform.position; set { transform.position = value; } }
    #endregion

    #region Methods
    public void MoveStartToEnd(CinematicFloorMovementPoints set)
    {
        // StopAllCoroutines ends any traversal in progress before the new one starts, so two
        // coroutines never write position at the same time.
        StopAllCoroutines();
        ActiveCoroutine = StartCoroutine(MoveCoroutine(set.CinematicNodes, set));
    }

    public void MoveEndToStart(CinematicFloorMovementPoints set)
    {
        StopAllCoroutines();
        ActiveCoroutine = StartCoroutine(MoveCoroutine(set.CinematicNodes.Reverse(), set));
    }

    public void MoveEndToStartByNearest(CinematicFloorMovementPoints set)
    {
        StopAllCoroutines();
        var reversedNodes = set.CinematicNodes.Reverse();
        var nearestNode = NearestNode(set);
        // SkipWhile drops the nodes that come before the nearest one. With nodes A,B,C,D reversed
        // to D,C,B,A and B nearest, the traversal runs B then A. An empty set leaves nothing to
        // visit, so only the start and end events fire.
        ActiveCoroutine = StartCoroutine(MoveCoroutine(reversedNodes.SkipWhile(node => node != nearestNode), set));
    }

    public void MoveStartToEndByNearest(CinematicFloorMovementPoints set)
    {
        StopAllCoroutines();
        var nodes = set.CinematicNodes;
        var nearestNode = NearestNode(set);
        ActiveCoroutine = StartCoroutine(MoveCoroutine(nodes.SkipWhile(node => node != nearestNode), set));
    }

    /// <summary>
    /// Stops the '2.5D cinematic' traversal
    /// </summary>
    public void StopMovement()
    {
        if (ActiveCoroutine != null)
            StopCoroutine(ActiveCoroutine);

        // OnStop fires even when no traversal was running.
        OnStop?.Invoke();
    }

    CinematicFloorMovementPointsNode NearestNode(CinematicFloorMovementPoints set)
    {
        // Ordering by squared distance gives the same order as true distance without taking a
        // square root. An empty set returns null.
        return set.CinematicNodes.OrderBy(node => Vector3.SqrMagnitude(node.position - position)).FirstOrDefault();
    }

    /// <summary>
    /// Cinematic traversal loop
    /// </summary>
    /// <param name="nodes">Traversable step along the CinematicFloorMovementPoints</param>
    /// <param name="set">The active '2.5D cinematic' in the scene</param>
    /// <returns>A Unity IEnumerator coroutine</returns>
    IEnumerator MoveCoroutine(IEnumerable<CinematicFloorMovementPointsNode> nodes, CinematicFloorMovementPoints set)
    {
        var enumerator = nodes.GetEnumerator();

        OnStart?.Invoke();
        set.OnStart?.Invoke();

        while (enumerator.MoveNext())
        {
            NodeNext(enumerator.Current);

            //Step towards the node until it is reached
            do
            {
                // MoveTowards never overshoots. At Speed 2 and 60 fps each frame advances about
                // 0.033 units until the node is landed on exactly.
                position = Vector3.MoveTowards(position, enumerator.Current.position, enumerator.Current.Speed * Time.deltaTime);
                // The do-while always moves and yields at least once per node, even when the
                // object already sits on that node.
                yield return null;
            }
            while (Vector3.SqrMagnitude(enumerator.Current.position - position) > DistanceThreshold);

            NodeReached(enumerator.Current);

            if (enumerator.Current.WaitOnNode)
            {
                // OnNodeWait fires before the pause. The coroutine then checks WaitOnNode each
                // frame and resumes only after the node's Continue clears it, after which
                // OnNodeContinue fires.
                enumerator.Current.OnNodeWait?.Invoke();

                //Pause the traversal at this node until it is told to continue
                yield return new WaitWhile(() => enumerator.Current.WaitOnNode);

                enumerator.Current.OnNodeContinue?.Invoke();
            }
        }

        // These only fire when every node has been visited; a StopMovement call or a new Move call
        // skips both OnEnd events.
        OnEnd?.Invoke();
        set.OnEnd?.Invoke();
    }

    void NodeNext(CinematicFloorMovementPointsNode nextNode)
    {
        OnNodeNext?.Invoke(nextNode);
        OnNodeNextTrans?.Invoke(nextNode.transform);
    }

    void NodeReached(CinematicFloorMovementPointsNode reachedNode)
    {
        OnNodeReached?.Invoke(reachedNode);
        OnNodeReachedTrans?.Invoke(reachedNode.transform);
        // The node's own event fires after the mover's two events.
        reachedNode.OnNodeReached?.Invoke();
    }
    #endregion
}
