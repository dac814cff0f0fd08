namespace PRIBEVIA
{
    public enum FilterType
    {
        AllInfos,
        OnlyText,
        GestureOnly
    }
}
