// Stand-in for Unity's UnityEngine.Camera (the engine is not here): nothing is rendered, so world and screen points coincide.
// Camera.main is the Camera component found in the scene, or null.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get { return FindObjectOfType(typeof(Camera)) as Camera; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }
    }
}
