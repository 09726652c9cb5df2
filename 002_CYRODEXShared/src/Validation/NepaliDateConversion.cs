using NepDate;

namespace CYRODEX.Shared.Validation;

public static class NepaliDateConversion
{
    /// <summary>
    /// The Gregorian (AD) date of a Nepali (BS) date, as yyyy/MM/dd; empty when the text is not a
    /// valid Nepali date.
    /// </summary>
    public static string ConvertNepaliDateToRoman(this string? nepaliDate) =>
        !string.IsNullOrWhiteSpace(nepaliDate) && NepaliDate.TryParse(nepaliDate, out NepaliDate date)
            ? date.EnglishDate.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.InvariantCulture)
            : string.Empty;
}
