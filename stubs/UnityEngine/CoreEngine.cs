// Stand-in for the UnityEngine player loop (engine not available here): script messages by name, the
// Awake/OnEnable/Start/Update/OnDisable/OnDestroy lifecycle, serialized-field filling and cloning for
// Instantiate, coroutines and their yield instructions, deferred Destroy and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Time
    {
        internal static double now, levelStart, fixedAccumulator;
        internal static bool inFixedStep;
        static float frameDelta;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Unity returns fixedTime from this property inside FixedUpdate; this stub always gives
        /// the frame time.
        /// </summary>
        public static float time => (float)now;
        public static float timeSinceLevelLoad => (float)(now - levelStart);
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            // Every frame lasts exactly 1/60 s in this stub; Unity measures the real time of the
            // last frame.
            unscaledDeltaTime = 1f / 60f;
            frameDelta = unscaledDeltaTime * timeScale;
            now += frameDelta;
        }

        internal static void Reset()
        {
            now = levelStart = fixedAccumulator = 0;
            frameDelta = unscaledDeltaTime = 0f;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object current;
        internal double resumeAt;
        internal int stepFrame;
        internal bool done;
        internal Coroutine waiter;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();
        static readonly List<(Object obj, double due)> pending = new List<(Object, double)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<Type, FieldInfo[]> fields = new Dictionary<Type, FieldInfo[]>();
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Fail(Exception e) => Console.Error.WriteLine(e is TargetInvocationException t ? t.InnerException : e);

        // Calls a message on a script (or ScriptableObject) by name: most derived declaration, any visibility.
        internal static bool Call(object target, string name, object arg = null)
        {
            if (!(target is MonoBehaviour || target is ScriptableObject)) return false;
            var type = target.GetType();
            if (!methods.TryGetValue((type, name), out var m))
            {
                for (var k = type; k != null && m == null; k = k.BaseType)
                    m = k.GetMethods(Members).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                methods[(type, name)] = m;
            }
            if (m == null) return false;
            try { m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (Exception e) { Fail(e); }
            return true;
        }

        internal static void Broadcast(string name, object arg)
        {
            foreach (var m in behaviours.ToArray())
                if (m && m.go.activeInHierarchy) Call(m, name, arg);
        }

        internal static Component Create(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (c is MonoBehaviour m) behaviours.Add(m);
            return c;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (go.GetComponent(r.m_Type0) is null) AddComponent(go, r.m_Type0);
            var c = Create(go, type);
            Fill(c);
            if (go.live) Step(c, true);
            return c;
        }

        // Brings one component to the active (Awake, then OnEnable if enabled) or inactive (OnDisable) state.
        internal static void Step(Component c, bool active)
        {
            if (c.destroyed) return;
            if (active)
            {
                if (!c.awoken)
                {
                    c.awoken = true;
                    Call(c, "Awake");
                }
                if (c is Behaviour b && b.enabled && !b.onEnabled && c.go.activeInHierarchy && !c.destroyed)
                {
                    b.onEnabled = true;
                    Call(c, "OnEnable");
                }
            }
            else if (c is Behaviour b && b.onEnabled)
            {
                b.onEnabled = false;
                Call(c, "OnDisable");
            }
        }

        // Follows a change of activeInHierarchy through a subtree.
        internal static void Refresh(GameObject go)
        {
            bool active = go.activeInHierarchy;
            if (go.live == active || go.destroyed) return;
            go.live = active;
            if (!active && go.components.Any(c => c is Renderer r && r.enabled)) Notify(go, "OnBecameInvisible");
            foreach (var c in go.components.ToArray())
            {
                if (active && !go.activeInHierarchy) break;
                Step(c, active);
                if (!active && c is MonoBehaviour m) StopCoroutines(m, r => true);
            }
            foreach (var child in go.transform.children.ToArray()) Refresh(child.go);
        }

        internal static void Notify(GameObject go, string message)
        {
            foreach (var c in go.components.ToArray()) Call(c, message);
        }

        internal static void Destroy(Object obj, float t)
        {
            if (obj) pending.Add((obj, Time.now + t));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                go.m_Active = false;
                Refresh(go);
                var tree = go.GetComponentsInChildren<Transform>(true).Select(t => t.go).ToList();
                foreach (var c in tree.SelectMany(g => g.components).ToArray())
                    if (c.awoken) Call(c, "OnDestroy");
                go.transform.m_Parent?.children.Remove(go.transform);
                go.transform.m_Parent = null;
                foreach (var g in tree)
                {
                    g.destroyed = true;
                    objects.Remove(g);
                    foreach (var c in g.components) Forget(c);
                }
            }
            else if (obj is Component c && !(c is Transform))
            {
                Step(c, false);
                if (c.awoken) Call(c, "OnDestroy");
                c.go.components.Remove(c);
                Forget(c);
            }
            else obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour m)
            {
                StopCoroutines(m, r => true);
                behaviours.Remove(m);
            }
        }

        internal static void DestroyPending()
        {
            for (int i = 0; i < pending.Count; i++)
            {
                if (pending[i].due > Time.now) continue;
                var obj = pending[i].obj;
                pending.RemoveAt(i--);
                DestroyNow(obj);
            }
        }

        internal static void Reset()
        {
            foreach (var go in objects.Where(g => g.transform.m_Parent is null).ToArray()) DestroyNow(go);
            objects.Clear();
            behaviours.Clear();
            running.Clear();
            pending.Clear();
        }

        // Unity's serialization: 0 none, 1 value, 2 string, 3 Object reference, 5 array, 6 List<T>, 7 [Serializable] class.
        static int Kind(Type t)
        {
            // Every value type counts here; Unity serializes only primitives, enums, its own
            // built-in structs and [Serializable] structs.
            if (t.IsValueType) return 1;
            if (t == typeof(string)) return 2;
            if (typeof(Object).IsAssignableFrom(t)) return 3;
            // Nested containers such as int[][] or List<List<int>> count as serializable here;
            // Unity skips such fields.
            if (t.IsArray) return t.GetArrayRank() == 1 && Kind(t.GetElementType()) != 0 ? 5 : 0;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Kind(t.GetGenericArguments()[0]) != 0 ? 6 : 0;
            return t.IsClass && !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false)
                && !(t.Namespace ?? "").StartsWith("System") ? 7 : 0;
        }

        // Public or [SerializeField] instance fields, base classes first, skipping [NonSerialized], readonly and unserializable types.
        internal static FieldInfo[] Fields(Type type)
        {
            if (fields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var k = type; k != null && k != typeof(object); k = k.BaseType)
                list.InsertRange(0, k.GetFields(Members).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                    && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && Kind(f.FieldType) != 0));
            return fields[type] = list.ToArray();
        }

        static object New(Type t) => t.GetConstructor(Members & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // As after Unity's deserialisation: no serialized string, array, list or serializable class is null.
        internal static void Fill(object obj, int depth = 0)
        {
            // Filling stops past depth 7 here, whereas Unity's serializer allows nesting up to 10
            // levels.
            if (depth > 7) return;
            foreach (var f in Fields(obj.GetType()))
            {
                var v = f.GetValue(obj);
                int kind = Kind(f.FieldType);
                if (v is null)
                {
                    v = kind == 2 ? "" : kind == 5 ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : kind >= 6 ? New(f.FieldType) : null;
                    if (v != null) f.SetValue(obj, v);
                }
                if (kind == 7 && v != null) Fill(v, depth + 1);
            }
        }

        static void Copy(object from, object to, Dictionary<object, object> map, int depth)
        {
            foreach (var f in Fields(from.GetType())) f.SetValue(to, Dup(f.GetValue(from), map, depth));
        }

        // Deep copy of a serialized value; references to cloned objects point at the clones.
        static object Dup(object v, Dictionary<object, object> map, int depth)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var clone) ? clone : o;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Dup(a.GetValue(i), map, depth), i);
                    return arr;
            }
            int kind = Kind(v.GetType());
            if (kind == 6)
            {
                var list = (IList)New(v.GetType());
                foreach (var x in (IList)v) list.Add(Dup(x, map, depth));
                return list;
            }
            if (kind != 7 || depth > 7) return v;
            var n = New(v.GetType());
            Copy(v, n, map, depth + 1);
            return n;
        }

        internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var source = original as GameObject ?? ((Component)original).go;
            var root = CloneTree(source, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToArray())
            {
                Copy(pair.Key, pair.Value, map, 0);
                Fill(pair.Value);
            }
            root.name = source.name + "(Clone)";
            if (parent is null || worldPositionStays)
                root.transform.SetPositionAndRotation(source.transform.position, source.transform.rotation);
            root.transform.Link(parent, worldPositionStays);
            Refresh(root);
            return (Object)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            var go = new GameObject(source.name, true) { tag = source.tag, layer = source.layer, m_Active = source.m_Active };
            map[source] = go;
            foreach (var c in source.components.Where(c => !c.destroyed).ToArray()) map[c] = Create(go, c.GetType());
            foreach (var child in source.transform.children) CloneTree(child.go, map).transform.Link(go.transform, false);
            return go;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner || !owner.go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            running.Add(c);
            Resume(c);
            return c;
        }

        static void Resume(Coroutine c)
        {
            c.stepFrame = Time.frameCount;
            bool more = false;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Fail(e); }
            if (c.done) return;
            if (!more)
            {
                c.done = true;
                running.Remove(c);
                if (c.waiter is Coroutine w && !w.done && w.owner && w.owner.go.activeInHierarchy) Resume(w);
                return;
            }
            c.current = c.routine.Current;
            if (c.current is WaitForSeconds s) c.resumeAt = Time.now + s.seconds;
            if (c.current is Coroutine inner) inner.waiter = c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in running.Where(c => ReferenceEquals(c.owner, owner) && which(c)).ToArray())
            {
                c.done = true;
                running.Remove(c);
            }
        }

        static bool Ready(Coroutine c) => c.current switch
        {
            null => true,
            WaitForSeconds _ => Time.now >= c.resumeAt,
            WaitForEndOfFrame _ => false,
            WaitUntil u => u.predicate(),
            Coroutine inner => inner.done,
            _ => true,
        };

        static void ResumeAll(bool endOfFrame)
        {
            foreach (var c in running.ToArray())
            {
                if (c.done) continue;
                if (!c.owner || !c.owner.go.activeInHierarchy) StopCoroutines(c.owner, r => r == c);
                else if (endOfFrame ? c.current is WaitForEndOfFrame : c.stepFrame != Time.frameCount && Ready(c)) Resume(c);
            }
        }

        static bool Runs(MonoBehaviour m) => !m.destroyed && m.enabled && m.go.activeInHierarchy;

        static void Each(string message)
        {
            foreach (var m in behaviours.ToArray())
                if (m.started && Runs(m)) Call(m, message);
        }

        internal static void Frame()
        {
            Time.Advance();
            foreach (var m in behaviours.ToArray())
            {
                if (m.started || !Runs(m)) continue;
                m.started = true;
                Call(m, "Start");
            }
            Time.fixedAccumulator += Time.deltaTime;
            while (Time.fixedAccumulator >= Time.fixedDeltaTime - 1e-6)
            {
                Time.fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Each("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Each("Update");
            ResumeAll(false);
            Each("LateUpdate");
            ResumeAll(true);
            DestroyPending();
        }

        internal static void RunInitializeOnLoadMethods()
        {
            foreach (var m in typeof(Engine).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false)))
            {
                try { m.Invoke(null, null); }
                catch (Exception e) { Fail(e); }
            }
        }
    }
}
