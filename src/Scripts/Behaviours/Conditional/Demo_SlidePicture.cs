using UnityEngine;

public class Demo_SlidePicture : MonoBehaviour
{
    // This demo class will slide a cinematic picture towards the end point.
    [SerializeField] private RectTransform _EndPoint;
    [SerializeField] private RectTransform _ResetPoint;
    [SerializeField] private float _Speed;
    private RectTransform _Rect;

    private void Awake()
    {
        _Rect = GetComponent<RectTransform>();
    }

    private void Update()
    {
        // Move slide
        float dist = Vector3.Distance(_Rect.localPosition, _EndPoint.localPosition);
        _Rect.localPosition = Vector3.MoveTowards(_Rect.localPosition, _EndPoint.localPosition, _Speed * Time.deltaTime);

        // Reset if we reach the end pos        
        if (dist < 0.5f)
        {
            _Rect.localPosition = _ResetPoint.localPosition;
        }
    }




}
