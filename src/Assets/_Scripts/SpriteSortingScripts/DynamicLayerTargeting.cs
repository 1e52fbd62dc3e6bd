using UnityEngine;
using UnityEngine.Rendering.Universal; 
using Cinemachine;

public class DynamicLayerTargeting : MonoBehaviour
{
}
