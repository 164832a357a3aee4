// Stand-in for the Unity engine's player loop: the loaded objects, Unity's messages (found by reflection, public or
// not), coroutines and their yield instructions, and the end-of-frame destruction. Host.Step runs one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class YieldInstruction
    {
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed partial class WaitForEndOfFrame : YieldInstruction
    {
    }

    // Yielded, it is run as a nested routine: MoveNext says whether to keep waiting.
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        public bool isDone => m_Done;
        public float progress => m_Done ? 1f : m_Progress;
    }

    internal static class PlayerLoop
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static object Create(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            }
        }

        internal static void Register(GameObject go) => objects.Add(go);
        internal static void Register(Component c) => components.Add(c);
        internal static void Unregister(Component c) => components.Remove(c);

        static bool InScene(GameObject go) => !go.destroyed && !go.transform.root.gameObject.isAsset;
        internal static List<GameObject> Objects() => objects.FindAll(InScene);
        internal static List<GameObject> Roots() => objects.FindAll(go => InScene(go) && go.transform.parent == null);

        // Unity's message: an instance method of that name declared on the type or a base type, public or not.
        static MethodInfo Method(Type type, string name)
        {
            var key = (type, name);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; m == null && t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name == name && !mi.IsAbstract && !mi.ContainsGenericParameters) { m = mi; break; }
                }
            }
            return methods[key] = m;
        }

        internal static object Send(object target, string name, params object[] args)
        {
            var m = Method(target.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length) return null;
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        static bool Live(Component c) => !c.destroyed && c.enabledState && c.m_GameObject.activeState;
        static bool Enabled(Component c) => !(c is Behaviour b) || b.m_Enabled;

        // Awake once when its object first becomes active, then OnEnable if enabled.
        internal static void Activate(Component c)
        {
            if (c.destroyed || !c.m_GameObject.activeState) return;
            if (!c.awoken)
            {
                c.awoken = true;
                Send(c, "Awake");
            }
            if (!c.destroyed && c.m_GameObject.activeState && !c.enabledState && Enabled(c)) SetEnabledState(c, true);
        }

        internal static void SetEnabledState(Component c, bool on)
        {
            c.enabledState = on;
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        // While a scene builder runs, as while Unity reads a scene: no messages until its objects are all set up.
        internal static bool loading;

        // After SetActive, a new parent or an instantiation: sends the messages to the objects whose activeInHierarchy changed.
        internal static void RefreshActivation(GameObject go)
        {
            if (loading) return;
            bool now = go.activeInHierarchy;
            if (now != go.activeState)
            {
                go.activeState = now;
                foreach (var c in go.components.ToArray())
                {
                    if (now) Activate(c);
                    else if (c.enabledState && !c.destroyed)
                    {
                        SetEnabledState(c, false);
                        if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
                    }
                }
            }
            foreach (var ch in go.transform.children.ToArray()) RefreshActivation(ch.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float time) => pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time));

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var ch in go.transform.children.ToArray()) DestroyNow(ch.gameObject);
                // As in Unity, every component hears OnDestroy while its siblings can still be reached.
                foreach (var c in go.components.ToArray()) DestroyComponent(c, false);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                var p = go.transform.parent;
                if (p != null) p.children.Remove(go.transform);
                go.activeState = false;
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.m_GameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
                if (obj is ScriptableObject) Send(obj, "OnDestroy");
            }
        }

        static void DestroyComponent(Component c, bool mark = true)
        {
            if (c.destroyed) return;
            if (c.enabledState) SetEnabledState(c, false);
            if (c is MonoBehaviour mb) StopCoroutines(mb, co => true);
            if (c.awoken && !c.destroying)
            {
                c.destroying = true;
                Send(c, "OnDestroy");
            }
            if (!mark) return;
            c.destroyed = true;
            components.Remove(c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, root = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.owner == (object)owner && match(co)) Finish(co);
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }

        // A routine waiting on one that ends goes on in the same frame.
        static void Complete(Coroutine co)
        {
            Finish(co);
            foreach (var w in coroutines.ToArray()) if (w.wait == co && !w.done) Advance(w);
        }

        // Runs the routine to its next yield; a yielded IEnumerator (a nested routine, WWW) runs in place.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0) { Complete(co); return; }
                object current;
                try
                {
                    var e = co.stack.Peek();
                    if (!e.MoveNext()) { co.stack.Pop(); continue; }
                    current = e.Current;
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    Finish(co);
                    return;
                }
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.wait = current;
                co.frame = Time.frameCount;
                if (current is WaitForSeconds w) co.until = Time.time + w.m_Seconds;
                return;
            }
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is Coroutine c) return c.done;
            if (w is AsyncOperation a) return a.isDone;
            if (co.frame >= Time.frameCount) return false;
            return !(w is WaitForSeconds) || Time.time >= co.until;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (!co.done && Ready(co, endOfFrame)) Advance(co);
            }
        }

        static void Call(string message, Func<Component, bool> when = null)
        {
            foreach (var c in components.ToArray())
            {
                if (Live(c) && c.started && (when == null || when(c)) && Method(c.GetType(), message) != null) Send(c, message);
            }
        }

        static void RunStarts()
        {
            for (bool more = true; more;)
            {
                more = false;
                foreach (var c in components.ToArray())
                {
                    if (!Live(c) || c.started) continue;
                    c.started = more = true;
                    if (Send(c, "Start") is IEnumerator routine && c is MonoBehaviour mb) mb.StartCoroutine(routine);
                }
            }
        }

        // One frame, in Unity's order.
        internal static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            Application.LoadPending();
            RunStarts();
            float frameDelta = Time.deltaTime;
            Time.deltaTime = Time.fixedDeltaTime;
            // Runs as many fixed steps as fit into the elapsed time, with no cap. Unity limits
            // this catch-up by Time.maximumDeltaTime.
            while (Time.fixedTime + Time.fixedDeltaTime <= Time.time)
            {
                Time.fixedTime += Time.fixedDeltaTime;
                Call("FixedUpdate");
            }
            Time.deltaTime = frameDelta;
            Call("Update");
            RunCoroutines(false);
            Call("LateUpdate");
            Camera.RenderAll();
            // OnGUI is called once per frame here. Unity calls it at least twice a frame, for
            // layout and repaint, and once more for each GUI input event.
            Call("OnGUI");
            RunCoroutines(true);
            Input.EndFrame();
            // Pending destructions run here, at the very end of the frame after rendering and
            // OnGUI. Unity carries them out after the Update loop but before rendering.
            foreach (var p in pendingDestroy.ToArray())
            {
                if (p.Value > Time.time) continue;
                pendingDestroy.Remove(p);
                DestroyNow(p.Key);
            }
        }

        // A message of the app's life (pause, quit) to every active and enabled component.
        internal static void Broadcast(string message, params object[] args)
        {
            foreach (var c in components.ToArray()) if (Live(c)) Send(c, message, args);
        }

        // The app ends: OnApplicationQuit, then every object is destroyed (OnDisable, OnDestroy), as in Unity.
        internal static void Quit()
        {
            Broadcast("OnApplicationQuit");
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
        }

        internal static void Reset()
        {
            foreach (var go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
        }
    }
}
