/*
 * Base for panels that live inside the slide-out menu. Each subclass reports its ContentType, is
 * placed in or out of view by Show and Hide, and can slide one of its inner panels out while
 * another slides in. Awake takes menuWidth from the default panel, so the offsets used by Hide and
 * SlideAnimation match its real width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVIA
{
    public abstract class MenuOverlayContent : MonoBehaviour
    {
        public enum ContentType
        {
            Navigation,
            ListOverlay,
            AddGestureItem
        }

        protected float menuWidth = 620f;

        [SerializeField] protected RectTransform defaultMenuOverlay;

        protected RectTransform currentShownMenu; // overlay menu should be default one per default

        public abstract ContentType CType { get; }

        protected virtual void Awake()
        {
            menuWidth = defaultMenuOverlay.sizeDelta.x;
            currentShownMenu = defaultMenuOverlay;
        }

        public virtual void Show()
        {
            gameObject.SetActive(true);
            GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }

        public virtual void Hide()
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(menuWidth, 0);
        }

        public virtual void RefreshUI()
        {
            // nothing special
        }

        // Anim: Slide one overlay out of view and the other one in
        protected IEnumerator SlideAnimation(RectTransform from, RectTransform to, bool reverse, float animTime = 0.3f)
        {
            Vector2 startFrom = new Vector2(0, 0);
            // With reverse false, from moves from 0 to -menuWidth and to moves from +menuWidth to
            // 0. For example, with width 620 and 0.15 s into a 0.3 s slide, t is 0.5, so from is
            // at -310 and to is at 310.
            Vector2 goalFrom = new Vector2(reverse ? menuWidth : -menuWidth, 0);

            Vector2 startTo = new Vector2(reverse ? -menuWidth : menuWidth, 0);
            Vector2 goalTo = new Vector2(0, 0);
            for (float delta = 0.0f; delta < animTime; delta += Time.deltaTime)
            {
                from.anchoredPosition = Vector2.Lerp(startFrom, goalFrom, delta / animTime);
                to.anchoredPosition = Vector2.Lerp(startTo, goalTo, delta / animTime);
                yield return new WaitForEndOfFrame();
            }
            // Sets the exact end positions, since the loop stops before t reaches 1.
            // currentShownMenu only changes here, so a slide stopped early keeps the old value.
            from.anchoredPosition = goalFrom;
            to.anchoredPosition = goalTo;

            currentShownMenu = to;
        }
    }
}
