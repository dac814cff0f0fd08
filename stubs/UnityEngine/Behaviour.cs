// Stand-in for Unity's Behaviour: a component that can be enabled and disabled.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        internal bool awoken;
        internal bool started;
        internal bool enabledCalled;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (gameObject != null && gameObject.activeInHierarchy)
                {
                    if (value)
                    {
                        Player.Activate(this);
                    }
                    else
                    {
                        Player.Deactivate(this, false);
                    }
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && awoken && gameObject != null && gameObject.activeInHierarchy;
    }
}
