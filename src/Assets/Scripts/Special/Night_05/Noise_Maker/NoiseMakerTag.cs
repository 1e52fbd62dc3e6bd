/*
 * A component with an ignore flag. ExecuteInEditMode makes its OnEnable run in the editor as well.
 */
using UnityEngine;

[ExecuteInEditMode]
public class NoiseMakerTag : MonoBehaviour {
    public bool ignore;

    void OnEnable() {
    }
}
