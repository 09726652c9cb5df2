namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Explicit values from 1; a default zero matches no member.
    /// </summary>
    public enum OrgnTypes
    {
        Academic = 1,
        Technology = 2,
        Warehouse = 3,
        Retail = 4,
        Service = 5,
        Manufacturing = 6,
        Health = 7,
        Consortium = 8,
        HeadOffice = 9,
        Profit = 10,
        Corporate = 11,
        Hotel = 12,
        Pan = 13,
        // A school is an academic organisation: one type under two names.
        School = Academic,
        ClassBased = 15,
        customer = 16
    }
}
