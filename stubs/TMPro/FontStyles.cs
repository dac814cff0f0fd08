// Stand-in for TextMesh Pro's FontStyles.
namespace TMPro
{
    public enum FontStyles
    {
        Normal = 0,
        Bold = 1
    }
}
