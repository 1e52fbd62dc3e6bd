/*
 * Confirmation panel that starts with the no button selected and drives the shared selection while
 * it is open. Moves and interacts go to the serialized SelectionManager, and the selected object's
 * highlight fades out and back in around each move. Every selectable it lands on needs a direct
 * child named HighlightImage carrying a CanvasFader.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ConfirmationScreen : SingletonInputListener<ConfirmationScreen>
{
    [SerializeField]
    private SelectionManager selectionManager;
    [SerializeField]
    private Selectable noButton;
    [SerializeField]
    private Selectable titleButton;

    /// <summary>
    /// Fixed at 400000, the same value AnimatronicsListPanel yields with prioVal 4.
    /// </summary>
    public override int Priority => 100000 * 4;

    private void Start()
    {
        SelectionManager.Instance.Select(noButton);
        SelectionManager.Instance.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeIn();

    }
    public override bool DefaultInputConsumption => true;

    /// <summary>
    /// The fade-out runs only in the started phase, but reactivating and fading in the current
    /// selection's highlight runs for every phase the action reports.
    /// </summary>
    public override bool OnMoveInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            SelectionManager.Instance.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeOut();
        }

        selectionManager.OnMoveInput(ctx);

        SelectionManager.Instance.Selected.transform.Find("HighlightImage").gameObject.SetActive(true);
        SelectionManager.Instance.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeIn();

        return DefaultInputConsumption;
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        selectionManager.OnInteractInput(ctx);

        return base.OnInteractInput(ctx);
    }

    /// <summary>
    /// Hands selection to the title button and highlights it, then hides the panel.
    /// </summary>
    public void NoButton()
    {
        SelectionManager.Instance.Select(titleButton);
        SelectionManager.Instance.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeIn();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Activates the panel before selecting the no button.
    /// </summary>
    public void CallConfirmation()
    {
        gameObject.SetActive(true);
        SelectionManager.Instance.Select(noButton);
        SelectionManager.Instance.Selected.transform.Find("HighlightImage").GetComponent<CanvasFader>().FadeIn();
    }
}
