// Stand-in for the LeanTween asset (DentedPixel): LeanTween and LTSeq. Tweens move their values over the frames
// of the stand-in's loop (scaled or unscaled time), eased by type or curve, and call their callbacks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class LeanTween
{
    static readonly List<LTDescr> tweens = new List<LTDescr>();
    static readonly Dictionary<int, LTSeq> sequences = new Dictionary<int, LTSeq>();
    static int lastId;

    /// <summary>
    /// Tweens advance from PlayerLoop's update hook here, not from the per-frame update of the
    /// GameObject that LeanTween creates for itself; the reset hook drops every tween and sequence
    /// without calling any completion callback.
    /// </summary>
    static LeanTween()
    {
        PlayerLoop.updateHooks.Add(Update);
        PlayerLoop.resetHooks.Add(() =>
        {
            tweens.Clear();
            sequences.Clear();
        });
    }

    internal static int NextId() => ++lastId;

    static LTDescr Add(GameObject tracked, float time, Action init, Action<float> step)
    {
        var tween = new LTDescr(NextId(), tracked, time, init, step);
        tweens.Add(tween);
        return tween;
    }

    static void Update()
    {
        foreach (var tween in tweens.ToArray())
        {
            if (!tweens.Contains(tween)) continue;
            if ((object)tween.trackedObject != null && !tween.trackedObject)
            {
                tweens.Remove(tween);
                continue;
            }
            bool done;
            try
            {
                done = tween.Advance(tween.useUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                done = true;
            }
            if (!done || !tweens.Remove(tween)) continue;
            try
            {
                tween.Complete();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    // Cancel and query

    public static void cancel(GameObject gameObject) => tweens.RemoveAll(t => (object)t.trackedObject == gameObject);

    public static void cancel(RectTransform rectTransform) => cancel(rectTransform.gameObject);

    public static void cancel(int uniqueId)
    {
        if (sequences.TryGetValue(uniqueId, out var sequence))
        {
            sequences.Remove(uniqueId);
            foreach (int id in sequence.tweenIds) cancel(id);
        }
        else tweens.RemoveAll(t => t.id == uniqueId);
    }

    public static bool isTweening(GameObject gameObject) => tweens.Any(t => (object)t.trackedObject == gameObject);

    public static LTSeq sequence()
    {
        var sequence = new LTSeq(NextId());
        sequences[sequence.id] = sequence;
        return sequence;
    }

    public static float easeOutQuart(float start, float end, float val) => Mathf.LerpUnclamped(start, end, LTDescr.EaseOutQuart(val));

    // Values

    public static LTDescr value(float from, float to, float time) => value(null, from, to, time);

    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        LTDescr tween = null;
        tween = Add(gameObject, time, null, r => tween.UpdateValue(Mathf.LerpUnclamped(from, to, r)));
        return tween;
    }

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time)
        => value(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    public static LTDescr value(GameObject gameObject, Vector3 from, Vector3 to, float time)
    {
        LTDescr tween = null;
        tween = Add(gameObject, time, null, r => tween.UpdateValue(Vector3.LerpUnclamped(from, to, r)));
        return tween;
    }

    public static LTDescr delayedCall(float delayTime, Action callback) => delayedCall(null, delayTime, callback);

    public static LTDescr delayedCall(GameObject gameObject, float delayTime, Action callback)
        => Add(gameObject, delayTime, null, null).setOnComplete(callback);

    // Transforms

    public static LTDescr move(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = default;
        return Add(gameObject, time, () => from = t.position, r => t.position = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
    {
        Vector3 from = default;
        return Add(rectTrans.gameObject, time, () => from = rectTrans.anchoredPosition3D, r => rectTrans.anchoredPosition3D = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = default;
        return Add(gameObject, time, () => from = t.localPosition, r => t.localPosition = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr moveLocalX(GameObject gameObject, float to, float time) => moveLocalAxis(gameObject, 0, to, time);

    public static LTDescr moveLocalY(GameObject gameObject, float to, float time) => moveLocalAxis(gameObject, 1, to, time);

    static LTDescr moveLocalAxis(GameObject gameObject, int axis, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        return Add(gameObject, time, () => from = t.localPosition[axis], r =>
        {
            Vector3 p = t.localPosition;
            p[axis] = Mathf.LerpUnclamped(from, to, r);
            t.localPosition = p;
        });
    }

    // Turns the shortest way to the given angles, in degrees.
    public static LTDescr rotate(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = default, target = default;
        return Add(gameObject, time, () =>
        {
            from = t.eulerAngles;
            target = new Vector3(from.x + Mathf.DeltaAngle(from.x, to.x), from.y + Mathf.DeltaAngle(from.y, to.y), from.z + Mathf.DeltaAngle(from.z, to.z));
        }, r => t.eulerAngles = Vector3.LerpUnclamped(from, target, r));
    }

    public static LTDescr rotateZ(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f, target = 0f;
        return Add(gameObject, time, () =>
        {
            from = t.eulerAngles.z;
            target = from + Mathf.DeltaAngle(from, to);
        }, r =>
        {
            Vector3 e = t.eulerAngles;
            t.eulerAngles = new Vector3(e.x, e.y, Mathf.LerpUnclamped(from, target, r));
        });
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform t = gameObject.transform;
        Vector3 from = default;
        return Add(gameObject, time, () => from = t.localScale, r => t.localScale = Vector3.LerpUnclamped(from, to, r));
    }

    public static LTDescr scaleY(GameObject gameObject, float to, float time)
    {
        Transform t = gameObject.transform;
        float from = 0f;
        return Add(gameObject, time, () => from = t.localScale.y, r =>
        {
            Vector3 s = t.localScale;
            t.localScale = new Vector3(s.x, Mathf.LerpUnclamped(from, to, r), s.z);
        });
    }

    public static LTDescr size(RectTransform rectTrans, Vector2 to, float time)
    {
        Vector2 from = default;
        return Add(rectTrans.gameObject, time, () => from = rectTrans.sizeDelta, r => rectTrans.sizeDelta = Vector2.LerpUnclamped(from, to, r));
    }

    // Colours: a CanvasGroup's alpha, or the colour of the object's renderers and UI graphics.

    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        float from = 0f;
        return Add(canvasGroup.gameObject, time, () => from = canvasGroup.alpha, r => canvasGroup.alpha = Mathf.LerpUnclamped(from, to, r));
    }

    public static LTDescr alpha(GameObject gameObject, float to, float time) => tweenColor(gameObject, c => new Color(c.r, c.g, c.b, to), time);

    public static LTDescr alpha(RectTransform rectTrans, float to, float time) => alpha(rectTrans.gameObject, to, time);

    // Vertex colours are the object's colour here.
    public static LTDescr alphaVertex(GameObject gameObject, float to, float time) => alpha(gameObject, to, time);

    public static LTDescr color(GameObject gameObject, Color to, float time) => tweenColor(gameObject, _ => to, time);

    public static LTDescr color(RectTransform rectTrans, Color to, float time) => color(rectTrans.gameObject, to, time);

    static LTDescr tweenColor(GameObject gameObject, Func<Color, Color> target, float time)
    {
        var targets = new List<(Component component, PropertyInfo property, Color from, Color to)>();
        return Add(gameObject, time, () =>
        {
            targets.Clear();
            foreach (var c in gameObject.GetComponents<Component>())
                if (ColorProperty(c) is PropertyInfo p)
                {
                    var from = (Color)p.GetValue(c);
                    targets.Add((c, p, from, target(from)));
                }
        }, r =>
        {
            foreach (var (c, p, from, to) in targets)
                if (c) p.SetValue(c, Color.LerpUnclamped(from, to, r));
        });
    }

    /// <summary>
    /// Only components on the object itself are read, and among renderers only those with a public,
    /// readable and writable Color property named color, such as a SpriteRenderer. A MeshRenderer
    /// has no such property, so alpha and color leave its material colour as it is here, where
    /// LeanTween tweens the colour of the renderer's materials.
    /// </summary>
    static PropertyInfo ColorProperty(Component c)
    {
        if (!(c is Renderer) && !IsGraphic(c.GetType())) return null;
        return c.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
            .FirstOrDefault(p => p.Name == "color" && p.PropertyType == typeof(Color) && p.CanRead && p.CanWrite);
    }

    static bool IsGraphic(Type type)
    {
        for (; type != null; type = type.BaseType)
            if (type.FullName == "UnityEngine.UI.Graphic") return true;
        return false;
    }
}

public class LTSeq
{
    internal readonly List<int> tweenIds = new List<int>();
    float totalTime;

    internal LTSeq(int id) => this.id = id;

    public int id { get; }

    // The tween starts when everything appended before it has finished.
    public LTSeq append(LTDescr tween)
    {
        tween.setDelay(totalTime + tween.delay);
        totalTime = tween.delay + tween.time;
        tweenIds.Add(tween.id);
        return this;
    }
}

public static class LeanTweenExt
{
    public static LTDescr LeanAlpha(this CanvasGroup canvas, float to, float time) => LeanTween.alphaCanvas(canvas, to, time);

    public static void LeanSetLocalPosZ(this Transform transform, float val)
    {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(p.x, p.y, val);
    }
}
