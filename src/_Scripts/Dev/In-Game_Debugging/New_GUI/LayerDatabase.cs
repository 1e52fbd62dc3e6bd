// The game's own type: sorting layer lists that scripts hand to lights, such as the layers Oswald's light reaches.
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/Layer Database")]
public class LayerDatabase : SingletonSO<LayerDatabase>
{
    [Tooltip("Sorting layer IDs")]
    [SerializeField] private int[] oswaldLightLayers = new int[0];

    public int[] GetOswaldLightLayers => oswaldLightLayers;
}
