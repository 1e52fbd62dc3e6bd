/*
 * Mirrors a flashlight horizontally by copying the animator's facing-vector X into its X scale,
 * and writes only when that value changes.
 */
using UnityEngine;

public class FlashlightDirection : MonoBehaviour
{
    [SerializeField] private CustomAnimator animRef;
    [SerializeField] private Transform flashlightRef;

    private float curDir;

    protected void Update()
    {
        if (curDir == animRef.FacingDirection.GetVector.x)
        {
            return;
        }

        curDir = animRef.FacingDirection.GetVector.x;
        flashlightRef.localScale = new Vector3(curDir, 1f, 1f);
    }
}
