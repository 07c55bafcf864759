// Stand-in for the Unity engine's player loop (Unity is not on this machine): Unity's messages
// found by name, Awake and OnEnable when an object is made or activated, Start on the next frame
// before its first Update, coroutines, Invoke, animation clips, Destroy at the end of the frame,
// scenes, and Instantiate copying a whole tree. The members marked "host" are this stand-in's own:
// only the host program and the tests call them (compose scenes and prefabs, run frames, tap).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// Runs an imitation of Unity's player loop from static lists (behaviours, coroutines, invokes,
    /// clipStates, destroyQueue): Activate, Deactivate, Step and DestroyNow keep these lists, and
    /// Frame walks them in a set order. Host calls such as Boot, Frame, Tap and Quit go through
    /// OnMain, which runs the work synchronously on MainThreadScheduler, so a Frame started there
    /// pumps the continuations that game code queued with ContinueWith before anything else. While
    /// deferring is above zero (scene building, BuildAsset, Clone), new objects get no messages;
    /// Activate sends Awake and OnEnable once the tree is complete.
    /// </summary>
    public static class Engine
    {
        internal class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        // Continuations that game code schedules with ContinueWith run here, on the frame's thread.
        private sealed class MainThreadScheduler : TaskScheduler
        {
            private readonly Queue<Task> queue = new Queue<Task>();
            public int thread = -1;

            protected override void QueueTask(Task task)
            {
                lock (queue)
                    queue.Enqueue(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                return Environment.CurrentManagedThreadId == thread && TryExecuteTask(task);
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                lock (queue)
                    return queue.ToArray();
            }

            public void Pump()
            {
                while (true)
                {
                    Task task;
                    lock (queue)
                    {
                        if (queue.Count == 0)
                            return;
                        task = queue.Dequeue();
                    }
                    TryExecuteTask(task);
                }
            }
        }

        private static readonly MainThreadScheduler scheduler = new MainThreadScheduler();
        internal static TaskScheduler MainThread { get { return scheduler; } }
        private static readonly List<KeyValuePair<string, Action>> sceneBuilders = new List<KeyValuePair<string, Action>>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<GameObject> allObjects = new List<GameObject>();
        internal static readonly List<SceneData> loadedScenes = new List<SceneData>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
        internal static readonly List<ClipState> clipStates = new List<ClipState>();
        private static readonly List<Object> destroyQueue = new List<Object>();
        private static HashSet<KeyCode> keysPressed = new HashSet<KeyCode>(), keysReleased = new HashSet<KeyCode>();
        internal static SceneData activeScene;
        internal static readonly SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1 };
        private static SceneData buildTarget;
        private static int deferring;

        /// <summary>host: the length of a frame, 1/60 s.</summary>
        public const float FrameTime = 1f / 60f;

        /// <summary>host: where printed lines go.</summary>
        public static Action<string> Output = Console.WriteLine;

        /// <summary>host: the folder that Application.persistentDataPath names.</summary>
        public static string DataPath = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data";

        /// <summary>host: errors logged so far (exceptions in game code and Debug.LogError).</summary>
        public static int Errors;

        /// <summary>host: set when the game calls Application.Quit.</summary>
        public static bool QuitRequested;

        internal static void Print(string line)
        {
            Output(line);
        }

        internal static SceneData NewObjectScene
        {
            get { return deferring > 0 ? buildTarget : activeScene; }
        }

        /// <summary>host: a scene the game can load by name; its build index is the order registered.</summary>
        public static void RegisterScene(string name, Action build)
        {
            sceneBuilders.Add(new KeyValuePair<string, Action>(name, build));
        }

        /// <summary>host: an asset that Resources.Load finds at that path.</summary>
        public static void RegisterAsset(string path, Object asset)
        {
            Resources.assets[path] = asset;
        }

        /// <summary>host: builds a prefab, which lives in no scene and gets no messages.</summary>
        public static GameObject BuildAsset(Func<GameObject> build)
        {
            SceneData target = buildTarget;
            buildTarget = null;
            deferring++;
            try
            {
                return build();
            }
            finally
            {
                deferring--;
                buildTarget = target;
            }
        }

        /// <summary>host: loads the first scene alone and makes it active.</summary>
        public static void Boot(string sceneName)
        {
            OnMain(() => LoadScene(sceneName, LoadSceneMode.Single));
        }

        /// <summary>host: runs seconds of game time in frames of 1/60 s.</summary>
        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / FrameTime);
            for (int i = 0; i < frames && !QuitRequested; i++)
                Frame();
        }

        /// <summary>host: how many coroutines a script has running.</summary>
        public static int CoroutinesOf(MonoBehaviour owner)
        {
            return coroutines.FindAll(c => c.owner == owner).Count;
        }

        /// <summary>host: presses a key in one frame and releases it in the next.</summary>
        public static void PressKey(KeyCode key)
        {
            keysPressed.Add(key);
            Frame();
            Frame();
        }

        /// <summary>
        /// host: a tap on an object: pointer down and up, then the click, on a UI object; OnMouseDown,
        /// OnMouseUp and OnMouseUpAsButton on a 3D object with an enabled collider. False when it
        /// takes no taps.
        /// </summary>
        public static bool Tap(GameObject go)
        {
            if (go == null || go.Scene == null || !go.activeInHierarchy)
                return false;
            if (go.transform is RectTransform)
            {
                for (Transform t = go.transform; t != null; t = t.parent)
                {
                    CanvasGroup group = t.GetComponent<CanvasGroup>();
                    if (group != null && (group.alpha <= 0 || !group.interactable))
                        return false;
                }
                EventSystems.PointerEventData data = new EventSystems.PointerEventData(null);
                OnMain(() =>
                {
                    foreach (EventSystems.IPointerDownHandler h in go.GetComponents<EventSystems.IPointerDownHandler>())
                        Guard(() => h.OnPointerDown(data), h.GetType().Name + ".OnPointerDown");
                });
                Frame();
                OnMain(() =>
                {
                    foreach (EventSystems.IPointerUpHandler h in go.GetComponents<EventSystems.IPointerUpHandler>())
                        Guard(() => h.OnPointerUp(data), h.GetType().Name + ".OnPointerUp");
                    UI.Button button = go.GetComponent<UI.Button>();
                    // Button.onClick is invoked here directly, and no IPointerClickHandler is ever
                    // called, whereas in Unity the EventSystem sends OnPointerClick to every
                    // IPointerClickHandler on the object and Button raises onClick from its own
                    // OnPointerClick.
                    if (button != null && button.interactable && button.enabled)
                        Guard(button.onClick.Invoke, "Button.onClick");
                });
                Frame();
                return true;
            }
            Collider collider = go.GetComponent<Collider>();
            if (collider == null || !collider.enabled)
                return false;
            OnMain(() => go.SendMessage("OnMouseDown"));
            Frame();
            OnMain(() =>
            {
                go.SendMessage("OnMouseUp");
                go.SendMessage("OnMouseUpAsButton");
            });
            Frame();
            return true;
        }

        /// <summary>host: the application quits: OnApplicationQuit to every script.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent, and every object stays alive, whereas Unity also
            // tears the scene down on quit and calls OnDisable and OnDestroy on the scripts.
            OnMain(() =>
            {
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (!mb.destroyed)
                        Call(mb, "OnApplicationQuit");
            });
            Print("app quits");
        }

        /// <summary>host: forgets every scene, object and saved value in memory, for a new start.</summary>
        public static void Reset(string dataPath)
        {
            foreach (GameObject go in allObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            allObjects.Clear();
            loadedScenes.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            clipStates.Clear();
            destroyQueue.Clear();
            sceneBuilders.Clear();
            keysPressed.Clear();
            keysReleased.Clear();
            Input.up.Clear();
            Resources.assets.Clear();
            Serialization.ClearPlaceholders();
            activeScene = null;
            Time.time = 0;
            Time.frameCount = 0;
            Errors = 0;
            QuitRequested = false;
            DataPath = dataPath;
            Application.frameRate = -1;
            Firebase.RemoteConfig.FirebaseRemoteConfig.Reset();
            SmartLocalization.LanguageManager.Reset();
        }

        /// <summary>host: one frame: Start, Update, coroutines and Invoke, animation, then Destroy.</summary>
        public static void Frame()
        {
            OnMain(() =>
            {
                scheduler.Pump();
                Time.frameCount++;
                // Time.time always advances by exactly FrameTime, whereas in Unity a frame's
                // length follows real elapsed time.
                Time.time += FrameTime;
                Input.up.Clear();
                Input.up.UnionWith(keysReleased);
                keysReleased = keysPressed;
                keysPressed = new HashSet<KeyCode>();

                foreach (MonoBehaviour mb in behaviours.ToArray())
                {
                    if (mb.started || mb.destroyed || !mb.awoken || !mb.enabled || !mb.owner.activeInHierarchy)
                        continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine)
                        StartCoroutine(mb, routine);
                }
                // Only Start and Update are sent in a frame; unlike Unity, this loop never calls
                // FixedUpdate or LateUpdate.
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.started && !mb.destroyed && mb.enabled && mb.owner.activeInHierarchy)
                        Call(mb, "Update");

                foreach (Coroutine c in coroutines.ToArray())
                {
                    if (c.done || c.waitCoroutine != null)
                        continue;
                    if (c.waitOperation != null ? c.waitOperation.isDone : c.waitTime >= 0 ? Time.time >= c.waitTime : Time.frameCount >= c.waitFrame)
                        Step(c);
                }
                foreach (PendingInvoke invoke in invokes.ToArray())
                {
                    if (Time.time < invoke.time)
                        continue;
                    invokes.Remove(invoke);
                    if (!invoke.owner.destroyed)
                        Call(invoke.owner, invoke.method);
                }

                foreach (ClipState state in clipStates.ToArray())
                {
                    if (!state.playing || state.owner.destroyed)
                        clipStates.Remove(state);
                    else if (state.owner.isActiveAndEnabled)
                        state.Advance(FrameTime);
                }

                foreach (Object o in destroyQueue.ToArray())
                    DestroyNow(o);
                destroyQueue.Clear();
                behaviours.RemoveAll(mb => mb.destroyed);
            });
        }

        private static void OnMain(Action action)
        {
            if (TaskScheduler.Current == scheduler)
            {
                action();
                return;
            }
            scheduler.thread = Environment.CurrentManagedThreadId;
            Task task = new Task(action);
            task.RunSynchronously(scheduler);
            if (task.Exception != null)
                throw task.Exception.InnerException;
        }

        private static void Guard(Action action, string where)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                LogException(e, where);
            }
        }

        private static void LogException(Exception e, string where)
        {
            Errors++;
            string at = e.StackTrace == null ? string.Empty : e.StackTrace.Split('\n')[0].Trim();
            Print("error: " + e.GetType().Name + ": " + e.Message + " (" + where + ") " + at);
        }

        // Unity's messages: the most derived declaration of that name, whatever its visibility.
        private static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found))
                return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            methods[(type, name)] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, string name)
        {
            MethodInfo method = FindMethod(mb.GetType(), name);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException, mb.GetType().Name + "." + name);
                return null;
            }
        }

        internal static void Activate(GameObject go)
        {
            if (deferring > 0 || go.Scene == null || !go.activeInHierarchy)
                return;
            foreach (Transform child in go.transform.children.ToArray())
                Activate(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed || !go.activeInHierarchy)
                    continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    behaviours.Add(mb);
                    Call(mb, "Awake");
                }
                if (mb.enabled && !mb.onEnableCalled && !mb.destroyed && go.activeInHierarchy)
                {
                    mb.onEnableCalled = true;
                    Call(mb, "OnEnable");
                }
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb))
                    continue;
                StopCoroutines(mb, x => true);
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mb) || !mb.awoken || mb.destroyed || !mb.owner.activeInHierarchy)
                return;
            if (mb.enabled && !mb.onEnableCalled)
            {
                mb.onEnableCalled = true;
                Call(mb, "OnEnable");
            }
            else if (!mb.enabled && mb.onEnableCalled)
            {
                mb.onEnableCalled = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void HierarchyChanged(GameObject go, SceneData oldScene, bool wasActive)
        {
            bool inScene = go.Scene != null, active = go.activeInHierarchy;
            if (inScene && active && (!wasActive || oldScene == null))
                Activate(go);
            else if (oldScene != null && wasActive && (!active || !inScene))
                Deactivate(go);
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            foreach (GameObject go in allObjects.ToArray())
            {
                if (go.destroyed || go.Scene == null || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    yield return go;
                foreach (Component c in go.components)
                    if (type.IsInstanceOfType(c) && !c.destroyed)
                        yield return c;
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.owner.activeInHierarchy || owner.owner.Scene == null)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { routine = routine, owner = owner };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner != owner || !which(c))
                    continue;
                c.done = true;
                coroutines.Remove(c);
            }
        }

        // Runs a coroutine to its next yield and notes what it waits for.
        private static void Step(Coroutine c)
        {
            c.waitOperation = null;
            c.waitTime = -1;
            c.waitCoroutine = null;
            while (!c.done)
            {
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    LogException(e, c.owner.GetType().Name + " coroutine");
                    more = false;
                }
                if (c.done)
                    return;
                if (!more)
                {
                    c.done = true;
                    coroutines.Remove(c);
                    foreach (Coroutine waiter in c.waiters.ToArray())
                        if (!waiter.done)
                            Step(waiter);
                    return;
                }
                object current = c.routine.Current;
                if (current is WaitForSeconds wait)
                {
                    c.waitTime = Time.time + wait.seconds;
                    return;
                }
                if (current is IEnumerator nested)
                    current = StartCoroutine(c.owner, nested);
                if (current is Coroutine other)
                {
                    if (other.done)
                        continue;
                    other.waiters.Add(c);
                    c.waitCoroutine = other;
                    return;
                }
                if (current is AsyncOperation operation)
                {
                    if (operation.isDone)
                        continue;
                    c.waitOperation = operation;
                    return;
                }
                // Any other yielded value, null included, resumes on the next frame's coroutine
                // pass; in Unity a yielded WaitForEndOfFrame instead resumes at the end of the
                // same frame.
                c.waitFrame = Time.frameCount + 1;
                return;
            }
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null)
                return;
            if (immediate)
                DestroyNow(obj);
            else if (!destroyQueue.Contains(obj))
                destroyQueue.Add(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                foreach (Component c in go.components.ToArray())
                    DestroyComponent(c);
                go.destroyed = true;
                if (go.transform.parentValue != null)
                    go.transform.parentValue.children.Remove(go.transform);
                allObjects.Remove(go);
            }
            else if (obj is Component component)
            {
                DestroyComponent(component);
                component.owner.components.Remove(component);
            }
            else
                obj.destroyed = true;
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, x => true);
                if (mb.onEnableCalled)
                {
                    mb.onEnableCalled = false;
                    Call(mb, "OnDisable");
                }
                if (mb.awoken)
                    Call(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static void LoadScene(string name, LoadSceneMode mode)
        {
            int index = sceneBuilders.FindIndex(s => s.Key == name);
            if (index < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (SceneData loaded in loadedScenes.ToArray())
                    UnloadScene(loaded);
            SceneData scene = new SceneData { name = name, buildIndex = index };
            loadedScenes.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null)
                activeScene = scene;
            SceneData target = buildTarget;
            buildTarget = scene;
            deferring++;
            try
            {
                sceneBuilders[index].Value();
            }
            finally
            {
                deferring--;
                buildTarget = target;
            }
            Print("scene loaded: " + name);
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
                Activate(root);
        }

        internal static void UnloadScene(SceneData scene)
        {
            foreach (GameObject root in new Scene(scene).GetRootGameObjects())
                DestroyNow(root);
            loadedScenes.Remove(scene);
            if (activeScene == scene)
                activeScene = loadedScenes.Count > 0 ? loadedScenes[0] : null;
            Print("scene unloaded: " + scene.name);
        }

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original is ScriptableObject asset)
            {
                ScriptableObject copy = ScriptableObject.CreateInstance(asset.GetType());
                Serialization.CopyFields(asset, copy, new Dictionary<Object, Object>());
                copy.name = asset.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            SceneData target = buildTarget;
            SceneData scene = parent != null ? parent.gameObject.Scene : NewObjectScene;
            deferring++;
            GameObject root;
            try
            {
                buildTarget = scene;
                root = CloneTree(source, map);
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component c && !(c is Transform))
                        Serialization.CopyFields(c, pair.Value, map);
                root.name = source.name + "(Clone)";
                Transform t = root.transform;
                if (parent != null)
                {
                    t.parentValue = parent;
                    parent.children.Add(t);
                    if (worldSpace)
                    {
                        t.position = position ?? source.transform.position;
                        t.rotation = rotation ?? source.transform.rotation;
                    }
                }
                else
                {
                    if (position.HasValue)
                        t.position = position.Value;
                    if (rotation.HasValue)
                        t.rotation = rotation.Value;
                }
            }
            finally
            {
                deferring--;
                buildTarget = target;
            }
            Activate(root);
            return original is GameObject ? root : map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            bool rect = source.transform is RectTransform;
            GameObject go = new GameObject(source.name, rect ? new[] { typeof(RectTransform) } : null)
            {
                activeSelfValue = source.activeSelfValue, tag = source.tag, layer = source.layer, isStatic = source.isStatic
            };
            map[source] = go;
            map[source.transform] = go.transform;
            Transform from = source.transform, to = go.transform;
            to.localPositionValue = from.localPositionValue;
            to.localRotationValue = from.localRotationValue;
            to.localScaleValue = from.localScaleValue;
            to.eulerHint = from.eulerHint;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.owner = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in from.children)
            {
                GameObject childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentValue = to;
                to.children.Add(childCopy.transform);
            }
            return go;
        }
    }
}
