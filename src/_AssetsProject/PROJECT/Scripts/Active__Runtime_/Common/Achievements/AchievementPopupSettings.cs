/*
 * Singleton asset exposing three read-only popup timings: an in transition, a stay and an out
 * transition. They default to 1, 2 and 1.
 */
using System;
using UnityEngine;
using LazyMagic;
using NoxLibrary;

[CreateAssetMenu(fileName = "Achievement Popup Settings", menuName = "Singleton Scriptable Object/Achievement Popup Settings")]
public class AchievementPopupSettings : SingletonSO<AchievementPopupSettings>
{
  [SerializeField]
  private float inTransitionDuration = 1f;

  public float InTransitionDuration => inTransitionDuration;

  [SerializeField]
  private float popupWindowStayDuration = 2f;

  public float PopupWindowStayDuration => popupWindowStayDuration;

  [SerializeField]
  private float outTransitionDuration = 1f;

  public float OutTransitionDuration => outTransitionDuration;
}
