// Stand-in for Unity's UnityEngine.RectTransformUtility (the engine is not here): screen points equal world points here,
// so a point's local position in a rectangle is its offset from the rectangle's position.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
