using NepDate;

namespace Allevik.Scoms.Shared.Helper;

public static class NepaliDateHelper
{
    /// <summary>
    /// The Bikram Sambat date of a day, for example "2081/04/15".
    /// </summary>
    public static string GenerateBsDate(DateTime date) => new NepaliDate(date).ToString();
}
