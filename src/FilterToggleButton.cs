using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace PRIBEVIA
{
    /// <summary>
    /// A button with an on/off state. A click flips isOn before the onClick listeners run, so they
    /// see the new state; the look changes only through OnButtonToggle.
    /// </summary>
    public class FilterToggleButton : Button
    {
        public bool isOn;

        [SerializeField] private Image targetImage;
        [SerializeField] private Sprite onSprite;
        [SerializeField] private Sprite offSprite;

        public override void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable())
            {
                isOn = !isOn;
            }
            base.OnPointerClick(eventData);
        }

        public void OnButtonToggle(bool on)
        {
            isOn = on;
            if (targetImage != null)
            {
                targetImage.sprite = on ? onSprite : offSprite;
            }
        }
    }
}
