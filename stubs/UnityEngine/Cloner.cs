// Stand-in for the Unity engine: Instantiate. It copies an object's hierarchy and the serialized fields of its
// components (public or [SerializeField], [Serializable] classes by value), pointing references into the
// copied hierarchy at the copies, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags InstanceFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? placement)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go: return CloneGameObject(go, parent, worldSpace, placement);
                case Component c:
                    var clone = CloneGameObject(c.gameObject, parent, worldSpace, placement);
                    return clone.m_Components[c.gameObject.m_Components.IndexOf(c)];
                case ScriptableObject so:
                    var map = new Dictionary<object, object>();
                    var copy = ScriptableObject.Create(so.GetType(), created => { map[so] = created; CopyFields(so, created, map, 0); });
                    copy.name = so.name + "(Clone)";
                    return copy;
                default:
                    var other = (Object)Activator.CreateInstance(original.GetType(), true);
                    CopyFields(original, other, new Dictionary<object, object>(), 0);
                    other.name = original.name + "(Clone)";
                    return other;
            }
        }

        static GameObject CloneGameObject(GameObject original, Transform parent, bool worldSpace, (Vector3 position, Quaternion rotation)? placement)
        {
            var map = new Dictionary<object, object>();
            var pending = new List<(Component from, Component to)>();
            GameObject root = CopyHierarchy(original, map, pending);
            root.name = original.name + "(Clone)";
            foreach (var (from, to) in pending) CopyFields(from, to, map, 0);

            Transform t = root.transform;
            if (parent != null)
            {
                t.m_Parent = parent;
                parent.m_Children.Add(t);
                if (worldSpace)
                {
                    Transform source = original.transform;
                    t.position = source.position;
                    t.rotation = source.rotation;
                }
            }
            else root.m_Scene = SceneManagement.SceneManager.GetActiveScene();
            if (placement.HasValue)
            {
                t.position = placement.Value.position;
                t.rotation = placement.Value.rotation;
            }

            foreach (var (_, to) in pending) PlayerLoop.ComponentAdded(to);
            return root;
        }

        static GameObject CopyHierarchy(GameObject original, Dictionary<object, object> map, List<(Component, Component)> pending)
        {
            var go = new GameObject(original.name, original.transform is RectTransform)
            {
                layer = original.layer,
                tag = original.tag,
                isStatic = original.isStatic
            };
            go.m_ActiveSelf = original.m_ActiveSelf;
            map[original] = go;
            Transform from = original.transform, to = go.transform;
            map[from] = to;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            if (from is RectTransform rf && to is RectTransform rt)
            {
                rt.anchorMin = rf.anchorMin;
                rt.anchorMax = rf.anchorMax;
                rt.pivot = rf.pivot;
                rt.sizeDelta = rf.sizeDelta;
            }
            foreach (var c in original.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                go.m_Components.Add(copy);
                map[c] = copy;
                pending.Add((c, copy));
            }
            foreach (var child in from.m_Children)
            {
                var childCopy = CopyHierarchy(child.gameObject, map, pending);
                childCopy.transform.m_Parent = to;
                to.m_Children.Add(childCopy.transform);
            }
            return go;
        }

        static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var cached)) return cached;
            var fields = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                 && t != typeof(ScriptableObject) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(InstanceFields))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    bool reference = f.IsDefined(typeof(SerializeReference), true);
                    if (!engineType && !reference && !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (reference || IsSerializable(f.FieldType)) fields.Add(f);
                }
            }
            return fieldCache[type] = fields.ToArray();
        }

        // The types that Unity's serializer keeps: the rest keep the value the constructor gave them.
        static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return type.GetArrayRank() == 1 && IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(type) || type.IsInterface || type.IsAbstract) return false;
            if (type.Namespace != null && type.Namespace.StartsWith("System")) return false;
            return type.IsDefined(typeof(SerializableAttribute), false) || type.IsValueType && type.Assembly == typeof(Object).Assembly;
        }

        // Unity's serializer never leaves a serialized field of the game's empty: a string is "", an array or a list
        // is empty, a [Serializable] class (a UnityEvent…) is a new one, and a [Serializable] struct's fields are so
        // too. A new component or asset gets them so.
        internal static void FillSerializedDefaults(object target, int depth = 0)
        {
            if (depth > 5) return;
            foreach (var f in SerializedFields(target.GetType()))
            {
                if (f.DeclaringType.Assembly == typeof(Object).Assembly) continue;
                Type type = f.FieldType;
                if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Assembly != typeof(Object).Assembly && IsSerializable(type))
                {
                    object boxed = f.GetValue(target);
                    FillSerializedDefaults(boxed, depth + 1);
                    f.SetValue(target, boxed);
                    continue;
                }
                if (f.GetValue(target) != null) continue;
                object value = null;
                if (type == typeof(string)) value = "";
                else if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type.IsClass && !typeof(Object).IsAssignableFrom(type) && !type.IsAbstract && IsSerializable(type)
                         && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(type, true);
                    if (!(value is System.Collections.IList) && !(value is UnityEventBase)) FillSerializedDefaults(value, depth + 1);
                }
                if (value != null) f.SetValue(target, value);
            }
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(from.GetType()))
                f.SetValue(to, CloneValue(f.GetValue(from), map, depth));
        }

        static object CloneValue(object value, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out var mapped) ? mapped : obj;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || depth > 10) return value;
            if (value is UnityEventBase ev)
            {
                var copy = (UnityEventBase)Activator.CreateInstance(type, true);
                // Every listener is copied here, including those a script added with AddListener;
                // Unity copies only the persistent listeners set in the inspector, so a clone
                // there starts with no listeners that a script added at runtime.
                copy.CopyCallsFrom(ev, target => target is Object o && map.TryGetValue(o, out var m) ? m : target);
                return copy;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CloneValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CloneValue(item, map, depth + 1));
                return copy;
            }
            if (!IsSerializable(type)) return value;
            object clone = type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }
}
