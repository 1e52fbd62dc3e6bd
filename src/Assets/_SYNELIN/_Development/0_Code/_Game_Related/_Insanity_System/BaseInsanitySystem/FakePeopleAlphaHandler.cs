/*
 * Fades a sprite by its distance to a destination; SetDestination must be called before
 * UpdateAlpha.
 */
using UnityEngine;

public class FakePeopleAlphaHandler : MonoBehaviour
{
    [SerializeField] private float _distanceThreshold;
    [SerializeField] private AnimationCurve _alphaCurve;
    [SerializeField] private SpriteRenderer _sr;

    private float _distance;
    private float _alpha;

    private Color _alphaColor;
    private Transform _destination;
    private void SetRefs()
    {
        _sr = GetComponent<SpriteRenderer>();
    }

    public void SetDestination(Transform destination)
    {
        _destination = destination;
    }


    public void UpdateAlpha()
    {
        _distance = Vector3.Distance(_destination.position, transform.position);
        _alphaColor = _sr.color;

        // At 3 units from the destination with a threshold of 6, the curve is sampled at 0.5; only
        // alpha changes and RGB is kept.
        _alpha = _alphaCurve.Evaluate(_distance / _distanceThreshold);
        _alphaColor.a = _alpha;
        _sr.color = _alphaColor;

    }
}
