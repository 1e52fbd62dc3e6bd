/*
 * At Start, passes the action strings of queuedAnims, in array order, to
 * relatedAnimator.EnqueueMultiple. The id fields are not passed.
 */
using System.Linq;
using UnityEngine;

public class AutoEnqueueingAnimation : MonoBehaviour
{
    [System.Serializable]
    private struct QueuedAnims
    {
        public string id;
        public string action;
    }
    [SerializeField]
    private CustomAnimator relatedAnimator;
    [SerializeField]
    private QueuedAnims[] queuedAnims;
    
    private void Start()
    {
        // Nothing is enqueued when the animator is unassigned or the array is null or empty.
        if (relatedAnimator != null && queuedAnims != null && queuedAnims.Length > 0)
        {
            relatedAnimator.EnqueueMultiple(queuedAnims.Select(queuedAnim => queuedAnim.action).ToArray());
        }
    }
}
