// Stand-in for Unity's UnityEngine.Animator (the engine is not here): nothing is animated.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed { get; set; } = 1f;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration)
        {
        }

        // There is no state machine, so triggers lead to no transition.
        public void SetTrigger(string name)
        {
        }

        public void ResetTrigger(string name)
        {
        }
    }
}
