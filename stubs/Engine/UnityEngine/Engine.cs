// Stand-in for the Unity player loop: it owns the live objects, builds the registered scenes,
// dispatches the lifecycle messages by reflection (private ones too, most-derived only), steps
// the coroutines and animators once a frame and destroys objects at the end of the frame. The
// host runs it in real time; tests step it with simulated time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<Object> s_PendingDestroy = new List<Object>();
        private static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly List<Action> s_Scheduled = new List<Action>();
        private static string s_SceneToLoad;
        private static AsyncOperation s_SceneOperation;
        private static int s_Order;
        private static int s_Loading;
        private static int s_BuildingAsset;

        /// <summary>Exceptions thrown by the scripts' messages and coroutines, as the Unity console would show them.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>URLs given to Application.OpenURL.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static bool SimulatedTime { get; private set; }
        public static bool QuitRequested { get; internal set; }
        public static int FrameCount { get; private set; }
        public static string ActiveScene { get; private set; }

        /// <summary>Whether the device has a network: by default, whether SAMPLER_SERVER is set.</summary>
        public static bool NetworkReachable { get; set; } = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SAMPLER_SERVER"));

        internal static bool BuildingAsset => s_BuildingAsset > 0;

        static Engine()
        {
            // Unity's runtime has the legacy code pages (zip archives name their entries in IBM437).
            System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
        }

        public static IEnumerable<GameObject> Objects => s_Objects.Where(o => !o.m_Destroyed && !o.m_IsAsset);

        /// <summary>Destroys every object and forgets the registered scenes; the clock starts again at zero.</summary>
        public static void Reset(bool simulatedTime)
        {
            foreach (GameObject go in s_Objects.ToList())
            {
                if (go.transform.m_Parent == null) DestroyNow(go);
            }

            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Scheduled.Clear();
            s_Scenes.Clear();
            s_SceneToLoad = null;
            Errors.Clear();
            OpenedUrls.Clear();
            QuitRequested = false;
            FrameCount = 0;
            ActiveScene = null;
            SimulatedTime = simulatedTime;
            NetworkReachable = !string.IsNullOrEmpty(Environment.GetEnvironmentVariable("SAMPLER_SERVER"));
            Time.Reset();
            Input.Reset();
        }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes[name] = build;
        }

        /// <summary>Builds an asset (a prefab): its objects belong to no scene and get no messages.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            s_BuildingAsset++;
            try
            {
                return build();
            }
            finally
            {
                s_BuildingAsset--;
            }
        }

        /// <summary>Unloads the current scene, but the objects kept with DontDestroyOnLoad, and builds the named one.</summary>
        public static void LoadScene(string name)
        {
            if (!s_Scenes.TryGetValue(name, out Action build))
            {
                throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }

            // The old scene is torn down and the new one built within this call, while Unity's
            // SceneManager.LoadScene completes the load in the next frame.
            foreach (GameObject go in Objects.Where(o => o.transform.m_Parent == null && !o.m_DontDestroyOnLoad).ToList())
            {
                DestroyNow(go);
            }

            ActiveScene = name;
            int first = s_Order;
            s_Loading++;
            try
            {
                build();
            }
            finally
            {
                s_Loading--;
            }

            foreach (MonoBehaviour behaviour in s_Behaviours.Where(b => b.m_Order > first).ToList())
            {
                AwakeAndEnable(behaviour);
            }
        }

        internal static AsyncOperation LoadSceneAsync(string name)
        {
            s_SceneToLoad = name;
            s_SceneOperation = new AsyncOperation();
            return s_SceneOperation;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step(float deltaTime)
        {
            Time.Advance(deltaTime);
            FrameCount++;
            List<Action> scheduled = s_Scheduled.ToList();
            s_Scheduled.Clear();
            // A scene asked for through LoadSceneAsync is built in full at the start of the next
            // frame, and its operation reports done from then on; Unity loads it in the
            // background, possibly across several frames.
            if (s_SceneToLoad != null)
            {
                string scene = s_SceneToLoad;
                s_SceneToLoad = null;
                LoadScene(scene);
                s_SceneOperation.isDone = true;
            }

            foreach (Action action in scheduled)
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }

            Input.BeginFrame();
            foreach (MonoBehaviour behaviour in s_Behaviours.ToList())
            {
                if (!behaviour.m_Started && behaviour.m_Awoken && behaviour.isActiveAndEnabled)
                {
                    behaviour.m_Started = true;
                    Send(behaviour, "Start");
                }
            }

            SendToStarted("Update");
            ResumeCoroutines(false);
            foreach (GameObject go in s_Objects.ToList())
            {
                foreach (Animator animator in go.GetComponents<Animator>())
                {
                    if (animator.isActiveAndEnabled) animator.Tick(deltaTime);
                }
            }

            SendToStarted("LateUpdate");
            ResumeCoroutines(true);
            // Objects given to Destroy during the frame stay alive through LateUpdate and the
            // WaitForEndOfFrame coroutines here, while Unity destroys them before rendering, which
            // comes ahead of WaitForEndOfFrame.
            FlushDestroy();
            Input.EndFrame();
        }

        /// <summary>Runs frames of the given length until the given time has passed (simulated time).</summary>
        public static void Run(float seconds, float frame = 1f / 60f)
        {
            float end = Time.time + seconds - frame / 2;
            do
            {
                Step(frame);
            } while (Time.time < end);
        }

        /// <summary>
        /// Finds a live GameObject by the names of its path from a root, joined by '/'; among
        /// objects of the same name, "Name[i]" is the i-th (from 0).
        /// </summary>
        public static GameObject Find(string path)
        {
            IEnumerable<Transform> candidates = Objects.Where(o => o.transform.m_Parent == null).Select(o => o.transform);
            Transform found = null;
            foreach (string part in path.Split('/'))
            {
                string name = part;
                int index = 0;
                int bracket = part.LastIndexOf('[');
                if (bracket > 0 && part.EndsWith("]") && int.TryParse(part.Substring(bracket + 1, part.Length - bracket - 2), out index))
                {
                    name = part.Substring(0, bracket);
                }

                found = candidates.Where(t => t.gameObject.name == name).Skip(index).FirstOrDefault();
                if (found == null) return null;
                candidates = found.m_Children;
            }

            return found?.gameObject;
        }

        public static string PathOf(GameObject go)
        {
            Transform parent = go.transform.m_Parent;
            List<Transform> siblings = parent == null ? Objects.Where(o => o.transform.m_Parent == null).Select(o => o.transform).ToList() : parent.m_Children;
            List<Transform> namesakes = siblings.Where(t => t.gameObject.name == go.name).ToList();
            string name = namesakes.Count > 1 ? go.name + "[" + namesakes.IndexOf(go.transform) + "]" : go.name;
            return parent == null ? name : PathOf(parent.gameObject) + "/" + name;
        }

        /// <summary>Runs an action at the start of the next frame, as a stand-in service answers later.</summary>
        internal static void Schedule(Action action)
        {
            s_Scheduled.Add(action);
        }

        internal static IDisposable SuspendMessages()
        {
            s_Loading++;
            return new MessagesResumer();
        }

        private sealed class MessagesResumer : IDisposable
        {
            public void Dispose()
            {
                s_Loading--;
            }
        }

        internal static int Register(GameObject go)
        {
            s_Objects.Add(go);
            return ++s_Order;
        }

        internal static int NextOrder()
        {
            return ++s_Order;
        }

        internal static void Registered(Component component)
        {
            if (component is MonoBehaviour behaviour) s_Behaviours.Add(behaviour);
        }

        internal static object Construct(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static void ComponentAdded(Component component)
        {
            if (component is MonoBehaviour behaviour && s_Loading == 0) AwakeAndEnable(behaviour);
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (s_Loading > 0) return;
            if (active) Activate(go);
            else Deactivate(go);
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour mono) || s_Loading > 0 || !mono.m_Awoken) return;
            if (mono.enabled) AwakeAndEnable(mono);
            else if (mono.m_OnEnableCalled)
            {
                mono.m_OnEnableCalled = false;
                Send(mono, "OnDisable");
            }
        }

        private static void Activate(GameObject go)
        {
            foreach (Component component in go.m_Components.ToList())
            {
                if (!go.activeInHierarchy) return;
                if (component is MonoBehaviour behaviour) AwakeAndEnable(behaviour);
            }

            foreach (Transform child in go.transform.m_Children.ToList())
            {
                if (child.gameObject.activeInHierarchy) Activate(child.gameObject);
            }
        }

        private static void Deactivate(GameObject go)
        {
            foreach (Component component in go.m_Components.ToList())
            {
                if (!(component is MonoBehaviour behaviour)) continue;
                StopCoroutines(behaviour);
                if (behaviour.m_OnEnableCalled)
                {
                    behaviour.m_OnEnableCalled = false;
                    Send(behaviour, "OnDisable");
                }
            }

            foreach (Transform child in go.transform.m_Children.ToList()) Deactivate(child.gameObject);
        }

        private static void AwakeAndEnable(MonoBehaviour behaviour)
        {
            if (behaviour.m_Destroyed || !behaviour.gameObject.activeInHierarchy) return;
            if (!behaviour.m_Awoken)
            {
                behaviour.m_Awoken = true;
                Send(behaviour, "Awake");
            }

            if (behaviour.enabled && !behaviour.m_OnEnableCalled && !behaviour.m_Destroyed && behaviour.gameObject.activeInHierarchy)
            {
                behaviour.m_OnEnableCalled = true;
                Send(behaviour, "OnEnable");
            }
        }

        private static void SendToStarted(string message)
        {
            foreach (MonoBehaviour behaviour in s_Behaviours.ToList())
            {
                if (behaviour.m_Started && behaviour.isActiveAndEnabled) Send(behaviour, message);
            }
        }

        /// <summary>Calls a message method by name on the most-derived type that declares it, whatever its access.</summary>
        public static bool Send(MonoBehaviour behaviour, string message)
        {
            MethodInfo method = FindMessage(behaviour.GetType(), message);
            if (method == null) return false;
            try
            {
                // The return value is dropped, so the body of a message declared as IEnumerator,
                // such as an IEnumerator Start, never runs here, while Unity starts such a message
                // as a coroutine.
                method.Invoke(behaviour, null);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }

            return true;
        }

        /// <summary>Sends a message to every MonoBehaviour of a GameObject, as animation events and SendMessage do.</summary>
        public static void SendMessage(GameObject go, string message)
        {
            bool received = false;
            foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
            {
                received |= Send(behaviour, message);
            }

            // Unity logs this case as "SendMessage <name> has no receiver!"; the text here
            // differs.
            if (!received) Debug.LogError("'" + go.name + "' has no receiver for " + message);
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            if (s_Messages.TryGetValue((type, message), out MethodInfo cached)) return cached;
            MethodInfo found = null;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }

            s_Messages[(type, message)] = found;
            return found;
        }

        internal static void Report(Exception exception)
        {
            Errors.Add(exception);
            Debug.LogException(exception);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!s_PendingDestroy.Contains(obj)) s_PendingDestroy.Add(obj);
        }

        private static void FlushDestroy()
        {
            while (s_PendingDestroy.Count > 0)
            {
                Object obj = s_PendingDestroy[0];
                s_PendingDestroy.RemoveAt(0);
                DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    break;
                // Destroying a Transform destroys its whole GameObject here, while Unity refuses
                // to destroy a Transform and logs an error that asks for the GameObject to be
                // destroyed instead.
                case Transform _:
                    DestroyNow(((Component) obj).gameObject);
                    break;
                case Component component:
                    DestroyComponent(component);
                    component.gameObject.m_Components.Remove(component);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            foreach (Component component in go.m_Components.ToList()) DestroyComponent(component);
            foreach (Transform child in go.transform.m_Children.ToList()) DestroyGameObject(child.gameObject);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        private static void DestroyComponent(Component component)
        {
            if (component.m_Destroyed) return;
            if (component is MonoBehaviour behaviour)
            {
                StopCoroutines(behaviour);
                if (behaviour.m_OnEnableCalled)
                {
                    behaviour.m_OnEnableCalled = false;
                    Send(behaviour, "OnDisable");
                }

                if (behaviour.m_Awoken) Send(behaviour, "OnDestroy");
                s_Behaviours.Remove(behaviour);
            }

            component.m_Destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("Coroutine couldn't be started: the routine is null");
                return null;
            }

            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }

            var coroutine = new Coroutine(owner, routine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return;
            foreach (Coroutine coroutine in s_Coroutines.Where(c => c.m_Owner == owner && c.m_Routine == routine))
            {
                coroutine.Stop();
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in s_Coroutines.Where(c => ReferenceEquals(c.m_Owner, owner))) coroutine.Stop();
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine coroutine in s_Coroutines.ToList())
            {
                if (coroutine.m_Done) continue;
                bool ready;
                switch (coroutine.m_Wait)
                {
                    case WaitForSeconds wait:
                        ready = !endOfFrame && Time.time >= coroutine.m_ResumeAt;
                        break;
                    case WaitForEndOfFrame _:
                        ready = endOfFrame && (FrameCount > coroutine.m_WaitFrame || !coroutine.m_WaitedInEndOfFrame);
                        break;
                    case AsyncOperation operation:
                        ready = !endOfFrame && operation.isDone;
                        break;
                    case Coroutine other:
                        ready = !endOfFrame && other.m_Done;
                        break;
                    default:
                        ready = !endOfFrame && FrameCount > coroutine.m_WaitFrame;
                        break;
                }

                if (ready)
                {
                    s_InEndOfFrame = endOfFrame;
                    Advance(coroutine);
                    s_InEndOfFrame = false;
                }
            }

            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        private static bool s_InEndOfFrame;

        private static void Advance(Coroutine coroutine)
        {
            while (!coroutine.m_Done)
            {
                if (coroutine.m_Stack.Count == 0)
                {
                    coroutine.m_Done = true;
                    return;
                }

                IEnumerator top = coroutine.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    coroutine.m_Done = true;
                    Report(e);
                    return;
                }

                if (coroutine.m_Done) return;
                if (!moved)
                {
                    coroutine.m_Stack.Pop();
                    continue;
                }

                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    coroutine.m_Stack.Push(nested);
                    continue;
                }

                coroutine.m_Wait = yielded;
                coroutine.m_WaitFrame = FrameCount;
                coroutine.m_WaitedInEndOfFrame = s_InEndOfFrame;
                if (yielded is WaitForSeconds seconds) coroutine.m_ResumeAt = Time.time + seconds.m_Seconds;
                return;
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_WaitFrame;
        internal bool m_WaitedInEndOfFrame;
        internal float m_ResumeAt;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_Predicate = predicate;
        }

        public override bool keepWaiting => !m_Predicate();
    }

    /// <summary>
    /// Only isDone is kept; Unity's AsyncOperation also has progress, priority,
    /// allowSceneActivation and a completed event.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
