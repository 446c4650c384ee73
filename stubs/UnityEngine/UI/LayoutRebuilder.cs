// Stand-in for Unity's UnityEngine.UI.LayoutRebuilder (the engine is not here): nothing is laid out, so a rebuild does nothing.
namespace UnityEngine.UI
{
    public class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot)
        {
        }
    }
}
