namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Unknown is the default zero; the genders count from 1.
    /// </summary>
    public enum GenderTypes
    {
        Unknown = 0,
        Male = 1,
        Female = 2,
        Others = 3,
        None = 4,
        Other = 5
    }
}
