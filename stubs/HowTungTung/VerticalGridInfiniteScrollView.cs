// Stand-in for HowTungTung's VerticalGridInfiniteScrollView: one cell per entry, laid out in columns.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace HowTungTung
{
    public class VerticalGridInfiniteScrollView : MonoBehaviour
    {
        public ScrollRect scrollRect;
        public InfiniteCell cellPrefab;
        public int columeCount = 1;

        /// <summary>
        /// cellList[i] shows dataList[i].
        /// </summary>
        public List<InfiniteCell> cellList = new List<InfiniteCell>();

        private readonly List<InfiniteCellData> dataList = new List<InfiniteCellData>();
        private Vector2 cellSize;
        private bool cellSizeSet;

        /// <summary>
        /// The size last given to SetCellSizes; before that, the first entry's size.
        /// </summary>
        public Vector2 CurrentCellSize => cellSizeSet || dataList.Count == 0 ? cellSize : dataList[0].cellSize;

        public void Add(InfiniteCellData data)
        {
            data.index = dataList.Count;
            dataList.Add(data);
            InfiniteCell cell = Instantiate(cellPrefab, scrollRect.content);
            cellList.Add(cell);
            Place(data.index);
            UpdateContentSize();
            cell.CellData = data;
        }

        /// <summary>
        /// Removes the entries whose index is listed (indices as they are before this call), then
        /// numbers the rest 0..n-1 again. Unknown and repeated indices are ignored.
        /// </summary>
        public void Remove(int[] indices)
        {
            for (int i = dataList.Count - 1; i >= 0; i--)
            {
                if (System.Array.IndexOf(indices, i) >= 0)
                {
                    dataList.RemoveAt(i);
                    DestroyImmediate(cellList[i].gameObject);
                    cellList.RemoveAt(i);
                }
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                dataList[i].index = i;
            }
            Refresh();
        }

        public void Clear()
        {
            foreach (InfiniteCell cell in cellList)
            {
                DestroyImmediate(cell.gameObject);
            }
            cellList.Clear();
            dataList.Clear();
            scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, 0);
            UpdateContentSize();
        }

        /// <summary>
        /// Lays every cell out again and hands each its data.
        /// </summary>
        public void Refresh()
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                Place(i);
            }
            UpdateContentSize();
            RefreshCells();
        }

        /// <summary>
        /// Scrolls so that the row holding the entry is at the top; duration is ignored, the jump
        /// is immediate.
        /// </summary>
        public void Snap(int index, float duration)
        {
            RectTransform content = scrollRect.content;
            float maxY = System.Math.Max(0f, content.sizeDelta.y - ((RectTransform)scrollRect.transform).rect.height);
            float y = Mathf.Clamp(index / columeCount * CurrentCellSize.y, 0, maxY);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, y);
            scrollRect.onValueChanged.Invoke(new Vector2(0, maxY > 0 ? 1f - y / maxY : 1f));
        }

        /// <summary>
        /// Takes effect with the next Refresh, which the callers make next.
        /// </summary>
        public void SetCellSizes(Vector2 size)
        {
            cellSize = size;
            cellSizeSet = true;
            dataList.ForEach(d => d.cellSize = size);
        }

        /// <summary>
        /// Takes effect with the next Refresh, which the caller makes next.
        /// </summary>
        public void SetFontSizes(int fontSize)
        {
            dataList.ForEach(d => d.fontSize = fontSize);
        }

        public void ShowMetacoms(bool show)
        {
            dataList.ForEach(d => d.showMetacom = show);
            RefreshCells();
        }

        public void ShowTitles(bool show)
        {
            dataList.ForEach(d => d.showTitle = show);
            RefreshCells();
        }

        private void Place(int i)
        {
            Vector2 size = CurrentCellSize;
            RectTransform rt = cellList[i].RectTransform;
            rt.anchoredPosition = new Vector2(i % columeCount * size.x, 0f - i / columeCount * size.y);
            rt.sizeDelta = dataList[i].cellSize;
        }

        private void UpdateContentSize()
        {
            RectTransform content = scrollRect.content;
            int rows = (dataList.Count + columeCount - 1) / columeCount;
            content.sizeDelta = new Vector2(content.sizeDelta.x, rows * CurrentCellSize.y);
        }

        private void RefreshCells()
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                cellList[i].CellData = dataList[i];
            }
        }
    }
}
