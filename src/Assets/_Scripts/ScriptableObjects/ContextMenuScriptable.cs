/*
 * Singleton asset that holds three GameObject references assigned in the inspector and kept in
 * private serialized fields.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/Context Menu Database")]
public class ContextMenuScriptable : SingletonSO<ContextMenuScriptable>
{
    [SerializeField] private GameObject m_fnaf_interactable_template_gameobject;
    [SerializeField] private GameObject m_fnaf_customanimator_gameobject;
    [SerializeField] private GameObject m_fnaf_vfxplayer_gameobject;
}
