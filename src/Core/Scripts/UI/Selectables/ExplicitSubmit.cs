// The game's own type: what submitting a menu item does when the item has no submit handler of its own.
using UnityEngine;
using UnityEngine.Events;

public class ExplicitSubmit : MonoBehaviour
{
    public UnityEvent OnSubmit;
}
