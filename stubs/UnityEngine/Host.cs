// Stand-in for the Unity engine: the player loop. The host (the example or a test) resets the world, runs frames
// (Start, Update, coroutines, end-of-frame destroys and scene loads) and feeds one finger as touches and pointer events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static PointerEventData pointer;

        // Exceptions thrown by scripts: logged and kept, as Unity logs them and goes on.
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested => Application.quitRequested;

        public static void Reset()
        {
            foreach (GameObject go in roots.ToArray()) DestroyNow(go);
            roots.Clear(); coroutines.Clear(); pendingDestroy.Clear(); Errors.Clear();
            pointer = null;
            Time.time = Time.unscaledTime = 0f; Time.frameCount = 0; Time.timeScale = 1f;
            SceneManager.Reset(); Input.Reset(); PlayerPrefs.DeleteAll(); StandInServices.Reset();
            Application.quitRequested = false;
        }

        public static void RunSeconds(float seconds) => RunFrames(Mathf.RoundToInt(seconds / Time.FrameStep));
        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !Application.quitRequested; i++) Frame();
        }

        /// <summary>
        /// Only Start, Update and coroutines run each frame; unlike Unity's player loop, no
        /// FixedUpdate or LateUpdate message is sent.
        /// </summary>
        public static void Frame()
        {
            Time.frameCount++;
            Time.time += Time.deltaTime;
            Time.unscaledTime += Time.FrameStep;
            Input.NextFrame();
            MonoBehaviour[] live = Behaviours().ToArray();
            foreach (MonoBehaviour mb in live)
                if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in live)
                if (mb.started && Live(mb)) Call(mb, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !c.Ready) continue;
                c.waitingFor = null; c.resumeAtTime = -1f; c.resumeAfterFrame = -1;
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var pending in pendingDestroy.ToArray())
                if (pending.Value <= Time.time + 0.0001f) { pendingDestroy.Remove(pending); DestroyNow(pending.Key); }
            if (SceneManager.pendingLoad >= 0) SceneManager.FinishLoad();
        }

        // One finger: a touch and pointer-down, moves that drag, a release.
        public static void Touch(Vector2 position)
        {
            Input.Press(position);
            pointer = new PointerEventData { position = position, pressPosition = position };
            Send<IPointerDownHandler>(h => h.OnPointerDown(pointer));
        }

        public static void Move(Vector2 position)
        {
            if (pointer == null) return;
            Input.MoveTo(position);
            pointer.delta = position - pointer.position;
            pointer.position = position;
            // Unlike Unity's event system, any move starts a drag at once, with no drag threshold
            // and no IInitializePotentialDragHandler call.
            if (!pointer.dragging)
            {
                pointer.dragging = true;
                Send<IBeginDragHandler>(h => h.OnBeginDrag(pointer));
            }
            Send<IDragHandler>(h => h.OnDrag(pointer));
        }

        public static void Release()
        {
            if (pointer == null) return;
            Input.Lift();
            // No IPointerClickHandler or IDropHandler is called on release, though Unity's event
            // system sends those.
            Send<IPointerUpHandler>(h => h.OnPointerUp(pointer));
            if (pointer.dragging) Send<IEndDragHandler>(h => h.OnEndDrag(pointer));
            pointer = null;
        }

        /// <summary>
        /// Every active, enabled MonoBehaviour that implements the handler gets the event, not only
        /// the object that Unity's event system would find under the pointer by raycast.
        /// </summary>
        static void Send<T>(Action<T> send)
        {
            foreach (T handler in Behaviours().OfType<T>().ToArray())
                Guard(() => send(handler));
        }

        // ---- the world ----
        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) => roots.Remove(go);
        internal static List<Transform> RootTransforms() => roots.Select(r => r.transform).ToList();
        internal static void ReorderRoots(List<Transform> order) { roots.Clear(); roots.AddRange(order.Select(t => t.gameObject)); }
        public static IEnumerable<GameObject> AllObjects()
        {
            var stack = new Stack<Transform>(roots.Select(r => r.transform).Reverse());
            while (stack.Count > 0)
            {
                Transform t = stack.Pop();
                yield return t.gameObject;
                for (int i = t.children.Count - 1; i >= 0; i--) stack.Push(t.children[i]);
            }
        }
        static IEnumerable<MonoBehaviour> Behaviours() =>
            AllObjects().ToList().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<MonoBehaviour>().Where(m => m.enabled).ToList());
        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        // ---- life cycle ----
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
                if (go.activeInHierarchy) Activate(c);
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed || !mb.gameObject.activeInHierarchy) return;
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.onEnableCalled && mb.gameObject.activeInHierarchy) { mb.onEnableCalled = true; Call(mb, "OnEnable"); }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Disable(mb);
                StopCoroutines(c => c.owner == mb);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnableCalled) return;
            mb.onEnableCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                MarkDestroyed(go);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                else roots.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Disable(mb);
                    StopCoroutines(co => co.owner == mb);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) MarkDestroyed(child.gameObject);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
            }
            StopCoroutines(co => co.owner != null && co.owner.gameObject == go);
            go.destroyed = true;
        }

        internal static void DestroySceneObjects()
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.dontDestroyOnLoad) DestroyNow(go);
            pendingDestroy.RemoveAll(p => p.Key.destroyed);
        }

        // ---- script messages ----
        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().All(p => p.IsOptional) && !m.IsGenericMethod)
                    ?? t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1 && !m.IsGenericMethod);
            return methods[(type, name)] = found;
        }

        static void Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message);
            if (m == null || m.GetParameters().Length > 0 && !m.GetParameters()[0].IsOptional) return;
            Guard(() =>
            {
                object result = m.Invoke(mb, m.GetParameters().Select(p => p.DefaultValue).ToArray());
                if (result is IEnumerator routine) mb.StartCoroutine(routine);
            });
        }

        static bool Guard(Action action)
        {
            try { action(); return true; }
            catch (Exception e)
            {
                Exception inner = e is TargetInvocationException tie && tie.InnerException != null ? tie.InnerException : e;
                Errors.Add(inner);
                Console.WriteLine(inner.GetType().Name + ": " + inner.Message + "\n" + inner.StackTrace);
                return false;
            }
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in coroutines)
                if (match(c)) c.done = true;
        }

        // Runs a coroutine to its next wait: null (next frame), WaitForSeconds (scaled time), a Coroutine, a nested IEnumerator.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator e = c.stack.Peek();
                bool more = false;
                if (!Guard(() => more = e.MoveNext())) c.done = true;
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; return; }
                    continue;
                }
                switch (e.Current)
                {
                    case WaitForSeconds w: c.resumeAtTime = Time.time + w.seconds; return;
                    case Coroutine other when other.done: continue;
                    case Coroutine other: c.waitingFor = other; return;
                    case IEnumerator nested: c.stack.Push(nested); continue;
                    default: c.resumeAfterFrame = Time.frameCount; return;
                }
            }
        }
    }
}
