/*
 * Backs a date picker whose calendar is shown or hidden through the Show flag. Picking a date
 * closes the calendar, reports the date to the parent through OnSelect and then stores it in
 * SelectedDate. FocusAsync moves focus to the input captured in _input.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Components.Dialog;

namespace Allevik.Scoms.Shared.Components.Calendar;

public partial class DatePickerComponent
{

    private ElementReference _input;
    public bool Show { get; set; } = false;

    [Parameter]
    public string SelectedDate { get; set; }

    [Parameter]
    public EventCallback<string> OnSelect { get; set; }

    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public string CalendarDialogTitle { get; set; }

    [Parameter]
    public bool ShowCalendarInModel { get; set; } = false;

    [Parameter]
    public string MobileWidth { get; set; } = "100%";

    private void ShowCalendar()
    {
        Show = true;
    }

    private void HideCalendar()
    {
        Show = false;
    }

    protected async Task OnSelectedDate(string date)
    {
        Show = false;
        await OnSelect.InvokeAsync(date).ConfigureAwait(false);
        // This runs only after the OnSelect callback finishes, so if the callback throws,
        // SelectedDate keeps its old value.
        SelectedDate = date;
    }
    public async Task FocusAsync()
    {
        // _input refers to an element only once the component has rendered.
        await _input.FocusAsync().ConfigureAwait(false);
    }

}
