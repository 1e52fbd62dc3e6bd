using UnityEngine;
using QuameVo.ExtensionMethods;

public class DynamicSortLayerEditor : MonoBehaviour
{
}
