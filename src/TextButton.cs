/*
 * Turns a TMP text into a clickable button with a hover colour. Pointer clicks invoke onClick.
 * Hover swaps between the standard and hover colours unless the entry is highlighted, in which
 * case it stays in the hover colour and bold.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace PRIBEVIA
{
    /// <summary>
    /// Guarantees that the GetComponent call in Awake finds a text component.
    /// </summary>
    [RequireComponent(typeof(TMP_Text))]
    public class TextButton : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private Color StandardColor = Color.black;
        [SerializeField] private Color HoverColor = Color.black;
        public UnityEvent onClick;

        private TMP_Text text;
        private bool isHighlighted;

        protected virtual void Awake()
        {
            text = GetComponent<TMP_Text>();
            text.color = StandardColor;
        }

        /// <summary>
        /// Highlighting fixes the hover colour and bold style; the pointer handlers then leave the
        /// colour alone until highlighting is turned off.
        /// </summary>
        public void HighlightEntry(bool highlight)
        {
            isHighlighted = highlight;
            text.color = highlight ? HoverColor : StandardColor;
            text.fontStyle = highlight ? FontStyles.Bold : FontStyles.Normal;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            onClick?.Invoke();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (isHighlighted)
            {
                return;
            }
            text.color = HoverColor;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (isHighlighted)
            {
                return;
            }
            text.color = StandardColor;
        }
    }
}
