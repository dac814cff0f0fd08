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
        public Vector2 CurrentCellSize
        {
            get
            {
                if (cellSizeSet || dataList.Count == 0)
                {
                    return cellSize;
                }
                return dataList[0].cellSize;
            }
        }

        private int Columns => System.Math.Max(1, columeCount);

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
            HashSet<int> toRemove = new HashSet<int>(indices);
            for (int i = dataList.Count - 1; i >= 0; i--)
            {
                if (toRemove.Contains(dataList[i].index))
                {
                    dataList.RemoveAt(i);
                    InfiniteCell cell = cellList[i];
                    cellList.RemoveAt(i);
                    if (cell != null)
                    {
                        DestroyImmediate(cell.gameObject);
                    }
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
                if (cell != null)
                {
                    DestroyImmediate(cell.gameObject);
                }
            }
            cellList.Clear();
            dataList.Clear();
            if (scrollRect != null && scrollRect.content != null)
            {
                scrollRect.content.anchoredPosition = new Vector2(scrollRect.content.anchoredPosition.x, 0);
                UpdateContentSize();
            }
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
            if (index < 0 || index >= dataList.Count)
            {
                return;
            }
            RectTransform content = scrollRect.content;
            float rowHeight = CurrentCellSize.y;
            float contentHeight = content.sizeDelta.y;
            float viewHeight = ((RectTransform)scrollRect.transform).rect.height;
            float maxY = System.Math.Max(0f, contentHeight - viewHeight);
            float y = Mathf.Clamp(index / Columns * rowHeight, 0, maxY);
            content.anchoredPosition = new Vector2(content.anchoredPosition.x, y);
            float normalized = maxY > 0 ? 1f - y / maxY : 1f;
            scrollRect.onValueChanged.Invoke(new Vector2(0, normalized));
        }

        public void SetCellSizes(Vector2 size)
        {
            cellSize = size;
            cellSizeSet = true;
            foreach (InfiniteCellData data in dataList)
            {
                data.cellSize = size;
            }
            for (int i = 0; i < dataList.Count; i++)
            {
                Place(i);
            }
            UpdateContentSize();
        }

        public void SetFontSizes(int fontSize)
        {
            foreach (InfiniteCellData data in dataList)
            {
                data.fontSize = fontSize;
            }
            RefreshCells();
        }

        public void ShowMetacoms(bool show)
        {
            foreach (InfiniteCellData data in dataList)
            {
                data.showMetacom = show;
            }
            RefreshCells();
        }

        public void ShowTitles(bool show)
        {
            foreach (InfiniteCellData data in dataList)
            {
                data.showTitle = show;
            }
            RefreshCells();
        }

        private void Place(int i)
        {
            InfiniteCell cell = cellList[i];
            if (cell == null)
            {
                return;
            }
            Vector2 size = CurrentCellSize;
            RectTransform rt = cell.RectTransform;
            rt.anchoredPosition = new Vector2(i % Columns * size.x, 0f - i / Columns * size.y);
            rt.sizeDelta = dataList[i].cellSize;
        }

        private void UpdateContentSize()
        {
            RectTransform content = scrollRect.content;
            int rows = (dataList.Count + Columns - 1) / Columns;
            content.sizeDelta = new Vector2(content.sizeDelta.x, rows * CurrentCellSize.y);
        }

        private void RefreshCells()
        {
            for (int i = 0; i < dataList.Count; i++)
            {
                if (cellList[i] != null)
                {
                    cellList[i].CellData = dataList[i];
                }
            }
        }
    }
}
