/*
 * Relays button state notifications to UnityEvents assigned in the inspector, one event per state.
 * While IsDisabled is true, every relay method returns without invoking anything, DisabledEvent
 * included.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonAnimationHandle : MonoBehaviour
{
  public bool IsDisabled = false;

  public UnityEvent OnNormalEvent;
  public UnityEvent OnDisabledEvent;
  public UnityEvent OnHighlightEvent;
  public UnityEvent OnSelectEvent;
  public UnityEvent OnPressedEvent;

  /// <summary>
  /// This only gates the relays and invokes no event itself.
  /// </summary>
  public void SetDisable(bool flag)
    => IsDisabled = flag;

  public void NormalEvent()
  {
    if (IsDisabled) return;
    OnNormalEvent?.Invoke();
  }

  public void DisabledEvent()
  {
    if (IsDisabled) return;
    OnDisabledEvent?.Invoke();
  }

  public void HighlightEvent()
  {
    if (IsDisabled) return;
    OnHighlightEvent?.Invoke();
  }

  public void SelectEvent()
  {
    if (IsDisabled) return;
    OnSelectEvent?.Invoke();
  }

  public void PressedEvent()
  {
    if (IsDisabled) return;
    OnPressedEvent?.Invoke();
  }
}
