namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// Amounts printed on invoices.
/// </summary>
public static class AmountHelper
{
    /// <summary>
    /// Amount in words on the Nepali scale, as <see cref="StringHelper.NepaliAmountToWords"/>.
    /// </summary>
    public static string NepaliAmountToWords(string? amount) => StringHelper.NepaliAmountToWords(amount);
}
