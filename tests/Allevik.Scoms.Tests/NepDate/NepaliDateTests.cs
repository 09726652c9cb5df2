/*
 * Checks NepDate conversions at month and year boundaries, parsing, month lengths from its table,
 * date arithmetic, fiscal-year bounds and range checks. Each case names a Nepali date and the
 * English date expected for it.
 */
using NepDate;
using NepDate.Extensions;

namespace Allevik.Scoms.Tests;

public class NepaliDateTests
{
    [Theory]
    [InlineData(2000, 1, 1, "1943-04-14")]
    [InlineData(2080, 1, 1, "2023-04-14")]
    [InlineData(2080, 12, 30, "2024-04-12")]
    [InlineData(2081, 1, 1, "2024-04-13")]
    [InlineData(2081, 3, 31, "2024-07-15")]
    [InlineData(2081, 4, 1, "2024-07-16")]
    [InlineData(2082, 1, 1, "2025-04-14")]
    public void ConvertsBothWaysAtMonthAndYearEdges(int year, int month, int day, string englishDate)
    {
        var english = DateTime.Parse(englishDate, System.Globalization.CultureInfo.InvariantCulture);

        Assert.Equal(english, new NepaliDate(year, month, day).EnglishDate);
        // Adding 23 hours shows conversion uses only the calendar day, so any time on that day
        // maps to the same Nepali date.
        var nepali = english.AddHours(23).ToNepaliDate();
        Assert.Equal((year, month, day), (nepali.Year, nepali.Month, nepali.Day));
    }

    [Fact]
    public void ParsesSlashAndDashDatesAndRejectsBrokenOnes()
    {
        Assert.Equal(new NepaliDate(2080, 5, 1), NepaliDate.Parse("2080/05/01"));
        Assert.Equal("2080/05/01", NepaliDate.Parse("2080-5-1").ToString());
        // Missing parts throw from Parse but only return false from TryParse, and null is refused
        // the same way.
        Assert.Throws<FormatException>(() => NepaliDate.Parse("/01"));
        Assert.False(NepaliDate.TryParse("/01/01", out _));
        Assert.False(NepaliDate.TryParse(null, out _));
        // Day 32 is valid only where the table gives the month 32 days: month 3 has 31 in 2081 but
        // 32 in 2082.
        Assert.False(NepaliDate.TryParse("2081/03/32", out _));
        Assert.True(NepaliDate.TryParse("2082/03/32", out var asarEnd));
        Assert.Equal(new DateTime(2025, 7, 16), asarEnd.EnglishDate);
    }

    [Fact]
    public void MonthEndDayAndArithmeticFollowTheTable()
    {
        Assert.Equal(31, new NepaliDate(2081, 3, 1).MonthEndDay);
        Assert.Equal(32, new NepaliDate(2082, 3, 1).MonthEndDay);
        // A plain AddMonths clamps day 32 to the next month's last day, 31. With true, the extra
        // day carries into the month after, giving month 5 day 1.
        Assert.Equal(new NepaliDate(2082, 4, 31), new NepaliDate(2082, 3, 32).AddMonths(1));
        Assert.Equal(new NepaliDate(2082, 5, 1), new NepaliDate(2082, 3, 32).AddMonths(1, true));
        Assert.Equal(new NepaliDate(2081, 1, 1), new NepaliDate(2080, 12, 30).AddDays(1));
        // 366 is the length the table gives year 2081, counted from its first day to the next
        // year's first day.
        Assert.Equal(366, new NepaliDate(2082, 1, 1).Subtract(new NepaliDate(2081, 1, 1)).Days);
        Assert.True(new NepaliDate(2080, 12, 30) < new NepaliDate(2081, 1, 1));
    }

    [Fact]
    public void FiscalYearRunsFromShrawanToAsarEnd()
    {
        var baishakh = new NepaliDate(2081, 1, 15);
        // A fiscal year runs from month 4 day 1 to the following year's month 3 end, so a month-1
        // date belongs to the year that began in month 4 before it. GetFiscalYearEndDate takes the
        // starting year, and a negative argument steps back whole fiscal years.
        Assert.Equal(new NepaliDate(2080, 4, 1), baishakh.FiscalYearStartDate());
        Assert.Equal(new NepaliDate(2081, 3, 31), baishakh.FiscalYearEndDate());

        var shrawan = new NepaliDate(2081, 4, 1);
        Assert.Equal(new NepaliDate(2081, 4, 1), shrawan.FiscalYearStartDate());
        Assert.Equal(new NepaliDate(2082, 3, 32), shrawan.FiscalYearEndDate());
        Assert.Equal(new NepaliDate(2080, 4, 1), shrawan.FiscalYearStartDate(-1));
        Assert.Equal(new NepaliDate(2082, 3, 32), NepaliDate.GetFiscalYearEndDate(2081));
    }

    [Fact]
    public void RejectsDatesOutsideTheTable()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => new NepaliDate(1999, 12, 30));
        Assert.Throws<ArgumentOutOfRangeException>(() => new NepaliDate(2080, 13, 1));
        // The English day before MinValue's is already out of range, and AddDays past MaxValue
        // throws rather than wrapping.
        Assert.Throws<ArgumentOutOfRangeException>(() => new DateTime(1943, 4, 13).ToNepaliDate());
        Assert.Throws<ArgumentOutOfRangeException>(() => NepaliDate.MaxValue.AddDays(1));
        Assert.Equal(NepaliDate.MinValue, new DateTime(1943, 4, 14).ToNepaliDate());
    }
}
