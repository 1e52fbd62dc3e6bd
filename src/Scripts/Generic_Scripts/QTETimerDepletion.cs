using UnityEngine;
using UnityEngine.UI;

public class QTETimerDepletion : MonoBehaviour
{
    [SerializeField]
    private AutoQuickTimeEventUI autoQuickTimeEventUI;

    private Image radialTimerUI;

    // Start is called before the first frame update
    void Start()
    {
        radialTimerUI = gameObject.GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        if (QTEModeLoader.Instance.IsSinglePressMode())
            return;

        float per;

        //if a smash attempt
        if (autoQuickTimeEventUI.IsSmash)
        {
            //as long as an SMASH is actually active
            if (SingletonMB<QuickTimeController>.Instance != null && SingletonMB<QuickTimeController>.Instance.ActiveQTESmash != null)
                per = SingletonMB<QuickTimeController>.Instance.ActiveQTESmash.lifespan.elapsedSeconds / SingletonMB<QuickTimeController>.Instance.ActiveQTESmash.lifespan.maxSeconds;//divide the lifespan of however long it's been active by how long it's supposed to be (1 / 2.5 for example)
            else
               per = autoQuickTimeEventUI.GetDurationTimer.elapsedSeconds / autoQuickTimeEventUI.GetDurationTimer.maxSeconds;//do the usual
        }else per = autoQuickTimeEventUI.GetDurationTimer.elapsedSeconds / autoQuickTimeEventUI.GetDurationTimer.maxSeconds;

        radialTimerUI.fillAmount = (1 - per);//subtract whatever from 1
        
        //finally, set the image to active or inactive
        if (SingletonMB<QuickTimeController>.Instance != null && SingletonMB<QuickTimeController>.Instance.ActiveQTESmash != null && SingletonMB<QuickTimeController>.Instance.ActiveQTESmash.data.noRadialTimer)
        {
            radialTimerUI.enabled = false;
        }else radialTimerUI.enabled = true;
    }
}
