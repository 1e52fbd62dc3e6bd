/*
 * Routes input callbacks to a list of HoldQTEs. A press goes to the first prompt that accepts it,
 * and a release goes to the first one bound to that action. A press that no prompt accepts raises
 * OnWrongButton, and Deactivate stops all routing.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;

public class HoldQTEController : MonoBehaviour
{
    public HoldQTE[] QTEs;
    [SerializeField] bool IsDeactivated;
    public UnityEvent OnWrongButton;

    public void Deactivate(){
        IsDeactivated = true;
    }

    public void OnInput(InputAction.CallbackContext ctx){
        if(IsDeactivated){
            return;
        }

        foreach(var qte in QTEs){
            if(qte == null){
                continue;
            }

            if(ctx.started){
                if(qte.AttemptHold(ctx.action)){
                    return;
                }
            }else if(ctx.canceled){
                if(qte.AttemptRelease(ctx.action)){
                    return;
                }
            }
        }

        // Only unclaimed presses count as wrong; unmatched releases and other phases are ignored.
        if(ctx.started){
            OnWrongButton?.Invoke();
        }
        return;
    }
}
