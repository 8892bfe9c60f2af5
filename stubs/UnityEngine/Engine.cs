// Stand-in for the Unity engine: the player loop (messages, coroutines, invokes, destruction), Instantiate and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_End; } }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }
    public class AsyncOperation : YieldInstruction
    {
        protected bool m_IsDone;
        protected float m_Progress;
        public virtual bool isDone { get { return m_IsDone; } }
        public virtual float progress { get { return m_Progress; } }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        protected void RaiseCompleted() { completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal IEnumerator m_Root;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_ReadyFrame;
        internal float m_ReadyTime;
        internal bool m_Done;
    }

    public static class Time
    {
        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static float s_Time, s_DeltaTime, s_UnscaledTime, s_LastReal, s_FixedTime;
        internal static int s_Frame;
        public static float time { get { return s_Time; } }
        public static float deltaTime { get { return s_DeltaTime; } }
        /// <summary>
        /// Returns the raw deltaTime with no smoothing, unlike Unity, whose smoothDeltaTime
        /// averages it over recent frames.
        /// </summary>
        public static float smoothDeltaTime { get { return s_DeltaTime; } }
        public static float unscaledTime { get { return s_UnscaledTime; } }
        /// <summary>
        /// Divides the scaled delta back out. At timeScale 2 a 0.04 delta gives 0.02, but at
        /// timeScale 0 the delta is 0 and so is this, whereas Unity still gives the real frame
        /// time. The clamp only keeps the division off zero.
        /// </summary>
        public static float unscaledDeltaTime { get { return s_DeltaTime / Math.Max(timeScale, 1e-6f); } }
        /// <summary>
        /// Counts from the first frame, or from the last Reset, because nothing here loads a scene;
        /// in Unity it restarts at each scene load.
        /// </summary>
        public static float timeSinceLevelLoad { get { return s_Time; } }
        public static float realtimeSinceStartup { get { return (float)s_Clock.Elapsed.TotalSeconds; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get { return s_FixedTime; } }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get { return s_Frame; } }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;
    }

    // The stand-in's player loop: one global world of GameObjects, driven by RunFrame.
    public static class Engine
    {
        static readonly List<GameObject> s_Roots = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        class Invocation { public MonoBehaviour target; public string method; public float time; public float repeat; }
        static readonly List<Invocation> s_Invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Action> s_ResetHooks = new List<Action>();
        internal static int s_MainThreadId = Environment.CurrentManagedThreadId;
        public static bool IsQuitting { get; internal set; }

        // Other stand-ins clear their own global state here when a test resets the world.
        public static void OnReset(Action hook) { lock (s_ResetHooks) s_ResetHooks.Add(hook); }

        internal static void AddRoot(GameObject go) { if (!s_Roots.Contains(go)) s_Roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { s_Roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return s_Roots.IndexOf(go); }
        public static IEnumerable<GameObject> Roots() { return s_Roots.Where(g => !g.m_Destroyed).ToArray(); }
        public static IEnumerable<GameObject> AllGameObjects()
        {
            var list = new List<GameObject>();
            void Walk(Transform t) { list.Add(t.m_GameObject); foreach (Transform c in t.m_Children) Walk(c); }
            foreach (GameObject r in Roots()) Walk(r.m_Transform);
            return list.Where(g => !g.m_Destroyed);
        }
        internal static void Register(Component c) { if (c is MonoBehaviour mb) s_Behaviours.Add(mb); }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out MethodInfo m)) return m;
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                s_Methods[(type, name)] = m;
                return m;
            }
        }
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg = null)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && mb.m_GameObject != null && mb.m_GameObject.activeInHierarchy) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, mb); }
            return true;
        }

        // Brings every component under go in line with its active state: Awake, OnEnable, OnDisable.
        internal static void Refresh(GameObject go, bool recurse = true)
        {
            if (go == null || go.m_Destroyed) return;
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is Behaviour b) || c.m_Destroyed) continue;
                if (active && !b.m_Awoken)
                {
                    b.m_Awoken = true;
                    if (b is MonoBehaviour mb) CallMessage(mb, "Awake");
                    if (!go.activeInHierarchy || c.m_Destroyed) return;
                }
                bool live = active && b.m_Enabled;
                if (live == b.m_Live) continue;
                b.m_Live = live;
                if (b is MonoBehaviour m2)
                {
                    if (!active) StopAllCoroutines(m2);
                    CallMessage(m2, live ? "OnEnable" : "OnDisable");
                }
            }
            if (recurse)
                foreach (Transform child in go.m_Transform.m_Children.ToArray()) Refresh(child.m_GameObject);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (!Object.Alive(obj)) return;
            s_DestroyQueue.Add((obj, Time.time + t));
        }
        internal static void DestroyNow(Object obj)
        {
            if (!Object.Alive(obj)) return;
            if (obj is GameObject go)
            {
                foreach (Transform c in go.m_Transform.m_Children.ToArray()) DestroyNow(c.m_GameObject);
                foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                go.m_Destroyed = true;
                go.m_Transform.m_Destroyed = true;
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                s_Roots.Remove(go);
            }
            else if (obj is Component comp)
            {
                if (comp is Transform) { DestroyNow(comp.m_GameObject); return; }
                DestroyComponent(comp);
            }
            else obj.m_Destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Live) { mb.m_Live = false; CallMessage(mb, "OnDisable"); }
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
                if (mb.m_Awoken) CallMessage(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
        }

        internal static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (!Object.Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original is GameObject g ? g : (original as Component)?.m_GameObject;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(src, map);
            clone.name = src.name + "(Clone)";
            foreach (var pair in map.ToArray()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
            if (parent != null) clone.m_Transform.SetParent(parent, worldPositionStays);
            else Refresh(clone);
            return original is GameObject ? clone : map[original];
        }
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer };
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.localPosition = src.m_Transform.localPosition;
            go.m_Transform.localRotation = src.m_Transform.localRotation;
            go.m_Transform.localScale = src.m_Transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)nc).m_Enabled = b.m_Enabled;
                go.m_Components.Add(nc);
                Register(nc);
                map[c] = nc;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                s_Roots.Remove(cc);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (SceneFill.IsSerialized(f) && !typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(to, CloneValue(f.GetValue(from), map));
        }
        static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            if (v is Object o) return map.TryGetValue(o, out Object m) ? m : o;
            // Each clone gets a new, empty event, unlike Unity, where Instantiate carries over the
            // persistent listeners set in the Inspector.
            if (v is Events.UnityEventBase) return Activator.CreateInstance(v.GetType());
            if (v is Array a)
            {
                Array na = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CloneValue(a.GetValue(i), map), i);
                return na;
            }
            if (v is IList list && v.GetType().IsGenericType)
            {
                IList nl = (IList)Activator.CreateInstance(v.GetType());
                foreach (object x in list) nl.Add(CloneValue(x, map));
                return nl;
            }
            if (v.GetType().IsValueType || !v.GetType().IsSerializable) return v;
            object copy = Activator.CreateInstance(v.GetType(), true);
            foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, CloneValue(f.GetValue(v), map));
            return copy;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { m_Owner = owner, m_Root = routine };
            co.m_Stack.Push(routine);
            Step(co);
            if (!co.m_Done) s_Coroutines.Add(co);
            return co;
        }
        static void Step(Coroutine co)
        {
            co.m_Wait = null;
            while (co.m_Stack.Count > 0 && !co.m_Done)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex, co.m_Owner); co.m_Done = true; break; }
                if (co.m_Done) break;
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is string)) { co.m_Stack.Push(nested); continue; }
                co.m_Wait = y;
                co.m_ReadyFrame = Time.s_Frame + 1;
                if (y is WaitForSeconds ws) co.m_ReadyTime = Time.s_Time + ws.m_Seconds;
                return;
            }
            co.m_Done = true;
        }
        static bool Ready(Coroutine co, int phase)
        {
            object w = co.m_Wait;
            switch (w)
            {
                case WaitForEndOfFrame _: return phase == 2;
                case WaitForFixedUpdate _: return phase == 1;
                case WaitForSeconds _: return phase == 0 && Time.s_Time >= co.m_ReadyTime;
                case Coroutine c: return phase == 0 && c.m_Done;
                case AsyncOperation op: return phase == 0 && op.isDone;
                default: return phase == 0 && Time.s_Frame >= co.m_ReadyFrame;
            }
        }
        static void RunCoroutines(int phase)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (!Object.Alive(co.m_Owner) || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (Ready(co, phase)) Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }
        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == owner && (c == co || (routine != null && c.m_Root == routine))) c.m_Done = true;
            if (co != null) co.m_Done = true;
        }
        internal static void StopCoroutineByName(MonoBehaviour owner, string name)
        {
            foreach (Coroutine c in s_Coroutines)
                if (c.m_Owner == owner && c.m_Root.GetType().Name.Contains("<" + name + ">")) c.m_Done = true;
        }
        internal static void StopAllCoroutines(MonoBehaviour owner) { foreach (Coroutine c in s_Coroutines) if (c.m_Owner == owner) c.m_Done = true; }

        internal static void AddInvoke(MonoBehaviour mb, string method, float time, float repeat)
        {
            s_Invokes.Add(new Invocation { target = mb, method = method, time = Time.s_Time + time, repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour mb, string method) { s_Invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method)); }
        internal static bool IsInvoking(MonoBehaviour mb, string method) { return s_Invokes.Any(i => i.target == mb && (method == null || i.method == method)); }
        static void RunInvokes()
        {
            foreach (Invocation inv in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(inv) || Time.s_Time < inv.time) continue;
                if (!Object.Alive(inv.target)) { s_Invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else s_Invokes.Remove(inv);
                CallMessage(inv.target, inv.method);
            }
        }

        static IEnumerable<MonoBehaviour> Live() { return s_Behaviours.Where(b => b.m_Live && !b.m_Destroyed).ToArray(); }

        // One frame of the player loop.
        public static void RunFrame()
        {
            float now = Time.realtimeSinceStartup;
            float dt = Time.s_Frame == 0 ? 0.02f : Math.Min(now - Time.s_LastReal, Time.maximumDeltaTime);
            Time.s_LastReal = now;
            Time.s_Frame++;
            Time.s_DeltaTime = dt * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;
            Time.s_UnscaledTime += dt;
            Input.BeginFrame();

            foreach (MonoBehaviour b in Live())
                if (!b.m_Started && b.m_Live) { b.m_Started = true; CallMessage(b, "Start"); }
            while (Time.s_FixedTime + Time.fixedDeltaTime <= Time.s_Time)
            {
                Time.s_FixedTime += Time.fixedDeltaTime;
                foreach (MonoBehaviour b in Live()) if (b.m_Started && b.m_Live) CallMessage(b, "FixedUpdate");
                RunCoroutines(1);
            }
            foreach (MonoBehaviour b in Live()) if (b.m_Started && b.m_Live) CallMessage(b, "Update");
            RunInvokes();
            RunCoroutines(0);
            foreach (MonoBehaviour b in Live()) if (b.m_Started && b.m_Live) CallMessage(b, "LateUpdate");
            RunCoroutines(2);
            foreach (var d in s_DestroyQueue.ToArray())
                if (d.time <= Time.s_Time) { s_DestroyQueue.Remove(d); DestroyNow(d.obj); }
        }

        // Sends OnApplicationQuit to every behaviour, as the player does before it exits.
        public static void Quit()
        {
            if (IsQuitting) return;
            IsQuitting = true;
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (!b.m_Destroyed) CallMessage(b, "OnApplicationQuit");
        }

        // A fresh world: every object destroyed, the clocks, input and settings of the stand-in reset.
        public static void Reset()
        {
            // Newest first, so the objects the start made go after the ones that use them.
            for (int pass = 0; pass < 3 && s_Roots.Count > 0; pass++)
                foreach (GameObject r in s_Roots.ToArray().Reverse()) DestroyNow(r);
            s_Roots.Clear(); s_Behaviours.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Invokes.Clear();
            Time.s_Time = Time.s_DeltaTime = Time.s_UnscaledTime = Time.s_FixedTime = 0f;
            Time.s_Frame = 0; Time.timeScale = 1f;
            IsQuitting = false;
            s_MainThreadId = Environment.CurrentManagedThreadId;
            Action[] hooks;
            lock (s_ResetHooks) hooks = s_ResetHooks.ToArray();
            foreach (Action h in hooks) h();
        }
    }

    // Fills serialized fields the way a scene would (see DESIGN.md, "Scene data").
    internal static class SceneFill
    {
        [ThreadStatic] static List<Type> t_Filling;
        static readonly Type[] s_Assets = { typeof(Sprite), typeof(Material), typeof(Texture2D), typeof(Texture), typeof(Font), typeof(Shader), typeof(AudioClip), typeof(Mesh) };

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        /// <summary>
        /// Unity sets these fields from the saved scene; here each serialized script field that is
        /// still unset gets a made-up value instead. The type is pushed onto t_Filling for the
        /// duration, so that Make can see which types are being filled further up this thread's
        /// chain.
        /// </summary>
        internal static void Fill(Component c)
        {
            t_Filling = t_Filling ?? new List<Type>();
            t_Filling.Add(c.GetType());
            try
            {
                // The engine's own components hold no scene references; scripts do.
                for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (IsSerialized(f)) { if (!f.IsDefined(typeof(HideInInspector), true)) FillField(c, f); else FillHidden(c, f); }
            }
            finally { t_Filling.RemoveAt(t_Filling.Count - 1); }
        }

        // A hidden list gets nothing from the scene, but Unity still deserializes it as an empty one.
        static void FillHidden(Component c, FieldInfo f)
        {
            Type ft = f.FieldType;
            if (f.GetValue(c) != null || !(ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) return;
            f.SetValue(c, ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : Activator.CreateInstance(ft));
        }

        static void FillField(Component c, FieldInfo f)
        {
            Type ft = f.FieldType;
            object cur = f.GetValue(c);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                // Only a missing or destroyed reference is replaced; a live object the script
                // already holds is kept.
                if (!Object.Alive((Object)cur)) { Object o = Make(c, ft, f.Name); if (o != null) f.SetValue(c, o); }
                return;
            }
            Type et = ft.IsArray ? ft.GetElementType() : (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) ? ft.GetGenericArguments()[0] : null);
            if (et == null) return;
            if (typeof(Object).IsAssignableFrom(et))
            {
                // A collection of objects that already holds items is left alone; an empty or null
                // one gets made-up items.
                if (cur != null && ((ICollection)cur).Count > 0) return;
                var items = new List<Object>();
                // Builds exactly four items named after the field, so a field icons gets icons[0]
                // to icons[3]. If any item can't be made, the loop returns and the whole field
                // stays unchanged.
                for (int i = 0; i < 4; i++) { Object o = Make(c, et, f.Name + "[" + i + "]"); if (o == null) return; items.Add(o); }
                if (ft.IsArray) { Array a = Array.CreateInstance(et, 4); for (int i = 0; i < 4; i++) a.SetValue(items[i], i); f.SetValue(c, a); }
                else { IList l = (IList)Activator.CreateInstance(ft); foreach (Object o in items) l.Add(o); f.SetValue(c, l); }
            }
            else if (cur == null)
                f.SetValue(c, ft.IsArray ? Array.CreateInstance(et, 0) : Activator.CreateInstance(ft));
        }

        /// <summary>
        /// Gives a new child GameObject of the owner for GameObject and for concrete component
        /// types, and a bare named asset for the listed asset types. Anything else gives null,
        /// which FillField treats as "leave the field".
        /// </summary>
        static Object Make(Component owner, Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                var go = new GameObject(name);
                go.m_Transform.SetParent(owner.transform, false);
                return go;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Component) || type == typeof(Behaviour) || type == typeof(MonoBehaviour)) return null;
                // A component type already being filled higher up this thread's chain gives null.
                // Without this, a script whose serialized field holds its own type would keep
                // making child objects with no end.
                if (t_Filling.Contains(type)) return null;
                var go = new GameObject(name);
                go.m_Transform.SetParent(owner.transform, false);
                return go.AddComponent(type);
            }
            foreach (Type a in s_Assets)
                if (type == a) { Object o = (Object)Activator.CreateInstance(type, true); o.name = name; return o; }
            return null;
        }
    }
}
