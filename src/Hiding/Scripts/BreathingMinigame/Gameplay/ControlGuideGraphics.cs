/*
 * Shows a hold or release instruction by setting the text and a panel animator's two booleans.
 * Mistakes add a shake and bold text, and StandardEffect restores normal text. SetHold and
 * SetRelease each leave exactly one of ShouldHold and ShouldRelease true, and Exit clears both.
 * Enter and Hide both set the canvas group alpha to 0.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ControlGuideGraphics : MonoBehaviour
{

    [Header("Instructions")]
    [SerializeField] string holdText = "HOLD";
    [SerializeField] string releaseText = "RELEASE";
    [SerializeField] Color holdColor = new Color(154f/255f, 0, 0);
    [SerializeField] Color releaseColor = new Color(30f/255f, 54f, 54f);

    [SerializeField] Animator panelAnimator;
    [SerializeField] Image Panel;
    [SerializeField] TMP_Text Text;
    [SerializeField] RectTransform Container;
    [SerializeField] CanvasGroup CanvasGroup;
    [SerializeField] ButtonFailShake FailEffect;

    bool isFirstTimeHold = true;

    void SetStandardText(string t)
    {
        Text.text = t;
    }

    public void SetHold()
    {
        // Both branches set the same animator state and text. The first branch also logs
        // ShouldHold and clears isFirstTimeHold.
        if(isFirstTimeHold)
        {
            panelAnimator.SetBool("ShouldHold", true);
            Debug.LogError(panelAnimator.GetBool("ShouldHold"));
            panelAnimator.SetBool("ShouldRelease", false);
            SetStandardText(holdText);
            isFirstTimeHold = false;
        }
        else
        {
            panelAnimator.SetBool("ShouldHold", true);
            panelAnimator.SetBool("ShouldRelease", false);
            SetStandardText(holdText);
        }

    }

    public void SetRelease()
    {
        panelAnimator.SetBool("ShouldHold", false);
        panelAnimator.SetBool("ShouldRelease", true);
        SetStandardText(releaseText);
    }


    public void Enter()
    {
        Hide();
    }

    public void MistakeEffect()
    {
        FailEffect.ShakeIt();
        // The text stays bold until StandardEffect sets it back to normal.
        Text.fontStyle = FontStyles.Bold;

    }

    public void StandardEffect()
    {
        Text.fontStyle = FontStyles.Normal;
    }

    public void Exit()
    {
        panelAnimator.SetBool("ShouldHold", false);
        panelAnimator.SetBool("ShouldRelease", false);
    }

    public void Hide()
    {
        CanvasGroup.alpha = 0;
    }
}
