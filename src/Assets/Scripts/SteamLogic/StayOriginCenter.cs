/*
 * Every frame, in edit mode as well as play mode, this moves this object's RectTransform onto the
 * assigned target's position.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StayOriginCenter : MonoBehaviour
{
    [SerializeField] RectTransform targetOrigin;

    void Update()
    {
        if ( targetOrigin )
        {
            UnityEngineExtensions.GetRectTransform(this).position = targetOrigin.position;
        }
    }
}
