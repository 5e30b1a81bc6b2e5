// Stand-in for Unity's UnityEngine.Behaviour: a component that can be enabled and disabled. Built-in behaviours
// (not MonoBehaviours) get EngineEnable when they become enabled on an active object and EngineUpdate each frame.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool EnabledRaw = true;
        internal bool EnableSent;

        public bool enabled
        {
            get { return EnabledRaw; }
            set
            {
                if (EnabledRaw == value)
                {
                    return;
                }
                EnabledRaw = value;
                if (gameObject is null)
                {
                    return;
                }
                if (value)
                {
                    Engine.Activate(this);
                }
                else
                {
                    Engine.Deactivate(this);
                }
            }
        }

        internal virtual void EngineUpdate()
        {
        }

        internal virtual void EngineEnable()
        {
        }
    }
}
