/*
 * Renders the Gregorian and Nepali date-range pickers with the UI library's services registered,
 * opens each one by clicking its text input, and works on the two calendar cards that appear:
 * index 0 sets the start and index 1 the end. The tests check that each card greys or disables the
 * days past the other end, that picking a day reports nothing until Apply, and that Apply reports
 * the range, rewrites the input and closes the cards.
 */
using Bunit;
using CYRODEX.UI.Components.Components.DateRangePicker;
using CYRODEX.UI.Components.Dtos;
using CYRODEX.UI.Components.Extensions;

namespace Allevik.Scoms.Tests;

public class DateRangePickerTests : BunitContext
{
    /// <summary>
    /// xUnit builds a new instance, and so a new bunit context, for each test. AddNEAPESUI
    /// registers what the pickers inject. Loose mode makes any JavaScript call the pickers make
    /// return a default instead of failing the render.
    /// </summary>
    public DateRangePickerTests()
    {
        Services.AddNEAPESUI();
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    /// <summary>
    /// Gregorian days are buttons inside the card's section. Single fails the test unless exactly
    /// one button in that card reads the given day number.
    /// </summary>
    private static AngleSharp.Dom.IElement Day(AngleSharp.Dom.IElement calendar, string day) =>
        calendar.QuerySelectorAll("section button").Single(b => b.TextContent.Trim() == day);

    [Fact]
    public void EnglishRangeLinksBothCalendarsAndAppliesOnlyOnApply()
    {
        // Stays null until OnDateRangeChanged fires, so the Assert.Null below shows that a bare
        // pick reports nothing.
        DateRange applied = null;
        var picker = Render<CYRODEXDateRangePicker>(p => p
            .Add(x => x.FromDate, new DateTime(2024, 3, 10))
            .Add(x => x.ToDate, new DateTime(2024, 3, 20))
            .Add(x => x.OnDateRangeChanged, r => applied = r));
        // The input shows both ends as yyyy/MM/dd, joined by " - ".
        Assert.Equal("2024/03/10 - 2024/03/20", picker.Find("input").GetAttribute("value"));

        picker.Find("input").Click();
        var calendars = picker.FindAll("div.card");
        // With a range of 10 to 20, the start card disables 21 because it lies after the end. The
        // end card disables 9 because it lies before the start, but leaves the start day 10 open.
        Assert.True(Day(calendars[0], "21").HasAttribute("disabled"));
        Assert.True(Day(calendars[1], "9").HasAttribute("disabled"));
        Assert.False(Day(calendars[1], "10").HasAttribute("disabled"));

        // Picking 5 moves only the pending start, so the callback has not run yet.
        Day(picker.FindAll("div.card")[0], "5").Click();
        Assert.Null(applied);
        picker.FindAll("button").Single(b => b.TextContent == "Apply").Click();

        // Apply sends the picked start of 5 with the untouched end of 20, and the input is
        // rewritten to match.
        Assert.Equal(new DateTime(2024, 3, 5), applied.FromDate);
        Assert.Equal(new DateTime(2024, 3, 20), applied.ToDate);
        Assert.Equal("2024/03/05 - 2024/03/20", picker.Find("input").GetAttribute("value"));
        // Apply also closes the popup, so no calendar card is left.
        Assert.Empty(picker.FindAll("div.card"));
    }

    [Fact]
    public void NepaliRangeKeepsPicksInsideTheOtherEndAndAppliesThem()
    {
        // The Nepali picker takes and reports both ends as yyyy/MM/dd strings rather than DateTime
        // values.
        NepaliDateRange applied = null;
        var picker = Render<CYRODEXNepaliDateRangePicker>(p => p
            .Add(x => x.FromDate, "2080/05/10")
            .Add(x => x.ToDate, "2080/05/20")
            .Add(x => x.OnDateRangeChanged, r => applied = r));
        Assert.Equal("2080/05/10 - 2080/05/20", picker.Find("input").GetAttribute("value"));

        picker.Find("input").Click();
        // Nepali days are h6 headings, not buttons, so an out-of-range day carries no disabled
        // attribute. Such days are told apart only by their class and an inline grey colour.
        AngleSharp.Dom.IElement NepaliDay(int calendar, string day) =>
            picker.FindAll("div.card")[calendar].QuerySelectorAll("section h6").Single(h => h.TextContent == day);
        // Day 21 lies after the end of 20, so the start card keeps the regular class for it but
        // draws it in grey.
        Assert.Equal("regular", NepaliDay(0, "21").ClassName);
        Assert.Equal("color: #b3b3b3;", NepaliDay(0, "21").GetAttribute("style"));
        Assert.Equal("selectedDate", NepaliDay(1, "15").ClassName);
        // Day 9 lies before the start of 10, so the end card greys it.
        Assert.Equal("color: #b3b3b3;", NepaliDay(1, "9").GetAttribute("style"));

        // Day 25 lies after the old end of 20 but also after the start, so the end card accepts it
        // and Apply reports 10 to 25.
        NepaliDay(1, "25").Click();
        picker.FindAll("button").Single(b => b.TextContent == "Apply").Click();

        Assert.Equal("2080/05/10", applied.FromDate);
        Assert.Equal("2080/05/25", applied.ToDate);
        Assert.Equal("2080/05/10 - 2080/05/25", picker.Find("input").GetAttribute("value"));
    }

    [Fact]
    public void WithoutAnEndDateTheFromCalendarLeavesEveryDayOpen()
    {
        // Only a start is given. With no end, the start card has no upper bound, and days before
        // the start of 10 are not closed off either, so 5 and 21 both stay enabled.
        var picker = Render<CYRODEXDateRangePicker>(p => p.Add(x => x.FromDate, new DateTime(2024, 3, 10)));

        picker.Find("input").Click();

        Assert.False(Day(picker.FindAll("div.card")[0], "5").HasAttribute("disabled"));
        Assert.False(Day(picker.FindAll("div.card")[0], "21").HasAttribute("disabled"));
    }

    [Fact]
    public void NepaliCalendarStaysOnItsFirstMonthWhenSteppedBackFromIt()
    {
        // Both ends fall in month 01 of 2000, and the back arrow of the start card is pressed once
        // from there.
        var picker = Render<CYRODEXNepaliDateRangePicker>(p => p
            .Add(x => x.FromDate, "2000/01/05")
            .Add(x => x.ToDate, "2000/01/20"));
        picker.Find("input").Click();

        picker.FindAll("div.card")[0].QuerySelector("button:has(i.fa-arrow-left)").Click();

        // The card's year and month selectors are inputs whose value attributes read the year,
        // then the month name. After the step back they must still read 2000 and Baishakh rather
        // than an earlier month.
        var shown = picker.FindAll("div.card")[0].QuerySelectorAll("input.form-select").Select(i => i.GetAttribute("value")).ToArray();
        Assert.Equal(new[] { "2000", "Baishakh" }, shown);
    }
}
