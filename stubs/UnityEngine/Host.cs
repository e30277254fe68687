// Stand-in for the Unity player itself: the host side that no game script sees. It steps the
// frame loop, builds scene objects the way the editor wires them, serves registered prefabs,
// feeds input, loads scenes and resets everything between tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Host
    {
        internal static int s_frame;
        internal static long s_tick;
        internal static double s_time;
        internal static int s_buildingPrefab;
        static int s_suspend;
        static readonly List<GameObject> s_pending = new List<GameObject>();
        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<(MonoBehaviour owner, string method, double at)> s_invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<(Object obj, double at)> s_destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<string, Func<GameObject>> s_prefabFactories = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> s_methods = new Dictionary<(Type, string), MethodInfo>();
        internal static string s_pendingScene;
        internal static AsyncOperation s_pendingOp;
        static GameObject s_dragged;

        /// <summary>Errors and exceptions the game logged, as Unity's console would show them.</summary>
        public static readonly List<string> Errors = new List<string>();

        /// <summary>Addresses the game opened with Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool QuitRequested { get; internal set; }

        // ---- frame loop ----

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            s_frame++;
            s_time += dt;
            Time.deltaTime = dt;
            Time.time = (float)s_time;
            if (s_pendingScene != null)
                SceneManager.LoadNow();
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_live && !mb.m_started)
                {
                    mb.m_started = true;
                    if (Send(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine);
                }
            }
            // Each frame here sends only Start and Update, then runs tweens, invokes and
            // coroutines. Unity's player loop also sends FixedUpdate and LateUpdate, which no
            // behaviour ever receives from this stub.
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.m_live && mb.m_started)
                    Send(mb, "Update");
            DG.Tweening.DOTween.Update(dt);
            foreach (var inv in s_invokes.Where(i => i.at <= s_time + 1e-6).ToList())
            {
                s_invokes.Remove(inv);
                if (inv.owner)
                    Send(inv.owner, inv.method);
            }
            foreach (Coroutine c in s_coroutines.ToArray())
                if (c.ReadyInUpdate())
                    c.Advance();
            long endTick = s_tick;
            foreach (Coroutine c in s_coroutines.ToArray())
                if (!c.m_done && c.m_endOfFrame && c.m_tick < endTick)
                    c.Advance();
            s_coroutines.RemoveAll(c => c.m_done);
            foreach (var d in s_destroyQueue.Where(d => d.at <= s_time + 1e-6).ToList())
            {
                s_destroyQueue.Remove(d);
                DestroyNow(d.obj);
            }
            Input.EndFrame();
        }

        /// <summary>Runs frames for the given game time.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            int frames = (int)Math.Ceiling(seconds / dt - 1e-4);
            for (int i = 0; i < frames; i++)
                Step(dt);
        }

        /// <summary>Runs frames until the condition holds; false when maxSeconds pass first.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float dt = 1f / 60f)
        {
            for (double end = s_time + maxSeconds; s_time < end;)
            {
                if (condition())
                    return true;
                Step(dt);
            }
            return condition();
        }

        /// <summary>Every live component of the type in the scene.</summary>
        public static T[] Find<T>()
        {
            return LiveObjects().SelectMany(o => o.GetComponents<T>()).ToArray();
        }

        /// <summary>Drops every object, tween, prefab, saved preference and setting.</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_objects)
                MarkDestroyed(go);
            s_objects.Clear();
            s_pending.Clear();
            s_suspend = 0;
            s_buildingPrefab = 0;
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroyQueue.Clear();
            s_prefabFactories.Clear();
            s_prefabs.Clear();
            s_pendingScene = null;
            s_pendingOp = null;
            s_dragged = null;
            s_frame = 0;
            s_time = 0;
            Time.time = 0;
            Errors.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            DG.Tweening.DOTween.Clear();
            SceneManager.Reset();
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
            Input.Reset();
            Application.platform = RuntimePlatform.LinuxPlayer;
            Screen.width = 1080;
            Screen.height = 1920;
            AudioListener.volume = 1f;
            AndroidJavaClass.s_statics.Clear();
            Messenger.Reset();
            PluginManager.Reset();
            ModuleManager.Reset();
        }

        // ---- host settings and input ----

        public static void SetPlatform(RuntimePlatform platform)
        {
            Application.platform = platform;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        /// <summary>Sets a static field of a Java class on the device.</summary>
        public static void SetAndroidStatic(string className, string field, object value)
        {
            AndroidJavaClass.s_statics[className + "." + field] = value;
        }

        /// <summary>The key counts as pressed during the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            Input.s_keysDown.Add(key);
        }

        /// <summary>Moves the pointer (screen pixels) and holds or releases its button.</summary>
        public static void SetPointer(Vector2 screenPosition, bool held)
        {
            Input.mousePosition = screenPosition;
            Input.s_mouseHeld = held;
        }

        /// <summary>
        /// Clicks the object as a player taps it: clickable only while active, with its graphic
        /// taking raycasts, and its Button enabled and interactable.
        /// </summary>
        public static bool Click(GameObject go)
        {
            Graphic g = go.GetComponent<Graphic>();
            if (!go.activeInHierarchy || (g != null && (!g.raycastTarget || !g.enabled)))
                return false;
            bool handled = false;
            PointerEventData data = new PointerEventData(null) { position = Input.mousePosition };
            // Unlike Unity's EventSystem, no raycast decides what lies under the pointer, and the
            // click reaches only the handlers on this object. Unity would pass it up to the
            // nearest parent that handles clicks, while here an object with no handler of its own
            // just returns false.
            foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
            {
                if (h is Behaviour b && !b.isActiveAndEnabled)
                    continue;
                h.OnPointerClick(data);
                handled = true;
            }
            return handled;
        }

        /// <summary>Presses the pointer on the object and starts dragging it.</summary>
        public static void BeginDrag(GameObject go, Vector2 screenPosition)
        {
            s_dragged = go;
            SetPointer(screenPosition, true);
            Dispatch<IBeginDragHandler>(go, h => h.OnBeginDrag(Pointer(Vector2.zero)));
        }

        /// <summary>Moves the dragged object's pointer to the position over one frame.</summary>
        public static void DragTo(Vector2 screenPosition)
        {
            Vector2 delta = screenPosition - (Vector2)Input.mousePosition;
            SetPointer(screenPosition, true);
            if (s_dragged != null)
                Dispatch<IDragHandler>(s_dragged, h => h.OnDrag(Pointer(delta)));
            Step();
        }

        public static void EndDrag()
        {
            GameObject go = s_dragged;
            s_dragged = null;
            SetPointer(Input.mousePosition, false);
            if (go != null)
                Dispatch<IEndDragHandler>(go, h => h.OnEndDrag(Pointer(Vector2.zero)));
        }

        static PointerEventData Pointer(Vector2 delta)
        {
            return new PointerEventData(null) { position = Input.mousePosition, delta = delta };
        }

        static void Dispatch<T>(GameObject go, Action<T> call)
        {
            // Drag events, like clicks, go only to the object's own handlers here, whereas Unity's
            // EventSystem sends each one to the nearest object up the hierarchy that handles it.
            // The begin and end events always carry a zero delta.
            if (go == null || !go.activeInHierarchy)
                return;
            foreach (T h in go.GetComponents<T>())
                if (!(h is Behaviour b) || b.isActiveAndEnabled)
                    call(h);
        }

        // ---- building scene objects and prefabs ----

        /// <summary>
        /// Builds an object for a component type as the editor would: every serialized reference
        /// it names that is still empty gets a child named after its field, in turn built the same
        /// way, but for references to a game script that others derive from. setup runs before
        /// Awake, where a scene's own wiring would be.
        /// </summary>
        public static T Build<T>(Action<T> setup = null, string name = null) where T : Component
        {
            s_suspend++;
            T comp;
            try
            {
                GameObject go = new GameObject(name ?? typeof(T).Name);
                comp = go.AddComponent<T>();
                BuildReferences(comp, new HashSet<Type> { typeof(T) });
                setup?.Invoke(comp);
            }
            finally
            {
                Resume();
            }
            return comp;
        }

        static void BuildReferences(Component comp, HashSet<Type> path)
        {
            foreach (FieldInfo f in SerializedFields(comp.GetType()))
            {
                Type type = f.FieldType;
                if (type == typeof(Graphic))
                    type = typeof(Image);
                else if (type == typeof(Collider2D))
                    type = typeof(BoxCollider2D);
                bool isGo = type == typeof(GameObject);
                if ((!isGo && !typeof(Component).IsAssignableFrom(type)) || type.IsAbstract || IsGameBaseClass(type) || path.Contains(type) || (f.GetValue(comp) as Object))
                    continue;
                GameObject child = new GameObject(f.Name);
                child.transform.SetParent(comp.transform, false);
                if (isGo)
                {
                    f.SetValue(comp, child);
                    continue;
                }
                Component made = typeof(Transform).IsAssignableFrom(type) ? child.transform : child.AddComponent(type);
                f.SetValue(comp, made);
                if (made is Transform)
                    continue;
                path.Add(type);
                BuildReferences(made, path);
                path.Remove(type);
            }
        }

        /// <summary>
        /// A game script that others derive from: the editor can't tell which one a reference
        /// to it wants, so it stays empty.
        /// </summary>
        static bool IsGameBaseClass(Type type)
        {
            return type.Assembly != typeof(Host).Assembly && type.Assembly.GetTypes().Any(t => t.IsSubclassOf(type));
        }

        /// <summary>Registers a prefab that Resources.Load serves under the name.</summary>
        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            s_prefabFactories[name] = build;
            s_prefabs.Remove(name);
        }

        internal static GameObject LoadPrefab(string name)
        {
            if (s_prefabs.TryGetValue(name, out GameObject go))
                return go;
            if (!s_prefabFactories.TryGetValue(name, out Func<GameObject> build))
                return null;
            s_buildingPrefab++;
            try
            {
                go = build();
            }
            finally
            {
                s_buildingPrefab--;
            }
            s_prefabs[name] = go;
            return go;
        }

        /// <summary>Copies an object's hierarchy; references inside it point into the copy.</summary>
        internal static Object Clone(Object original)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            // An original that is neither a GameObject nor a Component, such as a
            // ScriptableObject, comes back as the same instance here, whereas Unity's Instantiate
            // returns a new copy of it.
            if (srcRoot == null)
                return original;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            s_suspend++;
            try
            {
                CopyTree(srcRoot.transform, null, map);
                foreach (KeyValuePair<Object, Object> pair in map.ToList())
                {
                    if (pair.Key is Component src)
                    {
                        Component dst = (Component)pair.Value;
                        CopyFields(src, dst, map);
                        if (src is Behaviour b)
                            ((Behaviour)dst).m_enabled = b.m_enabled;
                        if (src is Renderer r)
                            ((Renderer)dst).enabled = r.enabled;
                    }
                }
            }
            finally
            {
                Resume();
            }
            return map[original];
        }

        static void CopyTree(Transform src, Transform parent, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(src.gameObject.name);
            go.tag = src.gameObject.tag;
            go.m_activeSelf = src.gameObject.m_activeSelf;
            map[src.gameObject] = go;
            map[src] = go.transform;
            go.transform.SetParent(parent, false);
            go.transform.localPosition = src.localPosition;
            go.transform.localScale = src.localScale;
            go.transform.localEulerAngles = src.localEulerAngles;
            foreach (Component c in src.gameObject.m_components)
                if (!(c is Transform) && !c.m_destroyed)
                    map[c] = go.AddComponent(c.GetType());
            foreach (Transform child in src.m_children)
                if (!child.m_destroyed)
                    CopyTree(child, go.transform, map);
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                        copy.SetValue(CopyValue(a.GetValue(i), map), i);
                    return copy;
                case IList list when v.GetType().IsGenericType:
                    IList l = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object item in list)
                        l.Add(CopyValue(item, map));
                    return l;
                case Events.UnityEventBase e:
                    return e.Clone(t => t is Object o && map.TryGetValue(o, out Object n) ? n : t);
            }
            Type type = v.GetType();
            if (type.IsClass && type != typeof(string))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(v, copy, map);
                return copy;
            }
            return v;
        }

        /// <summary>The fields Unity's serializer keeps: public or [SerializeField], of serializable types.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !f.IsInitOnly && IsSerializable(f.FieldType))
                        yield return f;
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || typeof(Events.UnityEventBase).IsAssignableFrom(t))
                return true;
            if (t.IsArray)
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType)
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface)
                return false;
            return t.IsSerializable || t.Namespace == "UnityEngine";
        }

        /// <summary>Gives empty serialized fields the values Unity's serializer would.</summary>
        internal static void FillDefaults(object obj, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (f.GetValue(obj) != null)
                    continue;
                Type t = f.FieldType;
                object value = null;
                if (t == typeof(string))
                    value = "";
                else if (t.IsArray)
                    value = Array.CreateInstance(t.GetElementType(), 0);
                else if (t.IsClass && !typeof(Object).IsAssignableFrom(t) && depth < 6 && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                {
                    value = Activator.CreateInstance(t, true);
                    FillDefaults(value, depth + 1);
                }
                if (value != null)
                    f.SetValue(obj, value);
            }
        }

        // ---- object life cycle ----

        internal static void Register(GameObject go)
        {
            if (!go.m_isPrefab)
                s_objects.Add(go);
        }

        internal static List<GameObject> LiveObjects()
        {
            return s_objects.Where(o => !o.m_destroyed).ToList();
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject go in s_objects.ToArray())
                if (!go.m_destroyed && go.activeInHierarchy)
                    foreach (Component c in go.m_components.ToArray())
                        if (c is MonoBehaviour mb && mb.m_live)
                            list.Add(mb);
            return list;
        }

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return go.transform;
            Component c = (Component)Activator.CreateInstance(type, true);
            c.m_gameObject = go;
            FillDefaults(c);
            go.m_components.Add(c);
            RefreshActive(go);
            return c;
        }

        static void Resume()
        {
            if (--s_suspend > 0)
                return;
            foreach (GameObject go in s_pending.ToArray())
                RefreshActive(go);
            s_pending.Clear();
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the object's active state changes.</summary>
        internal static void RefreshActive(GameObject go)
        {
            if (go == null || go.m_isPrefab || go.m_destroyed)
                return;
            if (s_suspend > 0)
            {
                s_pending.Add(go);
                return;
            }
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.m_destroyed)
                    continue;
                if (active && !mb.m_awoken)
                {
                    mb.m_awoken = true;
                    Send(mb, "Awake");
                }
                bool live = active && mb.m_enabled && !mb.m_destroyed;
                if (live && !mb.m_live)
                {
                    mb.m_live = true;
                    Send(mb, "OnEnable");
                }
                else if (!live && mb.m_live)
                {
                    mb.m_live = false;
                    Send(mb, "OnDisable");
                }
                if (!active)
                    mb.StopAllCoroutines();
            }
            foreach (Transform child in go.transform.m_children.ToArray())
                RefreshActive(child.gameObject);
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj != null)
                s_destroyQueue.Add((obj, s_time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.m_children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.m_components.ToArray())
                    if (!(c is Transform))
                        DestroyNow(c);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                go.transform.m_destroyed = true;
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.m_live)
                    {
                        mb.m_live = false;
                        Send(mb, "OnDisable");
                    }
                    mb.StopAllCoroutines();
                    if (mb.m_awoken)
                        Send(mb, "OnDestroy");
                }
                c.m_destroyed = true;
                c.gameObject.m_components.Remove(c);
            }
            else if (!(obj is Component))
            {
                obj.m_destroyed = true;
            }
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_destroyed = true;
            foreach (Component c in go.m_components)
                c.m_destroyed = true;
        }

        /// <summary>Destroys every scene root not kept with DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null && !go.m_dontDestroy)
                    DestroyNow(go);
        }

        /// <summary>Calls the named message on the most derived type that declares it.</summary>
        internal static object Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!s_methods.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_methods[(type, message)] = m;
            }
            if (m == null)
                return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(owner, routine);
            owner.m_coroutines.Add(c);
            s_coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void ScheduleInvoke(MonoBehaviour owner, string method, float delay)
        {
            s_invokes.Add((owner, method, s_time + delay));
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (method == null || i.method == method));
        }
    }
}
