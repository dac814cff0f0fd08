/*
 * Browse screen that switches between a category view and a flat gesture list, with three filter
 * toggles applied to both views. Each time it becomes visible it subscribes once to license
 * activation, refreshes the category view on a fresh visit or after a license was activated, and
 * rewires the toggles; it clears their listeners when hidden. ShowEntries swaps from the category
 * view to the gesture list.
 */
using System.Collections.Generic;
using System.Linq;
using HowTungTung;
using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    public class SignLanguageScreen : ScreenBase
    {
        [SerializeField] private FilterToggleButton filterButtonAll;
        [SerializeField] private FilterToggleButton filterButtonText;
        [SerializeField] private FilterToggleButton filterButtonGestureOnly;
        [SerializeField] private GestureScrollView gestureScrollView;
        [SerializeField] private CategoryScrollView categoryGestureScrollView;

        /// <summary>
        /// Set by the license event and consumed on the next OnGetVisible, so a license activated
        /// while away refreshes the categories even after going back.
        /// </summary>
        private bool forceRefresh = false;

        public override void OnGetVisible()
        {
            base.OnGetVisible();
            // Removing before adding keeps a single subscription however often the screen becomes
            // visible.
            Singleton<CoreData>.Instance.LicenseManager.OnLicenseActivated -= OnLicenseActivated;
            Singleton<CoreData>.Instance.LicenseManager.OnLicenseActivated += OnLicenseActivated;
            
            if (!Singleton<CoreData>.Instance.ScreenHandler.LastGoBack || forceRefresh)
            {
                categoryGestureScrollView.RefreshUI();
            }
            forceRefresh = false;
            
            // Filter Types Start
            filterButtonAll.onClick.RemoveAllListeners();
            filterButtonAll.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.AllInfos);
            });
            filterButtonAll.onClick.AddListener(() =>
            {
                categoryGestureScrollView.ApplyFilter(FilterType.AllInfos);
            });

            filterButtonText.onClick.RemoveAllListeners();
            filterButtonText.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.OnlyText);
            });
            filterButtonText.onClick.AddListener(() =>
            {
                categoryGestureScrollView.ApplyFilter(FilterType.OnlyText);
            });

            filterButtonGestureOnly.onClick.RemoveAllListeners();
            filterButtonGestureOnly.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.GestureOnly);
            });
            filterButtonGestureOnly.onClick.AddListener(() =>
            {
                categoryGestureScrollView.ApplyFilter(FilterType.GestureOnly);
            });
            // Filter Types End
        }

        /// <summary>
        /// Only marks a refresh, which happens the next time the screen becomes visible.
        /// </summary>
        private void OnLicenseActivated()
        {
            Debug.Log("FDNKJSLAJFDKSLFJ");
            forceRefresh = true;
        }

        public override void OnGetInvisible()
        {
            base.OnGetInvisible();
            filterButtonAll.onClick.RemoveAllListeners();
            filterButtonText.onClick.RemoveAllListeners();
            filterButtonGestureOnly.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Each given gesture is paired with false; a null argument is passed to LoadGestures as
        /// null.
        /// </summary>
        public void ShowEntries(List<Gesture> gestures = null)
        {
            categoryGestureScrollView.gameObject.SetActive(false);
            gestureScrollView.gameObject.SetActive(true);
            gestureScrollView.Reset();
            List<Pair<Gesture, bool>> gestures1 = null;
            if (gestures != null)
                gestures1 = gestures.Select(e => new Pair<Gesture, bool>(e, false)).ToList();
            gestureScrollView.LoadGestures(gestures1);
        }
    }
}
