// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, the EventSystem's current selection (sending
// OnDeselect/OnSelect to the handlers on the old and new selected objects, as Unity does), the smallest step of the
// standalone input module (the axes move the selection along the navigation, Submit presses it), the event data types
// and the handler interfaces. No raycasters: nothing is ever under the pointer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }

        protected virtual void OnEnable()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        [System.NonSerialized] private GameObject m_CurrentSelected;
        [System.NonSerialized] private bool m_SelectionGuard;
        [System.NonSerialized] private Vector2 m_LastMove;

        // Unity: the first enabled EventSystem.
        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
            set
            {
                int index = m_EventSystems.IndexOf(value);
                if (index >= 0)
                {
                    m_EventSystems.RemoveAt(index);
                    m_EventSystems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public bool alreadySelecting
        {
            get { return m_SelectionGuard; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            m_EventSystems.Add(this);
        }

        protected override void OnDisable()
        {
            m_EventSystems.Remove(this);
            base.OnDisable();
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + "while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            try
            {
                if (selected == m_CurrentSelected)
                {
                    return;
                }
                GameObject old = m_CurrentSelected;
                if (old != null)
                {
                    foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(old))
                    {
                        handler.OnDeselect(pointer);
                    }
                }
                m_CurrentSelected = selected;
                if (selected != null)
                {
                    foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected))
                    {
                        handler.OnSelect(pointer);
                    }
                }
            }
            finally
            {
                m_SelectionGuard = false;
            }
        }

        // The smallest step of Unity's StandaloneInputModule, which the current EventSystem runs each frame: a new push of
        // the Horizontal or Vertical axis past the dead zone (0.6) moves the selection along the selected Selectable's
        // navigation (no repeat while held); Submit sends OnSubmit to the selected object.
        private void Update()
        {
            if (current != this)
            {
                return;
            }
            Vector2 move = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
            // A push needs length at least 0.6 and no positive dot product with last frame's
            // input. From rest, (1, 0) gives 0 and moves; held, it gives 1 and waits; flipped to
            // (-1, 0) it gives -1 and moves at once. Unity's module also lets a held axis move
            // again after its repeat delay, which this stub never does.
            bool push = move.sqrMagnitude >= 0.36f && move.x * m_LastMove.x + move.y * m_LastMove.y <= 0f;
            m_LastMove = move;
            Selectable selected = Handlers<Selectable>(m_CurrentSelected).FirstOrDefault();
            if (push && selected != null)
            {
                Selectable next = Mathf.Abs(move.x) > Mathf.Abs(move.y)
                    ? (move.x > 0f ? selected.FindSelectableOnRight() : selected.FindSelectableOnLeft())
                    : (move.y > 0f ? selected.FindSelectableOnUp() : selected.FindSelectableOnDown());
                if (next != null && next.IsActive())
                {
                    SetSelectedGameObject(next.gameObject);
                }
            }
            else if (Input.GetButtonDown("Submit"))
            {
                foreach (ISubmitHandler handler in Handlers<ISubmitHandler>(m_CurrentSelected))
                {
                    handler.OnSubmit(new BaseEventData(this));
                }
            }
        }

        // No raycasters here: the list is left as it is (nothing is under the pointer).
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            // Unity also clears the list first, then fills it from every active raycaster and
            // sorts it; here it always ends empty.
            raycastResults.Clear();
        }

        // As ExecuteEvents does: the handlers among the object's components that are enabled and active.
        private static List<T> Handlers<T>(GameObject go) where T : class, IEventSystemHandler
        {
            List<T> found = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return found;
            }
            foreach (T handler in go.GetComponents<T>())
            {
                if (!(handler is Behaviour b) || b.isActiveAndEnabled)
                {
                    found.Add(handler);
                }
            }
            return found;
        }
    }

    public class BaseEventData
    {
        /// <summary>
        /// Unity stores the EventSystem here and gives the data a used flag, Use() and
        /// selectedObject; this stub drops the argument and has none of them.
        /// </summary>
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 scrollDelta { get; set; }

        public InputButton button { get; set; }

        // Set from the raycast that started the press; there are no raycasters here, so none.
        public Camera pressEventCamera
        {
            get { return null; }
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IDeselectHandler : IEventSystemHandler
    {
        void OnDeselect(BaseEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

}
