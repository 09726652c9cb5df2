using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Components.Button;
using CYRODEX.UI.Components.Components.DropDownList;
using CYRODEX.UI.Components.Components.Spinner;
using CYRODEX.UI.Components.Dtos;
using NepDate.Extensions;

namespace CYRODEX.UI.Components.Components.Calendar
{
    /// <summary>
    /// Represents a component that allows the user to select a date from a calendar.
    /// </summary>
    public class CYRODEXNepaliCalendar : ComponentBase
    {
        #region Properties
        /// <summary>
        /// A list of years.
        /// </summary>
        public List<int> YearList { get; set; } = new List<int>();

        /// <summary>
        /// A list of month numbers.
        /// </summary>
        public List<int> MonthList { get; set; } = Enumerable.Range(1, 12).ToList();

        /// <summary>
        /// A list of month models.
        /// </summary>
        public List<DtoForMonth> Months { get; set; } = new List<DtoForMonth>();

        /// <summary>
        /// A list of calendar items.
        /// </summary>
        public List<CalenderItem> CalenderItems { get; set; } = new List<CalenderItem>();

        /// <summary>
        /// The first day of the displayed month.
        /// </summary>
        public NepDate.NepaliDate NepaliDate { get; set; }

        /// <summary>
        /// The name of the current month.
        /// </summary>
        public string MonthName { get; set; } = DateTime.Now.ToNepaliDate().MonthName.ToString();

        /// <summary>
        /// The number of days in the current month.
        /// </summary>
        public int MonthEndDay { get; set; } = DateTime.Now.ToNepaliDate().MonthEndDay;

        /// <summary>
        /// The ID of the selected month.
        /// </summary>
        public int MonthId { get; set; }

        /// <summary>
        /// The selected year.
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// The selected day of the month.
        /// </summary>
        public int Day { get; set; }

        /// <summary>
        /// Determines whether the calendar is positioned absolutely.
        /// </summary>
        [Parameter]
        public bool SetPosition { get; set; } = true;

        /// <summary>
        /// The minimum date that can be selected.
        /// </summary>
        [Parameter]
        public string MinDate { get; set; }

        /// <summary>
        /// The maximum date that can be selected.
        /// </summary>
        [Parameter]
        public string MaxDate { get; set; }

        /// <summary>
        /// The currently selected date.
        /// </summary>
        [Parameter]
        public string SelectedDate { get; set; }

        /// <summary>
        /// The starting date of a range.
        /// </summary>
        [Parameter]
        public string FromDate { get; set; }

        /// <summary>
        /// The ending date of a range.
        /// </summary>
        [Parameter]
        public string ToDate { get; set; }

        /// <summary>
        /// The event to be triggered when a date is selected.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnDateSelected { get; set; }

        /// <summary>
        /// Determines whether to display events.
        /// </summary>
        [Parameter]
        public bool ShowEvents { get; set; }

        /// <summary>
        /// The date to be highlighted.
        /// </summary>
        [Parameter]
        public string SelectedDateForIndication { get; set; }

        /// <summary>
        /// The button text.
        /// </summary>
        public string ButtonText { get; set; } = "Submit";

        /// <summary>
        /// Determines whether to display a spinner.
        /// </summary>
        public bool ShowSpinner { get; set; }

        /// <summary>
        /// Determines whether to display the button spinner.
        /// </summary>
        public bool ShowButtonSpinner { get; set; }

        /// <summary>
        /// Determines whether to highlight the selection range.
        /// </summary>
        [Parameter]
        public bool HighlightSelectionRange { get; set; }

        /// <summary>
        /// Determines whether to display the date preview.
        /// </summary>
        [Parameter]
        public bool ShowDatePreview { get; set; }

        /// <summary>
        /// Determines whether to display the event submit button.
        /// </summary>
        public bool ShowEventSubmit { get; set; }

        /// <summary>
        /// Determines whether to display the event action buttons.
        /// </summary>
        public bool ShowEventAction { get; set; }

        /// <summary>
        /// The event label.
        /// </summary>
        public string EventLabel { get; set; }

        /// <summary>
        /// The day of the week the first day of the displayed month falls on.
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// The list of week day names.
        /// </summary>
        public List<string> WeekDays { get; set; } = new List<string>() { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };

