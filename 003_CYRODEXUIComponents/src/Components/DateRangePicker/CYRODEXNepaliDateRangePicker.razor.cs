using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Dtos;

namespace CYRODEX.UI.Components.Components.DateRangePicker
{
    /// <summary>
    /// Represents a Nepali date range picker component that allows users to select a range of dates.
    /// </summary>
    public partial class CYRODEXNepaliDateRangePicker
    {
        /// <summary>
        /// Reference to the input element for the date range picker.
        /// </summary>
        private ElementReference _input;

        /// <summary>
        /// Gets or sets a value indicating whether the calendar is shown.
        /// </summary>
        public bool Show { get; set; } = false;

        /// <summary>
        /// Gets or sets the width of the date range picker.
        /// </summary>
        [Parameter] public string Width { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the mobile width of the date range picker.
        /// </summary>
        [Parameter] public string MobileWidth { get; set; } = "100%";

        /// <summary>
        /// Gets or sets the start date of the selected range.
        /// </summary>
        [Parameter] public string FromDate { get; set; }

        /// <summary>
        /// Gets or sets the end date of the selected range.
        /// </summary>
        [Parameter] public string ToDate { get; set; }

        /// <summary>
        /// Gets or sets the callback to be invoked when the date range is changed.
        /// </summary>
        [Parameter] public EventCallback<NepaliDateRange> OnDateRangeChanged { get; set; }

        /// <summary>
        /// Gets or sets the title of the calendar dialog.
        /// </summary>
        [Parameter] public string CalendarDialogTitle { get; set; }

        /// <summary>
        /// Gets or sets the minimum date.
        /// </summary>
        [Parameter] public string MinDate { get; set; }

        /// <summary>
        /// Gets or sets the maximum date.
        /// </summary>
        [Parameter] public string MaxDate { get; set; }

        /// <summary>
        /// Gets or sets the value of the date range picker.
        /// </summary>
        private string Value { get; set; }

        /// <summary>
        /// Initializes the component and sets the initial value.
        /// </summary>
        protected override void OnInitialized()
        {
            // Value is only filled when both ends are non-blank, so a half-set range shows an
            // empty input rather than a dangling " - ".
            if (!string.IsNullOrWhiteSpace(FromDate)
                && !string.IsNullOrWhiteSpace(ToDate))
            {
                // For example "2080-01-01" and "2080-01-15" display as "2080-01-01 - 2080-01-15";
                // the same format is rebuilt on apply.
                Value = FromDate + " - " + ToDate;
            }
        }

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
        /// Sets the selected from date.
        /// </summary>
        /// <param name="date">The selected date.</param>
        protected void OnSelectedFromDate(string date)
        {
            // Only the parameter changes here; the input text and callback wait for Apply, so a
            // selection followed by Cancel or an overlay click leaves Value unchanged.
            FromDate = date;
        }

        /// <summary>
        /// Sets the selected to date.
        /// </summary>
        /// <param name="date">The selected date.</param>
        protected void OnSelectedToDate(string date)
        {
            // The first calendar takes this as its MaxDate and the second takes FromDate as its
            // MinDate, which keeps the start from passing the end.
            ToDate = date;
        }

        /// <summary>
        /// Focuses on the input element.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public async Task FocusAsync()
        {
            await _input.FocusAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Applies the selected date range and invokes the callback.
        /// </summary>
        /// <returns>A task that represents the asynchronous operation.</returns>
        private async Task ApplyDateRangeAsync()
        {
            // Hiding before the callback means the popup is already closed when the parent reacts
            // to the range.
            Show = false;
            var dateRange = new NepaliDateRange
            {
                FromDate = FromDate,
                ToDate = ToDate
            };

            // Value is set from whatever the calendars hold, so an unset end yields text like
            // "2080-01-01 - " here.
            Value = FromDate + " - " + ToDate;
            await OnDateRangeChanged.InvokeAsync(dateRange).ConfigureAwait(false);
        }

        /// <summary>
        /// Cancels the selected date range.
        /// </summary>
        private void CancelDateRange()
        {
            // FromDate and ToDate keep the unapplied picks, so reopening shows them even though
            // Value still holds the last applied range.
            Show = false;
        }
    }
}
