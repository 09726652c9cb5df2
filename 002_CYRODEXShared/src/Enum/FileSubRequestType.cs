namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Explicit values from 1; a default zero matches no member.
    /// </summary>
    public enum FileSubRequestType
    {
        Images = 1,
        Documents = 2,
        Subscription = 3
    }
}
