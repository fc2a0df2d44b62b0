// Stand-in for UnityEngine.EventSystems (not Unity's code): event system, pointer data, handler interfaces, host clicks.
using System;
using System.Collections.Generic;
using TMPro;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

    public class BaseEventData
    {
        /// <summary>
        /// Event data carries nothing here: the event system is not kept, and PointerEventData has
        /// none of the position, button or press fields that Unity's has.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        private static GameObject s_PointerTarget;

        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        // The UI object under the host's pointer (null over the map); a change sends exit and enter like Unity's hover.
        public static GameObject HostPointerTarget
        {
            get => s_PointerTarget;
            set
            {
                GameObject old = s_PointerTarget;
                s_PointerTarget = value;
                if (old == value)
                    return;
                var data = new PointerEventData(current);
                List<GameObject> oldChain = Chain(old), newChain = Chain(value);
                foreach (GameObject go in oldChain)
                    if (!newChain.Contains(go))
                        Execute<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                foreach (GameObject go in newChain)
                    if (!oldChain.Contains(go))
                        Execute<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
            }
        }

        protected override void OnEnable()
        {
            current = this;
        }

        protected override void OnDisable()
        {
            if (current == this)
                current = null;
        }

        // A left press over no UI clears the selection, as clicking empty space does in Unity.
        protected virtual void Update()
        {
            if (Input.GetMouseButtonDown(0) && HostPointerTarget == null)
                SetSelectedGameObject(null);
        }

        // A disabled canvas takes no raycasts: a control left under the pointer on it is not hit any more.
        public bool IsPointerOverGameObject() => HostPointerTarget != null && HostPointerTarget.activeInHierarchy && Drawn(HostPointerTarget.transform);

        static bool Drawn(Transform t) => t == null || (t.GetComponent<Canvas>() is not Canvas c || c.enabled) && Drawn(t.parent);

        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == currentSelectedGameObject)
                return;
            var data = new BaseEventData(this);
            GameObject old = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            Execute<IDeselectHandler>(old, h => h.OnDeselect(data));
            Execute<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        // Left click on target: enter, down, up and click, each to the first object up the parents that handles it.
        public static void HostClick(GameObject target)
        {
            HostPointerTarget = target;
            if (target == null || !target.activeInHierarchy || !ReceivesRaycasts(target))
                return;
            var data = new PointerEventData(current);
            if (current != null && ExecuteHierarchy<ISelectHandler>(target, null) != current.currentSelectedGameObject)
                current.SetSelectedGameObject(null);
            GameObject pressed = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            GameObject click = ExecuteHierarchy<IPointerClickHandler>(target, null);
            Execute<IPointerUpHandler>(pressed != null ? pressed : click, h => h.OnPointerUp(data));
            Execute<IPointerClickHandler>(click, h => h.OnPointerClick(data));
        }

        // Types into the focused input field; '\b' deletes, '\n' submits.
        public static void HostType(string text)
        {
            GameObject selected = current != null ? current.currentSelectedGameObject : null;
            TMP_InputField field = selected != null ? selected.GetComponent<TMP_InputField>() : null;
            if (field == null)
                return;
            // As in Unity's event dispatch, a handler's exception is logged and the next key is still handled.
            foreach (char c in text)
                Engine.Safe(() => field.KeyTyped(c));
        }

        /// <summary>
        /// Only a disabled Canvas on the object or a parent blocks the click, while Unity's raycast
        /// also depends on graphics, raycasters and CanvasGroup settings.
        /// </summary>
        private static bool ReceivesRaycasts(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                    return false;
            }
            return true;
        }

        private static List<GameObject> Chain(GameObject go)
        {
            var chain = new List<GameObject>();
            for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
                chain.Add(t.gameObject);
            return chain;
        }

        private static bool Execute<T>(GameObject go, Action<T> handle) where T : class
        {
            if (go == null)
                return false;
            bool found = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                {
                    found = true;
                    handle?.Invoke(handler);
                }
            }
            return found;
        }

        private static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> handle) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
                if (Execute(t.gameObject, handle))
                    return t.gameObject;
            return null;
        }
    }
}
