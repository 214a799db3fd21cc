// The stand-in's own API (no game script calls it): the frame loop, scenes, object bookkeeping, messages, coroutines, the input device and the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine.StandIn
{
    public static partial class Engine
    {
        static readonly List<Object> objects = new List<Object>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour target, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<(Object obj, float time)> destroys = new List<(Object, float)>();
        static readonly List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
        static readonly List<Component> deferred = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        static bool inFrame;
        static string dataPath;

        /// <summary>Every Debug.Log* entry since the last Reset.</summary>
        public static readonly List<(LogType type, string message)> Log = new List<(LogType, string)>();

        /// <summary>Whether Application.Quit has run.</summary>
        public static bool HasQuit { get; private set; }

        public static string ActiveScene { get; private set; } = "";

        /// <summary>The folder behind Application.persistentDataPath; by default this user's config folder.</summary>
        public static string PersistentDataPath
        {
            get { return dataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "unity3d", "DorvodorTheAdventurer2"); }
            set { dataPath = value; PlayerPrefs.Forget(); }
        }

        static partial void StepPhysics();
        static partial void ResetPhysics();
        static partial void ResetUI();
        static partial void ResetAudio();
        static partial void ResetInputMaps();
        static partial void ResetLocalization();
        static partial void ResetPlatform();

        // ---- frames ----

        public static void Frame(float deltaTime = 1f / 60f)
        {
            inFrame = true;
            Time.unscaledDeltaTime = deltaTime;
            // Time.deltaTime is the frame's scaled time with no upper bound, unlike Unity, which
            // caps it at Time.maximumDeltaTime.
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.unscaledTime += deltaTime;
            Time.timeSinceLevelLoad += Time.deltaTime;
            Time.frameCount++;
            RunStarts();
            if (Time.deltaTime > 0f)
            {
                // One FixedUpdate and one physics step run per frame, with fixedDeltaTime set to
                // the frame's scaled time, unlike Unity, which runs as many steps of its set
                // fixedDeltaTime as the elapsed time holds, possibly none.
                Time.fixedDeltaTime = Time.deltaTime;
                Broadcast("FixedUpdate");
                StepPhysics();
                Resume(y => y is WaitForFixedUpdate);
            }
            SendMouseDown();
            Broadcast("Update");
            Resume(null);
            RunInvokes();
            Broadcast("LateUpdate");
            Resume(y => y is WaitForEndOfFrame);
            inFrame = false;
            foreach (var d in destroys.ToArray())
                if (d.time <= Time.time) { destroys.Remove(d); if (!Object.IsNull(d.obj)) DestroyNow(d.obj); }
            foreach (var l in loads.ToArray())
                if (l.op == null || l.op.allowSceneActivation) { loads.Remove(l); LoadNow(l.scene, l.op); }
            Input.EndFrame();
        }

        /// <summary>The engine's mouse event: a left press over a collider, seen through the main camera, sends OnMouseDown to its object's scripts.</summary>
        static void SendMouseDown()
        {
            Camera cam = Camera.main;
            if (cam == null || !Input.GetMouseButtonDown(0) || !Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out RaycastHit hit, cam.farClipPlane)) return;
            foreach (MonoBehaviour m in hit.collider.gameObject.GetComponents<MonoBehaviour>()) SendMessageTo(m, "OnMouseDown");
        }

        public static void Run(float seconds)
        {
            for (float t = 0f; t < seconds - 1e-5f; t += 1f / 60f) Frame();
        }

        static IEnumerable<Behaviour> LiveBehaviours()
        {
            return objects.OfType<Behaviour>().ToArray().Where(b => b.awoken && b.Live);
        }

        static void RunStarts()
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started || !b.Live) continue;
                b.started = true;
                SendMessageTo(b, "Start");
            }
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in LiveBehaviours()) if (b.started && b.Live) SendMessageTo(b, message);
        }

        // ---- objects ----

        internal static void Register(Object o) { objects.Add(o); }

        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (Object o in objects.ToArray())
            {
                if (o.destroyed || !type.IsInstanceOfType(o)) continue;
                GameObject go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null && !includeInactive && !go.activeInHierarchy) continue;
                yield return o;
            }
        }

        internal static void ComponentAdded(Component c)
        {
            if (deferDepth > 0) deferred.Add(c);
            else if (c.gameObject.activeInHierarchy) Awaken(c);
        }

        static void Awaken(Component c)
        {
            if (c.awoken || c.destroyed) return;
            c.awoken = true;
            SendMessageTo(c, "Awake");
            if (c is Behaviour b && b._enabled && !c.destroyed && c.gameObject.activeInHierarchy) SendMessageTo(c, "OnEnable");
        }

        internal static List<(GameObject go, bool active)> ActiveStates(GameObject root)
        {
            var list = new List<(GameObject, bool)>();
            void Add(GameObject g) { list.Add((g, g.activeInHierarchy)); foreach (Transform t in g.transform.children) Add(t.gameObject); }
            Add(root);
            return list;
        }

        internal static void ApplyActivation(List<(GameObject go, bool active)> before)
        {
            if (deferDepth > 0) return;
            foreach (var (go, was) in before)
            {
                if (go.destroyed || go.activeInHierarchy == was) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (go.activeInHierarchy)
                    {
                        if (!c.awoken) Awaken(c);
                        else if (c is Behaviour b && b._enabled) SendMessageTo(c, "OnEnable");
                    }
                    else if (c.awoken)
                    {
                        if (c is Behaviour b && b._enabled) SendMessageTo(c, "OnDisable");
                        if (c is MonoBehaviour m) StopCoroutines(m, x => true);
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj, float delay) { destroys.Add((obj, Time.time + delay)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                var all = ActiveStates(go);
                foreach (var (g, active) in all)
                    foreach (Component c in g.components.ToArray())
                        if (active && c.awoken && c is Behaviour b && b._enabled) SendMessageTo(c, "OnDisable");
                foreach (var (g, _) in all)
                {
                    foreach (Component c in g.components.ToArray()) Kill(c, false);
                    g.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.Detach();
            }
            else if (obj is Component c)
            {
                // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
                // refuses to destroy a Transform and logs an error.
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                Kill(c, true);
                c.gameObject.components.Remove(c);
            }
            else
            {
                SendMessageTo(obj, "OnDisable");
                SendMessageTo(obj, "OnDestroy");
                obj.destroyed = true;
                objects.Remove(obj);
            }
        }

        static void Kill(Component c, bool disable)
        {
            if (c.destroyed) return;
            if (disable && c.awoken && c is Behaviour b && b.Live) SendMessageTo(c, "OnDisable");
            if (c.awoken) SendMessageTo(c, "OnDestroy");
            if (c is MonoBehaviour m) { StopCoroutines(m, x => true); CancelInvoke(m, null); }
            c.destroyed = true;
            objects.Remove(c);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position = null, Quaternion? rotation = null)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, new Dictionary<Object, Object>());
                copy.name = original.name + "(Clone)";
                Register(copy);
                SendMessageTo(copy, "Awake");
                SendMessageTo(copy, "OnEnable");
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            deferDepth++;
            try
            {
                GameObject root = CopyTree(source, map);
                foreach (var pair in map.ToArray()) if (pair.Key is Component c) CopyFields(c, pair.Value, map);
                root.name = source.name + "(Clone)";
                if (parent != null) root.transform.SetParent(parent, worldSpace);
                if (position.HasValue) { root.transform.position = position.Value; root.transform.rotation = rotation.Value; }
                else if (parent == null || worldSpace) { root.transform.position = source.transform.position; root.transform.rotation = source.transform.rotation; }
            }
            finally { deferDepth--; }
            FlushDeferred();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, source.transform.GetType()) { tag = source.tag, layer = source.layer };
            if (!source.activeSelf) go.SetActive(false);
            map[source] = go;
            map[source.transform] = go.transform;
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObject = go;
                go.components.Add(copy);
                Register(copy);
                deferred.Add(copy);
                if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(go.transform, false);
            return go;
        }

        static readonly Type[] engineBases = { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
            {
                bool standIn = t.Assembly == typeof(Engine).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !standIn) continue;
                    if (!standIn && (f.IsNotSerialized || !f.IsPublic && !f.IsDefined(typeof(SerializeField)))) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
                }
            }
        }

        static object CloneValue(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || v is string || v is Delegate) return v;
            Type t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (t.IsPrimitive || t.IsEnum) return v;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(t);
                foreach (object item in (IList)v) list.Add(CloneValue(item, map, depth + 1));
                return list;
            }
            if (depth < 10 && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly)
            {
                object copy = JsonUtility.Create(t);
                foreach (FieldInfo f in JsonUtility.SerializedFields(t)) f.SetValue(copy, CloneValue(f.GetValue(v), map, depth + 1));
                return copy;
            }
            // A value that reaches this line, such as a dictionary or an instance of a class
            // without [Serializable], is shared by reference with the clone, as a delegate is
            // above; Unity's Instantiate does not serialize such values and leaves the clone's own
            // initial value.
            return v;
        }

        static void FlushDeferred()
        {
            if (deferDepth > 0) return;
            var list = deferred.ToArray();
            deferred.Clear();
            foreach (Component c in list) if (!c.destroyed && c.gameObject.activeInHierarchy) Awaken(c);
        }

        // ---- messages ----

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1).OrderBy(m => m.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the named message on the object if it declares one; an exception is logged, as the engine does.</summary>
        internal static bool SendMessageTo(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return false;
            try
            {
                object result = m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb) StartCoroutine(mb, routine, null);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        // ---- coroutines and Invoke ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            while (!c.Finished)
            {
                IEnumerator top = c.Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(c); return; }
                if (!moved)
                {
                    c.Stack.Pop();
                    if (c.Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { c.Stack.Push(nested); continue; }
                c.Waiting = y;
                c.ResumeFrame = Time.frameCount + 1;
                if (y is WaitForSeconds w) c.WaitUntilTime = Time.time + w.Seconds;
                return;
            }
        }

        static void Finish(Coroutine c) { c.Finished = true; coroutines.Remove(c); }

        /// <summary>Resumes the coroutines whose wait is over: those waiting on a phase's instruction, or (phase null) the rest.</summary>
        static void Resume(Func<object, bool> phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.Finished) continue;
                if (c.Owner.destroyed || !c.Owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                object y = c.Waiting;
                bool ready;
                if (phase != null) ready = phase(y);
                else if (y is WaitForFixedUpdate || y is WaitForEndOfFrame) ready = false;
                else if (Time.frameCount < c.ResumeFrame) ready = false;
                else if (y is WaitForSeconds) ready = Time.time >= c.WaitUntilTime;
                else if (y is Coroutine other) ready = other.Finished;
                else if (y is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) Step(c);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray()) if (c.Owner == (object)owner && which(c)) Finish(c);
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay) { invokes.Add((target, method, Time.time + delay)); }

        internal static void CancelInvoke(MonoBehaviour target, string method) { invokes.RemoveAll(i => i.target == (object)target && (method == null || i.method == method)); }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.time > Time.time || !invokes.Remove(i)) continue;
                if (i.target.destroyed) continue;
                MethodInfo m = FindMethod(i.target.GetType(), i.method);
                if (m == null || m.GetParameters().Length > 0) Debug.LogError("Trying to Invoke method: " + i.target.GetType().Name + "." + i.method + " couldn't be called.");
                else SendMessageTo(i.target, i.method);
            }
        }

        // ---- scenes ----

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        internal static bool HasScene(string name) { return scenes.ContainsKey(name); }

        internal static void RequestLoad(string scene, AsyncOperation op)
        {
            // A load outside a frame that allowSceneActivation does not hold back runs at once,
            // even through LoadSceneAsync, unlike Unity, where an asynchronous load is done only
            // in a later frame.
            if (inFrame || op != null && !op.allowSceneActivation) loads.Add((scene, op));
            else LoadNow(scene, op);
        }

        static void LoadNow(string scene, AsyncOperation op)
        {
            foreach (GameObject go in objects.OfType<GameObject>().Where(g => g.transform.parent == null && !g.keptOnLoad).ToArray())
                if (!go.destroyed) DestroyNow(go);
            ActiveScene = scene;
            Time.timeSinceLevelLoad = 0f;
            deferDepth++;
            try { scenes[scene](); }
            finally { deferDepth--; }
            FlushDeferred();
            op?.Complete();
        }

        // ---- quitting and resetting ----

        internal static void Quit()
        {
            if (HasQuit) return;
            HasQuit = true;
            // Only OnApplicationQuit is sent and every object stays alive, unlike Unity, which
            // after quitting also disables and destroys the scene's objects.
            foreach (MonoBehaviour m in objects.OfType<MonoBehaviour>().ToArray()) if (m.awoken && !m.destroyed) SendMessageTo(m, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>For tests: forgets every object, scene, coroutine, time, input, preference and log entry.</summary>
        public static void Reset()
        {
            foreach (Object o in objects) o.destroyed = true;
            objects.Clear(); scenes.Clear(); coroutines.Clear(); invokes.Clear(); destroys.Clear(); loads.Clear(); deferred.Clear(); Log.Clear();
            deferDepth = 0; inFrame = false; HasQuit = false; ActiveScene = "";
            Time.time = Time.deltaTime = Time.unscaledTime = Time.unscaledDeltaTime = Time.timeSinceLevelLoad = 0f;
            Time.frameCount = 0; Time.timeScale = 1f;
            Cursor.visible = true; Cursor.lockState = CursorLockMode.None; Cursor.texture = null;
            Input.Clear(); PlayerPrefs.Forget(); Resources.Forget();
            Random.InitState(0);
            ResetPhysics(); ResetUI(); ResetAudio(); ResetInputMaps(); ResetLocalization(); ResetPlatform();
        }

        // ---- the input device ----

        public static void PressKey(KeyCode key) { Input.Press(key); }
        public static void ReleaseKey(KeyCode key) { Input.Release(key); }
        public static void PressMouse(int button) { Input.Press(KeyCode.Mouse0 + button); }
        public static void ReleaseMouse(int button) { Input.Release(KeyCode.Mouse0 + button); }
        public static void SetMousePosition(Vector3 position) { Input.mousePosition = position; }
        public static void MoveMouse(float dx, float dy) { Input.mouseDelta += new Vector2(dx, dy); Input.mousePosition += new Vector3(dx, dy, 0f); }
        public static void Type(string text) { Input.typed += text; }
        /// <summary>The texture last handed to Cursor.SetCursor.</summary>
        public static Texture2D CursorTexture { get { return Cursor.texture; } }

        // ---- the log ----

        internal static void Write(LogType type, object message)
        {
            string text = message is Exception e ? e.ToString() : message?.ToString() ?? "Null";
            Log.Add((type, text));
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
        }
    }
}
