// Stand-in for the Unity engine's player loop (Engine is not in Unity: the host and the tests run frames
// with it) and for Unity's Time. One frame: Start, Update, Ticking (plug-ins), invokes, coroutines, OnGUI,
// end-of-frame coroutines, destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameLength = 1f / 30f;
        const double Epsilon = 1e-6;

        // Once a frame after the Updates; plug-ins advance here, reading Time.deltaTime.
        public static event Action Ticking;

        internal static bool loading;
        internal static int frame;
        internal static bool inEndOfFrame;
        internal static double now;
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Routine> routines = new List<Routine>();
        internal static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal sealed class Invocation
        {
            public MonoBehaviour owner;
            public string method;
            public double due;
            public float repeat;
        }

        internal sealed class Routine
        {
            public MonoBehaviour owner;
            public string method;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public readonly Coroutine handle = new Coroutine();
            public object wait;
            public double until;
            public int readyFrame;
        }

        // While loading, new objects and components get no Awake/OnEnable.
        public static void BeginLoad() => loading = true;

        // Awake, then OnEnable, on every active object not yet awake, in creation order.
        public static void EndLoad()
        {
            loading = false;
            Activate(components.OfType<Behaviour>().ToList());
        }

        public static void RunFrame(float seconds = FrameLength)
        {
            frame++;
            Time.deltaTime = seconds * Time.timeScale;
            now += Time.deltaTime;
            Behaviour[] all = components.OfType<Behaviour>().ToArray();
            foreach (Behaviour b in all)
            {
                if (b.live && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Message(b, "Start");
                }
            }
            // Each frame sends only Start, Update and OnGUI to scripts, so no LateUpdate or
            // FixedUpdate reaches any script, where Unity sends LateUpdate after every Update pass
            // and FixedUpdate on each physics step.
            foreach (Behaviour b in all)
            {
                if (b.live && b.started && !b.destroyed)
                {
                    Message(b, "Update");
                }
            }
            if (Ticking != null)
            {
                foreach (Action tick in Ticking.GetInvocationList())
                {
                    try
                    {
                        tick();
                    }
                    catch (Exception e)
                    {
                        Debug.Log("Exception: " + e);
                    }
                }
            }
            RunInvokes();
            RunRoutines();
            foreach (Behaviour b in components.OfType<Behaviour>().ToArray())
            {
                if (b.live && !b.destroyed)
                {
                    // OnGUI runs once a frame here, where Unity calls it at least twice a frame,
                    // for the layout and repaint events, and again for each input event.
                    Message(b, "OnGUI");
                }
            }
            inEndOfFrame = true;
            RunRoutines();
            inEndOfFrame = false;
            // Pending destroys run at the very end of the frame, after OnGUI and end-of-frame
            // coroutines, where Unity destroys right after the Update loop and before rendering,
            // so in Unity OnGUI and WaitForEndOfFrame code would no longer see the object that
            // frame.
            foreach (KeyValuePair<Object, double> d in doomed.ToArray())
            {
                if (d.Value <= now + Epsilon)
                {
                    doomed.Remove(d);
                    DestroyNow(d.Key);
                }
            }
            Input.EndFrame();
        }

        // Runs frames of FrameLength until that much unscaled time has passed.
        public static void Run(float seconds)
        {
            int frames = (int)Math.Ceiling(seconds / FrameLength - 0.001);
            for (int i = 0; i < frames; i++)
            {
                RunFrame(FrameLength);
            }
        }

        // For tests: destroys everything and clears invokes, coroutines and pending destroys; Ticking subscribers stay.
        public static void Reset()
        {
            foreach (Component c in components)
            {
                c.destroyed = true;
                c.gameObject.destroyed = true;
            }
            components.Clear();
            invokes.Clear();
            routines.Clear();
            doomed.Clear();
            loading = false;
            frame = 0;
            now = 0;
            Time.deltaTime = 0f;
            Time.timeScale = 1f;
            Resources.Clear();
            Input.Clear();
            Application.isQuitting = false;
        }

        internal static void Activate(List<Behaviour> list)
        {
            if (loading)
            {
                return;
            }
            foreach (Behaviour b in list)
            {
                Awake(b);
            }
            foreach (Behaviour b in list)
            {
                Refresh(b);
            }
        }

        static void Awake(Behaviour b)
        {
            if (!b.destroyed && !b.awoken && b.gameObject.activeInHierarchy)
            {
                b.awoken = true;
                Message(b, "Awake");
            }
        }

        // Brings OnEnable/OnDisable up to date after enabled or activeInHierarchy changed.
        internal static void Refresh(Behaviour b)
        {
            if (loading || b.destroyed)
            {
                return;
            }
            Awake(b);
            bool active = b.gameObject.activeInHierarchy;
            bool live = active && b.enabled && !b.destroyed;
            if (live && !b.live)
            {
                b.live = true;
                Message(b, "OnEnable");
            }
            else if (!live && b.live)
            {
                b.live = false;
                Message(b, "OnDisable");
            }
            if (!active)
            {
                foreach (Routine r in routines.ToArray())
                {
                    if (ReferenceEquals(r.owner, b))
                    {
                        Finish(r);
                    }
                }
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o)
            {
                return;
            }
            if (o is GameObject)
            {
                GameObject go = (GameObject)o;
                List<Behaviour> list = new List<Behaviour>();
                go.Behaviours(list);
                foreach (Behaviour b in list)
                {
                    // A destroyed object's scripts, and those of its children, get only OnDisable
                    // here, where Unity also sends OnDestroy to each of them.
                    Disable(b);
                }
                Transform p = go.transform.parentT;
                if ((object)p != null)
                {
                    p.children.Remove(go.transform);
                    go.transform.parentT = null;
                }
                Kill(go);
            }
            else if (o is Transform)
            {
                Debug.Log("Destroying the transform component is not permitted.");
            }
            else if (o is Component)
            {
                Component c = (Component)o;
                if (c is Behaviour)
                {
                    Disable((Behaviour)c);
                }
                c.gameObject.components.Remove(c);
                Forget(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void Disable(Behaviour b)
        {
            if (b.live)
            {
                b.live = false;
                Message(b, "OnDisable");
            }
        }

        static void Kill(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                Forget(c);
            }
            foreach (Transform child in go.transform.children)
            {
                Kill(child.gameObject);
            }
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            components.Remove(c);
            invokes.RemoveAll(i => ReferenceEquals(i.owner, c));
            foreach (Routine r in routines.ToArray())
            {
                if (ReferenceEquals(r.owner, c))
                {
                    Finish(r);
                }
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new Invocation { owner = owner, method = method, due = now + time, repeat = repeat });
        }

        // Due invokes in order of due time; a repeating one fires at most once a frame.
        static void RunInvokes()
        {
            foreach (Invocation inv in invokes.Where(i => i.due <= now + Epsilon).OrderBy(i => i.due).ToArray())
            {
                if (!invokes.Contains(inv))
                {
                    continue;
                }
                if (inv.repeat > 0f)
                {
                    inv.due += inv.repeat;
                }
                else
                {
                    invokes.Remove(inv);
                }
                MethodInfo m = Method(inv.owner.GetType(), inv.method, 0);
                if (m == null)
                {
                    Debug.Log("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.method + " couldn't be called.");
                }
                else
                {
                    Call(inv.owner, m, null);
                }
            }
        }

        internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Routine r = new Routine { owner = owner, method = method };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void Finish(Routine r)
        {
            routines.Remove(r);
            r.handle.done = true;
        }

        static void RunRoutines()
        {
            foreach (Routine r in routines.ToArray())
            {
                if (r.handle.done || (r.wait is WaitForEndOfFrame) != inEndOfFrame || frame < r.readyFrame)
                {
                    continue;
                }
                if (r.wait is WaitForSeconds && now + Epsilon < r.until)
                {
                    continue;
                }
                Step(r);
            }
        }

        // Runs the coroutine to its next yield; nested IEnumerators (and CustomYieldInstructions) run inside it.
        static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.Log("Exception: " + e);
                    more = false;
                    r.stack.Clear();
                }
                if (r.handle.done)
                {
                    return;
                }
                if (!more)
                {
                    if (r.stack.Count > 0)
                    {
                        r.stack.Pop();
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator)
                {
                    r.stack.Push((IEnumerator)y);
                    continue;
                }
                r.wait = y;
                r.readyFrame = y is WaitForEndOfFrame && !inEndOfFrame ? frame : frame + 1;
                if (y is WaitForSeconds)
                {
                    r.until = now + ((WaitForSeconds)y).seconds;
                }
                return;
            }
            Finish(r);
        }

        static void Message(Behaviour b, string name)
        {
            MethodInfo m = Method(b.GetType(), name, 0);
            if (m != null)
            {
                Call(b, m, null);
            }
        }

        // A method by name and parameter count, private ones and base classes' too (not the engine's own bases).
        internal static MethodInfo Method(Type type, string name, int parameters)
        {
            MethodInfo found;
            if (methods.TryGetValue((type, name, parameters), out found))
            {
                return found;
            }
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            methods[(type, name, parameters)] = found;
            return found;
        }

        // As Unity does, an exception in a script is logged and the frame goes on.
        internal static object Call(Component target, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log("Exception: " + e.InnerException);
                return null;
            }
        }
    }

    public static class Time
    {
        public static float time => (float)Engine.now;

        public static float deltaTime { get; internal set; }

        public static float timeScale { get; set; } = 1f;
    }
}
