using System.Collections.Generic;

namespace PRIBEVIA
{
    /// <summary>
    /// Everything a PDF generator needs from a print layout, taken from the screen at the moment
    /// the PDF is made.
    /// </summary>
    public class PDFContentObject
    {
        public string Title { get; set; } = string.Empty;
        public PDFLayout.Type LayoutType { get; set; }
        public PDFLayout.Orientation LayoutOrientation { get; set; }
        public int Columns { get; set; } = 1;
        public List<Item> Items { get; set; } = new List<Item>();

        public class Item
        {
            /// <summary>
            /// PNG bytes, null when the item has no picture.
            /// </summary>
            public byte[] Picture { get; set; }
            public string Name { get; set; }
        }
    }
}
