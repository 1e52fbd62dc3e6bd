/*
 * Holds a ScriptableObject singleton that maps a byte key to a named float value. It can be made
 * from the asset menu, and its dictionary is serialized so entries are edited on the asset.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName ="Heart Rate Data", menuName ="Scriptable Object Singleton/HeartRate Data")]
public class HeartRateData : SingletonSO<HeartRateData>
{
    [Serializable]
    public struct HeartRateInfo
    {
        public string name;
        public float value;
        public HeartRateInfo(string name, float value)
        {
            this.name = name;
            this.value = value;
        }
    }

    [SerializeField]
    public SerializableDictionary<byte, HeartRateInfo> Database = new ();
}
