/*
 * Shows a date range in a read-only text box and edits it in a popup with two CYRODEXCalendar
 * instances, one for the start date and one for the end date. Clicking the box or its icon sets
 * Show, and each calendar disables the days that would put the start after the end. Picks are
 * written straight into FromDate and ToDate. Apply hides the popup, rebuilds the displayed text
 * and raises OnDateRangeChanged, while Cancel only hides it and leaves the picked dates in place.
 * On first render the instance registers itself with JavaScript, which can call CancelDateRange.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.Button;
using CYRODEX.UI.Components.Components.Calendar;
using CYRODEX.UI.Components.Dtos;

namespace CYRODEX.UI.Components.Components.DateRangePicker;

public class CYRODEXDateRangePicker : ComponentBase
{
    [Parameter]
    public string Format { get; set; } = "yyyy/MM/dd";
    
    [Parameter]
    public string Width { get; set; } = "100%";

    /// <summary>
    /// Decides whether BuildRenderTree emits the popup. It is not a parameter, so only this class's
    /// own handlers change it.
    /// </summary>
    public bool Show { get; set; }

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = null!;

    [Parameter]
    public DateTime FromDate { get; set; }
    
    [Parameter]
    public DateTime ToDate { get; set; }

    [Parameter]
    public EventCallback<DateRange> OnDateRangeChanged { get; set; }

    [Parameter]
    public string? CalendarDialogTitle { get; set; }

    [Parameter]
    public DateTime? MinDate { get; set; }

    [Parameter]
    public DateTime? MaxDate { get; set; }

    /// <summary>
    /// Text bound to the input. It stays null until both dates are set at initialization or Apply
    /// is clicked.
    /// </summary>
    private string? Value { get; set; }
    
    [Parameter]
    public string MobileWidth { get; set; } = "100%";
    
    private ElementReference _input;

    protected override void OnInitialized()
    {
        // An unset DateTime parameter is DateTime.MinValue, so the text is only pre-filled when
        // the parent supplied both ends of the range.
        if (FromDate > DateTime.MinValue && ToDate > DateTime.MinValue)
        {
            Value = FromDate.ToString(Format) + " - " + ToDate.ToString(Format);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // Passes a new object reference and a new GUID string, once per instance, so the
            // script can call back the JSInvokable CancelDateRange.
            await JsRuntime
                .InvokeVoidAsync("registerDateRangePickerComponent", DotNetObjectReference.Create(this), Guid.NewGuid().ToString())
                .ConfigureAwait(false);
        }
    }

    private void ShowCalendar()
    {
        Show = true;
    }

    private void HideCalendar()
    {
        Show = false;
    }
    
    /// <summary>
    /// _input is only assigned by the element reference capture during rendering, so this needs the
    /// input to have been rendered first.
    /// </summary>
    public async Task FocusAsync()
    {
        await _input.FocusAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Runs from the Apply button. FromDate and ToDate already hold the calendar picks, so they are
    /// sent as they are and also formatted into the box text.
    /// </summary>
    private async Task ApplyDateRangeAsync()
    {
        Show = false;

        var dateRange = new DateRange
        {
            FromDate = FromDate,
            ToDate = ToDate
        };

        Value = FromDate.ToString(Format) + " - " + ToDate.ToString(Format);
        
        await OnDateRangeChanged.InvokeAsync(dateRange).ConfigureAwait(false);
    }

    /// <summary>
    /// The script can call this outside the renderer's context, so the re-render is marshalled
    /// through InvokeAsync. The Cancel button uses it as well.
    /// </summary>
    [JSInvokable]
    public void CancelDateRange()
    {
        Show = false;
        
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Start-calendar rule: days after the end date's day are disabled. The time of day is ignored,
    /// so the same day stays selectable. While ToDate is unset, no day is disabled.
    /// </summary>
    private bool DisabledFromDates(DateTime date)
    {
        return ToDate > DateTime.MinValue && date.Date > ToDate.Date;
    }

    /// <summary>
    /// End-calendar rule: days before the start date's day are disabled. An unset FromDate is
    /// MinValue, which leaves every day enabled.
    /// </summary>
    private bool DisabledToDates(DateTime date)
    {
        return date.Date < FromDate.Date;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "datepicker");
        builder.AddAttribute(2, "style", $"position:relative;background-color:white; width: {Width};");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "input-group");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "type", "text");
        builder.AddAttribute(7, "readonly");
        builder.AddAttribute(8, "id", "input_focus_move");
        builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCalendar));
        builder.AddAttribute(10, "value", Value);
        builder.AddAttribute(11, "class", "form-control form-control-sm");
        builder.AddAttribute(12, "aria-describedby", "basic-addon2");
        builder.AddElementReferenceCapture(13, value => _input = value);
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n        ");
        builder.OpenElement(15, "span");
        builder.AddAttribute(16, "class", "input-group-text");
        builder.AddAttribute(17, "id", "basic-addon2");
        builder.AddAttribute(18, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowCalendar));
        builder.AddMarkupContent(19, "<i class=\"fa fas fa-solid fa-calendar\"></i>");
        builder.CloseElement();
        builder.CloseElement();

        // The two calendars and the buttons are only built while the popup is open, so each
        // opening creates fresh calendar instances.
        if (Show)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "p-1 bg-white position-absolute start-0 shadow-lg date-range-picker-container");
            builder.AddAttribute(22, "style", "top: 32px!important; z-index: 1000;");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "d-flex gap-1 flex-column flex-md-row");

            builder.OpenComponent<CYRODEXCalendar>(25);
            builder.AddComponentParameter(26, "DisabledDateFunc", (Func<DateTime, bool>)DisabledFromDates);
            builder.AddComponentParameter(27, "MinDate", MinDate);
            builder.AddComponentParameter(28, "SelectedDate", FromDate);
            // The callback is created with this component as receiver, so after FromDate changes
            // this component re-renders. The end calendar's DisabledToDates then applies the new
            // bound straight away.
            builder.AddComponentParameter(29, "SelectedDateChanged", EventCallback.Factory.Create<DateTime>(this, value => FromDate = value));
            builder.CloseComponent();
            builder.AddMarkupContent(30, "\n                ");

            builder.OpenComponent<CYRODEXCalendar>(31);
            builder.AddComponentParameter(32, "DisabledDateFunc", (Func<DateTime, bool>)DisabledToDates);
            builder.AddComponentParameter(33, "MaxDate", MaxDate);
            builder.AddComponentParameter(34, "SelectedDate", ToDate);
            builder.AddComponentParameter(35, "SelectedDateChanged", EventCallback.Factory.Create<DateTime>(this, value => ToDate = value));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(36, "\n            ");

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex gap-2 mt-1 justify-content-end align-items-center p-1");

            builder.OpenComponent<CYRODEXButton>(39);
            builder.AddComponentParameter(40, "ButtonClass", "btn-danger");
            builder.AddComponentParameter(41, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDateRange));
            builder.AddAttribute(42, "ChildContent", (RenderFragment)(content => content.AddContent(43, "Cancel")));
            builder.CloseComponent();
            builder.AddMarkupContent(44, "\n                ");

            builder.OpenComponent<CYRODEXButton>(45);
            builder.AddComponentParameter(46, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ApplyDateRangeAsync));
            builder.AddAttribute(47, "ChildContent", (RenderFragment)(content => content.AddContent(48, "Apply")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.AddMarkupContent(49, "\n\n");

        builder.OpenElement(50, "style");
        // Emitted on each render. On viewports up to 768px wide, every .datepicker element is
        // forced to this instance's MobileWidth.
        builder.AddMarkupContent(51, "\n    .calendar-overlay {\n            position: fixed;\n            top: 0;\n            left: 0;\n            width: 100%;\n            height: 100%;\n            background-color: transparent;\n            z-index: 1;\n        }\n    @media (max-width: 768px) {\n        .datepicker {\n            width: ");
        builder.AddContent(52, MobileWidth);
        builder.AddMarkupContent(53, "!important;\n        }\n    }\n");
        builder.CloseElement();
    }
}
