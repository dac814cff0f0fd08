/*
 * Lets the user browse categories as grid cells, drill into subcategories, and finally see one
 * category's gestures. Category levels are filled into the inherited infiniteScroll. When a
 * clicked category has no children, the view hides its own category panel and loads that
 * category's gestures into the separate gestureScrollView instead. A stack records which category
 * was shown before each click, so GoBack can rebuild the previous level. At the root level, GoBack
 * hands control back to the screen handler. The barrierFree flag is passed to every gesture count,
 * gesture lookup and cell, so it decides which categories appear and what they contain.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using TenEyes;
using System.Linq;
using HowTungTung;

namespace PRIBEVIA
{
    public class CategoryScrollView : GestureScrollView
    {
        /// <summary>
        /// Passed to gesture counting, gesture lookup and each category cell, so it filters both
        /// which categories are listed and which gestures a leaf category shows.
        /// </summary>
        [SerializeField] private bool barrierFree = true;
        [SerializeField] private GameObject filterButtonParent;
        [SerializeField] private FilterToggleButton filterButtonAll;
        [SerializeField] private GameObject categoryPanel;
        [SerializeField] private GestureScrollView gestureScrollView;
        [SerializeField] private GameObject generalHeader;
        [SerializeField] private TMP_Text singleHeaderText;
        /// <summary>
        /// Read only on the first access of rootCategories, because the list is cached afterwards;
        /// changing it later has no effect on the root level.
        /// </summary>
        [SerializeField] private bool addAllGesturesCategory;

        /// <summary>
        /// Holds the category shown before each drill-down; the root level is pushed as null, so
        /// popping null means the root list must be rebuilt.
        /// </summary>
        private Stack<DBCategory> currentCategoryStack = new Stack<DBCategory>();
        private DBCategory currentCategory;

        private List<DBCategory> _rootCategories;
        /// <summary>
        /// Built once on first access and then reused. It is copied into a new list so inserting
        /// the all-gestures entry at index 0 leaves the container's own list unchanged.
        /// </summary>
        private List<DBCategory> rootCategories
        {
            get 
            {
                if (_rootCategories == null)
                {
                    _rootCategories = new List<DBCategory>(Singleton<CoreData>.Instance.CategoryContainer.RootCategories);

                    if(addAllGesturesCategory)
                    {
                        _rootCategories.Insert(0, DBCategory.AllGesturesCategory);
                    }
                }

                return _rootCategories;
            }
        }

        /// <summary>
        /// Returns a new empty list on every read, so this view supplies no gestures of its own
        /// through this property.
        /// </summary>
        protected override List<Pair<Gesture, bool>> allGesturesToShow
        {
            get
            {
                return new List<Pair<Gesture, bool>>();
            }
        }

        /// <summary>
        /// Rebuilds the root level only if the user had drilled into a category or nothing has been
        /// built yet; a root list already on screen is kept as it is.
        /// </summary>
        public override void RefreshUI()
        {
            categoryPanel.SetActive(true);
            gestureScrollView.gameObject.SetActive(false);

            if (currentCategoryStack.Count != 0 || AllEntries.Count == 0)
            {
                currentCategoryStack.Clear();
                currentCategory = null;

                CreateUIForCategory(null, rootCategories);
            }
        }
        /// <summary>
        /// Undoes one OnCategoryClicked. For example, going root → A (has children) → A1 (leaf)
        /// leaves the stack as [null, A]. The first GoBack pops A and shows A's children. The
        /// second pops null and shows the root list. A third, with the stack empty, leaves the
        /// screen.
        /// </summary>
        public void GoBack()
        {
            if (currentCategoryStack.Count > 0)
            {
                // Carries the column count the user may have changed in the gesture view back into
                // this view, clamped to this view's own limits.
                int columns = Mathf.Clamp(gestureScrollView.numColumns, minColums, maxColums);

                if (columns != numColumns)
                {
                    numColumns = columns;
                }

                DBCategory shownCategory = currentCategoryStack.Count > 0 ? currentCategoryStack.Pop() : null;
                List<DBCategory> categoriesForLevel = shownCategory == null ? rootCategories : Singleton<CoreData>.Instance.CategoryContainer.GetChildrenCategories(shownCategory);

                CreateUIForCategory(shownCategory, categoriesForLevel);
                currentCategory = shownCategory;
            }
            else
            {
                Singleton<CoreData>.Instance.ScreenHandler.GoBack();
            }
        }

        /// <summary>
        /// Replaces the current cells with one 200x200 cell per category in categoriesForLevel.
        /// Both infiniteScroll and AllEntries are cleared first, so the two stay in step. A null
        /// shownCategory means the root level, which shows the general header instead of a category
        /// name.
        /// </summary>
        private void CreateUIForCategory(DBCategory shownCategory, List<DBCategory> categoriesForLevel)
        {
            categoryPanel.SetActive(true);
            gestureScrollView.gameObject.SetActive(false);
            filterButtonParent.SetActive(false);

            infiniteScroll.Clear();
            AllEntries.Clear();

            foreach (DBCategory c in categoriesForLevel)
            {
                // Categories with no gestures under the current barrierFree setting get no cell at
                // all.
                if (Singleton<CoreData>.Instance.GestureContainer.GetTotalNumberOfChildrenGesturesForCategory(c, barrierFree) == 0)
                {
                    continue;
                }

                InfiniteCellData newCellData = new InfiniteCellData(new Vector2(200, 200), new CellDataForCategory(c, barrierFree, OnCategoryClicked));
                infiniteScroll.Add(newCellData);
                AllEntries.Add(newCellData);
            }

            generalHeader.SetActive(shownCategory == null);
            singleHeaderText.text = shownCategory == null ? "" : shownCategory.FormattedName;

            // Runs after all cells have been added, so the layout is computed from the final entry
            // list.
            UpdateContentLayoutView();
        }

        /// <summary>
        /// Show subcategories if avaliable and then the gestures for the clicked category
        /// </summary>
        private void OnCategoryClicked(DBCategory category)
        {
            // Pushes the previous category before branching, so GoBack works whether this click
            // opened a sublevel or a gesture list.
            List<DBCategory> subcategories = Singleton<CoreData>.Instance.CategoryContainer.GetChildrenCategories(category);
            currentCategoryStack.Push(currentCategory);

            if (subcategories.Count > 0)
            {
                CreateUIForCategory(category, subcategories);
            }
            else
            {
                // This is a leaf category: the category panel is swapped for the gesture view, and
                // the filter buttons are shown only here.
                filterButtonParent.SetActive(true);
                categoryPanel.SetActive(false);
                gestureScrollView.gameObject.SetActive(true);

                gestureScrollView.Reset();
                List<Gesture> gestures = Singleton<CoreData>.Instance.GestureContainer.GetGesturesForCategory(category, barrierFree);
                // Sorted naturally by gesture id, so for example an id ending in 2 comes before
                // one ending in 10.
                gestures = NaturalComparer.NaturalSortById(gestures, g => g.GestureData.id).ToList();
                // Hands this view's column count to the gesture view, clamped to that view's
                // limits; GoBack copies it back the other way.
                gestureScrollView.numColumns = Mathf.Clamp(numColumns, gestureScrollView.minColums, gestureScrollView.maxColums);

                gestureScrollView.LoadGestures(gestures.Select(g => new Pair<Gesture, bool>(g, false)).ToList(), null);
                
                generalHeader.SetActive(false);
                singleHeaderText.text = category.FormattedName;
                
                if (filterButtonAll != null)
                {
                    // Simulates a click on the "all" filter button so each newly opened category
                    // starts unfiltered.
                    filterButtonAll.onClick?.Invoke();
                }
            }
            currentCategory = category;
        }
    }
}
