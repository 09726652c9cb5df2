/*
 * Renders a filterable monthly student attendance report. On first load it reads the organisation
 * info, year, office id and office details from browser local storage, fetches levels, classes,
 * group types and years, and picks the current Nepali month. Choosing a level narrows the classes
 * and cascades into the first class, which narrows group types, loads that class's shift sections
 * and then fetches the report; later year, month, group, section and all-sections changes go
 * straight to the fetch. All handlers share the component's filter properties, and a fetch runs
 * only when year, month, office, class and group type are all positive. PDF and Excel exports hand
 * the current report and office details to browser-side functions.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Attendance
{
    /// <summary>
    /// Built by hand in BuildRenderTree rather than from markup, so every element and component
    /// carries a literal sequence number that the renderer's diff uses to match output between
    /// renders.
    /// </summary>
    public class StudentsMonthlyAttendanceReportComponent : ComponentBase
    {
        #region PROPS AND FIELDS
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public IJSRuntime JSRuntime { get; set; }
        [Inject] public StateContainerService ContainerService { get; set; }
        [Inject] public IAttendanceClient AttendanceClient { get; set; }
        [Inject] public IStudentSectionClient StudentSectionClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        /// <summary>
        /// Read only during initialisation, under the keys orgnInfo, userYear, officeId and
        /// officeDetails.
        /// </summary>
        [Inject] public ILocalStorageService LocalStorageService { get; set; }

        /// <summary>
        /// These three are joined with leading slashes in BuildRenderTree to look up this menu's
        /// toolbar actions from MenuService.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }

        /// <summary>
        /// Full class list from master data; FilteredClasses holds the classes whose TypeId matches
        /// the office type and whose LevelId matches the selected level, and it feeds the Class
        /// dropdown.
        /// </summary>
        public List<DtoForStudentClasses> Classes { get; set; }
        public List<DtoForStudentClasses> FilteredClasses { get; set; }
        public List<DtoForShiftSection> ShiftSections { get; set; }
        /// <summary>
        /// Selected section and the value of the section dropdown; with all sections chosen it is a
        /// new, unpopulated DtoForShiftSection, and its SectionId is what the report request sends.
        /// </summary>
        public DtoForShiftSection ShiftSection { get; set; }
        public List<DtoForLevels> Levels { get; set; }
        public List<DtoForGroupType> GroupTypes { get; set; }
        /// <summary>
        /// GroupTypes narrowed to the selected ClassId in OnClassChangedAsync.
        /// </summary>
        public List<DtoForGroupType> FilteredGroupTypes { get; set; }
        public List<DtoForYear> Years { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        /// <summary>
        /// Latest fetched report: its AttendanceReport.Date list drives the grid's day columns and
        /// its Attendances the rows. It is replaced by an empty instance when a class has no group
        /// type or no section.
        /// </summary>
        public DtoForMonthlyAttendanceReport MonthlyAttendanceReport { get; set; }
        /// <summary>
        /// Set by the reference capture on the grid during render; the search box calls its Search
        /// method on each input.
        /// </summary>
        public ScomsGrid<Attendances> AttendanceReportGrid { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }

        /// <summary>
        /// ShowSpinner replaces the whole page during initialisation, ShowGridSpinner replaces
        /// everything below the filter card during a fetch, and ShowGridHeader turns on the summary
        /// badges and grid header after a fetch attempt.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public bool ShowGridSpinner { get; set; }
        public bool ShowGridHeader { get; set; } = false;

        /// <summary>
        /// YearId is the stored academic year id, while Year is the numeric SYear text of the
        /// matching DtoForYear; Year is what the report request and the year dropdown use.
        /// </summary>
        public short YearId { get; set; }
        public int Year { get; set; }
        public short OfficeId { get; set; }
        public short ClassId { get; set; }
        public short LevelId { get; set; }
        public Months Month { get; set; }
        public short GroupTypeId { get; set; }
        public string SearchText { get; set; }
        /// <summary>
        /// Toggled by the All Sections checkbox; when true the section dropdown is read-only.
        /// </summary>
        public bool IsAllSections { get; set; }
        #endregion

        #region PLUGINS
        /// <summary>
        /// Loads settings and master data in order, because levels are filtered by
        /// OfficeDetail.TypeId and the year lookup needs YearId. Any failure is shown as a toast,
        /// and the page spinner is cleared in finally whether or not loading succeeded.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                //INITIAL LOADING
                ShowSpinner = true;

                //GET USER INFO FROM LOCAL STORAGE
                var orgnInfo = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                AuthResponse = orgnInfo;

                //GET USER YEAR AND OFFICE ID FORM LOCALSTORAGE
                short yearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                YearId = yearId;

                short officeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                OfficeId = officeId;

                //GET OFFICE DETAILS FROM LOCAL STORAGE
                DtoForOfficeDetail officeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                OfficeDetail = officeDetail;

                //GET LEVELS FROM THE DATABASE
                List<DtoForLevels> levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);

                //ASSIGN LEVELS
                Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                // With no level of the office's type, LevelId becomes 0; the OnLevelChangedAsync
                // call at the end then finds no classes and shows its error toast.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;

                //GET CCLASS DTO FROM THE DATABASE
                List<DtoForStudentClasses> classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                Classes = classes;

                //GET GROUP DTO FROM THE DATABASE
                List<DtoForGroupType> groupTypes = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
                // The month step that follows converts today's date to the Nepali calendar;
                // Enum.Parse accepts a numeric string, so month 5 becomes (Months)5.
                GroupTypes = groupTypes;

                //GET CURRENT DATE IN NEPALI AND TAKE MONTH AND CONVERT IT TO ENUM
                Month = Enum.Parse<Months>(DateTime.Now.ToNepaliDate().Month.ToString());

                //GET YEARS
                List<DtoForYear> years = await MasterDataService.GetYearsAsync().ConfigureAwait(false);
                // The Year step that follows matches the stored YearId against AyearId and
                // converts that SYear text. With no match the lookup yields a null string,
                // Convert.ToInt32 turns it into 0, and the fetch guard then skips the request.
                Years = years;

                //ASSIGN YEAR
                Year = Convert.ToInt32(Years?.FirstOrDefault(x => x.AyearId == YearId)?.SYear);

                //REFRESH ATTENDANCE DATA
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler along with the toast service; any other
                // exception shows its message directly.
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        #endregion

        #region RENDER
        /// <summary>
        /// Draws the page from top to bottom and returns early at either spinner. While the page
        /// loads nothing else renders; while the grid loads, the filter card stays visible but the
        /// badges and grid do not.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            //PAGE LOADING
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            //FILTER CARD
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 flex-column flex-md-row");

            //ACTION BUTTONS
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1 mt-auto mb-1 mb-md-0");
            // Actions are looked up per application, menu and sub-menu. The loop reuses sequence
            // numbers 10 to 17 for each button, which the renderer allows for repeated content.
            foreach (DtoForActions action in MenuService.GetActions("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId))
            {
                builder.OpenComponent<ScomsButton>(10);
                builder.AddComponentParameter(11, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(13, "Title", action?.Title);
                // A click passes this component and the action's Function value to ActionService;
                // the disabled state is worked out from the action's Method value on each render.
                builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(15, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(17, "i");
                    iconBuilder.AddAttribute(18, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            //LEVEL, YEAR AND MONTH
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex gap-1 align-items-md-end");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "flex-grow-1 flex-md-grow-0");
            // Choosing a level restarts the cascade through OnLevelChangedAsync, which resets
            // class, group type and section.
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(24);
            builder.AddComponentParameter(25, "Label", "Level");
            builder.AddComponentParameter(26, "FloatingLabel", true);
            builder.AddComponentParameter(27, "EnableFilter", true);
            builder.AddComponentParameter(28, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            builder.AddComponentParameter(29, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
            builder.AddComponentParameter(30, "SelectedValue", LevelId);
            builder.AddComponentParameter(31, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(32, "Placeholder", "Level");
            builder.AddComponentParameter(33, "DataSource", (IEnumerable<DtoForLevels>)Levels);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(35, "div");
            builder.AddAttribute(36, "class", "flex-grow-1 flex-md-grow-0");
            // Years are keyed by their SYear text converted to int, so SelectedValue is compared
            // against Year and not YearId.
            builder.OpenComponent<ScomsDropdownList<int, DtoForYear>>(37);
            builder.AddComponentParameter(38, "Label", "Years");
            builder.AddComponentParameter(39, "EnableFilter", true);
            builder.AddComponentParameter(40, "FloatingLabel", true);
            builder.AddComponentParameter(41, "GetItemValue", new Func<DtoForYear, int>(item => Convert.ToInt32(item.SYear)));
            builder.AddComponentParameter(42, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
            builder.AddComponentParameter(43, "SelectedValue", Year);
            builder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnYearChangedAsync));
            builder.AddComponentParameter(45, "Placeholder", "Year");
            builder.AddComponentParameter(46, "DataSource", (IEnumerable<DtoForYear>)Years);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "flex-grow-1 flex-md-grow-0");
            // The month list is built from the Months names; each name parses back to its enum
            // value and is shown with that value's description text.
            builder.OpenComponent<ScomsDropdownList<Months, string>>(50);
            builder.AddComponentParameter(51, "EnableFilter", true);
            builder.AddComponentParameter(52, "Label", "Month");
            builder.AddComponentParameter(53, "FloatingLabel", true);
            builder.AddComponentParameter(54, "SelectedValue", Month);
            builder.AddComponentParameter(55, "SelectedValueChanged", EventCallback.Factory.Create<Months>(this, OnMonthChangedAsync));
            builder.AddComponentParameter(56, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(Months)));
            builder.AddComponentParameter(57, "GetItemValue", new Func<string, Months>(item => Enum.Parse<Months>(item)));
            builder.AddComponentParameter(58, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<Months>(item))));
            builder.AddComponentParameter(59, "Placeholder", "Month");
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            //CLASS, GROUP TYPE AND SECTION
            builder.OpenElement(61, "div");
            builder.AddAttribute(62, "class", "d-flex gap-1 align-items-md-end");

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "flex-grow-1 flex-md-grow-0 mt-auto");
            // Bound to FilteredClasses, so only classes of the chosen level and office type
            // appear.
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(65);
            builder.AddComponentParameter(66, "Label", "Class");
            builder.AddComponentParameter(67, "EnableFilter", true);
            builder.AddComponentParameter(68, "FloatingLabel", true);
            builder.AddComponentParameter(69, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(70, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(71, "SelectedValue", ClassId);
            builder.AddComponentParameter(72, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(73, "Placeholder", "Class");
            builder.AddComponentParameter(74, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(76, "div");
            builder.AddAttribute(77, "class", "flex-grow-1 flex-md-grow-0 mt-auto");
            // A group type change refetches only when the new id is positive.
            builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(78);
            builder.AddComponentParameter(79, "Label", "Group Type");
            builder.AddComponentParameter(80, "EnableFilter", true);
            builder.AddComponentParameter(81, "FloatingLabel", true);
            builder.AddComponentParameter(82, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
            builder.AddComponentParameter(83, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
            builder.AddComponentParameter(84, "SelectedValue", GroupTypeId);
            builder.AddComponentParameter(85, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnGroupTypesChangedAsync));
            builder.AddComponentParameter(86, "Placeholder", "Group Type");
            builder.AddComponentParameter(87, "DataSource", (IEnumerable<DtoForGroupType>)FilteredGroupTypes);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(89, "div");
            builder.AddAttribute(90, "class", "d-flex flex-column flex-grow-1 flex-md-grow-0");
            builder.OpenElement(91, "div");
            // Each change event flips IsAllSections in OnSectionCheckBoxChangedAsync and refetches
            // the report.
            builder.OpenElement(92, "input");
            builder.AddAttribute(93, "type", "checkbox");
            builder.AddAttribute(94, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSectionCheckBoxChangedAsync));
            builder.CloseElement();
            builder.AddMarkupContent(96, "<label class=\"scoms-label\">All Sections</label>");
            builder.CloseElement();
            // The items are the section objects themselves, so a selection hands the whole
            // DtoForShiftSection to OnSectionChangedAsync; ReadOnly follows IsAllSections.
            builder.OpenComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>(98);
            builder.AddComponentParameter(99, "EnableFilter", true);
            builder.AddComponentParameter(100, "ReadOnly", IsAllSections);
            builder.AddComponentParameter(101, "GetItemValue", new Func<DtoForShiftSection, DtoForShiftSection>(item => item));
            builder.AddComponentParameter(102, "GetItemText", new Func<DtoForShiftSection, string>(item => item.ShiftSection));
            builder.AddComponentParameter(103, "SelectedValue", ShiftSection);
            builder.AddComponentParameter(104, "SelectedValueChanged", EventCallback.Factory.Create<DtoForShiftSection>(this, OnSectionChangedAsync));
            builder.AddComponentParameter(105, "Placeholder", "Shift/Section");
            builder.AddComponentParameter(106, "DataSource", (IEnumerable<DtoForShiftSection>)ShiftSections);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();

            //SEARCH
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "flex-grow-1 flex-md-grow-0 mt-auto");
            // Typing filters the already loaded rows through the grid's Search method and keeps
            // SearchText for the next render; neither starts a new fetch.
            builder.OpenComponent<ScomsTextBox>(110);
            builder.AddComponentParameter(111, "Placeholder", "Search");
            builder.AddComponentParameter(112, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => AttendanceReportGrid.Search(text)));
            builder.AddComponentParameter(113, "value", SearchText);
            builder.AddComponentParameter(114, "valueChanged", EventCallback.Factory.Create<string>(this, (string value) => SearchText = value));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            //GRID LOADING
            if (ShowGridSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(115);
                builder.CloseComponent();
                return;
            }

            //SUMMARY BADGES
            if (ShowGridHeader)
            {
                // Badges show the report's totals; before any report is fetched, the
                // null-conditional values render as empty content.
                builder.OpenElement(116, "div");
                builder.AddAttribute(117, "class", "card");
                builder.OpenElement(118, "div");
                builder.AddAttribute(119, "class", "card-header py-1 px-2");
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "d-flex gap-2 justify-content-md-between flex-wrap");

                builder.OpenElement(122, "p");
                builder.AddAttribute(123, "style", "font-size: 12px;");
                builder.AddAttribute(124, "class", "badge brand-background-color");
                builder.AddContent(125, "Office Days: ");
                builder.OpenElement(126, "strong");
                builder.AddContent(127, (object)MonthlyAttendanceReport?.OfficeDays);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(129, "p");
                builder.AddAttribute(130, "style", "font-size: 12px;");
                builder.AddAttribute(131, "class", "badge bg-primary");
                builder.AddContent(132, "Total Records: ");
                builder.OpenElement(133, "strong");
                builder.AddContent(134, (object)MonthlyAttendanceReport?.TotalRecords);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(136, "p");
                builder.AddAttribute(137, "style", "font-size: 12px;");
                builder.AddAttribute(138, "class", "badge bg-success");
                builder.AddContent(139, "Total Presents: ");
                builder.OpenElement(140, "strong");
                builder.AddContent(141, (object)MonthlyAttendanceReport?.NoOfPresent);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(143, "p");
                builder.AddAttribute(144, "class", "badge");
                builder.AddAttribute(145, "style", "background-color: purple;font-size: 12px;");
                builder.AddContent(146, "Office Closed Days: ");
                builder.OpenElement(147, "strong");
                builder.AddContent(148, (object)MonthlyAttendanceReport?.TotalOfficeClosedDays);
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(150, "p");
                builder.AddAttribute(151, "style", "font-size: 12px;");
                builder.AddAttribute(152, "class", "badge bg-danger");
                builder.AddContent(153, "Total Saturday: ");
                builder.OpenElement(154, "strong");
                builder.AddContent(155, (object)MonthlyAttendanceReport?.TotalSaturdays);
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
            }

            //ATTENDANCE GRID
            builder.OpenComponent<ScomsGrid<Attendances>>(156);
            // Rows come from the report's Attendances, which stay null until a report arrives; the
            // grid shows fifteen numbered rows per page.
            builder.AddComponentParameter(157, "DataSource", (IEnumerable<Attendances>)MonthlyAttendanceReport?.AttendanceReport?.Attendances);
            builder.AddComponentParameter(158, "ShowHeader", ShowGridHeader);
            builder.AddComponentParameter(159, "ShowSerialNumber", true);
            builder.AddComponentParameter(160, "StripedEnable", true);
            builder.AddComponentParameter(161, "ShowPagination", true);
            builder.AddComponentParameter(162, "PageSize", 15);
            builder.AddAttribute(163, "GridHeader", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.AddMarkupContent(164, "<th>Name</th>");
                // One header cell per report date, showing only its last two characters, so an
                // entry ending in 07 is headed 07. These columns line up with each row's
                // AttendanceStatus cells.
                foreach (string date in MonthlyAttendanceReport?.AttendanceReport?.Date ?? new List<string>())
                {
                    headerBuilder.OpenElement(165, "th");
                    headerBuilder.AddAttribute(166, "class", "text-center");
                    headerBuilder.AddContent(167, date.Substring(date.Length - 2));
                    headerBuilder.CloseElement();
                }
                headerBuilder.AddMarkupContent(168, "<th class=\"text-center\">Present Days</th>");
                headerBuilder.AddMarkupContent(169, "<th class=\"text-center\">Absent Days</th>");
            }));
            builder.AddAttribute(170, "GridRow", (RenderFragment<Attendances>)(context => rowBuilder =>
            {
                rowBuilder.OpenElement(171, "td");
                rowBuilder.AddContent(172, context?.FullName);
                rowBuilder.CloseElement();
                // Each status becomes a cell with its first letter as text and the full status as
                // tooltip; any status other than Present, compared ignoring case, gets a light red
                // background.
                foreach (var status in context?.AttendanceStatus)
                {
                    rowBuilder.OpenElement(173, "td");
                    rowBuilder.AddAttribute(174, "title", status?.Status);
                    rowBuilder.AddAttribute(175, "style", "background-color: " + (status.Status.Equals(AttendanceStatusType.Present.ToString(), StringComparison.OrdinalIgnoreCase) ? "" : "#FFEBEB"));
                    rowBuilder.AddAttribute(176, "class", "text-center");
                    rowBuilder.AddContent(177, status?.Status.Substring(0, 1));
                    rowBuilder.CloseElement();
                }
                rowBuilder.OpenElement(178, "td");
                rowBuilder.AddAttribute(179, "class", "text-center");
                rowBuilder.AddContent(180, (object)context?.PresentDays);
                rowBuilder.CloseElement();
                rowBuilder.OpenElement(182, "td");
                rowBuilder.AddAttribute(183, "class", "text-center");
                rowBuilder.AddContent(184, (object)context?.AbsentDays);
                rowBuilder.CloseElement();
            }));
            // Captures the rendered grid so the search box can call into it.
            builder.AddComponentReferenceCapture(185, grid => AttendanceReportGrid = (ScomsGrid<Attendances>)grid);
            builder.CloseComponent();
        }
        #endregion

        #region METHODS

        #region PRIVATE METHODS
        //REFRESH ATTENDANCE DATA
        private async Task RefreshAttendanceDataAsync()
        {
            // Fetches only when year, month, office, class and group type are all positive;
            // otherwise the previous report stays. ShowGridHeader is set whenever the attempt
            // finishes without an exception, whether or not a fetch ran.
            try
            {
                ShowGridSpinner = true;

                if ((Year > 0) && (Month > 0) && (OfficeId > 0) && (ClassId > 0) && (GroupTypeId > 0))
                    MonthlyAttendanceReport = await AttendanceClient.MonthlyAttendanceAsync(Month, Year, OfficeId, ClassId, GroupTypeId, ShiftSection.SectionId, ScomsConfig.UserYear).ConfigureAwait(false);

                ShowGridHeader = true;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowGridSpinner = false;
                // StateHasChanged goes through InvokeAsync because the awaits above use
                // ConfigureAwait(false) and may resume off the renderer's context.
                InvokeAsync(StateHasChanged);
            }
        }

        //FILTER LEVEL
        private async Task OnLevelChangedAsync(short levelId)
        {
            // Classes are narrowed by both the office type and the new level, and the first is
            // chosen. With none, ClassId is 0 and an error toast is shown, leaving group types,
            // sections and report as they were.
            LevelId = levelId;
            FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == LevelId).ToList();
            ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;

            if (!(ClassId > 0))
            {
                ToastService.ShowError("No class found for the selected level.");
                return;
            }

            await OnClassChangedAsync(ClassId).ConfigureAwait(false);
        }

        //FILTER CLASSES
        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                // A non-positive id is stored and the method stops there, leaving filters and
                // report unchanged.
                ClassId = classId; if (!(ClassId > 0)) return;
                FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == ClassId).ToList();
                GroupTypeId = FilteredGroupTypes.FirstOrDefault()?.GroupID ?? 0;

                // Sections are fetched for the class before the checks below. With all sections on
                // and at least one section returned, a new empty DtoForShiftSection is selected;
                // otherwise the first section is chosen, or null when none came back.
                ShiftSections = await StudentSectionClient.ShiftSectionAsync(ClassId).ConfigureAwait(false);
                ShiftSection = IsAllSections && ShiftSections?.Any() == true ? new DtoForShiftSection() : ShiftSections?.FirstOrDefault();

                // A missing group type or section clears the report to an empty instance instead
                // of fetching, so rows from the previous class are not left on screen.
                if (!(GroupTypeId > 0))
                {
                    ToastService.ShowError("No group type found for the selected class.");
                    MonthlyAttendanceReport = new DtoForMonthlyAttendanceReport();
                    return;
                }

                if (ShiftSection == null)
                {
                    ToastService.ShowError("No section found for the selected class.");
                    MonthlyAttendanceReport = new DtoForMonthlyAttendanceReport();
                    return;
                }

                await RefreshAttendanceDataAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        //DISPLAY SECTION WHEN CHECKBOX IS CHECKED
        private async Task OnSectionCheckBoxChangedAsync()
        {
            // Flips the flag. Unchecking selects the first section again, and checking selects a
            // new empty DtoForShiftSection; the report is then refetched.
            IsAllSections = IsAllSections ? false : true;
            ShiftSection = IsAllSections == false ? ShiftSections?.FirstOrDefault() : new DtoForShiftSection();

            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        //ASSIGN CLICKED SECTION
        private async Task OnSectionChangedAsync(DtoForShiftSection shiftSection)
        {
            // A null selection is stored but does not refetch.
            ShiftSection = shiftSection; if (ShiftSection is null) return;
            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        //ASSIGN GROUP TYPE
        private async Task OnGroupTypesChangedAsync(short groupTypeId)
        {
            GroupTypeId = groupTypeId;
            if (GroupTypeId > 0) await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        //ASSIGN YEAR
        private async Task OnYearChangedAsync(int year)
        {
            // A zero or negative year is stored without a refetch.
            Year = year;
            if (Year > 0) await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        //ASSIGN MONTH
        private async Task OnMonthChangedAsync(Months month)
        {
            // Every month change refetches; the guard in RefreshAttendanceDataAsync still requires
            // a positive month.
            Month = month;
            await RefreshAttendanceDataAsync().ConfigureAwait(false);
        }

        //EXPORT TO PDF
        private async Task ExportToPdfAsync()
        {
            // Passes the title, the whole current report and the office name, address and phone to
            // the browser function monthlyAttendancePdf, then opens the returned URL in the
            // previewer under the same title.
            string pdfUrl = await JSRuntime.InvokeAsync<string>("monthlyAttendancePdf", "Monthly Student Attendance Report", MonthlyAttendanceReport, OfficeDetail?.Name, OfficeDetail?.Address, OfficeDetail?.PhoneNo).ConfigureAwait(false);
            Previewer.OpenPreviewer(pdfUrl, "Monthly Student Attendance Report");
        }

        //EXPORT TO EXCEL
        private async Task ExportToExcelAsync()
        {
            // Sends the report and the office name and address to monthlyAttendanceExcel, together
            // with a file name built from the current filters.
            await JSRuntime.InvokeVoidAsync("monthlyAttendanceExcel", MonthlyAttendanceReport, OfficeDetail?.Name, OfficeDetail?.Address, GetFileName()).ConfigureAwait(false);
        }

        //GET FILE NAME
        private string GetFileName()
        {
            // Joins the year, the Month enum name, the class name and the group type name with
            // underscores, so class Five with group General gives a middle part of _Five_General.
            // A class or group that is not found leaves an empty segment.
            string fileName = $"Monthly_Student_Attendance_{Year}_{Month}_{Classes?.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName}_{GroupTypes?.FirstOrDefault(x => x.GroupID == GroupTypeId)?.GroupType}";

            // The section name is added whenever a section is selected; with all sections chosen
            // it comes from the empty DtoForShiftSection.
            if (ShiftSection is not null)
            {
                fileName += $"_{ShiftSection.ShiftSection}";
            }

            return fileName;
        }

        //DISABLE EXPORT BUTTON
        private bool DisableExportButton()
        {
            // True when there is no report or it has no attendance rows, including when any link
            // in the chain is null.
            return !(MonthlyAttendanceReport?.AttendanceReport?.Attendances?.Any() == true);
        }
        #endregion

        #endregion
    }
}
