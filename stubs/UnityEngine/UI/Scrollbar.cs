// Stand-in for Unity's UnityEngine.UI.Scrollbar (the engine is not here): a scrollbar a ScrollRect can be linked to; nothing is drawn.
namespace UnityEngine.UI
{
    public class Scrollbar : Selectable
    {
    }
}
