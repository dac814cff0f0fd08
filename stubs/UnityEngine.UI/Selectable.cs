// Stand-in for Unity UI's Selectable: a control that can be made non-interactable.
namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool IsInteractable()
        {
            return isActiveAndEnabled && m_Interactable;
        }
    }
}
