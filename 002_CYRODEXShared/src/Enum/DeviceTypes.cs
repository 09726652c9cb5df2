namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Explicit values from 1; a default zero matches no member.
    /// </summary>
    public enum DeviceTypes
    {
        Android = 1,
        iOS = 2,
        Windows = 3,
        Web = 4,
        Mac = 5,
        Linux = 6,
        Other = 7,
        All = 8
    }
}
