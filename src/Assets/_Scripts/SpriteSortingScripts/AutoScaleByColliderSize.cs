using UnityEngine;
using QuameVo.ExtensionMethods;
	
[ExecuteInEditMode]
public class AutoScaleByColliderSize : MonoBehaviour
{
}
