// Stand-in for Unity's UnityEngine.Events.UnityAction (the engine is not here): a listener taking no arguments.
namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
