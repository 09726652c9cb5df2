/*
 * Shows one month of the Nepali calendar as a grid of day cells, marks the office's events and
 * closures on it, and lets a user add or update the event for a clicked day. OnInitializedAsync
 * loads every event of the shown year into OfficeCalenders. FilterOfficeCalenders narrows that
 * list to the shown month, and both the grid and the small-screen event list read from the result.
 * Month steps rebuild CalenderItems and filter again, and they call OnInitializedAsync to load a
 * new year only when they cross a year boundary. Saving a day's event and changing the year also
 * call OnInitializedAsync. PDF export hides the toolbar buttons and hands the calendar container
 * to JavaScript interop and then to the previewer.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NepDate;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Linq;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Checkbox;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Helper;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Utilities.Components.Events
{
    /// <summary>
    /// Builds its markup in code through BuildRenderTree rather than from a Razor template, so
    /// every handler below that changes state relies on Blazor re-rendering after the event
    /// callback completes.
    /// </summary>
    public class EventCalendarComponent : ComponentBase
    {
        #region Inject
        [Inject]
        public IPreviewer Previewer { get; set; }

        [Inject]
        public JsInteropService JsInteropService { get; set; }

        /// <summary>
        /// Supplies the year's event list, the single-day lookup and the save call that this
        /// component uses.
        /// </summary>
        [Inject]
        public IOfficeCalendarClient CalenderClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        #endregion

        #region Parameter
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        /// <summary>
        /// One-based Nepali month number. A value of 0 is replaced with the current Nepali month
        /// during initialization.
        /// </summary>
        [Parameter]
        public int MonthId { get; set; }

        [Parameter]
        public int Year { get; set; }

        /// <summary>
        /// Only used when Year and MonthId are also positive, to build SelectedNepaliDate.
        /// </summary>
        [Parameter]
        public int Day { get; set; }

        /// <summary>
        /// When set, the save button is disabled for any selected date earlier than today's Nepali
        /// date.
        /// </summary>
        [Parameter]
        public bool DisablePastEventCreation { get; set; }

        /// <summary>
        /// When false, clicking a day only records and filters the selection, no dialog opens, and
        /// the toolbar shows no PDF button.
        /// </summary>
        [Parameter]
        public bool EnableEditMode { get; set; } = true;
        #endregion
        #region Properties
        /// <summary>
        /// Filled in initialization with every year NepaliDate supports, newest first, as the year
        /// dropdown's source.
        /// </summary>
        public List<int> YearList { get; set; } = new List<int>();
        public List<int> MonthList { get; set; } = Enumerable.Range(1, 12).ToList();
        public List<DtoForMonth> Months { get; set; } = new List<DtoForMonth>();
        public List<CalenderItem> CalenderItems { get; set; } = new List<CalenderItem>();
        /// <summary>
        /// These initial values come from today's date and are overwritten in initialization with
        /// those of the shown month.
        /// </summary>
        public string MonthName { get; set; } = DateTime.Now.ToNepaliDate().MonthName.ToString();
        public int MonthEndDay { get; set; } = DateTime.Now.ToNepaliDate().MonthEndDay;
        /// <summary>
        /// First day of the shown month. This property has the same name as its type, so
        /// expressions such as NepaliDate.MinValue, NepaliDate.Parse and NepaliDate.Now still reach
        /// the type's static members under C#'s same-name member lookup rule.
        /// </summary>
        public NepaliDate NepaliDate { get; set; }
        /// <summary>
        /// Weekday of the month's first day. Its integer value is the number of blank cells placed
        /// before day 1, because the grid's columns start on Sunday.
        /// </summary>
        public DayOfWeek DayOfWeek { get; set; }
        /// <summary>
        /// The clicked day, in the string form of NepaliDate.ToString(). This value is compared
        /// with DateVS, written into the saved event and parsed again for the past-date check.
        /// </summary>
        public string SelectedDate { get; set; }
        public NepaliDate SelectedNepaliDate { get; set; }

        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// The event being edited in the dialog. It is a fresh object with Id 0 when the clicked
        /// day has no event in the filtered list.
        /// </summary>
        public DtoForOfficeCalender OfficeCalender { get; set; }
        /// <summary>
        /// All events returned for the current Year. It stays null until the first fetch succeeds,
        /// which is why the filters use null-conditional access.
        /// </summary>
        public List<DtoForOfficeCalender> OfficeCalenders { get; set; }
        public List<DtoForOfficeCalender> FilteredOfficeCalenders { get; set; }

        public bool ShowEventSpinner { get; set; }
        public bool DisableEventPrimaryButton { get; set; }
        /// <summary>
        /// The order Sun through Sat must match DayOfWeek's numbering, which starts at Sunday = 0,
        /// or the leading blank cells would shift every date into the wrong column.
        /// </summary>
        public List<string> WeekDays { get; set; } = new List<string>() { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" }; public string PrimaryButtonText { get; set; } = "Save";

        public bool ShowEventEntry { get; set; }

        /// <summary>
        /// The id given to the calendar's outer div. ExportToPdf passes it to JavaScript, so
        /// renaming one without the other breaks export.
        /// </summary>
        private string _calendarContainerId = "calendar-container";
        /// <summary>
        /// Captured by reference in RenderEventEntry so that SelectDate can focus the box after the
        /// dialog renders.
        /// </summary>
        public ScomsTextBox EventTextBox { get; set; }
        public bool ShowPdfSpinner { get; set; }
        /// <summary>
        /// Drives both the toolbar and the bordered print styling. It is false from the start of an
        /// export until the previewer's close callback runs.
        /// </summary>
        public bool ShowPdfBtn { get; set; } = true;

        #endregion

        #region OnInitializedAsync
        /// <summary>
        /// Sets up the shown month and loads its year's events. Navigation, year changes and saves
        /// call it again as a reload, so it must keep deriving everything from the current Year and
        /// MonthId.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The loop runs at most twice. The only path that sets retry is the first
            // HttpRequestException.
            bool retry;
            bool hasUnauthorizedRetry = false;

            do
            {
                retry = false;
                try
                {
                    ShowSpinner = true;
                    // A component that receives no date parameters opens on the current Nepali
                    // year and month.
                    if (Year == 0)
                        Year = DateTime.Now.ToNepaliDate().Year;

                    if (MonthId == 0)
                        MonthId = DateTime.Now.ToNepaliDate().Month;

                    // For example, Year 2081, MonthId 5 and Day 12 build SelectedNepaliDate
                    // 2081-05-12. When Day stays 0, SelectedNepaliDate stays unset.
                    if (MonthId > 0 && Year > 0 && Day > 0)
                        SelectedNepaliDate = new NepaliDate(Year, MonthId, Day);

                    // The count is Max - Min + 1, so both end years are included. The list is then
                    // sorted descending.
                    YearList = Enumerable.Range(NepaliDate.MinValue.Year, NepaliDate.MaxValue.Year - NepaliDate.MinValue.Year + 1).OrderByDescending(year => year).ToList();

                    // The grid needs the first day's weekday for its offset and the day count for
                    // its cells.
                    NepaliDate = new NepaliDate(Year, MonthId, 1);
                    MonthEndDay = NepaliDate.MonthEndDay;
                    MonthName = NepaliDate.MonthName.ToString();

                    DayOfWeek = NepaliDate.DayOfWeek;

                    Months.Clear();
                    // Month names are taken from day 1 of each month in the current Year, so this
                    // list is rebuilt whenever initialization runs for a new year.
                    Months = MonthList.Select(x => new DtoForMonth
                    {
                        MonthID = (short)x,
                        MonthName = new NepaliDate(Year, x, 1).MonthName.ToString(),
                    }).ToList();

                    CalenderItems.Clear();
                    // One item is created for each day from 1 to MonthEndDay. A 30-day month gives
                    // 30 cells in date order.
                    CalenderItems.AddRange(Enumerable.Range(1, MonthEndDay)
                        .Select(x => new CalenderItem()
                        {
                            Date = new NepaliDate(Year, MonthId, x)
                        }));

                    // The whole year's events are fetched here. Month navigation and the month
                    // dropdown only re-filter this list; a change of year loads again.
                    OfficeCalenders = await CalenderClient.OfficeCalenderAsync(Year.ToString()).ConfigureAwait(false);
                    // The fetch above replaces the whole year list, so the month filter must run
                    // again afterward.
                    FilterOfficeCalenders();
                    // Leaves the loop after a successful load. The finally block still clears the
                    // spinner.
                    break; 
                }
                catch (HttpRequestException ex)
                {
                   
                    // Any HttpRequestException, whatever its status, gets one more full attempt.
                    // The second failure goes to the shared handler instead.
                    if (hasUnauthorizedRetry)
                    {
                        // Already retried once, show the exception
                        global::Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex,ToastService);
                        break;
                    }
                    else
                    {
                        // In a do-while loop, continue jumps to the while(retry) check, and
                        // because retry is now true the whole block runs again.
                        retry = true;
                        hasUnauthorizedRetry = true; // Prevent infinite loop
                        continue; // Retry now
                    }
                }
                catch (Exception ex)
                {
                    // Other exceptions leave retry false, so the error is shown as a toast and the
                    // loop ends after one attempt.
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs after every attempt, so the spinner clears even on the path that breaks
                    // out.
                    ShowSpinner = false;
                }
            }
            while (retry);
        }
        #endregion

        #region Button Action
        /// <summary>
        /// Handles a click on any day cell. The date string is captured per cell in
        /// BuildRenderTree.
        /// </summary>
        private async Task SelectDate(MouseEventArgs e, string date)
        {
            SelectedDate = date;
            // Filtering again here keeps FilteredOfficeCalenders in line with the current year and
            // month before the event lookup below uses it.
            FilterOfficeCalenders();

            // In read-only mode the selection is recorded but no dialog opens and no fetch is
            // made.
            if (!EnableEditMode)
                return;

            try
            {
                ShowEventEntry = true;
                ShowEventSpinner = true;

                // Starts from a blank event, so a day without an entry shows an empty form and the
                // button reads "Add".
                OfficeCalender = new();

                // A server round trip is made only when the month's loaded list already has an
                // event on this exact date string.
                if (FilteredOfficeCalenders?.Any(x => x.DateVS == date) == true)
                {
                    OfficeCalender = await CalenderClient.ToDayEventAsync(date).ConfigureAwait(false);
                }

                // A positive Id means the fetched event already exists on the server, so the label
                // becomes "Update". Otherwise it becomes "Add".
                PrimaryButtonText = OfficeCalender.Id > 0 ? "Update" : "Add";

                DisableEventPrimaryButton = false;
            }
            catch (HttpRequestException ex)
            {
                global::Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex,ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // After the spinner clears, a re-render is requested and 30 ms pass so that the
                // text box can be created and its reference captured before FocusAsync is called
                // on it.
                ShowEventSpinner = false;
                InvokeAsync(StateHasChanged);
                await Task.Delay(30).ConfigureAwait(false);
                if (ShowEventEntry && EnableEditMode)
                {
                    await EventTextBox.FocusAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Steps back one month. The day cells, offset, day count and name are rebuilt, and the
        /// filter is applied to the already loaded year.
        /// </summary>
        private async Task PreviousMonth()
        {
            SelectedDate = string.Empty;

            MonthId--;
            // Wrapping from month 1 gives month 12 of the previous year. For example, 2081/1
            // becomes 2080/12.
            if (MonthId == 0)
            {
                Year--;
                MonthId = 12;
            }

            NepaliDate = new NepaliDate(Year, MonthId, 1);

            CalenderItems.Clear();

            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay)
                .Select(x => new CalenderItem()
                {
                    Date = new NepaliDate(Year, MonthId, x)
                }));

            DayOfWeek = NepaliDate.DayOfWeek;

            MonthEndDay = NepaliDate.MonthEndDay;

            MonthName = NepaliDate.MonthName.ToString();

            // This filter runs before the reload below and checks the old year's list for the new
            // Year. On a year change it matches nothing until the fetch replaces the list.
            FilterOfficeCalenders();

            // Stepped back into the previous year: its events are fetched.
            if (MonthId == 12)
                await OnInitializedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Steps forward one month, mirroring PreviousMonth.
        /// </summary>
        private async Task NextMonth()
        {
            // At month 12 of the last year NepaliDate supports, no later month can be built, so
            // the call does nothing.
            if (Year == NepaliDate.MaxValue.Year && MonthId == 12)
                return;

            SelectedDate = string.Empty;

            // Wrapping past month 12 starts month 1 of the next year. For example, 2081/12 becomes
            // 2082/1, and the new year's events are then fetched.
            MonthId++;
            if (MonthId > 12)
            {
                Year++;
                MonthId = 1;
            }

            NepaliDate = new NepaliDate(Year, MonthId, 1);

            CalenderItems.Clear();

            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay)
                .Select(x => new CalenderItem()
                {
                    Date = new NepaliDate(Year, MonthId, x)
                }));

            DayOfWeek = NepaliDate.DayOfWeek;

            MonthEndDay = NepaliDate.MonthEndDay;

            MonthName = NepaliDate.MonthName.ToString();

            FilterOfficeCalenders();

            // Stepped on into the next year: its events are fetched.
            if (MonthId == 1)
                await OnInitializedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Rebuilds the grid for whatever Year and MonthId the dropdowns have set. It does not
        /// fetch, so the caller decides whether a reload is needed.
        /// </summary>
        private void ChangeYearMonth()
        {
            SelectedDate = string.Empty;

            NepaliDate = new NepaliDate(Year, MonthId, 1);

            CalenderItems.Clear();

            CalenderItems.AddRange(Enumerable.Range(1, NepaliDate.MonthEndDay)
                .Select(x => new CalenderItem()
                {
                    Date = new NepaliDate(Year, MonthId, x)
                }));

            DayOfWeek = NepaliDate.DayOfWeek;

            MonthEndDay = NepaliDate.MonthEndDay;

            MonthName = NepaliDate.MonthName.ToString();

            FilterOfficeCalenders();
        }


        /// <summary>
        /// Keeps the events whose DateVS starts with the four digits of Year and whose MonthId
        /// equals the shown month. For example, an event with DateVS beginning "2081" and MonthId 5
        /// matches only while Year is 2081 and MonthId is 5.
        /// </summary>
        private void FilterOfficeCalenders()
        {
            FilteredOfficeCalenders = OfficeCalenders?.Where(x => x.DateVS.Substring(0, 4) == Year.ToString() && x.MonthId == MonthId).ToList();
        }

        /// <summary>
        /// A new year needs that year's events, so the grid is rebuilt first and then
        /// initialization runs to fetch and filter them.
        /// </summary>
        private async Task OnYearChanged(int year)
        {
            Year = year;
            ChangeYearMonth();
            await OnInitializedAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// A month inside the same year only needs the loaded list filtered again, so no fetch is
        /// made.
        /// </summary>
        private void OnMonthChanged(int monthId)
        {
            MonthId = monthId;
            ChangeYearMonth();
        }
        #endregion

        #region Http Request
        /// <summary>
        /// Saves the dialog's event. On success it closes the dialog and reloads the year so the
        /// grid shows the change.
        /// </summary>
        private async Task SubmitEventAsync()
        {
            try
            {
                DisableEventPrimaryButton = true;
                PrimaryButtonText = OfficeCalender.Id > 0 ? "Updating..." : "Adding...";

                // The event is stamped with the office and user year from the shared config, and
                // with the shown month and selected date. YearId is set through the ClientTenant
                // type that OfficeCalender is cast to.
                OfficeCalender.OfficeId = ScomsConfig.OfficeId;
                ((ClientTenant)OfficeCalender).YearId = ScomsConfig.UserYear;
                OfficeCalender.MonthId = MonthId;
                OfficeCalender.DateVS = SelectedDate;


                // A response that is not a success shows its message as an error toast and leaves
                // the dialog open for another try.
                var response = await CalenderClient.SubmitEventAsync(OfficeCalender).ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Event saved successfully");
                    ShowEventEntry = false;
                    // Reloading runs the full initialization, including the spinner and the year
                    // fetch, so the saved event appears in both the grid and the list.
                    await OnInitializedAsync().ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response?.Message);
                }
            }
            catch (HttpRequestException ex)
            {
                global::Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex,ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableEventPrimaryButton = false;
                // The finally block always re-enables the button and restores its label from the
                // current Id.
                PrimaryButtonText = OfficeCalender.Id > 0 ? "Update" : "Add";
            }
        }
        #endregion

        #region Misc
        /// <summary>
        /// Matches by exact string equality against NepaliDate.ToString(), so an event appears on
        /// the grid only when its DateVS is written in that same form.
        /// </summary>
        private DtoForOfficeCalender EventDay(string date)
        {
            return FilteredOfficeCalenders?.FirstOrDefault(x => x.DateVS == date);
        }

        /// <summary>
        /// Past-date blocking applies only when DisablePastEventCreation is set. It parses
        /// SelectedDate and compares the result with today's Nepali date, so today itself stays
        /// allowed.
        /// </summary>
        private bool DisableEventCreation()
        {
            if (DisablePastEventCreation)
                return NepaliDate.Parse(SelectedDate) < DateTime.Now.ToNepaliDate();
            return false;
        }

        /// <summary>
        /// Hides the toolbar buttons, which also switches on the bordered print styles, and then
        /// converts the calendar container to a PDF and opens it in the previewer.
        /// </summary>
        private async Task ExportToPdf()
        {
            ShowPdfSpinner = true;
            ShowPdfBtn = false;
            // The re-render and 30 ms pause let the hidden toolbar and added borders reach the
            // page before JavaScript reads the container.
            InvokeAsync(StateHasChanged);
            await Task.Delay(30).ConfigureAwait(false);
            // HtmlToPdf receives the container id and returns the URL that is passed to the
            // previewer.
            var pdfUrl = await Task.Run(async () => await JsInteropService.HtmlToPdf(_calendarContainerId).ConfigureAwait(false));
            // The buttons return only when the previewer calls this callback on close, so the page
            // stays in print styling while the preview is open.
            Previewer.OpenPreviewer(pdfUrl, "Event Calendar", () =>
            {
                ShowPdfBtn = true;
                InvokeAsync(StateHasChanged);
            });
            ShowPdfSpinner = false;
            InvokeAsync(StateHasChanged);
        }
        #endregion

        #region Render
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While exporting, this style puts explicit borders on the card and the day circles.
            // Otherwise it is empty.
            var printBorderStyle = ShowPdfBtn ? "" : "border: 1px solid!important";

            // The export spinner is added before the calendar container, outside the element that
            // is exported.
            if (ShowPdfSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Centered", true);
                builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
                builder.CloseComponent();
            }

            // During a load the whole calendar is replaced by a spinner, and only the event dialog
            // can still render.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "control-section");
                builder.AddAttribute(6, "id", _calendarContainerId);

                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "card");
                builder.AddAttribute(9, "style", printBorderStyle);

                builder.OpenElement(10, "div");
                builder.AddAttribute(11, "class", "card-body");

                // Toolbar
                builder.OpenElement(12, "div");
                // Without the buttons only the heading is left in the toolbar, so the
                // space-between spacing is dropped.
                builder.AddAttribute(13, "class", $"d-flex gap-1 {(ShowPdfBtn ? "justify-content-between" : "")} align-items-center");

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "d-flex gap-1");
                // While exporting, none of these controls render, so the PDF shows only the
                // heading and the grid.
                if (ShowPdfBtn)
                {
                    if (EnableEditMode)
                    {
                        builder.OpenComponent<ScomsButton>(16);
                        builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToPdf));
                        builder.AddComponentParameter(18, "ButtonClass", "btn-danger");
                        builder.AddAttribute(19, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(20, "<i class=\"fa fa-file-pdf\"></i>")));
                        builder.CloseComponent();
                    }

                    builder.OpenComponent<ScomsButton>(21);
                    builder.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, PreviousMonth));
                    builder.AddComponentParameter(23, "ButtonClass", "bg-transparent p-0 calendar-btn");
                    builder.AddAttribute(24, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(25, "<i class=\"fa fa-arrow-left\"></i>")));
                    builder.CloseComponent();

                    // Year selection goes through OnYearChanged, which reloads that year's events.
                    builder.OpenComponent<ScomsDropdownList<int, int>>(27);
                    builder.AddComponentParameter(28, "GetItemText", (Func<int, string>)(item => item.ToString()));
                    builder.AddComponentParameter(29, "GetItemValue", (Func<int, int>)(item => item));
                    builder.AddComponentParameter(30, "EnableFilter", true);
                    builder.AddComponentParameter(31, "DataSource", (IEnumerable<int>)YearList);
                    builder.AddComponentParameter(32, "SelectedValue", Year);
                    builder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnYearChanged));
                    builder.CloseComponent();

                    // The dropdown lists month names and uses MonthID as the value, so it selects
                    // by the current MonthId.
                    builder.OpenComponent<ScomsDropdownList<int, DtoForMonth>>(35);
                    builder.AddComponentParameter(36, "EnableFilter", true);
                    builder.AddComponentParameter(37, "DataSource", (IEnumerable<DtoForMonth>)Months);
                    builder.AddComponentParameter(38, "SelectedValue", MonthId);
                    builder.AddComponentParameter(39, "GetItemText", (Func<DtoForMonth, string>)(item => item.MonthName));
                    builder.AddComponentParameter(40, "GetItemValue", (Func<DtoForMonth, int>)(item => item.MonthID));
                    builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnMonthChanged));
                    builder.CloseComponent();

                    builder.OpenComponent<ScomsButton>(43);
                    builder.AddComponentParameter(44, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextMonth));
                    builder.AddComponentParameter(45, "ButtonClass", "bg-transparent p-0 calendar-btn");
                    builder.AddAttribute(46, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(47, "<i class=\"fa fa-arrow-right\"></i>")));
                    builder.CloseComponent();
                }
                builder.CloseElement();

                // The "Year/MonthName" heading is hidden on small screens and shown from the
                // medium breakpoint up.
                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "d-none d-md-flex");
                builder.OpenElement(51, "h6");
                builder.AddContent(52, Year);
                builder.AddContent(53, "/");
                builder.AddContent(54, MonthName);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();

                // Calendar grid
                builder.OpenElement(56, "section");
                builder.AddAttribute(57, "class", "event-grid-container mt-2");

                foreach (var weekDay in WeekDays)
                {
                    builder.OpenElement(58, "div");
                    builder.AddAttribute(59, "class", $"text-center d-flex align-items-center justify-content-center {(weekDay == "Sat" ? "text-danger" : "")}");
                    builder.AddAttribute(60, "style", "background-color: whitesmoke");
                    builder.AddContent(61, weekDay);
                    builder.CloseElement();
                }

                // Places blank cells before day 1. For example, a month that starts on a Tuesday
                // gets two blanks, under Sun and Mon.
                for (int i = 0; i < (int)DayOfWeek; i++)
                {
                    builder.AddMarkupContent(62, "<div></div>");
                }

                foreach (var calenderItem in CalenderItems)
                {
                    // A day with an event takes priority over the Saturday style. The closed flag
                    // then picks between the holiday circle and the event circle.
                    var date = calenderItem.Date.ToString();
                    var eventDay = EventDay(date);

                    builder.OpenElement(63, "div");

                    if (eventDay != null)
                    {
                        builder.OpenElement(64, "div");
                        builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectDate(args, date)));
                        if (eventDay.IsClosed)
                        {
                            builder.AddAttribute(66, "class", "event-holidayCircle position-relative");
                        }
                        else
                        {
                            builder.AddAttribute(67, "class", "event-circle position-relative");
                            builder.AddAttribute(68, "style", printBorderStyle);
                        }

                        builder.OpenElement(69, "p");
                        builder.AddAttribute(70, "class", "position-absolute top-0 w-100 d-none d-xl-block");
                        builder.AddAttribute(71, "style", "left: 50%; transform: translateX(-50%);");
                        builder.AddAttribute(72, "title", eventDay.EventName);
                        // Names longer than 40 characters are passed with 40 to CustomTextLingth
                        // for display, while the title attribute above keeps the full name.
                        if (eventDay.EventName.Length > 40)
                            builder.AddContent(73, CYRODEX.Shared.StringHelper.StringHelper.CustomTextLingth(eventDay.EventName, 40));
                        else
                            builder.AddContent(74, eventDay.EventName);
                        builder.CloseElement();

                        builder.OpenElement(75, "h3");
                        builder.AddContent(76, calenderItem.Date?.Day);
                        builder.CloseElement();

                        builder.CloseElement();
                    }
                    else if (calenderItem.Date?.DayOfWeek == DayOfWeek.Saturday)
                    {
                        // A Saturday without a recorded event is drawn as a holiday. It still
                        // opens the dialog on click.
                        builder.OpenElement(89, "div");
                        builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectDate(args, date)));
                        builder.AddAttribute(91, "class", "event-holidayCircle");
                        builder.OpenElement(92, "h3");
                        builder.AddContent(93, calenderItem.Date?.Day);
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(94, "div");
                        builder.AddAttribute(95, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, args => SelectDate(args, date)));
                        builder.AddAttribute(96, "class", "event-regular event-hover");
                        builder.AddAttribute(97, "style", printBorderStyle);
                        builder.OpenElement(98, "h3");
                        builder.AddContent(99, calenderItem.Date?.Day);
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.CloseElement();
                }

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Event list for small screens
                builder.OpenElement(100, "div");
                builder.AddAttribute(101, "class", "d-block d-xl-none mt-2");
                // This list mirrors the month's filtered events for screens below the extra-large
                // breakpoint, where the grid hides its event names.
                if (FilteredOfficeCalenders?.Any() == true)
                {
                    builder.OpenElement(102, "div");
                    builder.AddAttribute(103, "class", "mt-2");
                    foreach (var officeCalender in FilteredOfficeCalenders)
                    {
                        builder.OpenElement(104, "div");
                        builder.AddAttribute(105, "class", "card mb-2 bg-transparent shadow-sm");

                        builder.OpenElement(106, "div");
                        builder.AddAttribute(107, "class", "card-body bg-white m-0 p-0 d-flex gap-2 align-items-center justify-content-center");

                        builder.OpenElement(108, "div");
                        builder.AddAttribute(109, "class", "d-flex align-items-center justify-content-center");
                        builder.OpenElement(110, "div");
                        builder.AddAttribute(111, "class", "d-flex align-items-center justify-content-center");
                        // Closed days get a red date badge and other days a green one.
                        builder.AddAttribute(112, "style", "width:50px; height: 50px; " + (officeCalender.IsClosed ? "background-color:#ba3827" : "background-color:#008c41;"));
                        builder.OpenElement(113, "h3");
                        builder.AddAttribute(114, "class", "text-white");
                        // Shows the part of DateVS after its first eight characters. For a
                        // ten-character date ending in "12", that is "12".
                        builder.AddContent(115, officeCalender?.DateVS.Substring(8));
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.OpenElement(117, "div");
                        builder.AddAttribute(118, "class", "flex-grow-1");
                        builder.OpenElement(119, "h6");
                        builder.AddAttribute(120, "style", officeCalender.IsClosed ? "color: #ba3827!important;" : "");
                        builder.AddContent(121, officeCalender.EventName);
                        builder.CloseElement();

                        // An event on today's date says "Today". Any other date shows the text
                        // GetTimeCalculation returns for it.
                        var eventDate = NepaliDate.Parse(officeCalender.DateVS);
                        if (eventDate == NepaliDate.Now)
                        {
                            builder.AddMarkupContent(124, "<p>Today</p>");
                        }
                        else
                        {
                            builder.OpenElement(125, "p");
                            builder.AddContent(126, global::Allevik.Scoms.Shared.Helper.StringHelper.GetTimeCalculation(eventDate));
                            builder.CloseElement();
                        }
                        builder.CloseElement();

                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
                else
                {
                    // When the month has no events, or the year failed to load, a single
                    // placeholder card names the shown month and year.
                    builder.OpenElement(127, "div");
                    builder.AddAttribute(128, "class", "card mb-2 bg-transparent shadow-sm");
                    builder.OpenElement(129, "div");
                    builder.AddAttribute(130, "class", "card-body bg-white m-0 p-0 d-flex gap-2 align-items-center justify-content-center");
                    builder.AddMarkupContent(131, "<div class=\"d-flex align-items-center justify-content-center\"><div class=\"bg-primary d-flex align-items-center justify-content-center\" style=\"width:50px; height: 50px;\"><h3><i class=\"fa fa-hourglass\"></i></h3></div></div>");
                    builder.OpenElement(132, "div");
                    builder.AddAttribute(133, "class", "flex-grow-1");
                    builder.OpenElement(134, "h6");
                    builder.AddContent(135, "No Event Found for ");
                    builder.AddContent(136, MonthName);
                    builder.AddContent(137, ", ");
                    builder.AddContent(138, Year);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();
            }

            // The dialog renders after the calendar and outside it, so it is not part of the
            // exported container.
            if (ShowEventEntry)
            {
                builder.OpenComponent<ScomsDialog>(139);
                builder.AddComponentParameter(140, "Width", "300px");
                builder.AddComponentParameter(141, "EnableOverlayClick", true);
                // Closing, including by clicking the overlay, only hides the dialog. Edits to
                // OfficeCalender are not saved.
                builder.AddComponentParameter(142, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowEventEntry = false));
                builder.AddComponentParameter(143, "ShowDialog", ShowEventEntry);
                builder.AddComponentParameter(144, "ShowHeader", false);
                builder.AddComponentParameter(145, "ShowFooter", false);
                builder.AddAttribute(146, "ChildContent", (RenderFragment)RenderEventEntry);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Fills the event dialog. While the day's event is loading it shows a spinner, otherwise
        /// the edit form or, in read-only mode, the name.
        /// </summary>
        private void RenderEventEntry(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "p-2");
            // The background follows IsClosed, which the checkbox updates, so it turns coral or
            // green as soon as the box is toggled.
            builder.AddAttribute(2, "style", "background-color: " + (OfficeCalender.IsClosed ? "lightcoral" : "lightgreen") + ";");

            builder.OpenElement(3, "h3");
            builder.AddAttribute(4, "class", "text-center");
            builder.AddContent(5, SelectedDate);
            builder.CloseElement();

            if (ShowEventSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(6);
                builder.AddComponentParameter(7, "Size", "40px");
                builder.CloseComponent();
            }
            else if (EnableEditMode)
            {
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "mt-2");
                builder.OpenComponent<ScomsTextBox>(10);
                builder.AddComponentParameter(11, "Multiline", true);
                builder.AddComponentParameter(12, "MultilineRow", "3");
                builder.AddComponentParameter(13, "FloatingLabel", true);
                builder.AddComponentParameter(14, "Placeholder", "Event Name");
                builder.AddComponentParameter(15, "Label", "Event Name");
                // Typing writes straight into OfficeCalender.EventName. The re-render after the
                // callback re-evaluates the button's disabled state.
                builder.AddComponentParameter(16, "Value", OfficeCalender.EventName);
                builder.AddComponentParameter(17, "ValueChanged", EventCallback.Factory.Create<string>(this, value => OfficeCalender.EventName = value));
                // The captured reference is what SelectDate focuses after its short delay.
                builder.AddComponentReferenceCapture(18, textBox => EventTextBox = (ScomsTextBox)textBox);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(19, "div");
                builder.AddAttribute(20, "class", "mt-2");
                builder.OpenComponent<ScomsCheckbox>(21);
                builder.AddComponentParameter(22, "Label", "Office Close");
                builder.AddComponentParameter(23, "Checked", OfficeCalender.IsClosed);
                builder.AddComponentParameter(24, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => OfficeCalender.IsClosed = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "mt-2");
                builder.OpenComponent<ScomsButton>(27);
                builder.AddComponentParameter(28, "ButtonClass", "btn-primary w-100");
                builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SubmitEventAsync));
                // Saving is blocked while a request is in flight, while the name is empty or
                // whitespace, or for a past day when DisablePastEventCreation is set.
                builder.AddComponentParameter(30, "IsDisabled", DisableEventPrimaryButton || DisableEventCreation() || string.IsNullOrWhiteSpace(OfficeCalender.EventName));
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(content =>
                {
                    content.AddMarkupContent(32, "<i class=\"fa fa-floppy-disk\"></i> ");
                    content.AddContent(33, PrimaryButtonText);
                }));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Read-only display of the event name, shown when edit mode is off.
                builder.OpenElement(34, "p");
                builder.AddContent(35, OfficeCalender?.EventName);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        #endregion
    }
}
