// Stand-in for the Unity player loop: not Unity. It runs the scripts' messages and coroutines frame by
// frame, loads scenes built in code, and is the small host API the example and tests drive.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Player
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static int frame;
        internal static string pendingLevel;

        static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _awakeQueue = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static int _holdAwake;

        #region host

        public static void Register(string scene, Action builder) { _scenes[scene] = builder; }

        /// <summary>Starts the program afresh: every object goes, the screen and saved prefs are read anew.</summary>
        public static void Start(string scene)
        {
            foreach (GameObject go in objects.ToArray()) DestroyNow(go);
            destroyQueue.Clear();
            _coroutines.Clear();
            _startQueue.Clear();
            pendingLevel = null;
            Screen.Reset();
            PlayerPrefs.Forget();
            LoadScene(scene);
        }

        /// <summary>The live objects, in creation order.</summary>
        public static GameObject[] Objects { get { return objects.ToArray(); } }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.step);
            for (int i = 0; i < frames; i++) Step();
        }

        public static void Press(float x, float y)
        {
            Input.Set(new Vector3(x, y, 0), down: true, held: true, up: false);
            Step();
        }

        public static void Move(float x, float y)
        {
            Input.Set(new Vector3(x, y, 0), down: false, held: true, up: false);
            Step();
        }

        public static void Release(float x, float y)
        {
            Input.Set(new Vector3(x, y, 0), down: false, held: false, up: true);
            Step();
            Input.Set(Input.mousePosition, down: false, held: false, up: false);
        }

        public static void ReleaseKey(KeyCode key)
        {
            Input.keyUp = key;
            Step();
            Input.keyUp = KeyCode.None;
        }

        public static void Turn(ScreenOrientation device) { Screen.Turn(device); }

        /// <summary>One frame: Starts, FixedUpdate, OnMouseUp, Update, coroutines, end of frame, destroys, a scene load.</summary>
        public static void Step()
        {
            frame++;
            foreach (MonoBehaviour b in _startQueue.ToArray())
            {
                if (b.destroyed) { _startQueue.Remove(b); continue; }
                if (!b.enabled || !b.gameObject.activeInHierarchy) continue;
                _startQueue.Remove(b);
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate runs exactly once per frame here, before OnMouseUp and Update; Unity
            // runs it zero or more times a frame on its own fixed timestep.
            Broadcast("FixedUpdate");
            // Unity finds colliders by raycasting from the camera and sends OnMouseUp to the
            // collider the press began on. This stub instead sends it to the topmost collider
            // under the pointer at release, ordered by z and then sortingOrder.
            if (Input.GetMouseButtonUp(0)) SendMouseUp();
            Broadcast("Update");
            foreach (Coroutine c in _coroutines.ToArray())
                if (!c.done && !c.endOfFrame && frame > c.afterFrame && Time.time >= c.untilTime - 1e-4f) Resume(c);
            foreach (Coroutine c in _coroutines.ToArray())
                if (!c.done && c.endOfFrame) { c.endOfFrame = false; Resume(c); }
            _coroutines.RemoveAll(c => c.done);
            while (destroyQueue.Count > 0)
            {
                Object[] batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
            if (pendingLevel != null) LoadScene(pendingLevel);
        }

        #endregion

        #region lifecycle

        static void LoadScene(string scene)
        {
            pendingLevel = null;
            foreach (GameObject go in objects.ToArray())
                if (!go.keep && go.transform.parent == null) DestroyNow(go);
            Application.loadedLevelName = scene;
            HoldAwake();
            try { _scenes[scene](); }
            finally { ReleaseAwake(); }
        }

        internal static void HoldAwake() { _holdAwake++; }

        /// <summary>Runs the Awakes held back, in creation order.</summary>
        internal static void ReleaseAwake()
        {
            if (--_holdAwake > 0) return;
            MonoBehaviour[] queued = _awakeQueue.ToArray();
            _awakeQueue.Clear();
            foreach (MonoBehaviour b in queued) DoAwake(b);
        }

        internal static void Added(MonoBehaviour b)
        {
            _behaviours.Add(b);
            RequestAwake(b);
        }

        static void RequestAwake(MonoBehaviour b)
        {
            if (_holdAwake > 0) _awakeQueue.Add(b);
            else DoAwake(b);
        }

        internal static void Awaken(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour) RequestAwake((MonoBehaviour)c);
            for (int i = 0; i < go.transform.childCount; i++)
                if (go.transform.GetChild(i).gameObject.activeSelf) Awaken(go.transform.GetChild(i).gameObject);
        }

        static void DoAwake(MonoBehaviour b)
        {
            if (b.awoken || b.destroyed || !b.gameObject.activeInHierarchy) return;
            b.awoken = true;
            _startQueue.Add(b);
            Send(b, "Awake");
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            GameObject go = o as GameObject;
            if (go == null && o is Transform) go = ((Transform)o).gameObject;
            if (go == null)
            {
                DestroyComponent((Component)o);
                return;
            }
            foreach (Component c in go.components.ToArray()) DestroyComponent(c);
            while (go.transform.childCount > 0) DestroyNow(go.transform.GetChild(0).gameObject);
            go.destroyed = true;
            go.transform.SetParentLocal(null);
            objects.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            MonoBehaviour b = c as MonoBehaviour;
            if (b != null && b.awoken) Send(b, "OnDestroy");
            c.destroyed = true;
            if (b != null) _behaviours.Remove(b);
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in _behaviours.ToArray())
                if (!b.destroyed && b.started && b.enabled && b.gameObject.activeInHierarchy) Send(b, message);
        }

        /// <summary>Calls the named message, private or declared in a base class too; an exception is printed.</summary>
        internal static bool Send(MonoBehaviour b, string message)
        {
            Type type = b.GetType();
            if (!_methods.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                _methods[(type, message)] = method;
            }
            if (method == null) return false;
            try
            {
                object result = method.Invoke(b, null);
                if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e)
            {
                // An exception thrown by a message is written to standard error, where Unity would
                // log it to its own console.
                Report(e.InnerException);
            }
            return true;
        }

        internal static void Report(Exception e) { Console.Error.WriteLine(e); }

        /// <summary>OnMouseUp goes to the topmost enabled box collider under the pointer.</summary>
        static void SendMouseUp()
        {
            Camera camera = Camera.main;
            if (camera == null) return;
            Vector3 point = camera.ScreenToWorldPoint(Input.mousePosition);
            Component hit = null;
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                {
                    bool inside = (c is Collider && ((Collider)c).enabled && ((Collider)c).Contains(point)) ||
                                  (c is Collider2D && ((Collider2D)c).OverlapPoint(point));
                    if (inside && (hit == null || IsAbove(c, hit))) hit = c;
                }
            }
            if (hit != null) hit.gameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
        }

        static bool IsAbove(Component a, Component b)
        {
            if (a.transform.position.z != b.transform.position.z) return a.transform.position.z < b.transform.position.z;
            Renderer ra = a.GetComponent<Renderer>(), rb = b.GetComponent<Renderer>();
            return (ra == null ? int.MinValue : ra.sortingOrder) > (rb == null ? int.MinValue : rb.sortingOrder);
        }

        #endregion

        #region coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            _coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutine(IEnumerator routine)
        {
            // Any coroutine running this enumerator is stopped whatever its owner, whereas Unity's
            // MonoBehaviour.StopCoroutine stops only that behaviour's coroutines.
            foreach (Coroutine c in _coroutines)
                if (c.routine == routine) c.done = true;
        }

        static void Resume(Coroutine c)
        {
            if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
            else Advance(c);
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { c.done = true; return; }
            object wait = c.routine.Current;
            c.afterFrame = frame;
            c.untilTime = wait is WaitForSeconds ? Time.time + ((WaitForSeconds)wait).seconds : 0f;
            c.endOfFrame = wait is WaitForEndOfFrame;
        }

        #endregion
    }
}
