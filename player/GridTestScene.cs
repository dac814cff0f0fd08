using HowTungTung;
using UnityEngine;
using UnityEngine.UI;
using static PRIBEVIA.Player.SceneKit;

namespace PRIBEVIA.Player
{
    /// <summary>
    /// The small scene of the grid test component: a grid filled with the normal signs, and the
    /// content loader the gesture container asks which assets exist.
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
            Set(Node<InfiniteScrollViewTest>("GridTest", root.transform), "infiniteScrollView", grid);
            return root;
        }
    }
}
