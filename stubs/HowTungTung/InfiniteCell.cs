// Stand-in for HowTungTung's InfiniteCell: a grid cell that is handed its data by the scroll view.
using UnityEngine;

namespace HowTungTung
{
    public class InfiniteCell : MonoBehaviour
    {
        private InfiniteCellData cellData;

        public RectTransform RectTransform => (RectTransform)transform;

        /// <summary>
        /// Setting it, even to the same data again, calls OnUpdate.
        /// </summary>
        public InfiniteCellData CellData
        {
            get { return cellData; }
            set
            {
                cellData = value;
                OnUpdate();
            }
        }

        public virtual void OnUpdate()
        {
        }
    }
}
