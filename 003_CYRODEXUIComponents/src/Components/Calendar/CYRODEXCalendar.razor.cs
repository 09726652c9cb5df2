/*
 * Code-behind for a Blazor calendar picker that switches between a day grid, a month grid and a
 * twelve-year page. OnInitialized copies View into a private view state and SelectedDate into
 * CurrentDate, builds the first year page, then GenerateCalendar rebuilds the month and day lists
 * from CurrentDate. Navigation steps by a month, a year or a whole year page depending on the
 * shown view. Picking a year or month reports it through SelectedDateChanged when it matches View,
 * otherwise it drills down one level.
 */
using CYRODEX.UI.Components.Enums;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Components.Calendar
{
    public partial class CYRODEXCalendar
    {
        #region ComponentParameters
        /// <summary>
        /// This is used if you want show event that is belongs to day in calendar
        /// </summary>
        [Parameter]
        public List<DateTime> Events { get; set; } = new();
        /// <summary>
        /// This is used if you want disable dates in specific range
        /// </summary>
        [Parameter]
        public DateTime? MinDate { get; set; }
        /// <summary>
        /// This used if you want to disable to date in  a specific range 
        /// </summary>
        [Parameter]
        public DateTime? MaxDate { get; set; }
        /// <summary>
        /// View
        /// </summary>
        [Parameter]
        public CalendarViews View { get; set; }
        /// <summary>
        /// This is week day that you want to highlight that is holiday
        /// </summary>

        [Parameter]
        public DayOfWeek PublicHolidayWeekDay { get; set; }
        /// <summary>
        /// Selected date
        /// </summary>
        [Parameter]
        public DateTime SelectedDate { get; set; }
        /// <summary>
        /// Selected date changed
        /// </summary>
        [Parameter]
        public EventCallback<DateTime> SelectedDateChanged { get; set; }
        /// <summary>
        /// Disable date func
        /// </summary>
        [Parameter]
        public Func<DateTime, bool> DisabledDateFunc { get; set; } = default!;
        #endregion
        #region Variables
        /// <summary>
        /// Month being displayed; GenerateCalendar reads only its year and month, so the day part
        /// does not matter.
        /// </summary>
        private DateTime CurrentDate { get; set; }
        /// <summary>
        /// Weekday of the first of the displayed month, set by GenerateCalendar; for June 2024 this
        /// is Saturday.
        /// </summary>
        private DayOfWeek DayOfWeek { get; set; }
        private List<DateTime> Dates { get; set; } = new();
        private List<DateTime> Months { get; set; } = default!;
        private List<DateTime> Years { get; set; } = default!;
        /// <summary>
        /// Sunday first, matching the DayOfWeek enum where Sunday is 0.
        /// </summary>
        private List<string> WeekDays { get; set; } = new() { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
        /// <summary>
        /// Grid currently shown; it can differ from View, which is the level at which a pick counts
        /// as the final choice.
        /// </summary>
        private CalendarViews _pickerView;
        #endregion
        #region Methods
        protected override void OnInitialized()
        {
            // Working copy so drilling between views never changes the View parameter.
            _pickerView = View;
            CurrentDate = SelectedDate;
            // Year page starts at the selected year, so 2024 gives 2024 to 2035; GenerateCalendar
            // does not rebuild this list.
            Years = Enumerable.Range(CurrentDate.Year, 12).Select(year => new DateTime(year, 1, 1)).ToList();
            GenerateCalendar();
        }
        private void GenerateCalendar()
        {
            var startDate = new DateTime(CurrentDate.Year, CurrentDate.Month, 1);
            DayOfWeek = startDate.DayOfWeek;
            // Accounts for leap years, so February 2024 gives 29 days.
            var daysInMonth = DateTime.DaysInMonth(CurrentDate.Year, CurrentDate.Month);
            Dates.Clear();
            Months = Enumerable.Range(1, 12).Select(m => new DateTime(CurrentDate.Year, m, 1)).ToList();
            // Replaces the list with a new one for the displayed month, one entry per day.
            Dates = Enumerable.Range(1, daysInMonth).Select(day => new DateTime(CurrentDate.Year, CurrentDate.Month, day)).ToList();
        }
        private void IncreaseDate()
        {
            switch (_pickerView)
            {
                case CalendarViews.Days:
                    // AddMonths clamps the day, so January 31 moves to February 29 in 2024; the
                    // grid still only uses year and month.
                    CurrentDate = CurrentDate.AddMonths(1);
                    break;
                case CalendarViews.Months:
                    CurrentDate = CurrentDate.AddYears(1);
                    break;
                default:
                    var lastYear = Years.LastOrDefault();
                    Years.Clear();
                    // Next page begins right after the last shown year, so 2024 to 2035 becomes
                    // 2036 to 2047.
                    Years = Enumerable.Range(lastYear.Year + 1, 12).Select(year => new DateTime(year, 1, 1)).ToList();
                    break;
            }
            GenerateCalendar();
        }
        private void DecreaseDate()
        {
            switch (_pickerView)
            {
                case CalendarViews.Days:
                    CurrentDate = CurrentDate.AddMonths(-1);
                    break;
                case CalendarViews.Months:
                    CurrentDate = CurrentDate.AddYears(-1);
                    break;
                default:
                    var firstYear = Years.FirstOrDefault();
                    Years.Clear();
                    // Previous page ends right before the first shown year, so 2024 to 2035
                    // becomes 2012 to 2023.
                    Years = Enumerable.Range(firstYear.Year - 12, 12).Select(year => new DateTime(year, 1, 1)).ToList();
                    break;
            }
            GenerateCalendar();
        }
        private async Task OnDateSelectAsync(DateTime date)
        {
            // Reports a day pick only when a parent has bound the callback.
            if (SelectedDateChanged.HasDelegate)
            {
                await SelectedDateChanged.InvokeAsync(date).ConfigureAwait(false);
            }
        }
        private void PickerViewChanged()
        {
            // Only moves upward, days to months to years; in the year view no case matches and the
            // view stays.
            switch (_pickerView)
            {
                case CalendarViews.Days:
                    _pickerView = CalendarViews.Months;
                    break;
                case CalendarViews.Months:
                    _pickerView = CalendarViews.Years;
                    break;
            }
        }
        private void SelectYear(DateTime year)
        {
            // The year entry is January 1, so the displayed month becomes January of that year.
            CurrentDate = year;
            // When the component is a year picker the click is the final value; otherwise it opens
            // that year's month grid.
            if (View == CalendarViews.Years){
                SelectedDateChanged.InvokeAsync(year).ConfigureAwait(false);
            }
            else
            {
                _pickerView = CalendarViews.Months;
                GenerateCalendar();
            }
        }
        private void SelectMonth(DateTime month)
        {
            CurrentDate = month;
            // In a month picker the click is the final value; otherwise the day grid for that
            // month is built and shown.
            if (View == CalendarViews.Months)
            {
                SelectedDateChanged.InvokeAsync(month).ConfigureAwait(false);
            }
            else
            {
                _pickerView = CalendarViews.Days;
                GenerateCalendar();
            }
        }
        #endregion
    }
}
