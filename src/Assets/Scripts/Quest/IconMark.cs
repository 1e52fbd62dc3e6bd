// The game's own type: a marker icon over the map or the world, drawn by its CustomAnimator's actions.
using UnityEngine;

public abstract class IconMark : MonoBehaviour
{
    [SerializeField] protected CustomAnimator customAnimator;
}
