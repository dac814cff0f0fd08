namespace PRIBEVIA
{
    public interface IDBEntry
    {
        bool Valid { get; }

        void RemoveWhitespaces();
    }
}
