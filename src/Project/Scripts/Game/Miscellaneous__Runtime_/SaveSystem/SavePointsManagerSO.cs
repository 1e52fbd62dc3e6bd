/*
 * Maps each scene name to its scene-type save points, so an interaction in the active scene can be
 * matched to one of them by reward. The lookup is built on enable, and again on demand if it is
 * missing. Queries read only the dictionary, so BuildLookUp must run again after savePoints
 * changes.
 */
using LazyMagic;
using NoxLibrary;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZALRIVAN;
using UnityEngine.SceneManagement;
using UnityEngine;

[CreateAssetMenu(menuName = "SaveSystem/Manager")]
public class SavePointsManagerSO : SingletonSO<SavePointsManagerSO>
{
  [SerializeField] private List<SavePoint> savePoints;

  private Dictionary<string, List<SavePoint>> savePointLookUp;

  private void OnEnable()
  {
    BuildLookUp();
  }

  public void BuildLookUp()
  {
    // Clearing and reusing the dictionary drops stale groups, so a rebuild never doubles entries.
    if (savePointLookUp != null) 
      savePointLookUp.Clear();
    else 
      savePointLookUp = new Dictionary<string, List<SavePoint>>();

    foreach (var savePoint in savePoints)
    {
      // Non-scene rows and rows with a null scene name never enter the lookup.
      if (savePoint.RowType is not RowType.Scene || savePoint.SceneName == null) continue;
      
      string sceneName = savePoint.SceneName;

      if (savePointLookUp.TryGetValue(sceneName, out List<SavePoint> points)) 
        points.Add(savePoint);
      else
      {
        List<SavePoint> newPoints = new List<SavePoint> { savePoint };
        savePointLookUp.Add(sceneName, newPoints);
      }
    }
  }

  /// <summary>
  /// Picks the first point, in list order, whose reward matches any of the interaction's rewards on
  /// both Give and Identifier.
  /// </summary>
  private SavePoint SavePointFromInteraction(Interaction interaction, IEnumerable<SavePoint> mSavePoints)
    => mSavePoints.FirstOrDefault(s => interaction.Rewards.FirstOrDefault(r => 
                                         r.Give == s.Reward.Give && r.Identifier == s.Reward.Identifier) != null);

  public bool TryGetSavePointForInteraction(Interaction interaction, out SavePoint savePoint)
  {
    if (savePointLookUp == null) 
      BuildLookUp();
    if (savePointLookUp != null && 
        savePointLookUp.TryGetValue(SceneManager.GetActiveScene().name, out var mSavePoints))
    {
      savePoint = SavePointFromInteraction(interaction, mSavePoints);
      return savePoint is not null;
    }
    savePoint = null;
    return false;
  }
}
