namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// All is the default zero; the device types count from 1.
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
        All = 0
    }
}
