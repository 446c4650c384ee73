// Stand-in for Unity's UnityEngine.EventSystems.BaseInputModule (the engine is not here): turns input into UI events for
// the EventSystem on the same object, which calls Process once a frame.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        private BaseInput m_DefaultInput;

        public BaseInput input
        {
            get
            {
                if (m_DefaultInput == null)
                {
                    m_DefaultInput = GetComponent<BaseInput>();
                    if (m_DefaultInput == null)
                    {
                        m_DefaultInput = gameObject.AddComponent<BaseInput>();
                    }
                }
                return m_DefaultInput;
            }
        }

        protected EventSystem eventSystem
        {
            get { return GetComponent<EventSystem>(); }
        }

        public abstract void Process();
    }
}
