// Stand-in for Unity's UnityEngine.UI.Selectable (the engine is not here): the interactable state of a UI control. A press
// on an interactable control selects it in the EventSystem, as the pointer-down does in Unity.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unity also asks parent CanvasGroups to allow interaction; this stub looks only at the flag.
    /// </summary>
    public class Selectable : UIBehaviour, IPointerDownHandler
    {
        private bool m_Interactable = true;
        private Image m_Image;
        private SpriteState m_SpriteState;
        private AnimationTriggers m_AnimationTriggers = new AnimationTriggers();

        public bool interactable
        {
            get { return m_Interactable; }
            // Unlike Unity, turning this off only stores the flag: the control is not deselected
            // and its look is not updated.
            set { m_Interactable = value; }
        }

        public Image image
        {
            get
            {
                if (m_Image == null)
                {
                    m_Image = GetComponent<Image>();
                }
                return m_Image;
            }
            set { m_Image = value; }
        }

        public Animator animator
        {
            get { return GetComponent<Animator>(); }
        }

        public SpriteState spriteState
        {
            get { return m_SpriteState; }
            set { m_SpriteState = value; }
        }

        public AnimationTriggers animationTriggers
        {
            get { return m_AnimationTriggers; }
            set { m_AnimationTriggers = value; }
        }

        public virtual bool IsInteractable()
        {
            return m_Interactable;
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                Select();
            }
        }

        protected void Select()
        {
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }
    }
}
