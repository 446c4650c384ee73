// Stand-in for Unity's UnityEngine.Behaviour (the engine is not here): a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set
            {
                if (enabledValue == value) return;
                enabledValue = value;
                EnabledChanged();
            }
        }

        internal virtual void EnabledChanged() { }
    }
}
