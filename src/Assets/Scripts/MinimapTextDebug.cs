/*
 * Shows the second colon-separated part of the object's name in a child text, searching inactive
 * children too: "Room:Kitchen" shows "Kitchen".
 */
using System;
using TMPro;
using UnityEngine;

public class MinimapTextDebug : MonoBehaviour
{
   public void UpdateName()
   {
      var text = GetComponentInChildren<TMP_Text>(true);
      if (text != null)
      {
         text.text = name.Split(':')[1];
      }
   }
}
