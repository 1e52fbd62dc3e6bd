/*
 * Fakes a spin about the vertical axis by setting the target's X scale to the cosine of an angle
 * that climbs from zero to endAngle over duration seconds after StartRotate is called.
 */
using UnityEngine;

public class FakeRotateByScale : MonoBehaviour {
    [SerializeField] private float scale = 1f;
    [SerializeField] private float endAngle = 360f;
    [SerializeField] private float duration = 1f;
    [SerializeField] private Transform target;

    private float angle;
    private float speed;
    private bool doRotate = false;

    public void SetSpeed(float scale) {
        this.scale = scale;
    }

    public void StartRotate() {
        this.doRotate = true;
        this.angle = 0f;

        speed = endAngle / duration;
    }

    protected void Update() {
        if (!doRotate) {
            return;
        }

        angle += Time.deltaTime * speed;

        if (angle > endAngle) {
            doRotate = false;
            angle = endAngle;
        }

        // At 90 degrees the X scale is 0, so the target is edge-on; at 180 degrees it is -1, so
        // the target is mirrored.
        target.localScale = new Vector3(Mathf.Cos(angle * Mathf.Deg2Rad), 1, 1);
    }
}
