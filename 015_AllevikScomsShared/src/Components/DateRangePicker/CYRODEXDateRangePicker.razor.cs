/*
 * Shows a chosen date range as read-only text and opens a two-calendar popup for editing it.
 * Clicking the input or the calendar icon sets Show, which renders a transparent full-screen
 * overlay, a from-calendar, a to-calendar, and Cancel and Apply buttons. Picks in either calendar
 * are written straight into FromDate or ToDate. Within the popup, only Apply rebuilds the "From -
 * To" text and raises OnDateRangeChanged. Cancel and the overlay just clear Show, so the text
 * keeps the old range while FromDate and ToDate keep the picked dates. Dates stay strings
 * throughout and are passed to CalendarComponent as they are.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Shared.Components.DateRangePicker;

public class CYRODEXDateRangePicker : ComponentBase
{
    /// <summary>
    /// Captured on each render by AddElementReferenceCapture, so FocusAsync works only once the
    /// input has rendered.
    /// </summary>
    private ElementReference _input;
    [Parameter]
    public string FromDate { get; set; }

    [Parameter]
    public string ToDate { get; set; }

    [Parameter]
    public EventCallback<CYRODEXDateRange> OnDateRangeChanged { get; set; }

    [Parameter]
    public string CalendarDialogTitle { get; set; }

    [Parameter]
    public string MinDate { get; set; }

    [Parameter]
    public string MaxDate { get; set; }

    /// <summary>
    /// Text shown in the input, in the form "From - To"; it stays null until both dates arrive from
    /// the parent or Apply runs.
    /// </summary>
    private string Value { get; set; }

    /// <summary>
    /// Runs on each parameter pass. When either date is blank, Value keeps its previous text
    /// instead of being cleared; with FromDate "A" and ToDate "B" it becomes "A - B".
    /// </summary>
    protected override void OnParametersSet()
    {
        if (!string.IsNullOrWhiteSpace(FromDate) && !string.IsNullOrWhiteSpace(ToDate))
        {
            Value = $"{FromDate} - {ToDate}";
        }
    }

    /// <summary>
    /// Public, so a parent can also open or close the popup; a change shows on this component's
    /// next render.
    /// </summary>
    public bool Show { get; set; } = false;
    private void ShowCalendar()
    {
        Show = true;
    }

    private void HideCalendar()
    {
        Show = false;
    }

    /// <summary>
    /// Receives the first calendar's OnDateSelected. Because it writes a [Parameter] property, a
    /// later render of the parent passes the parent's own value in again.
    /// </summary>
    protected void OnSelectedFromDate(string date)
    {
        FromDate = date;
    }

    /// <summary>
    /// Same pattern for the second calendar's pick.
    /// </summary>
    protected void OnSelectedToDate(string date)
    {
        ToDate = date;
    }

    public async Task FocusAsync()
    {
        await _input.FocusAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the range from whatever the calendars last wrote, so a side never picked arrives as
    /// its parameter value, possibly null. Show is cleared first, then Value is rebuilt as in
    /// OnParametersSet but without the blank check: FromDate "A" with a null ToDate shows "A - ".
    /// </summary>
    private async Task ApplyDateRangeAsync()
    {
        Show = false;
        var dateRange = new CYRODEXDateRange
        {
            FromDate = FromDate,
            ToDate = ToDate
        };

        Value = $"{FromDate} - {ToDate}";
        await OnDateRangeChanged.InvokeAsync(dateRange).ConfigureAwait(false);
    }

    /// <summary>
    /// Only hides the popup; dates already picked stay in FromDate and ToDate and are sent by a
    /// later Apply.
    /// </summary>
    private void CancelDateRange()
    {
        Show = false;
    }

    /// <summary>
    /// Width goes into the wrapper's inline style. MobileWidth is written into a media query below
    /// 768px with !important, so it overrides Width on narrow screens.
    /// </summary>
    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public string MobileWidth { get; set; } = "100%";
    /// <summary>
    /// The wrapper is position:relative, so the popup's absolute top:32px is measured from the
    /// wrapper's top edge.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "datepicker");
        __builder.AddAttribute(2, "style", "position:relative;background-color:white; width: " + Width + ";");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "input-group");
        __builder.OpenElement(5, "input");
        __builder.AddAttribute(6, "type", "text");
        // Readonly, so the text cannot be typed and Value only changes through OnParametersSet or
        // Apply.
        __builder.AddAttribute(7, "readonly");
        __builder.AddAttribute(8, "id", "input_focus_move");
        __builder.AddAttribute(9, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ShowCalendar));
        __builder.AddAttribute(10, "value", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(Value));
        __builder.AddAttribute(11, "class", "form-control form-control-sm");
        __builder.AddAttribute(12, "aria-describedby", "basic-addon2");
        __builder.AddElementReferenceCapture(13, (__value) => { _input = __value; });
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\n        ");
        __builder.OpenElement(15, "span");
        __builder.AddAttribute(16, "class", "input-group-text");
        __builder.AddAttribute(17, "id", "basic-addon2");
        __builder.AddAttribute(18, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ShowCalendar));
        __builder.AddMarkupContent(19, "<i class=\"fa fas fa-solid fa-calendar\"></i>");
        __builder.CloseElement();
        __builder.CloseElement();
        // The fixed overlay (z-index 1) covers the page and closes the popup on an outside click.
        // The panel's z-index 1000 keeps clicks on the calendars off the overlay.
        if (Show)
        {
            __builder.OpenElement(20, "div");
            __builder.AddAttribute(21, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, HideCalendar));
            __builder.AddAttribute(22, "class", "calendar-overlay");
            __builder.CloseElement();
            __builder.AddMarkupContent(23, "\n        ");
            __builder.OpenElement(24, "div");
            __builder.AddAttribute(25, "class", "p-1 bg-white position-absolute start-0 shadow-lg");
            __builder.AddAttribute(26, "style", "top: 32px!important; z-index: 1000;");
            __builder.OpenElement(27, "div");
            // Stacks the calendars in a column on small screens and in a row from Bootstrap's md
            // breakpoint up.
            __builder.AddAttribute(28, "class", "d-flex gap-1 flex-column flex-md-row");
            // From-calendar: MinDate comes from the parameter, its MaxDate is the current ToDate,
            // and its picks go to OnSelectedFromDate.
            __builder.OpenComponent<Calendar.CalendarComponent>(29);
            __builder.AddComponentParameter(30, "HighlightSelectionRange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(31, "ShowDatePreview", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(32, "SetPosition", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
            __builder.AddComponentParameter(33, "FromDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(FromDate));
            __builder.AddComponentParameter(34, "ToDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(ToDate));
            __builder.AddComponentParameter(35, "MinDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(MinDate));
            __builder.AddComponentParameter(36, "MaxDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(ToDate));
            __builder.AddComponentParameter(37, "OnDateSelected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, OnSelectedFromDate)));
            __builder.AddComponentParameter(38, "SelectedDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(FromDate));
            __builder.CloseComponent();
            __builder.AddMarkupContent(39, "\n                ");
            // The to-calendar mirrors the first: MinDate is the current FromDate, MaxDate comes
            // from the parameter, and picks go to OnSelectedToDate. Both receive FromDate and
            // ToDate along with HighlightSelectionRange.
            __builder.OpenComponent<Calendar.CalendarComponent>(40);
            __builder.AddComponentParameter(41, "HighlightSelectionRange", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(42, "ShowDatePreview", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(true));
            __builder.AddComponentParameter(43, "SetPosition", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.Boolean>(false));
            __builder.AddComponentParameter(44, "FromDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(FromDate));
            __builder.AddComponentParameter(45, "ToDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(ToDate));
            __builder.AddComponentParameter(46, "MaxDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(MaxDate));
            __builder.AddComponentParameter(47, "MinDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(FromDate));
            __builder.AddComponentParameter(48, "OnDateSelected", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<System.String>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<System.String>(this, OnSelectedToDate)));
            __builder.AddComponentParameter(49, "SelectedDate", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<System.String>(ToDate));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(50, "\n            ");
            __builder.OpenElement(51, "div");
            __builder.AddAttribute(52, "class", "d-flex gap-2 mt-1 justify-content-end align-items-center p-1");
            // Cancel and Apply are ScomsButtons whose OnClick callbacks are created with this
            // component as receiver, so it re-renders after each click.
            __builder.OpenComponent<Button.ScomsButton>(53);
            __builder.AddComponentParameter(54, "ButtonClass", "btn-danger");
            __builder.AddComponentParameter(55, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, CancelDateRange)));
            __builder.AddAttribute(56, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(57, "Cancel");
            }
            ));
            __builder.CloseComponent();
            __builder.AddMarkupContent(58, "\n                ");
            __builder.OpenComponent<Button.ScomsButton>(59);
            __builder.AddComponentParameter(60, "OnClick", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, ApplyDateRangeAsync)));
            __builder.AddAttribute(61, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
                __builder2.AddContent(62, "Apply");
            }
            ));
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(63, "\n\n");
        // The style block sits outside the wrapper div, and MobileWidth is inserted as text inside
        // the media-query rule.
        __builder.OpenElement(64, "style");
        __builder.AddMarkupContent(65, "\n    .calendar-overlay {\n            position: fixed;\n            top: 0;\n            left: 0;\n            width: 100%;\n            height: 100%;\n            background-color: transparent;\n            z-index: 1;\n        }\n    @media (max-width: 768px) {\n        .datepicker {\n            width: ");
        __builder.AddContent(66, MobileWidth);
        __builder.AddMarkupContent(67, "!important;\n        }\n    }\n");
        __builder.CloseElement();
    }
}
