/*
 * Pulses a UI element's scale and colour along a sine wave driven by built-up time. It can run
 * continuously, for one cycle, for half a cycle, or with pauses of delaySeconds between full
 * cycles. Play restarts the phase, and stop resets the scale and halts updates until Play runs
 * again.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonMashAnimation : MonoBehaviour
{
    public float minimumScale;
    public float speed;
    public bool playAutomatically = true;
    private bool canPlay=true;
    public int iterations = System.Int32.MaxValue;
    [SerializeField] bool justOnce;
    [SerializeField] bool justHalf;
    [SerializeField] bool skipBeats;
    [SerializeField] float delaySeconds = 0.3f;
    [SerializeField] float delayCounter;
    [SerializeField] bool isWaiting;
    public Color darkestColor = Color.black;
    private float time;

    [SerializeField] RectTransform rectTransform;
    [SerializeField] Image graphic;

    public void Play()
    {
        time = 0;
        canPlay=true;
    }
    
    public void PlayOnce()
    {
        justOnce = true;
        justHalf = false;
        Play();
    }

    public void PlayHalf()
    {
        justOnce = false;
        justHalf = true;
        Play();
    }

    public void stop()
    {
        rectTransform.localScale = Vector3.one;
        canPlay=false;
    }

    void Update()
    {
        if(!canPlay) return;

        if(!playAutomatically) return;

        if(skipBeats)
        {
            playWithDelay();
            return;
        }

        time += Time.deltaTime;

        // One full cycle lasts 2π/speed seconds. With speed 2 that is about 3.14 s, and a half
        // cycle is about 1.57 s.
        if(justOnce && time > Mathf.PI * 2 / speed) return;
        if(justHalf && time > Mathf.PI * 1 / speed) return;
        

        updateGraphic();
    }

    void updateGraphic()
    {
        // At time 0 the sine term is -1, so t is 0, giving full scale and white. At half a cycle t
        // is 1, giving minimumScale and darkestColor.
        float t = (Mathf.Sin(time * speed - Mathf.PI / 2) + 1) / 2; //sin oscillates -1 to 1, while changeValue is 0 to 1
        float v = Mathf.Lerp(1, minimumScale, t);
        rectTransform.localScale = new Vector3(v, v, v);
        graphic.color = Color.Lerp(Color.white, darkestColor, t);
    }

    void playWithDelay()
    {
        time += Time.deltaTime;

        // While waiting, time counts the pause; once it reaches delaySeconds, time restarts at 0
        // for the next cycle.
        if(isWaiting && time >= delaySeconds)
        {
            time = 0;
            isWaiting = false;   
        }
        if(isWaiting)
        {
            return;
        }

        updateGraphic();
         

        if(time > Mathf.PI * 2 / speed)
        {
            time = 0;
            isWaiting = true;

        }
    }
}
