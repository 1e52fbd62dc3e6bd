/*
 * Also runs in edit mode. On Start it sets up the sibling AutoInteraction's fulfilled interaction,
 * then destroys itself so the setup happens once. The interaction gets a one-second delay, a
 * condition requiring that the parent's scene-plus-name key is not yet seen, and a reward that
 * marks that key seen.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AutoInteraction))]
[ExecuteInEditMode]
public class HasSeenAutoAssign : MonoBehaviour
{
    private void Start()
    {
        AutoAssignFromParent();
        DestroyImmediate(this);
    }

    private void AutoAssignFromParent()
    {
        if(GetComponent<AutoInteraction>() is AutoInteraction ai && ai != null)
        {
            if(ai.GetFulfilledInteraction is Interaction inter)
            {
                ai.SetDelay(1f);
                // Uses the parent's name, so the object must have a parent; any existing
                // conditions and rewards are replaced.
                inter.Conditions = new List<Interaction.Condition>() { new Interaction.Condition() { Requires = Interaction.Condition.Type.HasSeen, Identifier = gameObject.scene.name + "/" + transform.parent.name, Not = true } };
                inter.Rewards = new List<Interaction.Reward>() { new Interaction.Reward() { Give = Interaction.Reward.Type.HasSeen, Identifier = gameObject.scene.name + "/" + transform.parent.name } };
            }
        }
    }
}
