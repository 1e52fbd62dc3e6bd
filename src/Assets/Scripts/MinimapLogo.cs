/*
 * Chooses the minimap logo from the active scene's name each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinimapLogo : MonoBehaviour
{
   [SerializeField] private Image logo;
   [SerializeField] private Sprite jeffFutureLogo;
   [SerializeField] private Sprite jeffPastLogo;
   [SerializeField] private Sprite freddysLogo;

   private void OnEnable()
   {
      string name = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

      // In a PIZ scene containing Past, Episode picks jeffPastLogo and its absence picks
      // freddysLogo. A PIZ scene without Past picks jeffFutureLogo. Other scenes keep the current
      // sprite.
      if (name.Contains("PIZ"))
      {
         if (name.Contains("Past"))
         {
            if (name.Contains("Episode"))
            {
               logo.sprite = jeffPastLogo;
            }
            else
            {
               logo.sprite = freddysLogo;
            }
         }
         else
         {
            logo.sprite = jeffFutureLogo;
         }
      }
   }
}
