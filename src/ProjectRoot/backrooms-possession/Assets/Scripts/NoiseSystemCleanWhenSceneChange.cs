/*
 * Exposes NoiseSystem.Instance.BonniePurified as a public method for inspector event wiring.
 */
using UnityEngine;

public class NoiseSystemCleanWhenSceneChange : MonoBehaviour
{
   public void CleanNoiseSystem()
   {
      NoiseSystem.Instance.BonniePurified();
   }
}
