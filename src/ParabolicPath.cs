/*
 * During editor validation, any reference transform that is set has its position copied into the
 * serialized start or end point, and the reference is then cleared so the copy happens once.
 */
using UnityEngine;

public class ParabolicPath : MonoBehaviour {
    [SerializeField] private float maxHeight;
    [SerializeField] private float? test;

    // End points
    [SerializeField] private Vector3 startPoint;
    [SerializeField] private Vector3 endPoint;
    private Transform StartReference;
    private Transform EndReference;

    protected void OnValidate() {
        // Only run in editor mode
        if (StartReference) {
            startPoint = StartReference.position;
            StartReference = null;
        }
        if (EndReference) {
            endPoint = EndReference.position;
            EndReference = null;
        }
    }
}
