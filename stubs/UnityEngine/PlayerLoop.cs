// Stand-in for the Unity engine: the player loop. It keeps every live object, calls the script messages
// (Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy) in Unity's order,
// runs coroutines and Invoke, and destroys objects at the end of the frame. Host.Frame drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        enum Phase { Fixed, Update, EndOfFrame }

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        static readonly List<GameObject> gameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Component> tickers = new List<Component>();
        static readonly List<ScriptableObject> scriptableObjects = new List<ScriptableObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float time)> delayedDestroys = new List<(Object, float)>();
        static readonly List<Action> scheduled = new List<Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float fixedAccumulator;

        // Per-frame hooks of the stand-in's own modules (physics, tweens, input).
        internal static readonly List<Action> fixedStepHooks = new List<Action>();
        internal static readonly List<Action> updateHooks = new List<Action>();
        internal static readonly List<Action> resetHooks = new List<Action>();

        internal static bool InFrame { get; private set; }

        // Registry

        internal static void Register(GameObject go) => gameObjects.Add(go);

        internal static void Register(ScriptableObject so) => scriptableObjects.Add(so);

        static bool InScene(GameObject go) => !go.transform.root.gameObject.m_IsAsset;

        internal static List<GameObject> LiveGameObjects() => gameObjects.Where(go => !go.m_Destroyed && InScene(go)).ToList();

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type))
                return scriptableObjects.Where(so => !so.m_Destroyed && type.IsInstanceOfType(so)).ToList();
            if (type == typeof(GameObject))
                return LiveGameObjects().Where(go => includeInactive || go.activeInHierarchy).ToList();
            var found = new List<Object>();
            foreach (var go in LiveGameObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) found.Add(c);
            }
            return found;
        }

        // Messages

        internal static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            var key = (type, name, parameterCount);
            if (methods.TryGetValue(key, out var found)) return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                found = t.GetMethods(flags).FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition
                    && (parameterCount < 0 || m.GetParameters().Length == parameterCount));
                if (found != null) break;
            }
            methods[key] = found;
            return found;
        }

        internal static object Call(MethodInfo method, object target, object[] args)
        {
            try
            {
                return method.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Message(Object target, string name)
        {
            var method = FindMethod(target.GetType(), name, 0);
            if (method == null) return;
            object result = Call(method, target, null);
            if (result is IEnumerator routine && target is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                StartCoroutine(mb, routine, name);
        }

        // Sends a message with one argument (a collision or trigger) to the object's behaviours.
        internal static void Message(GameObject go, string name, object argument)
        {
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed || !mb.m_Awoken) continue;
                var method = FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0);
                if (method == null) continue;
                object result = Call(method, mb, method.GetParameters().Length == 1 ? new[] { argument } : null);
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) StartCoroutine(mb, routine, name);
            }
        }

        internal static bool SendMessage(GameObject go, string name, object value)
        {
            bool received = false;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
                var method = (value != null ? FindMethod(mb.GetType(), name, 1) : null) ?? FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
                if (method == null) continue;
                received = true;
                var parameters = method.GetParameters();
                object[] args = parameters.Length == 0 ? null : new[] { value ?? (parameters[0].ParameterType.IsValueType ? Activator.CreateInstance(parameters[0].ParameterType) : null) };
                Call(method, mb, args);
            }
            return received;
        }

        // Lifecycle

        internal static void ComponentAdded(Component component)
        {
            Cloner.FillSerializedDefaults(component);
            if (component is MonoBehaviour mb) behaviours.Add(mb);
            if (component.Ticks) tickers.Add(component);
            if (component.gameObject.activeInHierarchy) Activate(component);
        }

        static void Activate(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Message(mb, "Awake");
                }
                if (mb.m_Enabled && !mb.m_EnableCalled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                {
                    mb.m_EnableCalled = true;
                    Message(mb, "OnEnable");
                }
            }
            else if (!(component is Behaviour b) || b.m_Enabled) component.OnEngineEnabledChanged(true);
        }

        static void Deactivate(Component component)
        {
            if (component is MonoBehaviour mb)
            {
                if (mb.m_EnableCalled)
                {
                    mb.m_EnableCalled = false;
                    Message(mb, "OnDisable");
                }
            }
            else if (!(component is Behaviour b) || b.m_Enabled) component.OnEngineEnabledChanged(false);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            foreach (var t in ActiveSubtree(go.transform, true).ToList())
            {
                foreach (var c in t.gameObject.m_Components.ToArray())
                {
                    if (c.m_Destroyed || t.gameObject.activeInHierarchy != active) continue;
                    if (active) Activate(c);
                    else
                    {
                        Deactivate(c);
                        if (c is MonoBehaviour mb) StopAllCoroutines(mb);
                    }
                }
            }
        }

        // The objects whose activeInHierarchy follows the changed one: itself, and its descendants that are active themselves.
        static IEnumerable<Transform> ActiveSubtree(Transform t, bool changed)
        {
            if (!changed && !t.gameObject.m_ActiveSelf) yield break;
            yield return t;
            foreach (var child in t.m_Children.ToArray())
                foreach (var d in ActiveSubtree(child, false)) yield return d;
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!behaviour.gameObject.activeInHierarchy || behaviour.m_Destroyed) return;
            if (behaviour is MonoBehaviour mb)
            {
                if (mb.m_Enabled) Activate(mb);
                else Deactivate(mb);
            }
            else behaviour.OnEngineEnabledChanged(behaviour.m_Enabled);
        }

        // Destroy

        internal static void QueueDestroy(Object obj)
        {
            if (obj.m_DestroyQueued) return;
            obj.m_DestroyQueued = true;
            destroyQueue.Add(obj);
        }

        internal static void DestroyAfter(Object obj, float seconds) => delayedDestroys.Add((obj, Time.time + seconds));

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                // Destroying a Transform takes its whole object here; Unity refuses it and logs an
                // error saying to destroy the GameObject instead.
                case Transform t: DestroyGameObject(t.gameObject); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    Message(so, "OnDisable");
                    Message(so, "OnDestroy");
                    so.m_Destroyed = true;
                    scriptableObjects.Remove(so);
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_Destroyed) return;
            var all = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
            foreach (var collider in all.SelectMany(g => g.m_Components.OfType<Collider2D>()).ToList()) PhysicsWorld.Exit2D(collider);
            if (go.activeInHierarchy)
                foreach (var g in all)
                    if (g.activeInHierarchy)
                        foreach (var c in g.m_Components.ToArray()) if (!c.m_Destroyed) Deactivate(c);
            foreach (var g in all)
                foreach (var c in g.m_Components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_Awoken && !mb.m_Destroyed) Message(mb, "OnDestroy");
            foreach (var g in all)
            {
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    c.OnEngineDestroy();
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                g.m_Destroyed = true;
            }
            go.transform.m_Parent?.m_Children.Remove(go.transform);
            gameObjects.RemoveAll(g => g.m_Destroyed);
            tickers.RemoveAll(c => c.m_Destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is Collider2D collider) PhysicsWorld.Exit2D(collider);
            if (c.gameObject.activeInHierarchy) Deactivate(c);
            if (c is MonoBehaviour mb && mb.m_Awoken) Message(mb, "OnDestroy");
            c.m_Destroyed = true;
            c.OnEngineDestroy();
            c.gameObject.m_Components.Remove(c);
            tickers.Remove(c);
            if (c is MonoBehaviour b) Forget(b);
        }

        static void Forget(MonoBehaviour mb)
        {
            behaviours.Remove(mb);
            StopAllCoroutines(mb);
            invokes.RemoveAll(i => i.owner == (object)mb);
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    break;
                }
                if (co.m_Done) break;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) co.m_Done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.m_Done) continue;
                if (current is CustomYieldInstruction custom && !custom.keepWaiting) continue;
                co.m_Waiting = current;
                co.m_ReadyFrame = current is WaitForEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                if (current is WaitForSeconds seconds) co.m_ResumeTime = Time.time + seconds.m_Seconds;
                return;
            }
            coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            switch (co.m_Waiting)
            {
                case Coroutine other: return other.m_Done;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame && Time.frameCount >= co.m_ReadyFrame;
                case AsyncOperation op: return op.isDone;
                case WaitForSeconds _: return phase == Phase.Update && Time.frameCount >= co.m_ReadyFrame && Time.time >= co.m_ResumeTime;
                case CustomYieldInstruction custom: return phase == Phase.Update && Time.frameCount >= co.m_ReadyFrame && !custom.keepWaiting;
                default: return phase == Phase.Update && Time.frameCount >= co.m_ReadyFrame;
            }
        }

        static void RunCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (Object.IsNull(co.m_Owner) || !co.m_Owner.gameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (Ready(co, phase)) Step(co);
            }
            coroutines.RemoveAll(c => c.m_Done);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == (object)owner) routine.m_Done = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in coroutines)
                if (co.m_Owner == (object)owner && co.m_Root == routine) co.m_Done = true;
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (var co in coroutines)
                if (co.m_Owner == (object)owner && co.m_MethodName == methodName) co.m_Done = true;
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines)
                if (co.m_Owner == (object)owner) co.m_Done = true;
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            if (FindMethod(owner.GetType(), method, 0) == null)
            {
                Debug.LogError($"Trying to Invoke method: {owner.GetType().Name}.{method} couldn't be called.");
                return;
            }
            invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + Mathf.Max(0f, time), repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
            => invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));

        internal static bool IsInvoking(MonoBehaviour owner, string method)
            => invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var entry in invokes.ToArray())
            {
                if (!invokes.Contains(entry) || Time.time < entry.time) continue;
                if (Object.IsNull(entry.owner)) { invokes.Remove(entry); continue; }
                if (entry.repeat > 0f) entry.time += entry.repeat;
                else invokes.Remove(entry);
                Call(FindMethod(entry.owner.GetType(), entry.method, 0), entry.owner, null);
            }
        }

        // Frame

        internal static void Schedule(Action action) => scheduled.Add(action);

        internal static void Frame(float deltaTime)
        {
            InFrame = true;
            System.Threading.SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            try
            {
                Time.BeginFrame(deltaTime);
                foreach (var (obj, time) in delayedDestroys.ToArray())
                    if (Time.time >= time) { delayedDestroys.Remove((obj, time)); if (!Object.IsNull(obj)) QueueDestroy(obj); }

                fixedAccumulator += Time.deltaTime;
                // Catch-up is capped at ten fixed steps per frame, and whatever backlog is left
                // above one step is then dropped; Unity bounds the catch-up by
                // Time.maximumDeltaTime instead.
                for (int steps = 0; fixedAccumulator >= Time.fixedDeltaTime && steps < 10; steps++)
                {
                    fixedAccumulator -= Time.fixedDeltaTime;
                    Time.BeginFixedStep();
                    try
                    {
                        ForEachBehaviour("FixedUpdate");
                        foreach (var t in tickers.ToArray()) if (!t.m_Destroyed) t.EngineFixedUpdate();
                        foreach (var hook in fixedStepHooks.ToArray()) hook();
                        RunCoroutines(Phase.Fixed);
                    }
                    finally { Time.EndFixedStep(); }
                }
                if (fixedAccumulator > Time.fixedDeltaTime) fixedAccumulator = 0f;

                // Start runs only after this frame's fixed steps, and FixedUpdate skips behaviours
                // not yet started, so a new behaviour misses FixedUpdate in its first frame; Unity
                // runs Start ahead of the first FixedUpdate.
                foreach (var mb in behaviours.ToArray())
                    if (!mb.m_Started && mb.isActiveAndEnabled)
                    {
                        mb.m_Started = true;
                        Message(mb, "Start");
                    }
                ForEachBehaviour("Update");
                RunCoroutines(Phase.Update);
                RunInvokes();
                MainThreadContext.Instance.Run();
                foreach (var t in tickers.ToArray()) if (!t.m_Destroyed) t.EngineUpdate();
                foreach (var hook in updateHooks.ToArray()) hook();
                ForEachBehaviour("LateUpdate");

                var actions = scheduled.ToArray();
                scheduled.Clear();
                foreach (var action in actions) action();
                RunCoroutines(Phase.EndOfFrame);
                // Objects are destroyed here after WaitForEndOfFrame coroutines have resumed;
                // Unity destroys them before rendering, and so before those coroutines resume.
                ProcessDestroyQueue();
            }
            finally { InFrame = false; }
        }

        static void ForEachBehaviour(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (mb.m_Started && mb.isActiveAndEnabled) Message(mb, message);
        }

        internal static void ProcessDestroyQueue()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var obj in batch) DestroyNow(obj);
            }
        }

        internal static void Reset()
        {
            foreach (var go in gameObjects.Where(g => g.transform.m_Parent == null).ToList()) DestroyNow(go);
            foreach (var so in scriptableObjects.ToList()) DestroyNow(so);
            gameObjects.Clear();
            behaviours.Clear();
            tickers.Clear();
            scriptableObjects.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            delayedDestroys.Clear();
            scheduled.Clear();
            MainThreadContext.Instance.Clear();
            fixedAccumulator = 0f;
            foreach (var hook in resetHooks.ToArray()) hook();
        }
    }
}
