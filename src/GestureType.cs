namespace PRIBEVIA
{
    public enum GestureType
    {
        Default,
        Sentence,
        Complex,
        Synonym,
        CompositionSpecial
    }
}
