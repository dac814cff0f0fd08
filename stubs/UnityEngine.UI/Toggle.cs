// Stand-in for Unity UI's Toggle: a click flips isOn, and every change of isOn raises
// onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool m_IsOn;
        [SerializeField] private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged => m_OnValueChanged;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn != value)
                {
                    m_IsOn = value;
                    m_OnValueChanged.Invoke(value);
                }
            }
        }

        /// <summary>
        /// Any click flips it here; Unity's Toggle takes only left clicks and honours a
        /// ToggleGroup.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
        }
    }
}
