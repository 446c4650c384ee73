// Stand-in for Unity's UnityEngine.EventSystems.PointerInputModule (the engine is not here): keeps one PointerEventData per
// touch (and one for the mouse), finds the object under it, sends pointer-enter events and clears the selection.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();
        private List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();
        private MouseState m_MouseState = new MouseState();

        protected class ButtonState
        {
            public PointerEventData.InputButton button;
            public MouseButtonEventData eventData;
        }

        protected class MouseButtonEventData
        {
            public PointerEventData buttonData;
        }

        protected class MouseState
        {
            private List<ButtonState> m_TrackedButtons = new List<ButtonState>();

            public ButtonState GetButtonState(PointerEventData.InputButton button)
            {
                var state = m_TrackedButtons.Find(b => b.button == button);
                if (state == null)
                {
                    state = new ButtonState { button = button, eventData = new MouseButtonEventData() };
                    m_TrackedButtons.Add(state);
                }
                return state;
            }
        }

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (!m_PointerData.TryGetValue(id, out data) && create)
            {
                data = new PointerEventData(eventSystem) { pointerId = id };
                m_PointerData.Add(id, data);
                return true;
            }
            return false;
        }

        protected PointerEventData GetTouchPointerEventData(Touch input, out bool pressed, out bool released)
        {
            PointerEventData pointerData;
            var created = GetPointerData(input.fingerId, out pointerData, true);
            pressed = created || input.phase == TouchPhase.Began;
            released = input.phase == TouchPhase.Canceled || input.phase == TouchPhase.Ended;
            pointerData.position = input.position;
            pointerData.button = PointerEventData.InputButton.Left;
            if (input.phase == TouchPhase.Canceled)
            {
                pointerData.pointerCurrentRaycast = new RaycastResult();
            }
            else
            {
                Raycast(pointerData);
            }
            return pointerData;
        }

        /// <summary>
        /// The id argument is ignored here: only the left button is raycast and stored, unlike
        /// Unity, which fills left, right and middle button data.
        /// </summary>
        protected virtual MouseState GetMousePointerEventData(int id)
        {
            PointerEventData leftData;
            GetPointerData(kMouseLeftId, out leftData, true);
            leftData.button = PointerEventData.InputButton.Left;
            Raycast(leftData);
            m_MouseState.GetButtonState(PointerEventData.InputButton.Left).eventData.buttonData = leftData;
            return m_MouseState;
        }

        private void Raycast(PointerEventData pointerData)
        {
            eventSystem.RaycastAll(pointerData, m_RaycastResultCache);
            pointerData.pointerCurrentRaycast = m_RaycastResultCache.Count > 0 ? m_RaycastResultCache[0] : new RaycastResult();
            m_RaycastResultCache.Clear();
        }

        /// <summary>
        /// Only enter events are sent in this stub, to the new target and its parents up to the
        /// first one shared with the old target; Unity also sends pointer-exit to the old ones that
        /// are not shared.
        /// </summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (currentPointerData.pointerEnter == newEnterTarget)
            {
                return;
            }
            var oldParents = new HashSet<Transform>();
            for (var t = currentPointerData.pointerEnter == null ? null : currentPointerData.pointerEnter.transform; t != null; t = t.parent)
            {
                oldParents.Add(t);
            }
            currentPointerData.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget == null ? null : newEnterTarget.transform; t != null && !oldParents.Contains(t); t = t.parent)
            {
                ExecuteEvents.Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(currentPointerData));
            }
        }

        protected void ClearSelection()
        {
            foreach (var pointer in m_PointerData.Values)
            {
                HandlePointerExitAndEnter(pointer, null);
            }
            m_PointerData.Clear();
            eventSystem.SetSelectedGameObject(null);
        }
    }
}
