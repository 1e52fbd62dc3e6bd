/*
 * Grows a RectTransform's width and height by finalSize over duration seconds, adding to the
 * current size rather than moving to a target size. At the end it raises OnExpandEnd and can
 * destroy itself.
 */
using UnityEngine;
using UnityEngine.Events;
[RequireComponent(typeof(RectTransform))]
public class UIElementExpand : MonoBehaviour
{
    [SerializeField]
    private Vector2 finalSize;

    private Vector2 growth;

    [SerializeField]
    private RectTransform Transform;

    [SerializeField]
    private float duration;
    private float elapsed;

    [SerializeField]
    private UnityEvent OnExpandEnd;

    [SerializeField]
    private bool DestroyOnEnd;
    private bool expand;

    [SerializeField]
    private bool autoExpandOnStart;

    private void OnValidate()
    {
        // Fills the reference in the editor whenever serialized values change.
        Transform = GetComponent<RectTransform>();
    }

    private void Start()
    {
        // Any scene whose name starts with TestScene expands at once, whatever the flag says.
        if (gameObject.scene.name.StartsWith("TestScene") || autoExpandOnStart)
        {
            StartExpanding();
        }
    }

    public void StartExpanding()
    {
        elapsed = 0;
        expand = true;

        // Rates are per second. For example, finalSize (200, 100) over 2 seconds gives a growth of
        // (100, 50). With a duration of 0, Update ends on its first frame without resizing.
        this.growth.x = finalSize.x / duration;
        this.growth.y = finalSize.y / duration;
    }

    private void Update()
    {
        if (!expand)
        {
            return;
        }

        // Elapsed time is checked before growth is applied, so the total added follows frame
        // timing and comes to roughly finalSize.
        if (elapsed >= duration)
        {
            expand = false;
            OnExpandEnd?.Invoke();
            if (DestroyOnEnd)
            {
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            elapsed += Time.deltaTime;

            Transform.SetWidth(Transform.GetWidth() + growth.x * Time.deltaTime);
            Transform.SetHeight(Transform.GetHeight() + growth.y * Time.deltaTime);
        }
    }
}
