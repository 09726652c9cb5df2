namespace CYRODEX.Shared.Enum;

/// <summary>
/// Explicit values from 1; a default zero matches no member.
/// </summary>
public enum PaperSize
{
    A4 = 1,
    A5 = 2,
    Letter = 3,
    Custom = 4
}
