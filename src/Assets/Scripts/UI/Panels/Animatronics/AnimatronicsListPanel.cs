/*
 * Input listener for the animatronics list that turns a cancel press into OnBackEvent and consumes
 * input by default.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AnimatronicsListPanel : SingletonInputListener<AnimatronicsListPanel>
{
    public int prioVal;

    /// <summary>
    /// Scales the inspector value, so a prioVal of 2 gives 200000 and 0 gives 0.
    /// </summary>
    public override int Priority => 100000 * prioVal;

    [SerializeField]
    private RectTransform Content;

    public UnityEvent OnBackEvent;
    public override bool DefaultInputConsumption => true;

    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }
    /// <summary>
    /// Raises the back event only in the started phase, but logs and returns true for every phase.
    /// </summary>
    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if (ctx.started)
        {
            HandleCancelInput();
        }
        Debug.Log("BackAnimatronic");
        return true;
    }
    public void HandleCancelInput()
    {
        OnBackEvent?.Invoke();
    }
}
