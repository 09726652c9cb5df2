/*
 * Opens the Nepali date picker on a given date and checks it shows that month's days with the
 * given day marked. A picked day is reported through OnSelect in yyyy/MM/dd form, written to the
 * input, and closes the calendar.
 */
using Allevik.Scoms.Shared.Components.Calendar;
using Bunit;
using NepDate;

namespace Allevik.Scoms.Tests;

public class DatePickerComponentTests : BunitContext
{
    [Fact]
    public void OpensOnTheMonthOfItsDateAndADayCanBePicked()
    {
        // Loose mode answers any script call the picker makes with a default, so none needs to be
        // set up.
        JSInterop.Mode = JSRuntimeMode.Loose;
        string? picked = null;
        var picker = Render<DatePickerComponent>(p => p
            .Add(x => x.SelectedDate, "2081/05/10")
            .Add(x => x.OnSelect, (string date) => picked = date));

        picker.Find("input").Click();
        // One h6 per day, so the count matches the table's length of month 5 of 2081.
        Assert.Equal(new NepaliDate(2081, 5, 1).MonthEndDay, picker.FindAll("section h6").Count);
        Assert.Equal("10", picker.Find("section h6.selectedDate").TextContent);

        picker.FindAll("section h6").Single(d => d.TextContent == "12").Click();
        Assert.Equal("2081/05/12", picked);
        Assert.Equal("2081/05/12", picker.Find("input").GetAttribute("value"));
        // No day cells left shows the calendar closed after the pick.
        Assert.Empty(picker.FindAll("section h6"));
    }
}
