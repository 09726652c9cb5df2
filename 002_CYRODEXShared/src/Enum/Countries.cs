namespace CYRODEX.Shared.Enum;

/// <summary>
/// Country ids as the tenant office profile holds them (CountryId).
/// </summary>
public enum Countries
{
    Nepal = 152
}
