// Stand-in for Unity's UnityEngine.AudioSource (the engine is not here): silent; it holds its settings.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }
}
