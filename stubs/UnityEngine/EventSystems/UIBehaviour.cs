// Stand-in for Unity's UnityEngine.EventSystems.UIBehaviour (the engine is not here): base of the uGUI and event system components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return enabled && gameObject.activeInHierarchy;
        }
    }
}
