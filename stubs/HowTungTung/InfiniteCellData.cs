// Stand-in for HowTungTung's InfiniteCellData: one entry of the infinite grid and how to show it.
using UnityEngine;

namespace HowTungTung
{
    public class InfiniteCellData
    {
        public Vector2 cellSize;
        public object data;

        /// <summary>
        /// Position in the scroll view's data list, kept up to date by the view.
        /// </summary>
        public int index;

        public int fontSize;
        public bool showMetacom = true;
        public bool showTitle = true;

        public InfiniteCellData(Vector2 cellSize, object data)
        {
            this.cellSize = cellSize;
            this.data = data;
        }
    }
}
