/*
 * Base for a frame drawn around the current UI selection, sized to the target plus borderSizes on
 * each side. MoveTo places it instantly. The Select overloads tween size and position with
 * LeanTween over transitionTime, ignoring time scale so the tweens run while the game is paused.
 */
using UnityEngine.UI;
using UnityEngine;

public abstract class SelectionFrame : MonoBehaviour
{
    [SerializeField] protected Vector2 borderSizes;
    [SerializeField, Min(0)] protected float transitionTime;
    public float TransitionTime => transitionTime;

    protected void MoveTo(RectTransform rect)
    {
        this.GetRectTransform().position = rect.position;
        // The border is added on both sides: a 200x50 target with borderSizes (4,2) gives a 208x54
        // frame.
        this.GetRectTransform().SetWidth(rect.rect.size.x + borderSizes.x * 2);
        this.GetRectTransform().SetHeight(rect.rect.size.y + borderSizes.y * 2);
    }

    public virtual void Select(Selectable selectable)
    {
        Select(selectable ? selectable.GetRectTransform() : null);
    }

    public virtual void Select(RectTransform rect)
    {
        if (!rect)
        {
            return;
        }

        LeanTween.size(this.GetRectTransform(), new Vector2(rect.rect.size.x + borderSizes.x * 2, rect.rect.size.y + borderSizes.y * 2), transitionTime)
            .setEaseInOutSine()
            .setIgnoreTimeScale(true);

        // Tweens the offset from target to zero and re-adds the target's current position on each
        // update, so the frame follows a target that moves during the transition.
        LeanTween.value(gameObject, transform.position - rect.position, Vector3.zero, transitionTime)
            .setEaseInOutSine()
            .setIgnoreTimeScale(true)
            .setOnUpdate(
                (Vector3 distance) =>
                {
                    transform.position = rect.position + distance;
                }
            );
    }

    public virtual void Select(Vector3 position, Vector2 size)
    {
        LeanTween.move(gameObject, position, transitionTime)
            .setEaseInOutSine()
            .setIgnoreTimeScale(true);

        LeanTween.size(this.GetRectTransform(), new Vector2(size.x + borderSizes.x * 2, size.y + borderSizes.y * 2), transitionTime)
            .setEaseInOutSine()
            .setIgnoreTimeScale(true);
    }
}
