/*
 * Singleton input listener with high priority that invokes one UnityEvent when select, interact or
 * cancel input starts. For every phase of those three inputs it returns its consumption flag,
 * which is true.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;

public class DrawingInputListener : SingletonInputListener<DrawingInputListener>
{
    public override int Priority => 900000;
    public override bool DefaultInputConsumption => true;

    public UnityEvent OnInteractKey;


    private void DoAction()
    {
        // All three inputs share this one event, so listeners cannot tell which key was pressed.
        OnInteractKey?.Invoke();
    }

    
    public override bool OnSelectInput(InputAction.CallbackContext ctx)
    {
        if(ctx.started)
        {
            DoAction();
        }
        return DefaultInputConsumption;
    }

    public override bool OnInteractInput(InputAction.CallbackContext ctx)
    {
        if(ctx.started)
        {
            DoAction();
        }
        return DefaultInputConsumption;
    }

    public override bool OnCancelInput(InputAction.CallbackContext ctx)
    {
        if(ctx.started)
        {
            DoAction();
        }
        return DefaultInputConsumption;
    }
}
