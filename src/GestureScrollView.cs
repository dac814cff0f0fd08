/*
 * Builds and runs a grid of gesture cells in an infinite vertical scroll view, with column zoom,
 * display filters and optional alphabet jumping. LoadGestures only records the list and callback
 * and shows the spinner. Update then performs the build in InitContentUI once the gesture
 * container is initialized, lays out the cells and runs the pending callbacks.
 * UpdateContentLayoutView derives cell and font sizes from the content width and column count, and
 * it runs after each change to entries or columns. Reset clears entries, pending callbacks and
 * flags so that a later LoadGestures builds again.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using PRIBEVIA;
using HowTungTung;
using TenEyes;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace PRIBEVIA {
public class GestureScrollView : MonoBehaviour {
	#region Editor Exposed

	[SerializeField]
	protected VerticalGridInfiniteScrollView  infiniteScroll;
	[SerializeField]
	protected ScrollRect                      scrollView;
	[SerializeField]
	protected VideoScreen                     videoScreen;
	[SerializeField]
	protected GameObject                      loadingSpinner;
	[SerializeField]
	protected Button                          onZoomPlusButton;
	[SerializeField]
	protected Button                          onZoomMinusButton;
	[SerializeField]
	protected AlphabetSelector                alphabetSelector;

	#endregion

	#region Public Stuff

	/// <summary>
	/// Indexed by numColumns - minColums, so with minColums 2 the first entry serves 2 columns and
	/// the next serves 3.
	/// </summary>
	public                          List<int>                            FontSizes        = new List<int>();
	public                          bool                                 OrderAlphabetically = true;
	public                          int                                  numColumns          = 3;
	public                          int                                  minColums           = 2;
	public                          int                                  maxColums           = 4;
	public event Action                                                  OnLayoutRefreshed;

	// Properties
	public          RectTransform                                        Content   => scrollView.content;
	public          VerticalGridInfiniteScrollView                       InfiniteScroll => infiniteScroll;
	/// <summary>
	/// Subclasses may override this source; the build and the alphabet jump read it, while
	/// LoadGestures and RemoveGestureEntry work on the backing field.
	/// </summary>
	protected virtual List<Pair<Gesture, bool>> allGesturesToShow     => _allGesturesToShow;

	public List<InfiniteCellData> AllEntries { get; protected set; } = new List<InfiniteCellData>();

	#endregion

	#region Protected Stuff

	#region fields
	protected bool initialized;
	protected bool currentlyLoadingGestures;
	protected bool shouldLoad;
	protected bool allGesturesLoaded;
	private bool forceUpdateLayoutNextFrame;
	/// <summary>
	/// Cell width divided by this gives cell height, so a cell 196 wide is about 163 high.
	/// </summary>
	private float cellWidthHeightRatio = 1.2f;
	#endregion

	private List<Pair<Gesture, bool>>     _allGesturesToShow = new();
	private List<Action>                  onLoadingFinishedCallbacks = new();
	#endregion

	#region Init

	public bool Initialized => initialized;

	private void OnEnable() {
		if (alphabetSelector != null) {
			alphabetSelector.OnSelectionChanged += AlphabetSelectionChanged;
			// While scrolling, the selector follows the letter of the first visible cell.
			infiniteScroll.scrollRect.onValueChanged.AddListener(RefreshAlphabetSelection);
		}

		onZoomMinusButton.onClick.RemoveAllListeners();
		onZoomPlusButton.onClick.RemoveAllListeners();
		// Plus lowers the column count to show larger cells, and minus raises it; the interactable
		// flags set in UpdateContentLayoutView disable each button at its limit.
		onZoomPlusButton.onClick.AddListener(() => { Mathf.Clamp(numColumns--, minColums, maxColums); UpdateContentLayoutView(); });
		onZoomMinusButton.onClick.AddListener(() => { Mathf.Clamp(numColumns++, minColums, maxColums); UpdateContentLayoutView(); });
		// With only one allowed column count there is nothing to zoom, so both buttons are hidden.
		onZoomMinusButton.gameObject.SetActive(minColums < maxColums);
		onZoomPlusButton.gameObject.SetActive(minColums < maxColums);
		UpdateContentLayoutView();
	}

	private void RefreshAlphabetSelection(Vector2 arg) {
		if (alphabetSelector == null) return;
		if (infiniteScroll.cellList != null) {
			// The first active cell in cellList is taken as the top of the view, and the first
			// character of its formatted name picks the letter.
			var cellData = infiniteScroll.cellList.FirstOrDefault(cell => cell != null && cell.gameObject.activeSelf);
			if (cellData != null) {
				var data = cellData.CellData.data as CellDataForGesture;
				if (data != null) alphabetSelector.Select(alphabetSelector.GetSelectableForLetter(data.Gesture.GestureData.FormattedName[0].ToString()), false);
			}
		}
	}

	private void OnDisable() {
		// Resets the loading flag and hides the spinner so a disabled view is not left marked as
		// loading.
		StopAllCoroutines();
		currentlyLoadingGestures = false;
		loadingSpinner.gameObject.SetActive(false);
		if (alphabetSelector != null) {
			alphabetSelector.OnSelectionChanged -= AlphabetSelectionChanged;
			infiniteScroll.scrollRect.onValueChanged.RemoveListener(RefreshAlphabetSelection);
		}
	}

	public virtual void LoadGestures(List<Pair<Gesture, bool>> gesturesToLoad = null, Action onLoadingFinished = null) {
		// Without a list, every normal gesture is loaded, sorted naturally by id, each with zoom
		// false.
		_allGesturesToShow = gesturesToLoad == null ? CoreData.Instance.GestureContainer.NormalGestures.NaturalSortById(g => g.GestureData.id).Select(g => new Pair<Gesture, bool>(g, false)).ToList() : gesturesToLoad;
		// Callbacks of several loads before one build are all invoked by that InitContentUI; Reset
		// clears them.
		onLoadingFinishedCallbacks.Add(onLoadingFinished);
		currentlyLoadingGestures = true;
		shouldLoad = true;
		loadingSpinner.gameObject.SetActive(true);
	}

	public void RemoveGestureEntry(params ContentUIEntryBase[] entries) {
		foreach (var entry in entries) {
			// Only entries still present are removed from both lists, and the matching pair must
			// have the same gesture and zoom flag; the cell indices of all given entries still go
			// to infiniteScroll.Remove.
			if (AllEntries.Contains(entry.CellData)) {
				AllEntries.Remove(entry.CellData);
				var toRemove = _allGesturesToShow.Where(g => g.First == entry.Gesture && g.Second == entry.Zoom).FirstOrDefault();
				if (toRemove != null) _allGesturesToShow.Remove(toRemove);
			}
		}
		infiniteScroll.Remove(entries.Select(e => e.CellData.index).ToArray());
		UpdateContentLayoutView();
	}

	public void Reset() {
		RemoveAllEntries();
		_allGesturesToShow.Clear();
		onLoadingFinishedCallbacks.Clear();
		currentlyLoadingGestures = false;
		shouldLoad = false;
		allGesturesLoaded = false;
		StopAllCoroutines();
		RefreshUI();
		initialized = false;
	}

	private void RemoveAllEntries() {
		AllEntries.Clear();
		infiniteScroll.Clear();
	}

	#endregion

	private void Update() {
		// Builds once per load. initialized blocks further builds until Reset, and the container
		// check defers the build while gesture data is still loading.
		if (shouldLoad && !initialized && CoreData.Instance.GestureContainer.Initialized) {
			initialized = true;
			shouldLoad = false;
			InitContentUI();
			currentlyLoadingGestures = false;
		}

		if (forceUpdateLayoutNextFrame) {
			UpdateContentLayoutView();
			forceUpdateLayoutNextFrame = false;
		}
	}

	public void ApplyFilter(FilterType filterType) {
		// AllInfos shows metacoms and titles, GestureOnly shows neither, and OnlyText shows titles
		// only; any other value changes nothing.
		switch (filterType) {
			case FilterType.AllInfos:
				ShowAllInfos();
				break;
			case FilterType.GestureOnly:
				ShowGestureFilter();
				break;
			case FilterType.OnlyText:
				ShowTextFilter();
				break;
		}
	}

	private void AlphabetSelectionChanged(AlphabetSelector.AlphabetSelectable selectable) {
		var selectedLetter = selectable.Letter;
		// Jumps to the first gesture, in allGesturesToShow order, whose id starts with the letter,
		// ignoring case. If there is none, it jumps to the first whose id compares after the
		// letter, so choosing "Q" with no Q ids lands on a later id.
		Pair<Gesture, bool> firstEntry = allGesturesToShow.FirstOrDefault(e => e.First.GestureData.id.StartsWith(selectedLetter, StringComparison.OrdinalIgnoreCase));
		if (firstEntry == null) { firstEntry = allGesturesToShow.FirstOrDefault(e => string.Compare(e.First.GestureData.id, selectedLetter, StringComparison.OrdinalIgnoreCase) > 0); }
		if (firstEntry != null) {
			// Cells are matched by gesture alone, so if a gesture appears with both zoom states
			// the first matching cell is the one snapped to.
			var cell = AllEntries.FirstOrDefault(e => ((CellDataForGesture) e.data).Gesture == firstEntry.First);
			if (cell != null) SnapTo(cell);
		}
	}

	private void SnapTo(InfiniteCellData entry) {
		infiniteScroll.Snap(entry.index, 0);
	}

	protected void UpdateContentLayoutView() {
		onZoomMinusButton.interactable = numColumns != maxColums;
		onZoomPlusButton.interactable = numColumns != minColums;
		// Example: content 600 wide with 3 columns gives 200, minus the 4 margin 196, so cells are
		// 196 by about 163, and with minColums 2 the font is FontSizes[1].
		var size = (int) Content.rect.width / numColumns;
		// Before the first layout pass the rect width can be zero or negative; the layout is retried
		// from Update next frame instead of sizing cells negatively.
		if (size <= 0) {
			forceUpdateLayoutNextFrame = true;
			Debug.LogWarning("Refresh layout next frame, has egative size");
			return; }
		var margin = 4;
		size -= margin;
		infiniteScroll.columeCount = numColumns;
		infiniteScroll.SetCellSizes(new Vector2(size, size / cellWidthHeightRatio));
		var fontSizeIndex = Mathf.Clamp(numColumns - minColums, 0, FontSizes.Count - 1);
		var fontsize = FontSizes[fontSizeIndex];
		infiniteScroll.SetFontSizes(fontsize);
		infiniteScroll.Refresh();
		OnLayoutRefreshed?.Invoke();
	}

	#region Filters

	private void ShowAllInfos() {
		infiniteScroll.ShowMetacoms(true);
		infiniteScroll.ShowTitles(true);
	}

	private void ShowGestureFilter() {
		infiniteScroll.ShowMetacoms(false);
		infiniteScroll.ShowTitles(false);
	}

	private void ShowTextFilter() {
		infiniteScroll.ShowMetacoms(false);
		infiniteScroll.ShowTitles(true);
	}

	#endregion

	#region Overrides

	public virtual void RefreshUI() { }

	protected virtual void InitContentUI() {
		RemoveAllEntries();
		// sort gestures alphabetically
		var entriesToAdd = OrderAlphabetically ? allGesturesToShow.NaturalSortById(g => g.First.GestureData.id).ToList() : new List<Pair<Gesture, bool>>(allGesturesToShow);
		for (var i = 0; i < entriesToAdd.Count; i++) {
			var newEntry = entriesToAdd[i];
			var info = CreateNewEntry(newEntry.First, newEntry.Second);
			AllEntries.Add(info);
		}
		UpdateContentLayoutView();
		loadingSpinner.gameObject.SetActive(false);
		// Syncs the alphabet selector with the new top cell without waiting for a scroll.
		RefreshAlphabetSelection(Vector2.zero);	
		foreach (var callback in onLoadingFinishedCallbacks) callback?.Invoke();
	}

	protected InfiniteCellData CreateNewEntry(Gesture gesture, bool zoomState) {
		// Each cell carries the gesture, its zoom state and the shared video screen; 200 by 200 is
		// the size passed when the cell data is created.
		InfiniteCellData scrollData = new InfiniteCellData(new Vector2(200f, 200f), new CellDataForGesture(gesture, zoomState, videoScreen));
		infiniteScroll.Add(scrollData);
		return scrollData;
	}

	/// <summary>
	/// Unlike CreateNewEntry, this also records the cell in AllEntries and relayouts at once, for
	/// adding a single gesture after the build.
	/// </summary>
	public InfiniteCellData AddNewEntry(Gesture gest, bool zoomState) {
		var newData = CreateNewEntry(gest, zoomState);
		AllEntries.Add(newData);
		UpdateContentLayoutView();
		return newData;
	}
	#endregion
}
}
