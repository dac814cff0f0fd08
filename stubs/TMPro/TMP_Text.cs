// Stand-in for TextMesh Pro's TMP_Text: text with size and style. Nothing is drawn here.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField] private string m_text = string.Empty;
        [SerializeField] private float m_fontSize = 36;
        [SerializeField] private FontStyles m_fontStyle;

        public string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float fontSize
        {
            get { return m_fontSize; }
            set { m_fontSize = value; }
        }

        public FontStyles fontStyle
        {
            get { return m_fontStyle; }
            set { m_fontStyle = value; }
        }
    }
}
