// The game's own missing type: a mark icon over an object, drawn by its CustomAnimator.
using UnityEngine;

public abstract class IconMark : MonoBehaviour
{
    [SerializeField] protected CustomAnimator customAnimator;
}
