/*
 * Start screen that hides the shared search bar while active, loads app data on first show and
 * opens the symbol or sign language screen from its buttons.
 */
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA
{
    public class StartScreen : ScreenBase
    {
        [SerializeField] private DataLoaderPanel dataLoader;
        [SerializeField] private GameObject searchBar;
        private void OnEnable()
        {
            searchBar.SetActive(false);
        }

        private void OnDisable()
        {
            searchBar.SetActive(true);
        }
        public override void OnGetVisible()
        {
            base.OnGetVisible();
            // The DataLoaded check keeps loading from running again on later visits.
            if (!dataLoader.DataLoaded)
                dataLoader.LoadData();
        }

        public void OnMetacomPressed()
        {
            Singleton<CoreData>.Instance.ScreenHandler.ShowScreen<MetacomScreen>();
        }

        public void OnSignPressed()
        {
            Singleton<CoreData>.Instance.ScreenHandler.ShowScreen<SignLanguageScreen>();
        }
    }
}
