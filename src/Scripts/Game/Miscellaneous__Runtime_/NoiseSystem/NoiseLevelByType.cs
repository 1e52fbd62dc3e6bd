using System;

using UnityEngine;
using System.Linq;

using NoxLibrary;
using UnityEngine.InputSystem;

[CreateAssetMenu(fileName = "Noise Level Database", menuName = "ScriptableObject Singleton/Noise Level Database")]
public class NoiseLevelByType : SingletonSO<NoiseLevelByType>
{
  [Serializable]
  private struct NoiseValue
  {
    public NoiseType name;
    public FloatRange range;
    public FloatRange rangeDark;
  }
  
  [SerializeField]
  private NoiseValue[] NoiseDatabase = new NoiseValue[0];
  [SerializeField]
  private NoiseType[] IgnoreSceneImplementedNoise = new NoiseType[0];
  /// <summary>
  /// Fixed at 4; not derived from the enum or from NoiseDatabase.
  /// </summary>
  public static int NoiseTypeCount => 4;
  
  public float GetNoiseValue(NoiseType type, bool isDark = false)
  {
    // A type with no entry falls back to a default NoiseValue, so its ranges are default-valued.
    var foundType = NoiseDatabase.Where(noise => noise.name.Equals(type)).FirstOrDefault();
    var returnVal = isDark ? foundType.rangeDark.Random() : foundType.range.Random();

    // On any difficulty other than Normal, these two types get a flat +10. A roll of 30 becomes
    // 40.
    if (type == NoiseType.Running || type == NoiseType.TakingAnObject)
    {
      if (GameSave.Current.DifficultyLevel != ZALRIVAN.DifficultySetting.Normal)
        returnVal += 10f;
    }
    return returnVal;
  }

  public bool CheckIfIgnoreNoise(NoiseType type)
    => IgnoreSceneImplementedNoise.Contains(type);

  /// <summary>
  /// This is generated noise value associated with the noise type: Interaction
  /// </summary>
  public float GeneratedInteractionNoise => GetNoiseValue(NoiseType.Interaction);

  /// <summary>
  /// This is generated noise value associated with the noise type: ObjectTaken
  /// </summary>
  public float GeneratedObjectTakenNoise => GetNoiseValue(NoiseType.TakingAnObject);

  /// <summary>
  /// This is generated noise value associated with the noise type: FailAction
  /// </summary>
  public float GeneratedFailActionNoise => GetNoiseValue(NoiseType.FailAction);

  /// <summary>
  /// This is generated noise value associated with the noise type: Lure
  /// </summary>
  public float GeneratedLureNoise => GetNoiseValue(NoiseType.Lure);
}
