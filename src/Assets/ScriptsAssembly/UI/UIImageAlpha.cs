/*
 * Moves a graphic's alpha toward finalAlpha over duration seconds. When done it raises
 * OnAlphaChangeEnd and can destroy its own GameObject.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIImageAlpha : MonoBehaviour
{
    [SerializeField]
    private float finalAlpha;

    private float growth;

    [SerializeField]
    private MaskableGraphic graphic;

    [SerializeField]
    private float duration;
    private float elapsed;

    [SerializeField]
    private UnityEvent OnAlphaChangeEnd;

    [SerializeField]
    private bool DestroyOnEnd;
    private bool doAlpha;

    [SerializeField]
    private bool autoOnStart;

    private void OnValidate()
    {
        // Fills the graphic reference in the editor whenever serialized values change.
        graphic = GetComponent<MaskableGraphic>();
    }

    private void Start()
    {
        // Any scene whose name starts with TestScene starts the change immediately, whatever
        // autoOnStart says.
        if (gameObject.scene.name.StartsWith("TestScene") || autoOnStart)
        {
            StartAlphaChange();
        }
    }

    public void StartAlphaChange()
    {
        elapsed = 0;
        doAlpha = true;
        // The rate is the alpha distance per second. For example, going from 1 to 0 over 0.5
        // seconds gives a growth of 2. The graphic must be assigned before this runs.
        growth = Mathf.Abs(finalAlpha - graphic.color.a) / duration;
    }

    private void Update()
    {
        if (!doAlpha)
        {
            return;
        }

        if (elapsed >= duration)
        {
            doAlpha = false;
            OnAlphaChangeEnd?.Invoke();
            if (DestroyOnEnd)
            {
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            elapsed += Time.deltaTime;

            var color = graphic.color;

            // MoveTowards stops exactly at finalAlpha, so alpha never overshoots even if frames
            // run past the duration.
            color.a = Mathf.MoveTowards(color.a, finalAlpha, growth * Time.deltaTime);

            graphic.color = color;
        }
    }
}
