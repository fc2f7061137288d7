// Stand-in for the Unity engine's player loop: messages by name, activation and the lifecycle,
// serialized-field filling, coroutines, the frame, scene loading, the 2D physics step and the
// contacts that the host program reports. The host program drives it through this class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal class SceneData
    {
        public string name; public bool loaded = true;
    }

    public static class Host
    {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad" };
        internal static SceneData SceneForNewObjects;
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static readonly List<Tuple<int, LoadSceneMode>> pendingLoads = new List<Tuple<int, LoadSceneMode>>();
        static List<Component> deferred;
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Contact> contacts = new List<Contact>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methodCache = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static float fixedAccumulator;
        static bool inFrame;
        static readonly List<Tuple<float, Action>> timers = new List<Tuple<float, Action>>();

        /// <summary>Runs an action once that much unscaled time has passed (the service stand-ins use it).</summary>
        internal static void After(float unscaledSeconds, Action action) { timers.Add(Tuple.Create(Time.unscaledTime + unscaledSeconds, action)); }

        /// <summary>Where printed effect lines go (log lines, sounds, scene loads, gizmos ...).</summary>
        public static TextWriter Output = Console.Out;
        /// <summary>Exceptions thrown by scripts, which the engine logs and survives.</summary>
        public static int ExceptionCount;

        public static void Print(string line) { Output.WriteLine(line); }

        // ---------------------------------------------------------------- scenes

        public static void RegisterScene(string name, Action builder) { builders.Add(new KeyValuePair<string, Action>(name, builder)); }
        internal static int BuildIndexOf(string name) { return builders.FindIndex(b => string.Equals(b.Key, name, StringComparison.OrdinalIgnoreCase)); }
        internal static void RequestLoad(int index, LoadSceneMode mode)
        {
            if (index < 0 || index >= builders.Count) { Debug.LogError("Scene with build index " + index + " couldn't be loaded."); return; }
            pendingLoads.Add(Tuple.Create(index, mode));
        }

        static void ProcessLoads()
        {
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                if (load.Item2 == LoadSceneMode.Single)
                {
                    foreach (var go in objects.ToList()) if (go.sceneData != DontDestroyScene && go.transform.parent == null) Destroy(go);
                    foreach (var s in loadedScenes) s.loaded = false;
                    loadedScenes.Clear();
                }
                var scene = new SceneData { name = builders[load.Item1].Key };
                loadedScenes.Add(scene);
                Print("scene loaded: " + scene.name);
                CreateWithDeferredAwake(scene, builders[load.Item1].Value);
                SceneManager.RaiseSceneLoaded(new Scene(scene), load.Item2);
            }
        }

        /// <summary>Runs a scene builder or a copy: the objects it creates belong to the scene, and their
        /// Awake waits until all of them exist (or, inside another such run, until that one ends).</summary>
        static void CreateWithDeferredAwake(SceneData scene, Action create)
        {
            var previous = SceneForNewObjects;
            var outer = deferred;
            SceneForNewObjects = scene;
            deferred = new List<Component>();
            try { create(); }
            finally
            {
                SceneForNewObjects = previous;
                var list = deferred;
                deferred = outer;
                foreach (var c in list) if (!c.destroyed) { if (deferred != null) deferred.Add(c); else Activate(c); }
            }
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (var go in objects.ToList()) if (go.sceneData == scene && go.transform.parent == null) Destroy(go);
            scene.loaded = false;
            loadedScenes.Remove(scene);
        }

        /// <summary>The root objects of the loaded scenes in load order, then those kept by DontDestroyOnLoad.</summary>
        public static GameObject[] RootObjects()
        {
            return loadedScenes.Concat(new[] { DontDestroyScene }).SelectMany(s => objects.Where(o => o.sceneData == s && o.transform.parent == null)).ToArray();
        }

        internal static void MoveToScene(GameObject go, SceneData scene)
        {
            go.sceneData = scene;
            foreach (Transform child in go.transform) MoveToScene(child.gameObject, scene);
        }

        // ---------------------------------------------------------------- objects and lifecycle

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            // Unity puts new objects in the active scene; here, outside a scene build or a copy,
            // they join the first loaded scene, or the DontDestroyOnLoad one when no scene is
            // loaded.
            if (go.sceneData == null) go.sceneData = loadedScenes.FirstOrDefault() ?? DontDestroyScene;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = go;
            c.name = go.name;
            go.components.Add(c);
            FillSerializedFields(c);
            if (deferred != null) deferred.Add(c); else Activate(c);
            return c;
        }

        static bool IsActive(Component c) { return c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled); }

        static void Activate(Component c)
        {
            if (!c.gameObject.activeInHierarchy) return;
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (!c.destroyed && IsActive(c) && !c.enabledSent) { c.enabledSent = true; Send(c, "OnEnable"); }
        }

        static void Deactivate(Component c, bool gameObjectDeactivated)
        {
            if (c.enabledSent)
            {
                c.enabledSent = false;
                Send(c, "OnDisable");
            }
            if (gameObjectDeactivated && c is MonoBehaviour mb) StopCoroutine(mb, null, null);
        }

        internal static void ActivationChanged(GameObject go)
        {
            var all = go.GetComponentsInChildren<Component>(true);
            if (go.activeInHierarchy) { foreach (var c in all) if (deferred == null || !deferred.Contains(c)) Activate(c); }
            else foreach (var c in all) Deactivate(c, true);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!b.awoken) return;
            if (IsActive(b)) Activate(b); else Deactivate(b, false);
        }

        internal static void Destroy(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) Destroy(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.destroyed = true;
                go.transform.parentTransform?.children.Remove(go.transform);
                objects.Remove(go);
                // A destroyed object's contacts are dropped without exit messages, while Unity's
                // 2D physics sends OnCollisionExit2D and OnTriggerExit2D in that case by default
                // (Physics2D.callbacksOnDisable).
                contacts.RemoveAll(k => k.a == go || k.b == go);
            }
            else if (obj is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            Deactivate(c, true);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        /// <summary>As the engine's serializer does: null serialized arrays, strings, lists and
        /// [Serializable] classes get an empty value before Awake.</summary>
        public static void FillSerializedFields(object target)
        {
            for (var t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(All))
                {
                    if (!IsSerialized(f) || f.GetValue(target) != null) continue;
                    var ft = f.FieldType;
                    object value = null;
                    if (ft == typeof(string)) value = "";
                    else if (ft.IsArray) value = Array.CreateInstance(ft.GetElementType(), 0);
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(ft);
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.IsSerializable && !ft.IsAbstract)
                    {
                        value = Activator.CreateInstance(ft, true);
                        FillSerializedFields(value);
                    }
                    if (value != null) f.SetValue(target, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var sourceGo = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = null;
            CreateWithDeferredAwake(parent != null ? parent.gameObject.sceneData : loadedScenes.FirstOrDefault(), () =>
            {
                copy = CopyTree(sourceGo, parent, map);
                foreach (var pair in map)
                {
                    if (!(pair.Key is Component src) || src is Transform) continue;
                    for (var t = src.GetType(); t != typeof(Component); t = t.BaseType)
                        foreach (var f in t.GetFields(All))
                        {
                            if (!IsSerialized(f)) continue;
                            var v = f.GetValue(src);
                            if (v is Object o && map.TryGetValue(o, out var mapped)) v = mapped;
                            // References to objects inside the copied tree are remapped to their
                            // copies; other values, including arrays, lists and serializable class
                            // instances, are shared with the source, while Unity's Instantiate
                            // gives the copy its own.
                            f.SetValue(pair.Value, v);
                        }
                }
            });
            // With two components of the original's type on the root, this returns the copy of the
            // first, while Unity returns the copy of the one passed.
            return original is GameObject ? (T)(object)copy : (T)(object)copy.GetComponent(original.GetType());
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            // The copy keeps the source's name, while Unity appends "(Clone)" to the root copy's
            // name.
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag };
            go.selfActive = src.selfActive;
            map[src] = go; map[src.transform] = go.transform;
            if (parent != null) go.transform.SetParent(parent, false);
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Skip(1)) map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in src.transform) CopyTree(child.gameObject, go.transform, map);
            return go;
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name)
        {
            var key = Tuple.Create(type, name);
            if (methodCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(All).FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
            return methodCache[key] = m;
        }

        /// <summary>Calls the named message on the object, with the argument when it takes one.
        /// An exception is logged, as the engine does, and the game goes on.</summary>
        public static void Send(object target, string message, object arg = null)
        {
            var m = FindMethod(target.GetType(), message);
            if (m == null) return;
            try { m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        public static void LogException(Exception e)
        {
            ExceptionCount++;
            Print("exception: " + e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
        }

        /// <summary>Sends a message to every behaviour of an active object.</summary>
        public static void SendToObject(GameObject go, string message, object arg = null)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) if (c is MonoBehaviour && !c.destroyed) Send(c, message, arg);
        }

        static void Broadcast(string message, Func<Component, bool> filter = null)
        {
            var order = loadedScenes.Concat(new[] { DontDestroyScene }).ToList();
            foreach (var scene in order)
                foreach (var go in objects.Where(o => o.sceneData == scene).ToList())
                    foreach (var c in go.components.ToList())
                        if (c is MonoBehaviour && !c.destroyed && IsActive(c) && (filter == null || filter(c))) Send(c, message);
        }

        // ---------------------------------------------------------------- the frame

        /// <summary>Runs one frame of the given unscaled length.</summary>
        public static void Frame(float unscaledStep)
        {
            ProcessLoads();
            inFrame = true;
            Time.unscaledDeltaTime = unscaledStep;
            Time.deltaTime = unscaledStep * Time.timeScale;
            Time.unscaledTime += unscaledStep;
            Time.time += Time.deltaTime;
            foreach (var timer in timers.Where(x => x.Item1 <= Time.unscaledTime + 1e-5f).ToList())
            {
                timers.Remove(timer);
                try { timer.Item2(); } catch (Exception e) { LogException(e); }
            }
            Broadcast("Start", c => { if (c.started) return false; c.started = true; return true; });
            fixedAccumulator += Time.deltaTime;
            // Unity caps the frame's delta at Time.maximumDeltaTime, which bounds these steps;
            // here a long frame runs every step it covers, so a 1 s frame with fixedDeltaTime 0.02
            // runs about 50.
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                var saved = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                // Time.time is not moved for the fixed step, while in Unity's FixedUpdate it reads
                // as Time.fixedTime.
                Broadcast("FixedUpdate", c => c.started);
                PhysicsStep(Time.fixedDeltaTime);
                Time.deltaTime = saved;
            }
            Broadcast("Update", c => c.started);
            Resume(false);
            Broadcast("LateUpdate", c => c.started);
            Resume(true);
            Input.EndFrame();
            ProcessLoads();
            inFrame = false;
            Time.frameCount++;
        }

        /// <summary>OnApplicationQuit to every object, then every object destroyed and the saved prefs written.</summary>
        public static void Quit()
        {
            Broadcast("OnApplicationQuit");
            foreach (var go in objects.ToList()) if (go.transform.parent == null) Destroy(go);
            PlayerPrefs.Save();
        }

        /// <summary>Forgets every object, scene, routine, contact, clock and the in-memory prefs.</summary>
        public static void Reset()
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) Destroy(go);
            objects.Clear(); loadedScenes.Clear(); builders.Clear(); pendingLoads.Clear(); routines.Clear(); contacts.Clear(); timers.Clear();
            SceneManager.ClearHandlers();
            Advertisements.Advertisement.ResetService();
            Time.time = Time.unscaledTime = 0; Time.timeScale = 1; Time.frameCount = 0; fixedAccumulator = 0;
            Input.Reset();
            PlayerPrefs.Forget();
            ExceptionCount = 0;
            deferred = null;
            SceneForNewObjects = null;
        }

        /// <summary>The editor's gizmo pass on one object.</summary>
        public static void DrawGizmos(GameObject go)
        {
            foreach (var c in go.components.ToList()) if (c is MonoBehaviour) { Send(c, "OnDrawGizmos"); Send(c, "OnDrawGizmosSelected"); }
        }

        // ---------------------------------------------------------------- coroutines

        class Routine
        {
            public MonoBehaviour owner; public IEnumerator root; public Coroutine handle;
            public readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
            public float wakeTime; public bool endOfFrame; public Coroutine waitFor; public int steppedFrame;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.gameObject.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner, root = routine, handle = new Coroutine() };
            r.stack.Push(routine);
            routines.Add(r);
            Step(r);
            return r.handle;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine, Coroutine handle)
        {
            foreach (var r in routines.ToList())
                if (r.owner == (object)owner && (routine == null && handle == null || r.root == routine || r.handle == handle)) End(r);
        }

        static void End(Routine r) { r.handle.done = true; routines.Remove(r); }

        static void Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                bool more;
                try { more = r.stack.Peek().MoveNext(); }
                catch (Exception e) { LogException(e); End(r); return; }
                if (!routines.Contains(r)) return;
                if (!more) { r.stack.Pop(); continue; }
                var y = r.stack.Peek().Current;
                if (y is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.wakeTime = y is WaitForSeconds w ? Time.time + w.seconds : 0;
                r.endOfFrame = y is WaitForEndOfFrame;
                r.waitFor = y as Coroutine;
                r.steppedFrame = inFrame ? Time.frameCount : -1;
                return;
            }
            End(r);
        }

        static void Resume(bool endOfFrame)
        {
            foreach (var r in routines.ToList())
            {
                if (!routines.Contains(r) || r.endOfFrame != endOfFrame) continue;
                if (r.waitFor != null && !r.waitFor.done) continue;
                if (r.wakeTime > 0 && Time.time < r.wakeTime - 1e-5f) continue;
                if (!endOfFrame && r.wakeTime == 0 && r.waitFor == null && r.steppedFrame == Time.frameCount) continue;
                Step(r);
            }
        }

        // ---------------------------------------------------------------- physics and contacts

        class Contact { public GameObject a, b; public Vector2 normal, point; public bool trigger; }

        static void PhysicsStep(float dt)
        {
            // Bodies move only by their own velocity, gravity and drag; angular velocity is not
            // damped here, while Unity applies angular drag, and no collider shapes are tested.
            foreach (var body in objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null && !b.isKinematic).ToList())
            {
                body.velocity += Physics2D.gravity * body.gravityScale * dt;
                body.velocity *= 1f / (1f + body.drag * dt);
                var tr = body.transform;
                tr.rotation = Quaternion.Euler(0, 0, body.angularVelocity * dt) * tr.rotation;
                tr.position += (Vector3)(body.velocity * dt);
            }
            // Contacts exist only as the host reports them through Touch and Overlap, while Unity
            // finds them from the colliders' shapes.
            foreach (var k in contacts.ToList())
            {
                // A contact with an inactive object or a disabled collider stays but sends
                // nothing, while Unity ends it with exit callbacks by default.
                if (!contacts.Contains(k) || !Reportable(k.a) || !Reportable(k.b)) continue;
                if (k.trigger)
                {
                    SendToObject(k.a, "OnTriggerStay2D", k.b.GetComponent<Collider2D>());
                    SendToObject(k.b, "OnTriggerStay2D", k.a.GetComponent<Collider2D>());
                    continue;
                }
                RemoveInto(k.a, k.normal);
                RemoveInto(k.b, -k.normal);
                SendToObject(k.a, "OnCollisionStay2D", new Collision2D(k.b, k.normal, k.point));
                SendToObject(k.b, "OnCollisionStay2D", new Collision2D(k.a, -k.normal, k.point));
            }
        }

        static void RemoveInto(GameObject go, Vector2 normal)
        {
            var body = go.GetComponent<Rigidbody2D>();
            if (body == null || body.isKinematic) return;
            var into = Vector2.Dot(body.velocity, normal);
            // Only the velocity into the contact is removed, with none of the bounciness or
            // friction that Unity's solver applies: normal (0, 1) and velocity (2, -3) give into =
            // -3 and a velocity of (2, 0).
            if (into < 0) body.velocity -= normal * into;
        }

        static bool Reportable(GameObject go)
        {
            var col = go.GetComponent<Collider2D>();
            return go.activeInHierarchy && (col == null || col.enabled);
        }

        /// <summary>A solid contact begins: normal points from b toward a.</summary>
        public static bool Touch(GameObject a, GameObject b, Vector2 normal)
        {
            if (!Reportable(a) || !Reportable(b)) return false;
            // The contact point is a's position, not a point where the colliders meet as in Unity.
            var k = new Contact { a = a, b = b, normal = normal.normalized, point = a.transform.position };
            // Each call adds a contact, so touching the same pair twice gives two contacts and two
            // enter messages, while Unity reports one contact per collider pair.
            contacts.Add(k);
            SendToObject(a, "OnCollisionEnter2D", new Collision2D(b, k.normal, k.point));
            SendToObject(b, "OnCollisionEnter2D", new Collision2D(a, -k.normal, k.point));
            return true;
        }

        public static bool Overlap(GameObject a, GameObject b)
        {
            if (!Reportable(a) || !Reportable(b)) return false;
            contacts.Add(new Contact { a = a, b = b, trigger = true });
            // The collider passed is the first Collider2D on the other object, while Unity passes
            // the collider that overlapped.
            SendToObject(a, "OnTriggerEnter2D", b.GetComponent<Collider2D>());
            SendToObject(b, "OnTriggerEnter2D", a.GetComponent<Collider2D>());
            return true;
        }

        /// <summary>Ends a contact or overlap between a and b.</summary>
        public static bool Separate(GameObject a, GameObject b, bool trigger)
        {
            var k = contacts.FirstOrDefault(x => x.trigger == trigger && (x.a == a && x.b == b || x.a == b && x.b == a));
            if (k == null) return false;
            contacts.Remove(k);
            if (trigger)
            {
                SendToObject(a, "OnTriggerExit2D", b.GetComponent<Collider2D>());
                SendToObject(b, "OnTriggerExit2D", a.GetComponent<Collider2D>());
            }
            else
            {
                var n = k.a == a ? k.normal : -k.normal;
                SendToObject(a, "OnCollisionExit2D", new Collision2D(b, n, k.point));
                SendToObject(b, "OnCollisionExit2D", new Collision2D(a, -n, k.point));
            }
            return true;
        }
    }
}
