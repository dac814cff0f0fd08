using HowTungTung;
using UnityEngine;
using UnityEngine.UI;
using static PRIBEVIA.Player.SceneKit;

namespace PRIBEVIA.Player
{
    /// <summary>
    /// The small scene of the grid test component: a grid filled with the normal signs, and the
    /// content loader the gesture container asks which assets exist, and the test component's
    /// buttons for three or four columns and for snapping to the last cell.
    /// </summary>
    public static class GridTestScene
    {
        public static GameObject Build()
        {
            GameObject root = new GameObject("GridTest");
            root.SetActive(false);
            Node<CoreData>("CoreData", root.transform);
            Node<AddressablesRemoteLoader>("ContentLoader", root.transform);
            ScrollRect scroll = Node<ScrollRect>("Grid", root.transform, true, 900, 700);
            scroll.content = (RectTransform)Node("Content", scroll.transform, true, 900, 0).transform;
            VerticalGridInfiniteScrollView grid = scroll.gameObject.AddComponent<VerticalGridInfiniteScrollView>();
            grid.scrollRect = scroll;
            grid.cellPrefab = Prefab("Cell").AddComponent<InfiniteCell>();
            InfiniteScrollViewTest test = Set(Node<InfiniteScrollViewTest>("GridTest", root.transform), "infiniteScrollView", grid);
            Button("Columns3", root.transform, "3", () => test.SetColumnCount(3));
            Button("Columns4", root.transform, "4", () => test.SetColumnCount(4));
            Button("LastCell", root.transform, "Ende", () => test.TestSetIndex(grid.cellList.Count - 1));
            return root;
        }
    }
}
