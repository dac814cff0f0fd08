/*
 * Shows a searchable, paged list of gestures inside the menu overlay and reports the one the user
 * picks. Setup wires the listeners once, stores the caller's callback and clears the search field.
 * Each change of the search text replaces searchResults and resets to page 0, and the page buttons
 * slice that same list. UpdateVisibleResults reuses one cached entry per gesture: it hides them
 * all and re-enables those on the current page in result order. A pick from an entry runs the
 * stored callback and then closes the overlay.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using HowTungTung;
using TenEyes;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PRIBEVIA {
public class AddGestureItemMenu : MenuOverlayContent {
	#region Exposed 
	
	[SerializeField]
	private TMP_InputField searchInput;
	[SerializeField]
	private AddItemResultEntry resultItemPrefab;
	[SerializeField]
	private RectTransform layoutContent;
	[SerializeField]
	private Button pagePreviousButton;
	[SerializeField]
	private Button pageNextButton;
	[SerializeField]
	private TMP_Text pageInfoText;
	#endregion
    
	#region Public Stuff

	/// <summary>
	/// Page size used by the paging buttons, the first-page slice and the display loop; with 7, the
	/// second page covers results 8 to 14.
	/// </summary>
	public                                     int                              MaxItemsToShow = 7;
	#endregion

	#region Private Stuff

	#region Helpers

	private SearchHandler                      searchHandler => CoreData.Instance.Search;
	#endregion
	
	#region Init

	private bool initialized;
	private int currentPage;
	private List<Gesture>                                          searchResults = new List<Gesture>();
	/// <summary>
	/// One entry per gesture that has ever been shown, reused across searches and pages instead of
	/// being instantiated again; entries here are only hidden, never destroyed.
	/// </summary>
	private Dictionary<Gesture, AddItemResultEntry>                instantiatedEntries = new Dictionary<Gesture, AddItemResultEntry>();
	#endregion

	#region Delegates

	private Action<Gesture, bool>              onItemSelected;
	#endregion

	#endregion

	#region Public Stuff



	public override ContentType CType => ContentType.AddGestureItem;

	public override void Show() {
		base.Show();
		StopAllCoroutines();
        
		// playy intro animation
		StartCoroutine(SlideAnimation(defaultMenuOverlay, gameObject.GetComponent<RectTransform>(),false));
	}

	public void Setup(Action<Gesture, bool> OnItemSelected) {
		if (!initialized) {
			Initialize();
		}
        
		onItemSelected = OnItemSelected;
		// Clears the search text so each setup starts from an empty search.
		Reset();
	}

	#endregion


	#region Private Funcs

	private void Reset() {
		searchInput.text = "";
	}

	private void Initialize() {
		searchInput.onValueChanged.RemoveAllListeners();
		searchInput.onValueChanged.AddListener(OnSearchInputChanged);
		pagePreviousButton.onClick.RemoveAllListeners();
		pagePreviousButton.onClick.AddListener(() => {
			// For both buttons the start index is currentPage * MaxItemsToShow and the count is
			// trimmed to what remains, so 20 results on page 2 give start 14 and count 6.
			if (searchResults.Count == 0) return;
			if (currentPage == 0) return;
			currentPage--;
			var indexStart = currentPage * MaxItemsToShow;
			var count = Mathf.Min(MaxItemsToShow, searchResults.Count - indexStart);
			var gestsToShow = searchResults.GetRange(currentPage * MaxItemsToShow, count);
			UpdateVisibleResults(gestsToShow);
		});
		pageNextButton.onClick.RemoveAllListeners();
		pageNextButton.onClick.AddListener(() => {
			if (searchResults.Count == 0) return;
			if ((currentPage + 1) * MaxItemsToShow > searchResults.Count) return;
			currentPage++;
			var indexStart = currentPage * MaxItemsToShow;
			var count = Mathf.Min(MaxItemsToShow, searchResults.Count - indexStart);
			var gestsToShow = searchResults.GetRange(currentPage * MaxItemsToShow, count);
			UpdateVisibleResults(gestsToShow);
		});
		// Builds the first page from the main gestures before anything is typed.
		OnSearchInputChanged(string.Empty);
		initialized = true;
	}

	private void OnSearchInputChanged(string term) {
		var emptySearch = term.Equals(string.Empty);
		// If the term is empty, then just show the main gestures
		searchResults = emptySearch ? CoreData.Instance.GestureContainer.MainGestures.ToList() : searchHandler.Search(term);
		currentPage = 0;
		// Takes at most one page from the start; an empty result gives GetRange(0, 0) and an empty
		// page.
		var count = Mathf.Min(MaxItemsToShow, searchResults.Count);
		UpdateVisibleResults(searchResults.GetRange(0, count));
	}

	private void UpdateVisibleResults(List<Gesture> toShow) {
		// hide all existing
		foreach (var instantiatedEntry in instantiatedEntries) {
			instantiatedEntry.Value.gameObject.SetActive(false);
		}
		// Show the ones we want
		for (var i = 0; i < Math.Min(toShow.Count, MaxItemsToShow); i++) {
			var newRes = toShow[i];
			if (!instantiatedEntries.ContainsKey(newRes)) {
				var newEntryResult = CreateNewResultItem(newRes);
				instantiatedEntries.Add(newRes, newEntryResult);
			}
			// The sibling index puts reused entries in result order inside the layout, whatever
			// order they were created in.
			instantiatedEntries[newRes].transform.SetSiblingIndex(i);
			instantiatedEntries[newRes].gameObject.SetActive(true);
		}

		pagePreviousButton.interactable = currentPage > 0;
		pageNextButton.interactable = (currentPage + 1) * MaxItemsToShow < searchResults.Count;
		// Labels are 1-based: with 20 results and 7 per page, page 2 reads "15-20/20", and an
		// empty result reads "0-0/0".
		var firstIndex = toShow.Count > 0 ? (currentPage * MaxItemsToShow) + 1 : 0;
		var lastIndex = Mathf.Clamp(firstIndex + toShow.Count - 1, 0, searchResults.Count);
		pageInfoText.text = firstIndex + "-" + lastIndex + "/" + searchResults.Count;
	}

	private AddItemResultEntry CreateNewResultItem(Gesture ges) {
		// New entries start hidden and are subscribed to OnItemSelected once, so later pages and
		// searches only toggle them.
		var newEnty = Instantiate(resultItemPrefab, layoutContent);
		newEnty.InitWithGesture(new CellDataForGesture(ges, false, null));
		newEnty.OnAdd += OnItemSelected;
		newEnty.gameObject.SetActive(false);
		return newEnty;
	}

	private void OnItemSelected(Gesture selected, bool zoom) {
		// first call the callback
		onItemSelected?.Invoke(selected, zoom);
		// then close the overlay menu
		CoreData.Instance.ScreenHandler.GetScreen<MenuOverlayScreen>().CloseMenu();
	}

	#endregion
}
}
