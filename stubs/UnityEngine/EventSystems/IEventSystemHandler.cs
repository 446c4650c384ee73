// Stand-in for Unity's UnityEngine.EventSystems.IEventSystemHandler (the engine is not here): marks a receiver of UI events.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
