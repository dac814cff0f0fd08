// Stand-in for Unity's RectTransform: a UI element's position and size; rect follows sizeDelta and,
// for anchors set apart (stretched), the parent's size.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        [SerializeField] private Vector2 m_AnchoredPosition;
        [SerializeField] private Vector2 m_SizeDelta;
        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get { return m_AnchoredPosition; }
            set { m_AnchoredPosition = value; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { m_AnchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { m_AnchorMax = value; }
        }

        public Rect rect
        {
            get
            {
                Rect parentRect = parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
                // x and y stay 0 here, while Unity sets them to minus the pivot times the size,
                // for example -50 for a 100-wide centred rect.
                return new Rect(0, 0, (m_AnchorMax.x - m_AnchorMin.x) * parentRect.width + m_SizeDelta.x,
                    (m_AnchorMax.y - m_AnchorMin.y) * parentRect.height + m_SizeDelta.y);
            }
        }
    }
}
