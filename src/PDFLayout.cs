namespace PRIBEVIA
{
    /// <summary>
    /// Stored print layout lists keep these values as numbers, so the order must not change.
    /// </summary>
    public class PDFLayout
    {
        public enum Type
        {
            Poster,
            Book
        }

        public enum Orientation
        {
            Portrait,
            Landscape
        }
    }
}
