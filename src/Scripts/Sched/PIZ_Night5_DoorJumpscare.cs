using UnityEngine;

public class PIZ_Night5_DoorJumpscare : MonoBehaviour
{
    // This function should be placed onto an NPC object or an Interactable that will be used as the Door
    // This script will remove the need to place JumpscareObject scripts in inside the scene

    public void DoorJumpscareHere()
    {
        // Get the scared position if this fails do not set up the jumpscare
        var scaredPoint = transform.Find("ScaredPoint");
        // Needs children named exactly ScaredPoint and Trigger plus AIControllerUtility and
        // OswaldCommands on this object. Any missing piece silently skips setup.
        if (scaredPoint == null)
        {
            return;
        }

        // Get the door's trigger, if this fails do not set up the jumpscare
        var trigger = transform.Find("Trigger");
        if (trigger == null)
        {
            return;
        }

        // Get the AIControllerUtility to teleport the player when the jumpscare is triggered
        var aiUtil = GetComponent<AIControllerUtility>();
        if (aiUtil == null)
        {
            return;
        }

        // Get the OswaldCommands for the character to stand up
        var osComm = GetComponent<OswaldCommands>();
        if (osComm == null)
        {
            return;
        }

        // Check if the jumpscaremanager exists
        if (!SingletonMB<JumpscareManager>.Instance)
        {
            // Checked only once here. The wait below reads the instance again every frame.
            return;
        }

        // Waits until a jumpscare is active, so the teleport happens during it. Facing is computed
        // after the teleport, from the new position.
        this.InvokeDelayed(new WaitUntil(() => { return SingletonMB<JumpscareManager>.Instance.HasActiveJumpscare; }), () =>
        {
            // Teleport the player to scared position
            aiUtil.TeleportPlayerToTarget(scaredPoint);

            // Face the player towards the corpse
            PlayerCommands.FaceTowards(trigger);

            // Stand the corpse from the locker
            osComm.StandUp(4);
        });
    }
}
