/*
 * Listens to the search field and, for each non-empty term, runs it through the app's search. If
 * the sign-language screen is not the current one, it shows that screen, which puts the screen
 * left onto the GoBack history, and then hands it the result list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace PRIBEVIA
{
    /// <summary>
    /// Each change of the search term shows its results on the sign-language screen.
    /// </summary>
    public class SearchBar : MonoBehaviour
    {
        [SerializeField] private TMP_InputField searchInput;

        private void Awake()
        {
            searchInput.onValueChanged.AddListener(OnSearchTermChanged);
        }

        private void OnSearchTermChanged(string term)
        {
            // An emptied field leaves the shown results and the current screen as they are.
            if (string.IsNullOrEmpty(term))
            {
                return;
            }

            List<Gesture> results = CoreData.Instance.Search.Search(term);

            ScreenHandler screenHandler = CoreData.Instance.ScreenHandler;
            if (!screenHandler.IsOpen<SignLanguageScreen>())
            {
                screenHandler.ShowScreen<SignLanguageScreen>();
            }
            screenHandler.GetScreen<SignLanguageScreen>().ShowEntries(results);
        }
    }
}
