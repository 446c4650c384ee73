// Stand-in for Unity's UnityEngine.UI.Graphic (the engine is not here): base of the drawable UI components; only their state is kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
    }
}
