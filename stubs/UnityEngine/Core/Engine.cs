// Stand-in for Unity's player loop (no Unity counterpart as a class): the object registry, scene loading,
// Instantiate/Destroy, the frame (Awake, OnEnable/OnDisable, Start, FixedUpdate, Update, coroutines,
// LateUpdate, end of frame) and the serialized-field auto-fill. Used by Host/ and tests to drive the game.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> _objects = new List<GameObject>();     // scene objects, creation order
        static readonly List<Component> _components = new List<Component>();   // their components, creation order
        static readonly List<Component> _entering = new List<Component>();     // waiting for fill + Awake
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> _destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<int, KeyValuePair<string, UnityAction>> _scenes = new Dictionary<int, KeyValuePair<string, UnityAction>>();
        static readonly List<KeyValuePair<int, AsyncOperation>> _pendingLoads = new List<KeyValuePair<int, AsyncOperation>>();
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> _messages = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static readonly Assembly _stubs = typeof(Engine).Assembly;
        static long _order;
        static int _batchDepth;
        static double _fixedAccum;
        static bool _endOfFramePhase;
        internal static bool _makingAssets;
        internal static Scene _activeScene = new Scene(-1, "");

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; set; }

        // ================= driver API =================

        /// <summary>Registers the builder that creates the objects of the scene with that build index.</summary>
        public static void RegisterScene(int buildIndex, string name, UnityAction builder)
        {
            _scenes[buildIndex] = new KeyValuePair<string, UnityAction>(name, builder);
        }

        /// <summary>Runs one frame of the player loop and advances Time by deltaTime.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            ProcessPendingLoads();
            Time.Advance(deltaTime);
            Input.NextFrame();
            int frame = Time.frameCount;

            foreach (var c in Snapshot())
            {
                if (c._started || !Runs(c) || c._addedFrame >= frame) continue;
                c._started = true;
                Call(c, "Start");
            }

            double fdt = Time.fixedDeltaTime;
            _fixedAccum += deltaTime * Time.timeScale;
            int steps = 0;
            // At most ten fixed steps run per frame, and any time left stays in _fixedAccum for
            // later frames; Unity limits the catch-up through Time.maximumDeltaTime instead of a
            // step count.
            while (_fixedAccum >= fdt && steps++ < 10)
            {
                _fixedAccum -= fdt;
                Time.BeginFixed();
                foreach (var c in Snapshot()) if (c._started && Runs(c)) Call(c, "FixedUpdate");
                Time.EndFixed();
            }

            foreach (var c in Snapshot()) if (c._started && Runs(c)) Call(c, "Update");
            RunCoroutines(false);
            foreach (var c in Snapshot()) if (c._started && Runs(c)) Call(c, "LateUpdate");
            _endOfFramePhase = true;
            RunCoroutines(true);
            _endOfFramePhase = false;
            ProcessDestroys();
            ProcessPendingLoads();
        }

        /// <summary>Runs frames of 1/60 s for that many seconds.</summary>
        public static void RunFor(float seconds)
        {
            int n = (int)Math.Round(seconds * 60f);
            for (int i = 0; i < n; i++) Frame();
        }

        /// <summary>Runs frames of 1/60 s until done() or the timeout; true if done() became true.</summary>
        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            double end = Time.unscaledTimeD + timeoutSeconds;
            while (!done())
            {
                if (Time.unscaledTimeD >= end) return false;
                Frame();
            }
            return true;
        }

        /// <summary>For tests: destroys every object (DontDestroyOnLoad ones too), stops coroutines, clears
        /// pending loads, resets Time, Input and QuitRequested. Registered scene builders stay.</summary>
        public static void Reset()
        {
            foreach (var g in _objects.ToArray()) MarkDestroyed(g);
            _objects.Clear(); _components.Clear(); _entering.Clear(); _coroutines.Clear();
            _destroyQueue.Clear(); _pendingLoads.Clear();
            _batchDepth = 0; _fixedAccum = 0; _endOfFramePhase = false; _makingAssets = false;
            _activeScene = new Scene(-1, "");
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Forget();
        }

        /// <summary>Active components (enabled or not, on objects active in the hierarchy) of that type or a
        /// subtype, DontDestroyOnLoad ones included, in creation order.</summary>
        public static List<Component> ActiveComponents(Type t)
        {
            return _components.Where(c => !c._destroyed && t.IsInstanceOfType(c) && c._gameObject.activeInHierarchy).ToList();
        }

        /// <summary>The scene's objects that are active in the hierarchy, in creation order.</summary>
        public static List<GameObject> ActiveObjects()
        {
            return _objects.Where(g => !g._destroyed && g.activeInHierarchy).ToList();
        }

        /// <summary>Creates an empty prefab: a GameObject that is not in the scene (no messages, not found by
        /// Find*, kept over scene loads) for builders to fill and the game to Instantiate. Objects parented
        /// under it leave the scene too (parent them before adding components when outside a scene builder,
        /// or their Awake runs in the scene first).</summary>
        public static GameObject Prefab(string name)
        {
            _makingAssets = true;
            try { return new GameObject(name); }
            finally { _makingAssets = false; }
        }

        // ================= registry =================

        internal static IEnumerable<GameObject> SceneObjects() { return _objects.Where(g => !g._destroyed).ToArray(); }

        internal static IEnumerable<Object> FindActive(Type t)
        {
            if (t == typeof(GameObject)) return ActiveObjects().Cast<Object>();
            // The list comes in creation order, while Unity's find functions promise no order, so
            // game code that works here because of this order may not work in Unity.
            return _components.Where(c => !c._destroyed && t.IsInstanceOfType(c) && c._gameObject.activeInHierarchy).Cast<Object>().ToList();
        }

        static Component[] Snapshot() { return _components.ToArray(); }

        static bool Runs(Component c)
        {
            var b = c as Behaviour;
            return b != null && !c._destroyed && c._awoken && b._enabled && c._gameObject.activeInHierarchy;
        }

        internal static void RegisterObject(GameObject go, bool inScene)
        {
            go._order = ++_order;
            go._inScene = inScene;
            if (inScene) _objects.Add(go);
        }

        internal static void AttachComponent(GameObject go, Component c)
        {
            c._gameObject = go;
            c._order = ++_order;
            c._addedFrame = Time.frameCount;
            go._components.Add(c);
            if (!(c is Transform)) AddRequired(go, c.GetType());
            if (!go._inScene) return;
            _components.Add(c);
            _batchDepth++;
            _entering.Add(c);
            EndBatch();
        }

        static void AddRequired(GameObject go, Type t)
        {
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) go.AddComponent(req);
        }

        // Components entering the scene wait in _entering while a batch (scene build, Instantiate) is open;
        // at its end all get their fields filled, then Awake/OnEnable run in order.
        static void EndBatch()
        {
            if (--_batchDepth > 0) return;
            _batchDepth++;
            for (int i = 0; i < _entering.Count; i++)
            {
                try { FillFields(_entering[i]); }
                catch (Exception e) { Debug.LogException(e); }
            }
            var list = _entering.ToArray();
            _entering.Clear();
            _batchDepth--;
            foreach (var c in list) if (!c._destroyed && c._gameObject._inScene && c._gameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (!c._awoken)
            {
                c._awoken = true;
                Call(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && b._enabled && !b._enableCalled && !c._destroyed && c._gameObject.activeInHierarchy)
            {
                b._enableCalled = true;
                Call(c, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            var b = c as Behaviour;
            if (b != null && b._enableCalled)
            {
                b._enableCalled = false;
                Call(c, "OnDisable");
            }
        }

        internal static void SetActive(GameObject go, bool value)
        {
            bool was = go.activeInHierarchy;
            go._activeSelf = value;
            bool now = go.activeInHierarchy;
            if (go._inScene && was != now) ActivationChanged(go, now);
        }

        // The root whose state changed and the objects under it that are active themselves.
        static IEnumerable<GameObject> Affected(GameObject root)
        {
            yield return root;
            foreach (var child in root._transform._children.ToArray())
                if (child._gameObject._activeSelf)
                    foreach (var g in Affected(child._gameObject)) yield return g;
        }

        static void ActivationChanged(GameObject go, bool now)
        {
            foreach (var g in Affected(go).ToArray())
            {
                if (now) { foreach (var c in g._components.ToArray()) if (!c._destroyed && g.activeInHierarchy) Wake(c); }
                else
                {
                    foreach (var c in g._components.ToArray()) Sleep(c);
                    StopCoroutinesOf(g);
                }
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            var go = b._gameObject;
            if (go == null || !go._inScene || !go.activeInHierarchy || !b._awoken) return;
            if (b._enabled) Wake(b); else Sleep(b);
        }

        internal static void ParentChanged(Transform t, bool wasActive)
        {
            var go = t._gameObject;
            if (t._parent != null && t._parent._gameObject._inScene != go._inScene) MoveToScene(go, t._parent._gameObject._inScene);
            bool now = go.activeInHierarchy;
            if (go._inScene && wasActive != now) ActivationChanged(go, now);
        }

        static void MoveToScene(GameObject root, bool inScene)
        {
            var tree = root.SelfAndDescendants(true).ToArray();
            if (!inScene)
            {
                foreach (var g in tree)
                {
                    g._inScene = false;
                    _objects.Remove(g);
                    foreach (var c in g._components) { _components.Remove(c); _entering.Remove(c); }
                }
                return;
            }
            _batchDepth++;
            foreach (var g in tree)
            {
                g._inScene = true;
                _objects.Add(g);
                foreach (var c in g._components) { _components.Add(c); _entering.Add(c); }
            }
            EndBatch();
        }

        internal static void KeepOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // The root of the target's hierarchy is kept, its children with it; Unity applies
            // DontDestroyOnLoad only to root objects and only warns when given a child.
            if (go != null) go.transform.root.gameObject._keepOnLoad = true;
        }

        // ================= messages =================

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name);
                if (m != null) return m;
            }
            return null;
        }

        static MethodInfo Message(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (_messages.TryGetValue(key, out m)) return m;
            m = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && (x.GetParameters().Length == 0
                        || (name == "OnLevelWasLoaded" && x.GetParameters().Length == 1)));
                if (m != null) break;
            }
            _messages[key] = m;
            return m;
        }

        /// <summary>Calls a message (Awake, Update...) by name if the component's class declares it; an exception
        /// is printed and the loop goes on.</summary>
        static void Call(Component c, string name, params object[] args)
        {
            var m = Message(c.GetType(), name);
            if (m == null) return;
            var ps = m.GetParameters();
            try
            {
                var r = m.Invoke(c, ps.Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null });
                if (r is IEnumerator && c is MonoBehaviour) StartCoroutine((MonoBehaviour)c, (IEnumerator)r, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        // ================= coroutines =================

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (owner._destroyed || owner._gameObject == null || !owner._gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, methodName);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in _coroutines.ToArray())
                if (co._owner == owner && !co._done && which(co)) co._done = true;
        }

        static void StopCoroutinesOf(GameObject g)
        {
            foreach (var co in _coroutines.ToArray())
                if (co._owner._gameObject == g) co._done = true;
        }

        static void Step(Coroutine co)
        {
            while (!co._done)
            {
                var top = co._stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co._done = true; return; }
                if (co._done) return;
                if (!moved)
                {
                    co._stack.Pop();
                    if (co._stack.Count == 0) { co._done = true; return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { co._stack.Push((IEnumerator)y); continue; }
                co._wait = y;
                co._resumeFrame = Time.frameCount + 1;
                co._endOfFrame = false;
                if (y is WaitForSeconds) co._until = Time.timeD + ((WaitForSeconds)y).m_Seconds;
                else if (y is WaitForSecondsRealtime) co._until = Time.unscaledTimeD + ((WaitForSecondsRealtime)y).waitTime;
                else if (y is WaitForEndOfFrame)
                {
                    co._endOfFrame = true;
                    co._resumeFrame = _endOfFramePhase ? Time.frameCount + 1 : Time.frameCount;
                }
                return;
            }
        }

        static bool Ready(Coroutine co)
        {
            if (Time.frameCount < co._resumeFrame) return false;
            object w = co._wait;
            if (w is WaitForSeconds) return Time.timeD >= co._until - 1e-6;
            if (w is WaitForSecondsRealtime) return Time.unscaledTimeD >= co._until - 1e-6;
            if (w is WWW) return ((WWW)w).isDone;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is Coroutine) return ((Coroutine)w)._done;
            // Any other yielded value, null included, resumes in the next frame's pass after
            // Update; Unity resumes WaitForFixedUpdate after the physics step instead.
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in _coroutines.ToArray())
            {
                if (co._done || co._endOfFrame != endOfFrame) continue;
                if (co._owner._destroyed || !co._owner._gameObject.activeInHierarchy) { co._done = true; continue; }
                if (Ready(co)) Step(co);
            }
            _coroutines.RemoveAll(c => c._done);
        }

        // ================= destroy =================

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if ((object)obj == null) return;
            _destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.timeD + t));
        }

        static void ProcessDestroys()
        {
            var due = _destroyQueue.Where(p => p.Value <= Time.timeD + 1e-6).ToList();
            foreach (var p in due) _destroyQueue.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj._destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                if (go._inScene && go.activeInHierarchy)
                    foreach (var g in go.SelfAndDescendants(false).ToArray())
                        foreach (var c in g._components.ToArray()) Sleep(c);
                foreach (var g in go.SelfAndDescendants(true).ToArray())
                    foreach (var c in g._components.ToArray()) if (c._awoken) Call(c, "OnDestroy");
                var p = go._transform._parent;
                if (p != null) p._children.Remove(go._transform);
                go._transform._parent = null;
                MarkDestroyed(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                Sleep(comp);
                if (comp._awoken) Call(comp, "OnDestroy");
                comp._destroyed = true;
                comp._gameObject._components.Remove(comp);
                _components.Remove(comp);
                foreach (var co in _coroutines) if (co._owner == comp) co._done = true;
                return;
            }
            // Any other Object is only marked destroyed and gets no message, whereas Unity calls
            // OnDisable and OnDestroy on a ScriptableObject it destroys.
            obj._destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (var g in go.SelfAndDescendants(true).ToArray())
            {
                g._destroyed = true;
                _objects.Remove(g);
                foreach (var c in g._components)
                {
                    c._destroyed = true;
                    _components.Remove(c);
                }
                foreach (var co in _coroutines) if (co._owner._gameObject == g) co._done = true;
            }
        }

        // ================= scenes =================

        internal static int SceneIndex(string name)
        {
            // Only an exact match of the registered name is found; Unity's LoadScene also accepts
            // the scene's path.
            foreach (var p in _scenes) if (p.Value.Key == name) return p.Key;
            return -1;
        }

        internal static void RequestLoad(int index, AsyncOperation op)
        {
            if (!_scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings");
                if (op != null) op.isDone = true;
                return;
            }
            _pendingLoads.Add(new KeyValuePair<int, AsyncOperation>(index, op));
        }

        static void ProcessPendingLoads()
        {
            // Only the loads asked before this call: a load asked while a scene is built waits for the next one.
            for (int n = _pendingLoads.Count; n > 0 && _pendingLoads.Count > 0; n--)
            {
                var p = _pendingLoads[0];
                if (p.Value != null && !p.Value.allowSceneActivation) return;
                _pendingLoads.RemoveAt(0);
                LoadNow(p.Key);
                if (p.Value != null) { p.Value.progress = 1f; p.Value.isDone = true; }
            }
        }

        // Loading a scene: its objects are destroyed (not the DontDestroyOnLoad ones), the builder registered
        // for the index creates the new ones (their Awake/OnEnable run when the builder returns, after the
        // serialized-field auto-fill), then OnLevelWasLoaded and sceneLoaded.
        static void LoadNow(int index)
        {
            foreach (var g in _objects.ToArray())
                if (!g._destroyed && g._transform._parent == null && !g._keepOnLoad) DestroyNow(g);
            var s = _scenes[index];
            _activeScene = new Scene(index, s.Key);
            _batchDepth++;
            try { if (s.Value != null) s.Value(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { EndBatch(); }
            foreach (var c in Snapshot())
                if (c is MonoBehaviour && !c._destroyed && c._gameObject.activeInHierarchy) Call(c, "OnLevelWasLoaded", index);
            SceneManager.RaiseSceneLoaded(_activeScene, LoadSceneMode.Single);
        }

        // ================= Instantiate =================

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject root = original as GameObject ?? (original as Component)?._gameObject;
            if (root == null)
            {
                // This is a shallow copy that shares reference fields, lists and arrays with the
                // original, whereas Unity's Instantiate copies the serialized data.
                var copy = (Object)CloneRaw(original);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var rootCopy = CopyTree(root, map);
            foreach (var pair in map.ToArray())
                if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            rootCopy.SetName(root.name + "(Clone)");

            Transform t = rootCopy._transform, src = root._transform;
            if (parent != null)
            {
                t._parent = parent;
                parent._children.Add(t);
                if (worldSpace && position == null) { t.position = src.position; t.rotation = src.rotation; }
            }
            else if (position == null) { t.localPosition = src.position; t.localRotation = src.rotation; }
            if (position != null) { t.position = position.Value; t.rotation = rotation.Value; }

            bool inScene = parent == null || parent._gameObject._inScene;
            var tree = rootCopy.SelfAndDescendants(true).ToArray();
            _batchDepth++;
            foreach (var g in tree)
            {
                g._order = ++_order;
                g._inScene = inScene;
                if (inScene) _objects.Add(g);
                foreach (var c in g._components)
                {
                    c._order = ++_order;
                    c._addedFrame = Time.frameCount;
                    if (inScene) { _components.Add(c); _entering.Add(c); }
                }
            }
            EndBatch();
            return map[original] as Object;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, true);
            g._activeSelf = src._activeSelf;
            g.tag = src.tag; g.layer = src.layer; g.isStatic = src.isStatic;
            map[src] = g;
            foreach (var c in src._components)
            {
                if (c._destroyed) continue;
                var nc = CreateComponent(c.GetType());
                nc._gameObject = g;
                g._components.Add(nc);
                map[c] = nc;
                if (c is Transform)
                {
                    g._transform = (Transform)nc;
                    CopyFields(c, nc, map);
                }
            }
            foreach (var child in src._transform._children)
            {
                if (child._destroyed) continue;
                var cc = CopyTree(child._gameObject, map);
                cc._transform._parent = g._transform;
                g._transform._children.Add(cc._transform);
            }
            return g;
        }

        /// <summary>A new component object with its field initialisers run. A class without a parameterless
        /// constructor (MapSettings) gets its first constructor run with default arguments, on an object made
        /// beforehand, so the initialisers run even when that constructor's body throws.</summary>
        internal static Component CreateComponent(Type type)
        {
            if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return (Component)Activator.CreateInstance(type, true);
            var c = (Component)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var ctor = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)[0];
            try { ctor.Invoke(c, ctor.GetParameters().Select(p => p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null).ToArray()); }
            catch (TargetInvocationException) { }
            return c;
        }

        static bool IsStub(Type t) { return t.Assembly == _stubs; }

        // The copy takes the original's serialized fields: for the game's classes the public and
        // [SerializeField] fields (not static, readonly or [NonSerialized]); for the stand-in classes all their
        // own fields. References into the copied hierarchy point into the copy; arrays and lists are new.
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour) ((Behaviour)dst)._enabled = ((Behaviour)src)._enabled;
            for (var t = src.GetType(); t != typeof(Behaviour) && t != typeof(Component) && t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (t == typeof(Transform) && (f.Name == "_parent" || f.Name == "_children")) continue;
                    if (!IsStub(t) && !(Serialized(f) && !f.IsInitOnly)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            var arr = v as Array;
            if (arr != null)
            {
                var na = (Array)arr.Clone();
                if (!arr.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < na.Length; i++) na.SetValue(Remap(arr.GetValue(i), map), i);
                return na;
            }
            var type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var src = (IList)v;
                var nl = (IList)Activator.CreateInstance(type);
                foreach (var item in src) nl.Add(Remap(item, map));
                return nl;
            }
            // Delegate fields are copied, with each target that lies inside the copied hierarchy
            // swapped for its copy; Unity does not serialize delegates, so a copy there keeps the
            // field's initial value.
            var d = v as Delegate;
            if (d != null)
            {
                Delegate result = null;
                foreach (var one in d.GetInvocationList())
                {
                    object target;
                    var nd = one.Target != null && map.TryGetValue(one.Target, out target)
                        ? Delegate.CreateDelegate(one.GetType(), target, one.Method) : one;
                    result = Delegate.Combine(result, nd);
                }
                return result;
            }
            // Every field of the event object is copied, so listeners added at run time come
            // along, retargeted into the copy; Unity's Instantiate carries over only the
            // persistent listeners set in the Inspector.
            if (IsUnityEvent(type))
            {
                var ne = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(ne, Remap(f.GetValue(v), map));
                return ne;
            }
            // Any other reference, such as a serializable plain class or a dictionary, is shared
            // with the original; Unity deep-copies serializable classes and leaves types it cannot
            // serialize at their initial value in the copy.
            return v;
        }

        static bool IsUnityEvent(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.Namespace == "UnityEngine.Events") return true;
            return false;
        }

        static object CloneRaw(object o)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);
        }

        // ================= serialized-field auto-fill =================

        /// <summary>
        /// The serialized-field auto-fill: what a Unity scene would have set. When a component of the game's
        /// own classes enters the scene (added to an object in the scene, built by a scene builder, or
        /// instantiated), before its Awake, each of its fields that is
        ///   public or [SerializeField], not static/readonly/[NonSerialized]/[HideInInspector],
        ///   of type GameObject or a concrete Component subclass (not arrays or lists),
        ///   and still null once the builder has returned
        /// gets an object of its own: a component of that exact type of the game's classes that the scene
        /// already holds (the first one created) is reused; otherwise a new child GameObject named after the
        /// field is created under the component's object, carrying that component (or itself, for GameObject
        /// and Transform fields). Stand-in (UnityEngine) components are always new. Auto-created components
        /// are filled in turn when they enter the scene.
        /// </summary>
        static bool IsEvent(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t == typeof(UnityEngine.Events.UnityEvent) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(UnityEngine.Events.UnityEvent<>))) return true;
            return false;
        }

        static void FillFields(Component c)
        {
            if (c._destroyed || !c._gameObject._inScene) return;
            for (var t = c.GetType(); t != null && !IsStub(t); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Serialized(f) || f.IsInitOnly || f.IsDefined(typeof(HideInInspector), true)) continue;
                    var ft = f.FieldType;
                    // Unity's serializer never leaves an event field null.
                    if (IsEvent(ft) && !ft.IsAbstract && f.GetValue(c) == null) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                    // An array, list, string or serializable class field left null by the builder
                    // stays null here; in a scene or prefab loaded by Unity, the serializer would
                    // give it an empty value.
                    if (ft != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(ft) || ft.IsAbstract
                        || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour))) continue;
                    if (ft.Namespace != null && ft.Namespace.StartsWith("System")) continue;
                    if (f.GetValue(c) != null) continue;
                    object value = null;
                    if (!IsStub(ft))
                        value = _components.FirstOrDefault(x => !x._destroyed && x.GetType() == ft && x._gameObject._inScene);
                    if (value == null)
                    {
                        var child = new GameObject(f.Name);
                        child._transform.SetParent(c._gameObject._transform, false);
                        if (ft == typeof(GameObject)) value = child;
                        else if (typeof(Transform).IsAssignableFrom(ft)) value = child._transform;
                        else value = child.AddComponent(ft);
                    }
                    f.SetValue(c, value);
                }
            }
        }
    }
}
