/*
 * Renames every SpriteRenderer under actionsContainer, inactive ones included, to the last
 * underscore-separated part of its name. For example, "a_b_Walk" becomes "Walk", and a name
 * without underscores stays unchanged.
 */
using UnityEngine;

public class CinemaActorHelper : MonoBehaviour
{
    public GameObject actionsContainer;

    protected void SetupAction()
    {
        SpriteRenderer[] renderers = actionsContainer.GetComponentsInChildren<SpriteRenderer>(true);
        if (renderers != null)
        {
            foreach (SpriteRenderer renderer in renderers)
            {
                string[] arr = renderer.name.Split('_');
                renderer.name = arr[arr.Length-1];
            }
        }
    }
}
