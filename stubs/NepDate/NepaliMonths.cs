// Stand-in for the NepDate package (not served): the months, formats and separators this tree names.
namespace NepDate
{
    /// <summary>
    /// The twelve Bikram Sambat months, numbered 1 (Baishakh) to 12 (Chaitra) like <see cref="NepaliDate.Month"/>.
    /// </summary>
    public enum NepaliMonths
    {
        Baishakh = 1,
        Jestha,
        Ashad,
        Shrawan,
        Bhadra,
        Ashoj,
        Kartik,
        Mangsir,
        Poush,
        Magh,
        Falgun,
        Chaitra,
    }

    /// <summary>
    /// Order of the date parts in <see cref="NepaliDate.ToString(DateFormats, Separators, bool)"/>.
    /// </summary>
    public enum DateFormats
    {
        YearMonthDay = 0,
    }

    /// <summary>
    /// Separator between the date parts in <see cref="NepaliDate.ToString(DateFormats, Separators, bool)"/>.
    /// </summary>
    public enum Separators
    {
        ForwardSlash = 0,
    }
}
