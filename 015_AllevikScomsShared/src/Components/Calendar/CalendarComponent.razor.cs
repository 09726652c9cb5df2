/*
 * Shows one month of Nepali calendar dates, built with the NepDate library, with previous and next
 * buttons and year and month dropdowns, and reports a clicked day through OnDateSelected.
 * OnInitialized parses SelectedDate, falling back to today, then sets Year, MonthId and Day,
 * builds the year and month lists and fills CalenderItems. The navigation handlers change Year or
 * MonthId, then rebuild CalenderItems and refresh DayOfWeek, MonthEndDay and MonthName from the
 * first day of the month, which is held in the NepaliDate property. BuildRenderTree reads this
 * shared state to draw the weekday headers, the leading blank cells and one styled cell per day.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NepDate;
using NepDate.Extensions;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Spinner;

namespace Allevik.Scoms.Shared.Components.Calendar
{
    public class CalendarComponent : ComponentBase
    {

        #region Properties
        /// <summary>
        /// Month numbers 1 to 12; OnInitialized projects them into Months for the month dropdown.
        /// </summary>
        public List<int> MonthList { get; set; } = Enumerable.Range(1, 12).ToList();
        public List<DtoForMonth> Months { get; set; } = new List<DtoForMonth>();
        /// <summary>
        /// Filled once in OnInitialized in descending order, so the newest year is listed first in
        /// the year dropdown.
        /// </summary>
        public List<int> YearList { get; set; }
        /// <summary>
        /// Holds the first day of the displayed month. C# resolves NepaliDate.MinValue,
        /// NepaliDate.Parse and similar calls to the type's static members even though this
        /// property has the same name.
        /// </summary>
        public NepaliDate NepaliDate { get; set; }
        public List<CalenderItem> CalenderItems { get; set; } = new List<CalenderItem>();
        public int MonthId { get; set; }
        public int Year { get; set; }
        public int Day { get; set; }
        /// <summary>
        /// MonthName and MonthEndDay start from today's date. Only PreviousMonth, NextMonth and
        /// ChangeYearMonth update them; OnInitialized does not.
        /// </summary>
        public string MonthName { get; set; } = DateTime.Now.ToNepaliDate().MonthName.ToString();
        public int MonthEndDay { get; set; } = DateTime.Now.ToNepaliDate().MonthEndDay;
        /// <summary>
        /// Weekday of the first day of the displayed month. Its numeric value, with Sunday as 0, is
        /// the number of blank cells drawn before day 1.
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// MinDate and MaxDate are parsed with NepaliDate.Parse on every render, once per day cell.
        /// Days before MinDate or after MaxDate are drawn grey and cannot be clicked.
        /// </summary>
        [Parameter]
        public string? MinDate { get; set; }

        [Parameter]
        public string? MaxDate { get; set; }
        [Parameter]
        public string? SelectedDate { get; set; }

        /// <summary>
        /// With HighlightSelectionRange set and both FromDate and ToDate given, days in the
        /// inclusive range are highlighted. This check runs before the MinDate and MaxDate checks,
        /// so it takes precedence over them.
        /// </summary>
        [Parameter]
        public string? FromDate { get; set; }

        [Parameter]
        public string? ToDate { get; set; }

        /// <summary>
        /// Receives the text from calling ToString on the clicked day's date.
        /// </summary>
        [Parameter]
        public EventCallback<string> OnDateSelected { get; set; }

        /// <summary>
        /// Matched against each day by comparing strings with Date.ToString(), not by comparing
        /// dates.
        /// </summary>
        [Parameter]
        public string? SelectedDateForIndication { get; set; }

        [Parameter]
        public bool ShowEvents { get; set; } = false;

        [Parameter]
        public bool HighlightSelectionRange { get; set; }

        /// <summary>
        /// When true, adds the "position" class, which the style block at the end pins absolutely,
        /// and a 32px top margin.
        /// </summary>
        [Parameter]
        public bool SetPosition { get; set; } = true;

        /// <summary>
        /// When true, shows SelectedNepaliDate as a badge above the navigation row.
        /// </summary>
        [Parameter]
        public bool ShowDatePreview { get; set; }
        public string EventLabel { get; set; }
        public bool ShowEventSubmit { get; set; } = false;
        public NepaliDate SelectedNepaliDate { get; set; }
        public bool ShowSpinner { get; set; } = false;
        public bool ShowButtonSpinner { get; set; } = false;
        public string ButtonText { get; set; } = "Submit";
        public bool ShowEventAction { get; set; } = false;
        /// <summary>
        /// Sunday comes first so the header columns line up with the DayOfWeek numbering used for
        /// the blank cells.
        /// </summary>
        public List<string> WeekDays { get; set; } = new List<string>() { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
        #endregion

        /// <summary>
        /// Runs once per component instance, so parameters that change later do not rebuild the
        /// grid here.
        /// </summary>
        protected override void OnInitialized()
        {
            try
            {
                // The finally block resets the flag, so the grid renders even if setup throws.
                ShowSpinner = true;

                // A null, empty, whitespace or unparseable SelectedDate falls back to today.
                SelectedNepaliDate = string.IsNullOrWhiteSpace(SelectedDate) || !NepaliDate.TryParse(SelectedDate, out var parsedDate) ? DateTime.Now.ToNepaliDate() : parsedDate;
                MonthId = SelectedNepaliDate.Month;
                Year = SelectedNepaliDate.Year;
                Day = SelectedNepaliDate.Day;
                int minYear = NepaliDate.MinValue.Year;
                int currentYear = NepaliDate.Now.Year + 1;
                // Example: if MinValue.Year is 2000 and the current year is 2081, currentYear is
                // 2082 and the count is 2082 - 2000 + 1 = 83. The list therefore runs from 2082
                // down to 2000 and includes the year after the current one.
                YearList = Enumerable.Range(minYear, currentYear - minYear + 1).OrderByDescending(year => year).ToList();
                // Day 1 of the selected month fixes the weekday offset used for the blank cells.
                NepaliDate = new NepaliDate(Year, MonthId, 1);
                DayOfWeek = NepaliDate.DayOfWeek;
                // Month names are built once, using the initial Year, and are not rebuilt when the
                // year changes later.
                Months = MonthList.Select(x => new DtoForMonth
                {
                    MonthID = (short)x,
                    MonthName = new NepaliDate(Year, x, 1).MonthName.ToString()
                }).ToList();
                // Month length varies, so the day count is read from MonthEndDay rather than
                // fixed. One item is created for each day from 1 to MonthEndDay.
                CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem() { Date = new NepaliDate(Year, MonthId, x) }));
            }
            catch (Exception ex)
            {
                // An exception stops setup partway. Values assigned before it remain, and the rest
                // keep their defaults.
                ex.Message.ToString();
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// The parent's callback runs before the local selection changes. The mouse event argument
        /// is not read.
        /// </summary>
        private async Task SelectDate(MouseEventArgs e, string date)
        {
            await OnDateSelected.InvokeAsync(date).ConfigureAwait(false);
            SelectedDate = date;
            SelectedNepaliDate = NepaliDate.Parse(date);
        }
        private void PreviousMonth()
        {
            // Stops at the first month of the library's minimum year, so the date built below
            // never falls below the supported range.
            if (Year == NepaliDate.MinValue.Year && MonthId == 1)
                return;
            // Clears only the SelectedDate string. SelectedNepaliDate is kept, so the selected day
            // is highlighted again if its month is shown.
            SelectedDate = string.Empty;
            MonthId--;
            // Example: month 1 of 2080 becomes month 0, which wraps to month 12 of 2079.
            if (MonthId == 0)
            {
                Year--;
                MonthId = 12;
            }
            NepaliDate = new NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem() { Date = new NepaliDate(Year, MonthId, x) }));
            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
        }
        private void NextMonth()
        {
            // Mirror of the lower bound: stops at month 12 of the library's maximum year.
            if (Year == NepaliDate.MaxValue.Year && MonthId == 12)
                return;
            SelectedDate = string.Empty;
            EventLabel = string.Empty;
            ShowEventAction = false;
            MonthId++;
            // Example: month 12 of 2080 becomes 13, which wraps to month 1 of 2081.
            if (MonthId > 12)
            {
                Year++;
                MonthId = 1;
            }
            NepaliDate = new NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem() { Date = new NepaliDate(Year, MonthId, x) }));
            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
        }
        /// <summary>
        /// Callers must set Year or MonthId before calling. This method rebuilds the grid state
        /// exactly as the arrow handlers do.
        /// </summary>
        private void ChangeYearMonth()
        {
            SelectedDate = string.Empty;
            EventLabel = string.Empty;
            ShowEventAction = false;
            NepaliDate = new NepaliDate(Year, MonthId, 1);
            CalenderItems.Clear();
            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay).Select(x => new CalenderItem() { Date = new NepaliDate(Year, MonthId, x) }));
            DayOfWeek = NepaliDate.DayOfWeek;
            MonthEndDay = NepaliDate.MonthEndDay;
            MonthName = NepaliDate.MonthName.ToString();
        }
        /// <summary>
        /// Wired to the year dropdown's SelectedValueChanged; the month stays the same.
        /// </summary>
        private void OnYearChanged(int year)
        {
            Year = year;
            ChangeYearMonth();
        }
        /// <summary>
        /// Wired to the month dropdown's SelectedValueChanged; the year stays the same.
        /// </summary>
        private void OnMonthChanged(int monthId)
        {
            MonthId = monthId;
            ChangeYearMonth();
        }

        /// <summary>
        /// Sequence numbers are fixed per source position, and loop bodies reuse the same numbers
        /// on every pass, which is how the Blazor renderer expects repeated content to be numbered.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "control-section " + (SetPosition ? "position" : ""));
                builder.AddAttribute(3, "style", "z-index:100;margin-top:" + (SetPosition ? "32px" : "0") + "; min-width: 300px;");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card-body p-2");

                // SelectedNepaliDate, not SelectedDate, is shown, so the preview keeps the last
                // selection after navigation clears SelectedDate.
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

                builder.OpenComponent<ScomsButton>(15);
                builder.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
                builder.AddAttribute(17, "ButtonClass", "bg-transparent p-0 calendar-btn");
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(19, "<i class=\"fa fa-arrow-left\"></i>");
                }));
                builder.CloseComponent();
                builder.AddMarkupContent(20, "\n                    ");

                builder.OpenComponent<ScomsDropdownList<int, int>>(21);
                builder.AddAttribute(22, "GetItemText", new Func<int, string>(item => item.ToString()));
                builder.AddAttribute(23, "GetItemValue", new Func<int, int>(item => item));
                builder.AddAttribute(24, "EnableFilter", true);
                builder.AddAttribute(25, "DataSource", (IEnumerable<int>)YearList);
                builder.AddAttribute(26, "SelectedValue", Year);
                builder.AddAttribute(27, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnYearChanged));
                builder.CloseComponent();
                builder.AddMarkupContent(28, "\n                    ");

                builder.OpenComponent<ScomsDropdownList<int, DtoForMonth>>(29);
                builder.AddAttribute(30, "EnableFilter", true);
                builder.AddAttribute(31, "DataSource", (IEnumerable<DtoForMonth>)Months);
                builder.AddAttribute(32, "SelectedValue", MonthId);
                builder.AddAttribute(33, "GetItemText", new Func<DtoForMonth, string>(item => item.MonthName));
                builder.AddAttribute(34, "GetItemValue", new Func<DtoForMonth, int>(item => item.MonthID));
                builder.AddAttribute(35, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnMonthChanged));
                builder.CloseComponent();
                builder.AddMarkupContent(36, "\n                    ");

                builder.OpenComponent<ScomsButton>(37);
                builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
                builder.AddAttribute(39, "ButtonClass", "bg-transparent p-0 calendar-btn");
                builder.AddAttribute(40, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(41, "<i class=\"fa fa-arrow-right\"></i>");
                }));
                builder.CloseComponent();

                builder.CloseElement();
                builder.AddMarkupContent(42, "\n                ");

                builder.OpenElement(43, "section");
                builder.AddAttribute(44, "class", "grid-container mt-1");

                // Saturday headers get text-danger, matching the holiday styling given to Saturday
                // dates below.
                foreach (var weekDay in WeekDays)
                {
                    builder.OpenElement(45, "div");
                    builder.AddAttribute(46, "class", "text-center my-auto " + (weekDay == "Sat" ? "text-danger" : ""));
                    builder.AddContent(47, weekDay);
                    builder.CloseElement();
                }

                // Example: if day 1 falls on a Wednesday (3), three empty cells come first, so day
                // 1 sits in the fourth column under Wed.
                for (int blank = 0; blank < (int)DayOfWeek; blank++)
                {
                    builder.AddMarkupContent(48, "<div></div>");
                }

                foreach (var calenderItem in CalenderItems)
                {
                    builder.OpenElement(49, "div");
                    // The first matching branch sets the style. The order is: range highlight,
                    // below MinDate, above MaxDate, the selected date, the indicated date, today,
                    // Saturday, then regular. For example, today shown after MaxDate renders grey
                    // and cannot be clicked.
                    if (HighlightSelectionRange && !string.IsNullOrWhiteSpace(FromDate) && !string.IsNullOrWhiteSpace(ToDate)
                        && calenderItem.Date >= NepaliDate.Parse(FromDate) && calenderItem.Date <= NepaliDate.Parse(ToDate))
                        RenderDay(builder, calenderItem, "selectedDate", true);
                    else if (!string.IsNullOrWhiteSpace(MinDate) && calenderItem.Date < NepaliDate.Parse(MinDate))
                        RenderDay(builder, calenderItem, "regular", false);
                    else if (!string.IsNullOrWhiteSpace(MaxDate) && calenderItem.Date > NepaliDate.Parse(MaxDate))
                        RenderDay(builder, calenderItem, "regular", false);
                    else if (calenderItem.Date == SelectedNepaliDate)
                        RenderDay(builder, calenderItem, "selectedDate", true);
                    else if (!string.IsNullOrWhiteSpace(SelectedDateForIndication) && SelectedDateForIndication == calenderItem.Date.ToString())
                        RenderDay(builder, calenderItem, "selectedDate", true);
                    else if (calenderItem.Date == NepaliDate.Now)
                        RenderDay(builder, calenderItem, "todayCircle", true);
                    else if (calenderItem.Date?.DayOfWeek == DayOfWeek.Saturday)
                        RenderDay(builder, calenderItem, "holidayCircle", true);
                    else
                        RenderDay(builder, calenderItem, "regular", true);
                    builder.CloseElement();
                }

                // These close, in order, the section, the card-body div, the card div and the
                // outer container div.
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }
            // Emitted outside the if/else, so the positioning style is added even while the
            // spinner is shown.
            builder.AddMarkupContent(60, "<style>\n    .position{\n        position: absolute;\n        top: 0;\n        left: 0;\n        right: 0;\n    }\n</style>");
        }

        /// <summary>
        /// Selectable days get a click handler that captures this day's item. Non-selectable days
        /// get no handler and are greyed with an inline colour. The cssClass argument chooses the
        /// highlight, today, holiday or regular look.
        /// </summary>
        private void RenderDay(RenderTreeBuilder builder, CalenderItem calenderItem, string cssClass, bool selectable)
        {
            builder.OpenElement(50, "h6");
            if (selectable)
                builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectDate(args, calenderItem.Date.ToString())));
            builder.AddAttribute(52, "class", cssClass);
            if (!selectable)
                builder.AddAttribute(53, "style", "color: #b3b3b3;");
            builder.AddContent(54, calenderItem.Date?.Day);
            builder.CloseElement();
        }
    }
}
