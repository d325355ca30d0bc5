// Stand-in for Unity UI (UnityEngine.UI, .EventSystems, .Events): graphics, texts, buttons and
// layout components keep their state (a graphic's CrossFadeAlpha runs over its duration);
// UnityEvent calls the listeners a scene binds (persistent: a target and a method name, as the
// inspector stores them) and those the code adds; the EventSystem delivers the pointer events of
// the host's console or a test to the touched object, unless a full-screen graphic drawn above it
// takes the touch, as Unity's raycast would.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [Serializable]
        private class PersistentCall
        {
            public Object Target;
            public string Method;
        }

        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            m_Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            m_Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            m_Listeners.Clear();
        }

        /// <summary>Binds a method of a scene object by name, as the inspector does.</summary>
        public void AddPersistentListener(Object target, string methodName)
        {
            m_PersistentCalls.Add(new PersistentCall {Target = target, Method = methodName});
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToList())
            {
                if (call.Target == null) continue;
                // Only parameterless methods are found here, while Unity's persistent calls can
                // also pass one stored int, float, string, bool or object argument.
                MethodInfo method = call.Target.GetType().GetMethod(call.Method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                try
                {
                    method.Invoke(call.Target, null);
                }
                catch (TargetInvocationException e)
                {
                    Engine.Report(e.InnerException);
                }
            }

            foreach (UnityAction listener in m_Listeners.ToList())
            {
                try
                {
                    listener();
                }
                catch (Exception e)
                {
                    Engine.Report(e);
                }
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }

    public class PointerEventData
    {
        public GameObject pointerPress { get; set; }
        public Vector2 position { get; set; }
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class EventSystem : UIBehaviour
    {
        private static GameObject s_Pressed;
        private static GameObject s_Hovered;

        /// <summary>The object a touch on the target reaches: none when the target isn't shown, else the topmost full-screen graphic drawn above it, if any, else the target.</summary>
        public static GameObject Raycast(GameObject target)
        {
            if (target == null || !IsShown(target)) return null;
            (int, int)[] targetOrder = DrawOrder(target);
            GameObject hit = target;
            (int, int)[] hitOrder = targetOrder;
            foreach (GameObject go in Engine.Objects)
            {
                var graphic = go.GetComponent<UI.Graphic>();
                // Only graphics stretched over their whole canvas can take the touch from the
                // target, while Unity's raycast lets any raycast-target graphic drawn over the
                // touched point take it.
                if (graphic == null || !graphic.raycastTarget || !graphic.isActiveAndEnabled || !IsShown(go) || !IsFullScreen(go)) continue;
                if (target.transform.IsChildOf(go.transform)) continue;
                (int, int)[] order = DrawOrder(go);
                if (Compare(order, hitOrder) > 0)
                {
                    hit = go;
                    hitOrder = order;
                }
            }

            return hit;
        }

        /// <summary>A finger touches the target (pointer enter, then down). Returns the object it reached.</summary>
        public static GameObject Press(GameObject target)
        {
            GameObject hit = Raycast(target);
            MoveTo(hit);
            s_Pressed = hit;
            if (hit != null) Execute<IPointerDownHandler>(hit, (h, e) => h.OnPointerDown(e));
            return hit;
        }

        /// <summary>The finger leaves the screen (pointer up, a click when it lifts where it pressed, then exit).</summary>
        public static void Release()
        {
            GameObject pressed = s_Pressed;
            if (pressed != null)
            {
                Execute<IPointerUpHandler>(pressed, (h, e) => h.OnPointerUp(e));
                if (s_Hovered == pressed) Execute<IPointerClickHandler>(pressed, (h, e) => h.OnPointerClick(e));
            }

            s_Pressed = null;
            MoveTo(null);
        }

        /// <summary>A finger pressed elsewhere slides onto the target.</summary>
        public static void Slide(GameObject target)
        {
            MoveTo(Raycast(target));
        }

        public static GameObject Tap(GameObject target)
        {
            GameObject hit = Press(target);
            Release();
            return hit;
        }

        private static void MoveTo(GameObject hit)
        {
            if (s_Hovered == hit) return;
            if (s_Hovered != null) Execute<IPointerExitHandler>(s_Hovered, (h, e) => h.OnPointerExit(e));
            s_Hovered = hit;
            if (hit != null) Execute<IPointerEnterHandler>(hit, (h, e) => h.OnPointerEnter(e));
        }

        /// <summary>Sends an event to the handlers of the nearest object up the hierarchy that has an active one.</summary>
        private static void Execute<T>(GameObject target, Action<T, PointerEventData> send)
        {
            // Only pointerPress is filled and position stays (0, 0), whereas Unity's event data
            // carries the pointer's screen position among other fields.
            var data = new PointerEventData {pointerPress = s_Pressed};
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                List<Component> handlers = t.gameObject.GetComponents<Component>()
                    .Where(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled)).ToList();
                if (handlers.Count == 0) continue;
                foreach (Component handler in handlers)
                {
                    try
                    {
                        send((T) (object) handler, data);
                    }
                    catch (Exception e)
                    {
                        Engine.Report(e);
                    }
                }

                return;
            }
        }

        /// <summary>Active, under at least one Canvas, and no Canvas above it disabled.</summary>
        public static bool IsShown(GameObject go)
        {
            if (!go.activeInHierarchy) return false;
            bool underCanvas = false;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var canvas = t.gameObject.GetComponent<Canvas>();
                if (canvas == null) continue;
                if (!canvas.enabled) return false;
                underCanvas = true;
            }

            return underCanvas;
        }

        private static bool IsFullScreen(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (!((RectTransform) t).IsStretched) return false;
                if (t.gameObject.GetComponent<Canvas>() != null) return true;
            }

            return false;
        }

        /// <summary>The sorting order of the root canvas, then the position in the hierarchy.</summary>
        private static (int, int)[] DrawOrder(GameObject go)
        {
            var path = new List<(int, int)>();
            Transform root = go.transform;
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                path.Insert(0, (0, t.GetSiblingIndex()));
                root = t;
            }

            var canvas = root.gameObject.GetComponentInChildren<Canvas>(true);
            path[0] = (canvas == null ? 0 : canvas.sortingOrder, root.gameObject.m_Order);
            return path.ToArray();
        }

        private static int Compare((int, int)[] a, (int, int)[] b)
        {
            for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
            {
                int c = a[i].CompareTo(b[i]);
                if (c != 0) return c;
            }

            return a.Length.CompareTo(b.Length);
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private bool m_RaycastTarget = true;

        public Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        private float m_FadeFrom = 1f;
        private float m_FadeTo = 1f;
        private float m_FadeStart;
        private float m_FadeDuration;

        /// <summary>The alpha at this frame: the last CrossFadeAlpha goes in a line from the alpha it started at to its target over its duration.</summary>
        public float alpha
        {
            get
            {
                float done = m_FadeDuration <= 0 ? 1f : Math.Clamp((Time.time - m_FadeStart) / m_FadeDuration, 0f, 1f);
                return m_FadeFrom + (m_FadeTo - m_FadeFrom) * done;
            }
        }

        public RectTransform rectTransform => (RectTransform) transform;

        /// <summary>
        /// The ignoreTimeScale argument is ignored and the fade always follows Time.time; in Unity
        /// a true value makes the fade run on unscaled time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            m_FadeFrom = this.alpha;
            m_FadeTo = alpha;
            m_FadeStart = Time.time;
            m_FadeDuration = duration;
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Math.Clamp(value, 0f, 1f);
        }
    }

    public class RawImage : MaskableGraphic
    {
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public string text
        {
            get => m_Text;
            set => m_Text = value;
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (isActiveAndEnabled && interactable) m_OnClick.Invoke();
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        /// <summary>
        /// The default here is 1080 by 1920, while Unity's CanvasScaler defaults to 800 by 600.
        /// </summary>
        [field: SerializeField] public Vector2 referenceResolution { get; set; } = new Vector2(1080, 1920);
    }

    /// <summary>
    /// No layout is computed, so child positions never change here, while Unity's layout groups
    /// arrange their children.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public float spacing { get; set; }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [field: SerializeField] public Vector2 cellSize { get; set; } = new Vector2(100, 100);
        [field: SerializeField] public Vector2 spacing { get; set; }
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// The value is only stored, so setting it moves no content and the getter returns the last
        /// value set; Unity computes it from the content's position and scrolls when it is set.
        /// </summary>
        public float verticalNormalizedPosition { get; set; }
    }
}
