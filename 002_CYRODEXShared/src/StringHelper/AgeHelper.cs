using NepDate;

namespace CYRODEX.Shared.StringHelper;

public static class AgeHelper
{
    /// <summary>
    /// Age on today's Nepali date from a Nepali date of birth, in whole years and months; empty when
    /// the date is missing or not a valid Nepali date.
    /// </summary>
    public static string GetAgeAndMonth(string? dob)
    {
        if (string.IsNullOrWhiteSpace(dob) || !NepaliDate.TryParse(dob, out NepaliDate birthDate))
        {
            return string.Empty;
        }
        NepaliDate today = NepaliDate.Now;
        int years = today.Year - birthDate.Year;
        int months = today.Month - birthDate.Month;
        if (today.Day < birthDate.Day)
        {
            months--;
        }
        if (months < 0)
        {
            years--;
            months += 12;
        }
        return $"{years} Years {months} Months";
    }
}
