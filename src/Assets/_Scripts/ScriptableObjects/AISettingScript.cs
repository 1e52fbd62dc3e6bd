/*
 * Stores named AI tuning entries, each with a Normal and a Hardcore group of door timings,
 * movement speeds and weighted action clusters per behaviour state. Lookups filter Settings by
 * name, or by level and night, and succeed only on exactly one match. Most callers fall back to
 * the entry named Default. CopyDefault and TryGetActions build on the same data: one copies the
 * Default groups into another entry, the other draws one action cluster by its chance.
 */
using System;
using System.Linq;
using ZALRIVAN;
using LazyMagic.LazyHelpers;
using UnityEngine;
using UnityEngine.Serialization;

[CreateAssetMenu(menuName = "Scriptable Object Singleton/AI Settings")]
public class AISettingScript : SingletonSO<AISettingScript>
{
    [Serializable]
    public class AISetting
    {
        public string Name;
        public string Level;

        public int Night;
        private bool ShowHardcore;

        public AISettingGroup Normal;

        public AISettingGroup Hardcore;

        /// <summary>
        /// The comparison ignores case under the current culture, so "default" and "DEFAULT" both
        /// count.
        /// </summary>
        public bool IsDefault => Name.Equals("Default", StringComparison.CurrentCultureIgnoreCase);
        /// <summary>
        /// Copies only when exactly one entry is named Default; with none or several, both groups
        /// stay unchanged. It reads the singleton Instance, so the asset must be loaded first.
        /// </summary>
        public void CopyDefault()
        {
            var defaultSetting = SingletonSO<AISettingScript>.Instance.Settings.Where(item => item.Name.Equals("Default", StringComparison.CurrentCultureIgnoreCase)).ToArray();
            if (defaultSetting.Length == 1)
            {
                // Struct assignment copies the group's fields, but the action arrays inside are
                // references, so this entry and Default then share the same arrays.
                Normal = defaultSetting[0].Normal;
                Hardcore = defaultSetting[0].Hardcore;
            }
        }
    }

    [Serializable]
    public struct AISettingGroup
    {
        public float DoorUsageDurationNormal;
        public float DoorUsageDurationLured;
        public float DoorUsageDurationChase;
        public float DoorUsageDurationChaseJumpscare;

        public float PatrolSpeed;
        public float SearchSpeed;
        public float ChaseSpeedNormal;
        public float ChaseSpeedJumpscare;

        public AIBehaviourByStates BehaviourStates;
    }

    [Serializable]
    public struct AIBehaviourByStates
    {
        [Serializable]
        public struct AIActionGroup
        {
            /// <summary>
            /// Returns false with null actions when there are no clusters. Otherwise it passes each
            /// cluster's chance, in array order, to the weighted index helper and returns that
            /// cluster's Behaviours. It still returns true if the chosen Behaviours is null.
            /// </summary>
            public readonly bool TryGetActions(out AIActionInfo[] actions)
            {
                if (ActionClusters == null || ActionClusters.Length == 0)
                {
                    actions = null;
                    return false;
                }

                var randomIndex = ArrayHelperMethods.GetRandomIndexByWeight(ActionClusters.Select(cluster => cluster.chance).ToArray());

                actions = ActionClusters[randomIndex].Behaviours;

                return true;
            }
            /// <summary>
            /// Gives callers an empty array in place of null, so they can loop without a check.
            /// </summary>
            public readonly AIActions[] GetClusters()
            {
                return ActionClusters ?? new AIActions[0];
            }

            public AIActions[] ActionClusters;
        }

        [Serializable]
        public struct AIActions
        {
            /// <summary>
            /// Lets assets saved while this field was named "weight" keep their values.
            /// </summary>
            [UnityEngine.Serialization.FormerlySerializedAs("weight")]
            public float chance;
            public AIActionInfo[] Behaviours;
        }
        public AIActionGroup Idle;
        public AIActionGroup Patrol;
        public AIActionGroup Lured;
        public AIActionGroup Chase;
        public AIActionGroup Search;
        public AIActionGroup Alerted;
    }

    public AISetting[] Settings;

    public void Clear() 
    {
        Settings = new AISetting[0];
    }

    public bool TryGetSettingByName(string name, out AISetting setting) => TryGetSetting(item => item.Name.Equals(name, StringComparison.CurrentCultureIgnoreCase), out setting);

    /// <summary>
    /// Count() and First() each run the filter over Settings. Two entries that both match, such as
    /// two named Default, make this return false with a null setting.
    /// </summary>
    public bool TryGetSetting(Func<AISetting, bool> predicate, out AISetting setting)
    {
        var queryPredicate = Settings.Where(predicate);
        if (queryPredicate.Count() == 1)
        {
            setting = queryPredicate.First();

            return true;
        }
        setting = null;
        return false;
    }

    public bool TryAcquireDefaultSettings(out AISetting setting) => TryGetSettingByName("Default", out setting);

    /// <summary>
    /// An unknown name falls back to the Default entry. This returns false only if Default is also
    /// missing or duplicated.
    /// </summary>
    public bool TryAcquireSettings(string name, out AISetting setting) => TryGetSettingByName(name, out setting) || TryGetSettingByName("Default", out setting);

    /// <summary>
    /// An empty level or a night below 1 skips straight to Default. Otherwise Level must match
    /// exactly, including case, and Night must match. For example, level "A" with night 0 goes
    /// straight to Default.
    /// </summary>
    public bool TryAcquireSettings(string level, int night, out AISetting setting) => level != string.Empty && night >= 1 ? 
        TryGetSetting(item => item.Level == level && item.Night == night, out setting) || TryGetSettingByName("Default", out setting) : 
        TryGetSettingByName("Default", out setting);
}
