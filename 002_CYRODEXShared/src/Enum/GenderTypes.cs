namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Explicit values from 1; a default zero matches no member.
    /// </summary>
    public enum GenderTypes
    {
        Male = 1,
        Female = 2,
        Others = 3
    }
}
