namespace TenEyes.Models
{
    /// <summary>
    /// Marks the data a grid cell shows.
    /// </summary>
    public interface ICellData
    {
    }
}
