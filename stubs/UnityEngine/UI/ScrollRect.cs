// Stand-in for Unity's UnityEngine.UI.ScrollRect (the engine is not here): the scroll position and settings of a scroll
// view. Nothing is laid out, so content does not move by itself; when the normalized position changes, onValueChanged
// runs in LateUpdate with the new position, as in Unity.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class ScrollRect : UnityEngine.EventSystems.UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        private float m_HorizontalPosition;
        private float m_VerticalPosition = 1f;
        private Vector2 m_PrevPosition = new Vector2(0f, 1f);
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public bool horizontal = true;
        public bool inertia = true;
        public Scrollbar horizontalScrollbar;
        public Vector2 velocity;

        public ScrollRectEvent onValueChanged
        {
            get { return m_OnValueChanged; }
            set { m_OnValueChanged = value; }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_HorizontalPosition; }
            set { m_HorizontalPosition = value; }
        }

        public float verticalNormalizedPosition
        {
            get { return m_VerticalPosition; }
            set { m_VerticalPosition = value; }
        }

        public void StopMovement()
        {
            velocity = new Vector2(0f, 0f);
        }

        protected virtual void LateUpdate()
        {
            var position = new Vector2(m_HorizontalPosition, m_VerticalPosition);
            if (position.x != m_PrevPosition.x || position.y != m_PrevPosition.y)
            {
                m_PrevPosition = position;
                m_OnValueChanged.Invoke(position);
            }
        }
    }
}
