/*
 * A settings asset holding one flag that selects single-press quick-time events.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QTEModeSettings", menuName = "Settings/QTE Mode Settings")]
public class QTEModeSettings : ScriptableObject
{
    public bool SinglePressMode;
}
