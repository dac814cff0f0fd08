namespace PRIBEVIA
{
    /// <summary>
    /// The licence server's answers; Success is the HTTP status 200, the others are the app's own.
    /// </summary>
    public enum ResponseCodeEnum
    {
        Success = 200,
        GenericError = 1,
        Timeout = 2,
        Expired = 3
    }
}
