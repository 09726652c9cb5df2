// Stand-in for the NepDate package (not served): a Bikram Sambat date with the members this tree calls,
// converted to and from the Gregorian calendar through the month-length table in NepaliCalendar.
using System.Globalization;

namespace NepDate
{
    public readonly struct NepaliDate : IEquatable<NepaliDate>
    {
        private static readonly char[] PartSeparators = { '/', '-', '.', ' ', '_', '\\' };

        /// <summary>
        /// A BS date from its year, month (1-12) and day. Throws ArgumentOutOfRangeException when the date does
        /// not exist in the supported years.
        /// </summary>
        public NepaliDate(int yearBs, int monthBs, int dayBs)
        {
            if (yearBs < NepaliCalendar.MinYear || yearBs > NepaliCalendar.MaxYear || monthBs < 1 || monthBs > 12
                || dayBs < 1 || dayBs > NepaliCalendar.DaysInMonth(yearBs, monthBs))
            {
                throw new ArgumentOutOfRangeException(nameof(dayBs), $"{yearBs}/{monthBs}/{dayBs} is not a Bikram Sambat date between {NepaliCalendar.MinYear} and {NepaliCalendar.MaxYear}.");
            }

            (Year, Month, Day) = (yearBs, monthBs, dayBs);
            EnglishDate = NepaliCalendar.Epoch.AddDays(NepaliCalendar.ToDayNumber(yearBs, monthBs, dayBs));
        }

        /// <summary>
        /// A BS date from text such as "2080/01/15" or "2080-01-15" (year, month, day).
        /// </summary>
        public NepaliDate(string rawNepaliDate) : this(Split(rawNepaliDate))
        {
        }

        /// <summary>
        /// The BS date of the given Gregorian day (its time of day is ignored).
        /// </summary>
        public NepaliDate(DateTime englishDate)
        {
            (Year, Month, Day) = NepaliCalendar.FromDayNumber((englishDate.Date - NepaliCalendar.Epoch).Days);
            EnglishDate = englishDate.Date;
        }

        private NepaliDate((int Year, int Month, int Day) parts) : this(parts.Year, parts.Month, parts.Day)
        {
        }

        public int Year { get; }

        public int Month { get; }

        public int Day { get; }

        /// <summary>
        /// The same day in the Gregorian calendar, at midnight.
        /// </summary>
        public DateTime EnglishDate { get; }

        public DayOfWeek DayOfWeek => EnglishDate.DayOfWeek;

        /// <summary>
        /// Number of days in this date's month, which is also its last day.
        /// </summary>
        public int MonthEndDay => NepaliCalendar.DaysInMonth(Year, Month);

        public NepaliMonths MonthName => (NepaliMonths)Month;

        public static NepaliDate Now => new NepaliDate(DateTime.Now);

        public static readonly NepaliDate MinValue = new NepaliDate(NepaliCalendar.MinYear, 1, 1);

        public static readonly NepaliDate MaxValue = new NepaliDate(NepaliCalendar.MaxYear, 12, NepaliCalendar.DaysInMonth(NepaliCalendar.MaxYear, 12));

        /// <summary>
        /// Reads text such as "2080/01/15" or "2080-01-15". Throws FormatException when it is not three numbers,
        /// and ArgumentOutOfRangeException when the date does not exist.
        /// </summary>
        public static NepaliDate Parse(string rawNepaliDate) => new NepaliDate(rawNepaliDate);

        public static bool TryParse(string rawNepaliDate, out NepaliDate result)
        {
            try
            {
                result = new NepaliDate(rawNepaliDate);
                return true;
            }
            catch (Exception ex) when (ex is FormatException or ArgumentException)
            {
                result = default;
                return false;
            }
        }

        public NepaliDate AddDays(int days) => new NepaliDate(EnglishDate.AddDays(days));

        /// <summary>
        /// The same day the given number of months later (or earlier). When that month is shorter, the date is
        /// moved back to its last day, or with awayFromMonthEnd the days beyond its end carry into the next month.
        /// </summary>
        public NepaliDate AddMonths(int months, bool awayFromMonthEnd = false)
        {
            var monthIndex = Year * 12 + Month - 1 + months;
            var year = monthIndex / 12;
            var month = monthIndex % 12 + 1;
            var monthEnd = NepaliCalendar.DaysInMonth(year, month);
            return Day <= monthEnd || !awayFromMonthEnd
                ? new NepaliDate(year, month, Math.Min(Day, monthEnd))
                : new NepaliDate(year, month, monthEnd).AddDays(Day - monthEnd);
        }

        public TimeSpan Subtract(NepaliDate other) => this - other;

        /// <summary>
        /// 1 Shrawan that opens the fiscal year this date falls in (Shrawan to Ashad), moved by yearOffset years.
        /// </summary>
        public NepaliDate FiscalYearStartDate(int yearOffset = 0) => GetFiscalYearStartDate((Month >= 4 ? Year : Year - 1) + yearOffset);

        /// <summary>
        /// Last day of Ashad that closes the fiscal year this date falls in, moved by yearOffset years.
        /// </summary>
        public NepaliDate FiscalYearEndDate(int yearOffset = 0) => GetFiscalYearEndDate((Month >= 4 ? Year : Year - 1) + yearOffset);

        /// <summary>
        /// 1 Shrawan of the given year, the first day of that fiscal year.
        /// </summary>
        public static NepaliDate GetFiscalYearStartDate(int fiscalYear) => new NepaliDate(fiscalYear, 4, 1);

        /// <summary>
        /// Last day of Ashad of the year after the given one, the last day of that fiscal year.
        /// </summary>
        public static NepaliDate GetFiscalYearEndDate(int fiscalYear) => new NepaliDate(fiscalYear + 1, 3, NepaliCalendar.DaysInMonth(fiscalYear + 1, 3));

        /// <summary>
        /// The date as yyyy/MM/dd, e.g. "2080/01/05".
        /// </summary>
        public override string ToString() => ToString(DateFormats.YearMonthDay, Separators.ForwardSlash, true);

        /// <summary>
        /// The date with yyyy, MM and dd in the format replaced by its year, month and day.
        /// </summary>
        public string ToString(string format) => format
            .Replace("yyyy", Year.ToString("D4", CultureInfo.InvariantCulture))
            .Replace("MM", Month.ToString("D2", CultureInfo.InvariantCulture))
            .Replace("dd", Day.ToString("D2", CultureInfo.InvariantCulture));

        public string ToString(DateFormats dateFormat, Separators separator = Separators.ForwardSlash, bool leadingZeros = true) => leadingZeros
            ? ToString("yyyy/MM/dd")
            : string.Create(CultureInfo.InvariantCulture, $"{Year}/{Month}/{Day}");

        public static TimeSpan operator -(NepaliDate d1, NepaliDate d2) => d1.EnglishDate - d2.EnglishDate;

        public static bool operator ==(NepaliDate d1, NepaliDate d2) => d1.Equals(d2);

        public static bool operator !=(NepaliDate d1, NepaliDate d2) => !d1.Equals(d2);

        public static bool operator <(NepaliDate d1, NepaliDate d2) => d1.Key < d2.Key;

        public static bool operator <=(NepaliDate d1, NepaliDate d2) => d1.Key <= d2.Key;

        public static bool operator >(NepaliDate d1, NepaliDate d2) => d1.Key > d2.Key;

        public static bool operator >=(NepaliDate d1, NepaliDate d2) => d1.Key >= d2.Key;

        public bool Equals(NepaliDate other) => Key == other.Key;

        public override bool Equals(object obj) => obj is NepaliDate other && Equals(other);

        public override int GetHashCode() => Key;

        private int Key => Year * 10000 + Month * 100 + Day;

        private static (int, int, int) Split(string rawNepaliDate)
        {
            var parts = (rawNepaliDate ?? throw new FormatException("A Nepali date is required."))
                .Split(PartSeparators, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3
                || !int.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out var year)
                || !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out var month)
                || !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out var day))
            {
                throw new FormatException($"'{rawNepaliDate}' is not a Nepali date in the form yyyy/MM/dd.");
            }
            return (year, month, day);
        }
    }
}
