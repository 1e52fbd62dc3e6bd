/*
 * Empty component with no behavior that is marked to run in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ReplaceSpriteRendererToMask : MonoBehaviour
{
}
