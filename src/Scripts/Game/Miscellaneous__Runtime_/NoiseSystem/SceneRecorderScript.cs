/*
 * Singleton asset holding one serialized string list, SceneDatabase, which starts empty.
 */
using LazyMagic;
using UnityEngine;

[CreateAssetMenu(fileName = "Recorded Scene Database", menuName = "Database/Recorded Scene Database")]
public class SceneRecorderScript : SingletonSO<SceneRecorderScript>
{
  public SerializableList<string> SceneDatabase = new SerializableList<string>();
}
