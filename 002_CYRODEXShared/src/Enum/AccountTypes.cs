namespace CYRODEX.Shared.Enum
{
    public enum AccountTypes
    {
        Saving,
        Current
    }
}