        /// <summary>
        /// Represents the selected NepaliDate.
        /// </summary>
        public NepDate.NepaliDate SelectedNepaliDate { get; set; }

        #endregion

        #region Event Methods

        /// <summary>
        /// Initializes the component and sets up the calendar.
        /// </summary>
        protected override void OnInitialized()
        {
            try
            {
                ShowSpinner = true;

                // An empty or whitespace SelectedDate falls back to today's Nepali date; otherwise
                // the string must parse as a Nepali date. A parse failure lands in the catch below
                // and leaves CalenderItems empty, so no days are drawn.
                SelectedNepaliDate = string.IsNullOrWhiteSpace(SelectedDate) ? DateTime.Now.ToNepaliDate() : NepDate.NepaliDate.Parse(SelectedDate);
                MonthId = SelectedNepaliDate.Month;
                Year = SelectedNepaliDate.Year;
                Day = SelectedNepaliDate.Day;

                // Lists every year the library supports, newest first, for the year dropdown. The
                // +1 makes the last year inclusive; for example, a range of 2000 to 2002 gives a
                // count of 3 and the list 2002, 2001, 2000.
                YearList = Enumerable.Range(NepDate.NepaliDate.MinValue.Year, NepDate.NepaliDate.MaxValue.Year - NepDate.NepaliDate.MinValue.Year + 1).OrderByDescending(year => year).ToList();

                // This is always day 1, because the weekday of the first day decides how many
                // blank cells come before it in the grid.
                NepaliDate = new NepDate.NepaliDate(Year, MonthId, 1);
                DayOfWeek = NepaliDate.DayOfWeek;

                // Month names are built once here and serve as the month dropdown's data source.
                Months = MonthList.Select(x => new DtoForMonth { MonthId = (short)x, MonthName = new NepDate.NepaliDate(Year, x, 1).MonthName.ToString() }).ToList();
                // One item per day, from 1 to the month's last day. AddRange appends, so this
                // relies on the list still being empty at initialization.
                CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem { Date = new NepDate.NepaliDate(Year, MonthId, x) }).ToList());
            }
            catch (Exception ex)
            {
                ex.Message.ToString();
            }
            finally
            {
                // Clearing the flag in finally means setup that throws still leaves the spinner
                // branch, and the calendar markup is rendered.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Selects a date and notifies the parent.
        /// </summary>
        /// <param name="e">The mouse event arguments.</param>
        /// <param name="date">The selected date.</param>
        private async Task SelectDate(MouseEventArgs e, string date)
        {
            // The parent is notified first. The string comes from date.ToString() in
            // BuildRenderTree, so Parse must accept that same format.
            await OnDateSelected.InvokeAsync(date).ConfigureAwait(false);
            SelectedDate = date;
            SelectedNepaliDate = NepDate.NepaliDate.Parse(date);
        }

        /// <summary>
        /// Moves to the previous month.
        /// </summary>
        private void PreviousMonth()
        {
            // Stops at the first month of the library's minimum year, so the wrap below never
            // builds a date before MinValue.
            if (Year == NepDate.NepaliDate.MinValue.Year && MonthId == 1) return;
            // Only SelectedDate is cleared. SelectedNepaliDate keeps the last pick, so that day is
            // highlighted again when its month comes back into view.
            SelectedDate = string.Empty;
            MonthId--;
            // Month 1 wraps to month 12 of the previous year; for example, 2080/1 becomes 2079/12.
            if (MonthId == 0)
            {
                Year -= 1;
                MonthId = 12;
            }

            NepaliDate = new NepDate.NepaliDate(Year, MonthId, 1);
            // Clearing before AddRange ensures the grid holds only the new month's days.
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem { Date = new NepDate.NepaliDate(Year, MonthId, x) }).ToList());
            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
        }

        /// <summary>
        /// Moves to the next month.
        /// </summary>
        private void NextMonth()
        {
            // Stops at the last month of the library's maximum year, so the wrap below never
            // builds a date past MaxValue.
            if (Year == NepDate.NepaliDate.MaxValue.Year && MonthId == 12) return;
            SelectedDate = string.Empty;
            EventLabel = string.Empty;
            ShowEventAction = false;

            MonthId += 1;
            // Month 12 wraps to month 1 of the next year; for example, 2080/12 becomes 2081/1.
            if (MonthId > 12)
            {
                Year += 1;
                MonthId = 1;
            }
            NepaliDate = new NepDate.NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem { Date = new NepDate.NepaliDate(Year, MonthId, x) }).ToList());
            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
        }

        /// <summary>
        /// Changes the month content.
        /// </summary>
        private void ChangeYearMonth()
        {
            // Both dropdown handlers share this method, and Year and MonthId must already hold the
            // new values before it runs.
            SelectedDate = string.Empty;
            EventLabel = string.Empty;
            ShowEventAction = false;
            NepaliDate = new NepDate.NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem { Date = new NepDate.NepaliDate(Year, MonthId, x) }).ToList());
            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
        }

        /// <summary>
        /// Changes the year and updates the calendar.
        /// </summary>
        /// <param name="year">The new year.</param>
        private void OnYearChanged(int year)
        {
            Year = year;
            ChangeYearMonth();
        }

        /// <summary>
        /// Changes the month and updates the calendar.
        /// </summary>
        /// <param name="monthId">The new month ID.</param>
        private void OnMonthChanged(int monthId)
        {
            MonthId = monthId;
            ChangeYearMonth();
        }
        #endregion

        #region Rendering

        /// <summary>
        /// Determines whether the date lies within the highlighted selection range.
        /// </summary>
        /// <param name="date">The date to check.</param>
        private bool IsInSelectionRange(NepDate.NepaliDate date)
        {
            // True only when highlighting is on and both ends are set. Both ends are inclusive,
            // and both strings are parsed again for every day cell.
            return HighlightSelectionRange
                && !string.IsNullOrWhiteSpace(FromDate)
                && !string.IsNullOrWhiteSpace(ToDate)
                && date >= NepDate.NepaliDate.Parse(FromDate)
                && date <= NepDate.NepaliDate.Parse(ToDate);
        }

        /// <summary>
        /// Determines whether the date lies outside the selectable bounds.
        /// </summary>
        /// <param name="date">The date to check.</param>
        private bool IsOutOfBounds(NepDate.NepaliDate date)
        {
            // Either bound may be blank, which leaves that side open. Bounds are inclusive, so
            // MinDate and MaxDate themselves stay selectable.
            return (!string.IsNullOrWhiteSpace(MinDate) && date < NepDate.NepaliDate.Parse(MinDate))
                || (!string.IsNullOrWhiteSpace(MaxDate) && date > NepDate.NepaliDate.Parse(MaxDate));
        }

        /// <summary>
        /// Gets the CSS class of a selectable day.
        /// </summary>
        /// <param name="date">The date of the day.</param>
        private string GetDayClass(NepDate.NepaliDate date)
        {
            // The order of checks sets precedence: selected or in-range beats today, and today
            // beats Saturday. SelectedDateForIndication is compared as text, so it must match the
            // date.ToString() format exactly.
            if (IsInSelectionRange(date)
                || date == SelectedNepaliDate
                || (!string.IsNullOrWhiteSpace(SelectedDateForIndication) && SelectedDateForIndication == date.ToString()))
            {
                return "selectedDate";
            }
            if (date == NepDate.NepaliDate.Now)
            {
                return "todayCircle";
            }
            // Saturday is marked as the weekly holiday, matching the red "Sat" header.
            if (date.DayOfWeek == System.DayOfWeek.Saturday)
            {
                return "holidayCircle";
            }
            return "regular";
        }

        /// <summary>
        /// Builds the calendar markup.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<CYRODEXSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                // SetPosition adds the "position" class from the style block at the end, which
                // pins the card absolutely over its container.
                builder.AddAttribute(2, "class", "control-section " + (SetPosition ? "position" : ""));
                builder.AddAttribute(3, "style", "z-index:100;margin-top:" + (SetPosition ? "32px" : "0"));
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card-body p-2");

                if (ShowDatePreview)
                {
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "mb-2 text-center");
                    builder.OpenElement(10, "span");
                    builder.AddAttribute(11, "class", "badge bg-primary");
                    builder.AddContent(12, SelectedNepaliDate.ToString());
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "d-flex gap-1");

                builder.OpenComponent<CYRODEXButton>(15);
                builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
                builder.AddComponentParameter(17, "ButtonClass", "bg-transparent p-0 calendar-btn");
                builder.AddComponentParameter(18, "ChildContent", new RenderFragment(content => content.AddMarkupContent(19, "<i class=\"fa fa-arrow-left\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<CYRODEXDropdownList<int, int>>(21);
                builder.AddComponentParameter(24, "GetItemText", (Func<int, string>)(item => item.ToString()));
                builder.AddComponentParameter(25, "GetItemValue", (Func<int, int>)(item => item));
                builder.AddComponentParameter(26, "EnableFilter", true);
                builder.AddComponentParameter(27, "DataSource", YearList);
                builder.AddComponentParameter(28, "SelectedValue", Year);
                builder.AddComponentParameter(29, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnYearChanged));
                builder.CloseComponent();

                builder.OpenComponent<CYRODEXDropdownList<int, DtoForMonth>>(31);
                builder.AddComponentParameter(34, "EnableFilter", true);
                builder.AddComponentParameter(35, "DataSource", Months);
                builder.AddComponentParameter(36, "SelectedValue", MonthId);
                builder.AddComponentParameter(37, "GetItemText", (Func<DtoForMonth, string>)(item => item.MonthName));
                builder.AddComponentParameter(38, "GetItemValue", (Func<DtoForMonth, int>)(item => (int)item.MonthId));
                builder.AddComponentParameter(39, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnMonthChanged));
                builder.CloseComponent();

                builder.OpenComponent<CYRODEXButton>(41);
                builder.AddComponentParameter(42, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
                builder.AddComponentParameter(43, "ButtonClass", "bg-transparent p-0 calendar-btn");
                builder.AddComponentParameter(44, "ChildContent", new RenderFragment(content => content.AddMarkupContent(45, "<i class=\"fa fa-arrow-right\"></i>")));
                builder.CloseComponent();

                builder.CloseElement();

                builder.OpenElement(47, "section");
                builder.AddAttribute(48, "class", "grid-container mt-1");

                foreach (var weekDay in WeekDays)
                {
                    // Sequence numbers are fixed per source location, so repeating them on each
                    // loop iteration is expected.
                    builder.OpenElement(49, "div");
                    builder.AddAttribute(50, "class", "text-center my-auto " + (weekDay == "Sat" ? "text-danger" : ""));
                    builder.AddContent(51, weekDay);
                    builder.CloseElement();
                }

                // Adds one empty cell per weekday before day 1. DayOfWeek casts Sunday to 0, which
                // matches WeekDays starting with "Sun"; a month starting on Tuesday gets 2 blanks.
                for (int blank = 0; blank < (int)DayOfWeek; blank++)
                {
                    builder.AddMarkupContent(52, "<div></div>");
                }

                foreach (var calenderItem in CalenderItems)
                {
                    var date = calenderItem.Date.Value;
                    builder.OpenElement(53, "div");
                    builder.OpenElement(54, "h6");
                    // Days inside the highlighted range stay clickable even when they fall outside
                    // MinDate or MaxDate. Other out-of-bounds days get no click handler and are
                    // greyed out.
                    if (!IsInSelectionRange(date) && IsOutOfBounds(date))
                    {
                        builder.AddAttribute(55, "class", "regular");
                        builder.AddAttribute(56, "style", "color: #b3b3b3;");
                    }
                    else
                    {
                        // date is declared inside the loop, so each lambda captures its own day
                        // rather than the last one.
                        builder.AddAttribute(57, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectDate(args, date.ToString())));
                        builder.AddAttribute(58, "class", GetDayClass(date));
                    }
                    builder.AddContent(59, date.Day);
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            // This sits outside the if/else, so the .position rule is always emitted.
            builder.AddMarkupContent(86, "<style>\n    .position{\n        position: absolute;\n        top: 0;\n        left: 0;\n        right: 0;\n    }\n</style>");
        }
        #endregion
    }
}
