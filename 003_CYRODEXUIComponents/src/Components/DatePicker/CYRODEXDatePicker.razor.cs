using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.DatePicker
{
    /// <summary>
    /// Represents a date picker component.
    /// </summary>
    public partial class CYRODEXDatePicker
    {
        /// <summary>
        /// Reference to the input element.
        /// </summary>
        private ElementReference _input;

        /// <summary>
        /// Gets or sets a value indicating whether to show the calendar.
        /// </summary>
        private bool ShowCalendar { get; set; } = false;

        /// <summary>
        /// Gets or sets the minimum date.
        /// </summary>
        [Parameter] public DateTime? MinDate { get; set; }

        /// <summary>
        /// Gets or sets the maximum date.
        /// </summary>
        [Parameter] public DateTime? MaxDate { get; set; }

        /// <summary>
        /// Gets or sets the width of the date picker.
        /// </summary>
        [Parameter] public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the format of the date.
        /// </summary>
        [Parameter] public string Format { get; set; } = "yyyy/MM/dd";

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        [Parameter] public DateTime SelectedDate { get; set; }

        /// <summary>
        /// Gets or sets the callback when the selected date changes.
        /// </summary>
        [Parameter] public EventCallback<DateTime> SelectedDateChanged { get; set; }

        /// <summary>
        /// Gets or sets the function to determine if a date is disabled.
        /// </summary>
        [Parameter] public Func<DateTime, bool> DisabledDateFunc { get; set; }

        /// <summary>
        /// Gets or sets the views for the calendar.
        /// </summary>
        [Parameter] public Enums.CalendarViews View { get; set; }

        /// <summary>
        /// Gets or sets the mobile width of the date picker.
        /// </summary>
        [Parameter] public string MobileWidth { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the JS runtime.
        /// </summary>
        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Called after the component has been rendered.
        /// </summary>
        /// <param name="firstRender">Indicates whether this is the first render.</param>
        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // Registration happens once per component instance; each gets a fresh GUID string
            // alongside a reference the script uses to call HideCalendar.
            if (firstRender)
            {
                // The DotNetObjectReference is created inline and never kept, so nothing here
                // disposes it.
                await JsRuntime.InvokeVoidAsync("registerDatePickerComponent",
                    DotNetObjectReference.Create(this), Guid.NewGuid().ToString()).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Opens the calendar.
        /// </summary>
        private void OpenCalendar()
        {
            ShowCalendar = true;
        }

        /// <summary>
        /// Hides the calendar.
        /// </summary>
        [JSInvokable]
        public void HideCalendar()
        {
            // Called from JavaScript outside Blazor's event pipeline, so StateHasChanged is needed
            // to re-render; without it the calendar stays visible.
            ShowCalendar = false;
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Focuses the input element.
        /// </summary>
        public async Task FocusAsync()
        {
            await _input.FocusAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Handles the date selection.
        /// </summary>
        /// <param name="date">The selected date.</param>
        private async Task DateSelectedAsync(DateTime date)
        {
            // Closing before raising the callback means the popup is gone even if the parent does
            // not push the new date back.
            ShowCalendar = false;
            // SelectedDate is not assigned here; the input shows the new date only after the
            // parent feeds it back through the SelectedDate parameter.
            await SelectedDateChanged.InvokeAsync(date).ConfigureAwait(false);
        }
    }
}
