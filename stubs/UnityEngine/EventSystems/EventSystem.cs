// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (the engine is not here): keeps the selected UI object and runs
// its input module every frame. Nothing is laid out, so there is no raycasting: the host names the object under the
// pointer in pointerTarget, and RaycastAll reports it while it is active.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static List<EventSystem> m_EventSystems = new List<EventSystem>();

        private GameObject m_CurrentSelected;

        public GameObject pointerTarget { get; set; }

        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            m_CurrentSelected = selected;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            if (pointerTarget != null && pointerTarget.activeInHierarchy)
            {
                raycastResults.Add(new RaycastResult { gameObject = pointerTarget });
            }
        }

        void OnEnable()
        {
            m_EventSystems.Add(this);
        }

        void OnDisable()
        {
            m_EventSystems.Remove(this);
        }

        void Update()
        {
            if (current != this)
            {
                return;
            }
            var module = GetComponent<BaseInputModule>();
            if (module != null && module.IsActive())
            {
                module.Process();
            }
        }
    }
}
