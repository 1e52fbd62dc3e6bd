using UnityEngine;

public class MapAnimationHandler : MonoBehaviour
{
    private Animator m_currentSelectedAnimator;

    /// <summary>
    /// Selecting the current animator again does nothing, so neither state is replayed.
    /// </summary>
    public void SelectNewAnimator(Animator animator)
    {
        // Just a quick check to make sure nothing's wrong despite how simple this code is...
        if (animator != m_currentSelectedAnimator)
        {
            // First deselect the current animator
            if (m_currentSelectedAnimator != null)
                m_currentSelectedAnimator.Play("Deselected");

            animator.Play("Selected");
            m_currentSelectedAnimator = animator;
        }
    }
}
