// Stand-in for Unity's UnityEngine.CanvasGroup (the engine is not here): holds the group's opacity.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
    }
}
