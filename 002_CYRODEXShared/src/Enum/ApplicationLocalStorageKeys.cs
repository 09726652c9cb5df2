namespace CYRODEX.Shared.Enum;

/// <summary>
/// Local storage key names; each member's name is the key.
/// </summary>
public enum ApplicationLocalStorageKeys
{
    studentSections,
    groupTypes
}
