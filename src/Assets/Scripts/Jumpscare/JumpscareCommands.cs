/*
 * Spawns a named jumpscare, stops the adventure controller and, unless DontMutateController is
 * set, disables Oswald's processing; then waits until a jumpscare has appeared and gone before
 * raising OnJumpscareEnded and re-enabling processing.
 */
using UnityEngine;
using UnityEngine.Events;

public class JumpscareCommands : MonoBehaviour
{
    public UnityEvent OnJumpscareEnded;
    public bool DontMutateController;


    public void SpawnJumpscare(string jumpscareName)
    {
        JumpscareManager.SpawnJumpscare(jumpscareName);
        if (AdventurePC.Instance)
        {
            if(!DontMutateController) (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(false);
            AdventurePC.Instance?.Stop();
        }




        // listens for when the jumpscare ended or was destroyed by itself
        bool jumpscareStarted = false;
        // Spawning is asynchronous, so the flag keeps the wait from ending before the jumpscare
        // ever becomes active.
        this.InvokeDelayed(new WaitUntil(() =>
        {
            bool? active = SingletonMB<JumpscareManager>.Instance?.HasActiveJumpscare;
            if (active == true) jumpscareStarted = true;
            return jumpscareStarted && active == false;
        }), () =>
        {
            OnJumpscareEnded?.Invoke();
            if(!DontMutateController) (SingletonMB<PlayerController>.Instance as OswaldController).SetProcess(true);

        });
    }
}
