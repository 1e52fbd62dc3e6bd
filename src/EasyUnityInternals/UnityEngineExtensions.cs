// The maker's own extensions of the Unity engine's classes (UnityEngineExtensions): delayed calls,
// destroy, RectTransform sizes, component and hierarchy lookups.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class UnityEngineExtensions
{
    // Calls the action after a number of seconds of scaled time; returns the routine (for StopCoroutine).
    public static IEnumerator InvokeDelayed(this MonoBehaviour host, float seconds, Action action)
    {
        var routine = Delayed(new WaitForSeconds(seconds), action);
        host.StartCoroutine(routine);
        return routine;
    }

    // Calls the action once the yield instruction (WaitUntil, WaitWhile, WaitForSeconds, WaitForEndOfFrame…) completes.
    public static IEnumerator InvokeDelayed(this MonoBehaviour host, object waitFor, Action action)
    {
        var routine = Delayed(waitFor, action);
        host.StartCoroutine(routine);
        return routine;
    }

    // Calls the action after a number of seconds of real time, whatever the time scale.
    public static IEnumerator InvokeDelayedUnscaled(this MonoBehaviour host, float seconds, Action action)
    {
        var routine = Delayed(new WaitForSecondsRealtime(seconds), action);
        host.StartCoroutine(routine);
        return routine;
    }

    static IEnumerator Delayed(object waitFor, Action action)
    {
        yield return waitFor;
        action?.Invoke();
    }

    public static void Destroy(this Object obj) => Object.Destroy(obj);

    public static void Destroy(this Object obj, float seconds) => Object.Destroy(obj, seconds);

    public static RectTransform GetRectTransform(this Component component) => component.transform as RectTransform;

    public static RectTransform GetRectTransform(this GameObject gameObject) => gameObject.transform as RectTransform;

    public static float GetWidth(this RectTransform rectTransform) => rectTransform.rect.width;

    public static float GetHeight(this RectTransform rectTransform) => rectTransform.rect.height;

    public static void SetWidth(this RectTransform rectTransform, float width) => rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);

    public static void SetHeight(this RectTransform rectTransform, float height) => rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);

    public static void SetWidth(this GameObject gameObject, float width) => gameObject.GetRectTransform().SetWidth(width);

    public static void SetActive(this Component component, bool active) => component.gameObject.SetActive(active);

    public static bool HasComponent<T>(this GameObject gameObject) => gameObject.TryGetComponent(out T _);

    public static bool HasComponent<T>(this Component component) => component.gameObject.HasComponent<T>();

    public static bool HasComponentInChildren<T>(this Component component) => component.TryGetComponentInChildren(out T _);

    public static int GetSiblingIndex(this Component component) => component.transform.GetSiblingIndex();

    // The components of the type (a class or an interface) on the scene's objects, inactive ones included.
    public static IEnumerable<Component> FindObjectsWithInterface(this Scene scene, Type type)
        => scene.GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren(type, true));

    // The first T on the object or its children, inactive ones included.
    public static bool TryGetComponentInChildren<T>(this GameObject gameObject, out T found)
    {
        found = gameObject.GetComponentInChildren<T>(true);
        return found != null && (!(found is Object o) || o);
    }

    public static bool TryGetComponentInChildren<T>(this Component component, out T found) => component.gameObject.TryGetComponentInChildren(out found);

    // The first T on the object or its parents.
    public static bool TryGetComponentInParent<T>(this Component component, out T found)
    {
        found = component.GetComponentInParent<T>();
        return found != null && (!(found is Object o) || o);
    }

    // The child at the path (as Transform.Find), and whether there is one.
    public static bool TryFind(this Transform transform, string path, out Transform child)
    {
        child = transform.Find(path);
        return child != null;
    }

    public static GameObject GetChild(this GameObject gameObject, int index) => gameObject.transform.GetChild(index).gameObject;

    // The parent object, or null at the root.
    public static GameObject GetParent(this GameObject gameObject) => gameObject.transform.parent != null ? gameObject.transform.parent.gameObject : null;

    // Copies the local position, rotation and scale onto another transform.
    public static void CopyValuesTo(this Transform from, Transform to)
    {
        to.localPosition = from.localPosition;
        to.localRotation = from.localRotation;
        to.localScale = from.localScale;
    }

    // Copies the box's shape and trigger flag onto another box collider.
    public static void CopyValuesTo(this BoxCollider from, BoxCollider to)
    {
        to.center = from.center;
        to.size = from.size;
        to.isTrigger = from.isTrigger;
    }

    public static bool Includes(this LayerMask mask, int layer) => (mask.value & (1 << layer)) != 0;

    public static bool Approximately(this float value, float other) => Mathf.Approximately(value, other);

    // The middle of the box's bottom edge on the XY plane.
    public static Vector3 GetBottomCenter(this Bounds bounds) => new Vector3(bounds.center.x, bounds.min.y, bounds.center.z);

    public static Vector3 MultiplyIndividually(this Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

    public static Vector3 DivideIndividually(this Vector3 a, Vector3 b) => new Vector3(a.x / b.x, a.y / b.y, a.z / b.z);
}
