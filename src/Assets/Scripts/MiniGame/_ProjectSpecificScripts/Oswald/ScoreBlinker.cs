/*
 * Flashes a set of UI images on and off for duration seconds after Blink re-enables this
 * component, which then switches itself off and leaves the images visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBlinker : MonoBehaviour
{
    [SerializeField]
    private float blinkPerSecond = 1f;

    [SerializeField]
    private float duration = 2f;
    private float blinkDelta = 0f;
    private float curDur = 0f;

    [SerializeField]
    private Image[] AssociatedRenderers;

    public void Blink()
    {
        blinkDelta = 0;
        curDur = 0;
        this.enabled = true;
    }

    private void Update()
    {
        // Two half-cycles per blink: at 1 blink/s, 0.6 s gives 1.2, an odd integer part, so the
        // images show; at 0.3 s, 0.6 truncates to 0 and they hide.
        blinkDelta += Time.deltaTime * blinkPerSecond * 2;
        curDur += Time.deltaTime;

        if((int)blinkDelta % 2 == 1)
        {
            foreach (var renderer in AssociatedRenderers) if (renderer) renderer.enabled = true;
        }
        else
        {
            foreach (var renderer in AssociatedRenderers) if (renderer) renderer.enabled = false;
        }

        if(curDur >= duration)
        {
            foreach (var renderer in AssociatedRenderers) if (renderer) renderer.enabled = true;
            this.enabled = false;
        }
    }
}
