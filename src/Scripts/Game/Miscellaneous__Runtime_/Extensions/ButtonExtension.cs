/*
 * Click fires the onClick listeners of a Button on this GameObject, if one is present.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonExtension : MonoBehaviour
{
  public void Click()
  {
    if (TryGetComponent(out Button btn))
      btn.onClick?.Invoke();
  }
}
