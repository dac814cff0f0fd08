using TenEyes;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Barrier-free counterpart of the SignLanguageScreen: its category view shows only categories
    /// and signs with Metacom symbols.
    /// </summary>
    public class MetacomScreen : ScreenBase
    {
        [SerializeField] private FilterToggleButton filterButtonAll;
        [SerializeField] private FilterToggleButton filterButtonText;
        [SerializeField] private FilterToggleButton filterButtonGestureOnly;
        [SerializeField] private GestureScrollView gestureScrollView;
        [SerializeField] private CategoryScrollView categoryScrollView;

        public override void OnGetVisible()
        {
            base.OnGetVisible();

            // After going back the category view keeps the level the user had opened.
            if (!Singleton<CoreData>.Instance.ScreenHandler.LastGoBack)
            {
                categoryScrollView.RefreshUI();
            }

            // Filter Types Start
            filterButtonAll.onClick.RemoveAllListeners();
            filterButtonAll.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.AllInfos);
            });
            filterButtonAll.onClick.AddListener(() =>
            {
                categoryScrollView.ApplyFilter(FilterType.AllInfos);
            });

            filterButtonText.onClick.RemoveAllListeners();
            filterButtonText.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.OnlyText);
            });
            filterButtonText.onClick.AddListener(() =>
            {
                categoryScrollView.ApplyFilter(FilterType.OnlyText);
            });

            filterButtonGestureOnly.onClick.RemoveAllListeners();
            filterButtonGestureOnly.onClick.AddListener(() =>
            {
                gestureScrollView.ApplyFilter(FilterType.GestureOnly);
            });
            filterButtonGestureOnly.onClick.AddListener(() =>
            {
                categoryScrollView.ApplyFilter(FilterType.GestureOnly);
            });
            // Filter Types End
        }

        public override void OnGetInvisible()
        {
            base.OnGetInvisible();
            filterButtonAll.onClick.RemoveAllListeners();
            filterButtonText.onClick.RemoveAllListeners();
            filterButtonGestureOnly.onClick.RemoveAllListeners();
        }
    }
}
