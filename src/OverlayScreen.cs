using System.Collections;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// A screen that slides in from the right over the current screen. The slide-out deactivates
    /// it at its end.
    /// </summary>
    public class OverlayScreen : ScreenBase
    {
        private const float SlideDuration = 0.3f;

        [SerializeField] protected RectTransform slidePanel;

        public virtual IEnumerator SlideInAnimation()
        {
            OnGetVisible();
            yield return Slide(new Vector2(slidePanel.sizeDelta.x, 0), Vector2.zero);
        }

        public virtual IEnumerator SlideOutAnimation()
        {
            yield return Slide(slidePanel.anchoredPosition, new Vector2(slidePanel.sizeDelta.x, 0));
            OnGetInvisible();
            gameObject.SetActive(false);
        }

        private IEnumerator Slide(Vector2 from, Vector2 to)
        {
            for (float elapsed = 0f; elapsed < SlideDuration; elapsed += Time.deltaTime)
            {
                slidePanel.anchoredPosition = Vector2.Lerp(from, to, elapsed / SlideDuration);
                yield return null;
            }
            slidePanel.anchoredPosition = to;
        }
    }
}
