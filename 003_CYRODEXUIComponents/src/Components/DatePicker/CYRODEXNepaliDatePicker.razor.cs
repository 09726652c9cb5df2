using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace CYRODEX.UI.Components.Components.DatePicker
{
    /// <summary>
    /// Represents a Nepali date picker component.
    /// </summary>
    public partial class CYRODEXNepaliDatePicker
    {
        /// <summary>
        /// Reference to the input element.
        /// </summary>
        private ElementReference _input;

        /// <summary>
        /// Gets or sets a value indicating whether to show the date picker.
        /// </summary>
        public bool Show { get; set; } = false;

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        [Parameter] public string SelectedDate { get; set; }

        /// <summary>
        /// Gets or sets the callback when a date is selected.
        /// </summary>
        [Parameter] public EventCallback<string> OnSelect { get; set; }

        /// <summary>
        /// Gets or sets the width of the date picker.
        /// </summary>
        [Parameter] public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the mobile width of the date picker.
        /// </summary>
        [Parameter] public string MobileWidth { get; set; } = "100%";

        /// <summary>
        /// Gets or sets a value indicating whether to show the calendar in a model.
        /// </summary>
        [Parameter] public bool ShowCalendarInModel { get; set; }

        /// <summary>
        /// Gets or sets the title of the calendar dialog.
        /// </summary>
        [Parameter] public string CalendarDialogTitle { get; set; }

        /// <summary>
        /// Shows the calendar.
        /// </summary>
        private void ShowCalendar()
        {
            Show = true;
        }

        /// <summary>
        /// Hides the calendar.
        /// </summary>
        private void HideCalendar()
        {
            Show = false;
        }

        /// <summary>
        /// Sets the selected date.
        /// </summary>
        /// <param name="date">The selected date.</param>
        protected async Task OnSelectedDate(string date)
        {
            // Show drives both the inline and dialog calendars, so clearing it closes whichever
            // one is open.
            Show = false;
            // The parent is notified before the local SelectedDate is set, so during the callback
            // this component still holds the previous date.
            await OnSelect.InvokeAsync(date).ConfigureAwait(false);
            // Setting the parameter locally makes the input show the pick at once, but a parent
            // re-render with an older value will overwrite it.
            SelectedDate = date;
        }

        /// <summary>
        /// Focuses on the input element.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task FocusAsync()
        {
            await _input.FocusAsync().ConfigureAwait(false);
        }
    }
}
