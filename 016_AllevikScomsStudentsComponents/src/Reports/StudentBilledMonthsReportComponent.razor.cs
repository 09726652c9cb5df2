/*
 * Shows a report of each student's last billed month for a chosen level, class and section, and
 * lets a user move that month for one student. Initialization loads master data and then picks the
 * first level, which picks the first class and then the first section. Each of these choices
 * refetches the billed-month list and narrows it by the selected status before the grid shows it.
 * A per-row action opens a dialog that loads candidate months, posts the chosen month as the
 * student's new maximum, and refreshes the list on success. Export and menu buttons read the
 * rendered grid through its captured component reference.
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
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports
{
    /// <summary>
    /// Written as a plain ComponentBase with a hand-built render tree, so all markup comes from
    /// BuildRenderTree and every field that markup reads must be set before the next render.
    /// </summary>
    public class StudentBilledMonthsReportComponent : ComponentBase
    {
        /// <summary>
        /// Injected by the Blazor container; none of these are checked for null before use.
        /// </summary>
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public IStudentClassClient StudentClassClient { get; set; }
        [Inject] public ILevelsClient LevelsClient { get; set; }
        [Inject] public IStudentSectionClient StudentSectionClient { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IBillingClient BillingClient { get; set; }

        /// <summary>
        /// The three parameters are joined with leading slashes to look up this screen's sub menu,
        /// whose actions and permissions drive the toolbar and the per-row reset button.
        /// </summary>
        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }

        /// <summary>
        /// Read during rendering through a null-conditional foreach and cast to DtoForMenuDetails
        /// for titles, icons and the Update permission check.
        /// </summary>
        public DtoForSubMenus SubMenu { get; set; }

        #region Data Variables
        /// <summary>
        /// Unfiltered result for the current year, class and section; it is replaced on every
        /// refresh and is the source for status filtering.
        /// </summary>
        public List<DtoForBilledMonthReset> BilledMonthResetList { get; set; }
        /// <summary>
        /// The subset of BilledMonthResetList whose Status equals the selected status exactly; this
        /// is what the grid is bound to.
        /// </summary>
        public List<DtoForBilledMonthReset> FilteredBilledMonthResetList { get; set; }
        /// <summary>
        /// Set by the render tree's reference capture once the grid has rendered; search, column
        /// chooser, export and the export-button check all go through it.
        /// </summary>
        public ScomsGridView<DtoForBilledMonthReset> BilledMonthsGridView { get; set; }
        #endregion

        #region Grid and page size
        /// <summary>
        /// Rows per grid page, taken once from the browser at startup.
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// While true the grid is not rendered and a spinner stands in its place.
        /// </summary>
        public bool ShowSpinner { get; set; }
        #endregion

        #region Report Filters
        /// <summary>
        /// Filter values that cascade: changing the level resets the class, and changing the class
        /// resets the section, each to the first matching item or 0.
        /// </summary>
        public short ClassId { get; set; }
        public short SectionId { get; set; }
        public short LevelId { get; set; }
        /// <summary>
        /// Read from local storage under "officeDetails"; its TypeId limits which levels are
        /// offered.
        /// </summary>
        public DtoForOfficeDetail OfficeDetail { get; set; }
        #endregion

        #region Dropdown Items
        public List<DtoForLevels> Levels { get; set; }
        public List<DtoForStudentClasses> Classes { get; set; }
        /// <summary>
        /// Classes of the current level only; rebuilt whenever the level changes.
        /// </summary>
        public List<DtoForStudentClasses> FilteredClasses { get; set; }
        public List<DtoForStudentSection> Sections { get; set; }
        public List<DtoForStudentSection> FilteredSections { get; set; }
        /// <summary>
        /// Starts at the first key of the status list, so the first fetch is already narrowed to
        /// that status.
        /// </summary>
        public string Status { get; set; } = ScomsConfig.StudentStatusList.FirstOrDefault().Key;

        #endregion

        #region Month Reset
        /// <summary>
        /// Dialog state for resetting one student's billed month; these fields are set when the
        /// dialog opens and read when it closes.
        /// </summary>
        public bool ShowMonthResetDialog { get; set; }
        /// <summary>
        /// The month the dialog's dropdown has selected; sent as MaxMonth when the reset is
        /// confirmed.
        /// </summary>
        public short SelectedMonthId { get; set; }
        /// <summary>
        /// Choices for the dialog's dropdown, built from one of two sources chosen by a config
        /// flag.
        /// </summary>
        public List<DtoForUpCommingBilledMonth> Months { get; set; }
        public bool ShowMonthResetSpinner { get; set; }
        /// <summary>
        /// The student whose row opened the dialog; kept so the confirm handler knows whom to
        /// reset.
        /// </summary>
        public int StudentId { get; set; }
        /// <summary>
        /// Changed to "Resetting..." while a reset is in flight and set back only when the dialog
        /// is opened again.
        /// </summary>
        public string MonthResetPrimaryBtnText { get; set; } = "Reset";
        public bool MonthResetPrimaryBtnDisable { get; set; } = false;
        #endregion

        /// <summary>
        /// Loads everything the filters need, then starts the level, class and section cascade,
        /// which ends in the first fetch of billed months.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Looked up before anything else, because the toolbar loop reads SubMenu on every
                // render.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Set before the first await so the first render shows the spinner rather than an
                // empty grid.
                ShowSpinner = true;

                // Get Screen View Size.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                // Get Current Level
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // Data
                var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
                // Keeps only levels whose TypeId matches the office's; for example, with TypeId 2
                // only levels of type 2 appear in the Level dropdown.
                Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                // Classes and Sections are kept whole, and the cascade handlers filter them per
                // level and class.
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);

                // Chooses the first allowed level, or 0 if there is none, which leaves empty class
                // and section lists and a fetch for class 0 and section 0.
                await OnLevelChangedAsync(Levels?.FirstOrDefault()?.LevelId ?? 0).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Catches HTTP failures raised before the cascade; failures during the fetch are
                // caught inside RefreshBilledMonthsAsync and never reach here.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after the cascade's own refresh has already cleared the spinner, so the
                // spinner stays off even when setup fails part way.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Handles a level change from the dropdown or from initialization and pushes the change
        /// down through class and section.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;

            // For example, with level 3 only classes whose LevelId is 3 remain, and the first of
            // them becomes the selected class.
            FilteredClasses = Classes.Where(x => x.LevelId == LevelId).ToList();
            // Falls back to 0 when the level has no classes, so the later lookups still run and
            // simply match nothing.
            ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;

            // Awaited so the sections and the grid data both follow the new class before this
            // handler returns.
            await OnClassChangedAsync(ClassId).ConfigureAwait(false);
        }

        /// <summary>
        /// Picks the first section of the class, or 0, and then refetches, so changing the class
        /// always reloads the grid.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            ClassId = classId;
            // Sections are matched on ClassID, so a class with no sections leaves an empty list
            // and SectionId 0.
            FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
            SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;
            await RefreshBilledMonthsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// A section change needs no further cascade and only refetches the list for the new
        /// section.
        /// </summary>
        private async Task OnSectionChangedAsync(short sectionId)
        {
            SectionId = sectionId;
            await RefreshBilledMonthsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches last billed months for the user's year and the current class and section, then
        /// reapplies the current status filter.
        /// </summary>
        private async Task RefreshBilledMonthsAsync()
        {
            try
            {
                ShowSpinner = true;

                // Replaces the whole list; a failed call leaves the previous list and the previous
                // filtered view in place.
                BilledMonthResetList = await BillingClient
                    .GetStudentsLastBilledMonthAsync(ScomsConfig.UserYear, ClassId, SectionId)
                    .ConfigureAwait(false);

                // Passes the current Status back in so a refetch keeps the status the user picked.
                FilteredBilledMonths(Status);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // Queues a re-render through the component's dispatcher so the cleared spinner and
                // new rows show after ConfigureAwait(false) continuations.
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Bound to the Status dropdown; it only refilters the list already loaded and makes no
        /// server call.
        /// </summary>
        private void FilteredBilledMonths(string status)
        {
            Status = status;
            // Exact, case-sensitive match; for example, with status "A" only rows whose Status is
            // "A" reach the grid.
            FilteredBilledMonthResetList = BilledMonthResetList.Where(x => x.Status == status).ToList();
        }

        #region Month Reset Methods

        /// <summary>
        /// Opens the reset dialog for one student and loads the month choices while the dialog
        /// shows its own spinner.
        /// </summary>
        private async Task OpenResetBilledMonthDialogAsync(int studentId)
        {
            try
            {
                StudentId = studentId;
                // Opening the dialog before the awaits means it appears at once with the spinner,
                // and the dropdown replaces it when loading ends.
                ShowMonthResetDialog = true;
                ShowMonthResetSpinner = true;

                // Reset
                MonthResetPrimaryBtnDisable = false;
                // Restores the primary button after an earlier reset left it disabled and labelled
                // "Resetting...".
                MonthResetPrimaryBtnText = "Reset";

                // The flag chooses between all master-data months for the level and the server's
                // list of upcoming billed months.
                if (ScomsConfig.ResetMonthListFromLocalStorage)
                {
                    var months = await MasterDataService.GetMonthsAsync().ConfigureAwait(false);
                    // Projects master-data months of the current level into the same DTO the
                    // dialog dropdown uses, so both branches feed one dropdown.
                    Months = months
                        .Where(x => x.LevelID == LevelId)
                        .Select(x => new DtoForUpCommingBilledMonth()
                        {
                            MonthId = x.MonthID,
                            MonthName = x.MonthName
                        })
                        .ToList();

                    // Called here only to preselect a month; the upcoming list itself is not shown
                    // in this branch.
                    var upcomingMonths = await BillingClient.GetUpCommingBilledMonthsAsync(StudentId, ScomsConfig.UserYear, LevelId, 0).ConfigureAwait(false);
                    // Preselects the first upcoming month; for example, if the first upcoming
                    // MonthId is 4 the dropdown starts on 4, and with no result it starts on 0.
                    SelectedMonthId = (short)(upcomingMonths?.FirstOrDefault()?.MonthId ?? 0);
                }
                else
                {
                    // Get Bill Month List and Current Month
                    Months = await BillingClient.GetUpCommingBilledMonthsAsync(studentId, ScomsConfig.UserYear, LevelId, 0).ConfigureAwait(false);
                    // Same preselection rule as the other branch, but taken from the list that is
                    // shown.
                    SelectedMonthId = (short)(Months?.FirstOrDefault()?.MonthId ?? 0);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Cleared in every case so a failed load shows the dropdown with whatever Months
                // holds instead of spinning forever.
                ShowMonthResetSpinner = false;
            }
        }

        /// <summary>
        /// Receives the dialog's close result; false means the dialog was dismissed without
        /// confirming and only hides it.
        /// </summary>
        private async Task HandleMonthResetDialogAsync(bool status)
        {
            if (!status)
            {
                ShowMonthResetDialog = false;
                return;
            }
            try
            {
                // Disabling the primary button while the request runs keeps a second click from
                // posting the same reset twice.
                MonthResetPrimaryBtnDisable = true;
                MonthResetPrimaryBtnText = "Resetting...";

                // Sends the selected month as the student's new maximum billed month, together
                // with office, year and the current level.
                var lastBilledMonth = new DtoForLastBilledMonth
                {
                    StudentId = StudentId,
                    MaxMonth = SelectedMonthId,
                    OfficeId = ScomsConfig.OfficeId,
                    YearId = ScomsConfig.UserYear,
                    LevelId = LevelId
                };

                var response = await BillingClient.SetBilledMonthAsync(lastBilledMonth).ConfigureAwait(false);

                // Success refetches the list so the grid shows the new last billed month; a failed
                // response only shows its message.
                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Month reset successfully!");
                    // Awaited before the finally block, so the dialog stays open until the grid
                    // data has been reloaded.
                    await RefreshBilledMonthsAsync().ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Closes the dialog on success, on a failed response and on exceptions alike.
                ShowMonthResetDialog = false;
            }
        }

        #endregion

        /// <summary>
        /// Gathers headings of visible columns and visible rows from the grid, so exports match
        /// what the user currently sees.
        /// </summary>
        private (List<string>, List<object>) PrepareExportData()
        {
            // If the grid has not been captured yet both values are null and are passed on
            // unchanged to the export service.
            var columns = BilledMonthsGridView
                            ?.GetVisibleColumns()
                            ?.Select(x => x.Heading)
                            .ToList();

            var data = BilledMonthsGridView?.GetVisibleData();

            return (columns!, data!);
        }

        /// <summary>
        /// Exports the visible grid to PDF under the title "Billed Month Reset List".
        /// </summary>
        public async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync(columns, data, null, "Billed Month Reset List").ConfigureAwait(false);
        }

        /// <summary>
        /// Exports the visible grid to Excel with a file name built from the selected class and
        /// section names.
        /// </summary>
        public async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // For example, class "Five" and section "A" give "Student_Running_Month_Five_A"; a
            // name not found leaves its part empty.
            await ExportService.ExportToExcelAsync(columns, data, $"Student_Running_Month_{Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName}_{Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName}", null, "Billed Month Reset List").ConfigureAwait(false);
        }

        /// <summary>
        /// Disables export only when the grid exists and its sorted data is known to be empty.
        /// </summary>
        public bool DisableExportBtn()
        {
            // A null grid or data source makes the comparison null == false, which is false, so
            // the button stays enabled.
            return BilledMonthsGridView?.SortedDataSource?.Any() == false;
        }

        /// <summary>
        /// Builds the markup by hand; each sequence number is a fixed constant per call site so the
        /// renderer can match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mt-1");
            builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

            // Menu actions
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mt-auto");
            // One toolbar button per sub menu action; the loop reuses the same sequence numbers
            // for each iteration.
            foreach (var action in SubMenu?.Actions)
            {
                builder.OpenComponent<ScomsButton>(9);
                builder.AddComponentParameter(10, "Title", ((DtoForMenuDetails)action).Title);
                builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                // Clicks and the disabled state are delegated to ActionService, which receives
                // this component along with the action's Function or Method.
                builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(16, "i");
                    iconBuilder.AddAttribute(17, "class", ((DtoForMenuDetails)action)?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // Filters
            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "d-flex gap-1");

            // Level dropdown: its choices are fixed after initialization, and a change starts the
            // full cascade.
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(20);
            builder.AddComponentParameter(21, "EnableFilter", true);
            builder.AddComponentParameter(22, "Label", "Level");
            builder.AddComponentParameter(23, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            builder.AddComponentParameter(24, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
            builder.AddComponentParameter(25, "SelectedValue", LevelId);
            // The handler is async, so the callback awaits it and re-renders after the class,
            // section and grid updates finish.
            builder.AddComponentParameter(26, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(27, "Placeholder", "Level");
            builder.AddComponentParameter(28, "DataSource", Levels);
            builder.CloseComponent();

            // Class dropdown bound to FilteredClasses, so it only lists classes of the current
            // level.
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(29);
            builder.AddComponentParameter(30, "EnableFilter", true);
            builder.AddComponentParameter(31, "DataSource", FilteredClasses);
            builder.AddComponentParameter(32, "Label", "Class");
            builder.AddComponentParameter(33, "SelectedValue", ClassId);
            builder.AddComponentParameter(34, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(35, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(36, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(37, "Placeholder", "Class");
            builder.CloseComponent();

            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(38);
            builder.AddComponentParameter(39, "EnableFilter", true);
            builder.AddComponentParameter(40, "DataSource", FilteredSections);
            builder.AddComponentParameter(41, "Label", "Section");
            builder.AddComponentParameter(42, "SelectedValue", SectionId);
            builder.AddComponentParameter(43, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
            builder.AddComponentParameter(44, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
            builder.AddComponentParameter(45, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
            builder.AddComponentParameter(46, "Placeholder", "Section");
            builder.CloseComponent();

            // Status dropdown over the configured status list; it filters rows already loaded and
            // does not refetch.
            builder.OpenComponent<ScomsDropdownList<string, KeyValuePair<string, string>>>(47);
            builder.AddComponentParameter(48, "Label", "Status");
            builder.AddComponentParameter(49, "Placeholder", "Status");
            builder.AddComponentParameter(50, "EnableFilter", true);
            builder.AddComponentParameter(51, "GetItemValue", new Func<KeyValuePair<string, string>, string>(item => item.Key));
            builder.AddComponentParameter(52, "GetItemText", new Func<KeyValuePair<string, string>, string>(item => item.Value));
            builder.AddComponentParameter(53, "SelectedValue", Status);
            builder.AddComponentParameter(54, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, FilteredBilledMonths));
            builder.AddComponentParameter(55, "DataSource", (IEnumerable<KeyValuePair<string, string>>)ScomsConfig.StudentStatusList);
            builder.CloseComponent();

            builder.CloseElement();

            // Empty spacer that pushes the search box and column chooser to the right on wider
            // screens.
            builder.AddMarkupContent(56, "<div class=\"mx-auto\"></div>");

            // Search
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "mt-auto");
            builder.OpenElement(59, "div");
            builder.OpenComponent<ScomsTextBox>(60);
            builder.AddComponentParameter(61, "Placeholder", "Search");
            // Search is passed straight to the grid; it uses the captured reference, so it works
            // only once the grid has rendered.
            builder.AddComponentParameter(62, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => BilledMonthsGridView.Search(text)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            // Column chooser
            builder.OpenElement(63, "div");
            builder.OpenComponent<ScomsButton>(64);
            builder.AddComponentParameter(65, "Title", "Choose Columns");
            // Opens the grid's own column selector, which also decides which columns export, since
            // export reads visible columns.
            builder.AddComponentParameter(66, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => BilledMonthsGridView.ShowColumnSelector()));
            builder.AddComponentParameter(67, "ChildContent", (RenderFragment)(iconBuilder =>
                iconBuilder.AddMarkupContent(68, "<i class=\"fa fa-table-columns\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Grid
            if (ShowSpinner)
            {
                // The grid is left out entirely while loading, so anything using the grid
                // reference meanwhile sees the last captured instance.
                builder.OpenComponent<ScomsSpinner>(69);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<DtoForBilledMonthReset>>(70);
                // Bound to the status-filtered list, not the raw fetch result.
                builder.AddComponentParameter(71, "DataSource", FilteredBilledMonthResetList);
                builder.AddComponentParameter(72, "EnablePagination", true);
                builder.AddComponentParameter(73, "EnableSorting", true);
                // PageSize comes from the browser at startup and is not recalculated afterwards.
                builder.AddComponentParameter(74, "PageSize", PageSize);
                builder.AddComponentParameter(77, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(78);
                    gridBuilder.AddComponentParameter(79, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(80);
                        columnsBuilder.AddComponentParameter(81, "Heading", "Student ID");
                        columnsBuilder.AddComponentParameter(82, "Field", "StudentId");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(83);
                        columnsBuilder.AddComponentParameter(84, "Heading", "Student Name");
                        columnsBuilder.AddComponentParameter(85, "Field", "StudentName");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(86);
                        columnsBuilder.AddComponentParameter(87, "Heading", "Roll No.");
                        columnsBuilder.AddComponentParameter(88, "Field", "RollNo");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(89);
                        columnsBuilder.AddComponentParameter(90, "Heading", "Last Billed Month");
                        columnsBuilder.AddComponentParameter(91, "Field", "MonthName");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(92);
                        // The action column is marked non-exportable and stops click propagation
                        // so pressing its button does not also act on the row.
                        columnsBuilder.AddComponentParameter(93, "Exportable", false);
                        columnsBuilder.AddComponentParameter(94, "StopPropagation", true);
                        columnsBuilder.AddComponentParameter(95, "Heading", "Action");
                        columnsBuilder.AddComponentParameter(96, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            // Each row's context is cast to the row DTO to get the student id for
                            // the reset dialog.
                            var billMonth = context as DtoForBilledMonthReset;
                            // The reset button appears only when the sub menu is a
                            // DtoForMenuDetails whose permissions include Update; otherwise the
                            // cell stays empty.
                            if ((SubMenu as DtoForMenuDetails)?.OperationPermissions?.Contains(PermissionType.Update) == true)
                            {
                                templateBuilder.OpenComponent<ScomsButton>(97);
                                templateBuilder.AddComponentParameter(98, "ButtonClass", "brand-color p-1 m-0 border-0");
                                // Opens the dialog for this row's student; the callback re-renders
                                // once the month list has loaded.
                                templateBuilder.AddComponentParameter(99, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenResetBilledMonthDialogAsync(billMonth.StudentId)));
                                templateBuilder.AddComponentParameter(100, "Title", "Reset Bill Month");
                                templateBuilder.AddComponentParameter(101, "ChildContent", (RenderFragment)(iconBuilder =>
                                    iconBuilder.AddMarkupContent(102, "<i class=\"fa fa-calendar\"></i>")));
                                templateBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the rendered grid so the search, column chooser, export and button-state
                // code can call into it.
                builder.AddComponentReferenceCapture(103, grid => BilledMonthsGridView = (ScomsGridView<DtoForBilledMonthReset>)grid);
                builder.CloseComponent();
            }

            // Month reset dialog
            builder.OpenComponent<ScomsDialog>(104);
            // Always rendered, with ShowDialog controlling visibility; both cancel and confirm
            // arrive here as the bool close result.
            builder.AddComponentParameter(105, "OnClose", EventCallback.Factory.Create<bool>(this, HandleMonthResetDialogAsync));
            builder.AddComponentParameter(106, "Width", "300px");
            builder.AddComponentParameter(107, "PrimaryButtonText", MonthResetPrimaryBtnText);
            builder.AddComponentParameter(108, "DisablePrimaryButton", MonthResetPrimaryBtnDisable);
            builder.AddComponentParameter(109, "ShowAsPanel", true);
            // Bound to the open flag, which HandleMonthResetDialogAsync clears on every close
            // path.
            builder.AddComponentParameter(110, "ShowDialog", ShowMonthResetDialog);
            builder.AddComponentParameter(111, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(112, "Month Reset")));
            builder.AddComponentParameter(113, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                // Shows a spinner inside the dialog until the month list for the selected student
                // has loaded.
                if (ShowMonthResetSpinner)
                {
                    dialogBuilder.OpenComponent<ScomsSpinner>(114);
                    dialogBuilder.CloseComponent();
                }
                else
                {
                    // Month dropdown for the reset; MonthId is cast to short to match
                    // SelectedMonthId.
                    dialogBuilder.OpenComponent<ScomsDropdownList<short, DtoForUpCommingBilledMonth>>(115);
                    dialogBuilder.AddComponentParameter(116, "EnableFilter", true);
                    dialogBuilder.AddComponentParameter(117, "GetItemText", new Func<DtoForUpCommingBilledMonth, string>(item => item.MonthName));
                    dialogBuilder.AddComponentParameter(118, "GetItemValue", new Func<DtoForUpCommingBilledMonth, short>(item => (short)item.MonthId));
                    dialogBuilder.AddComponentParameter(119, "DataSource", Months);
                    dialogBuilder.AddComponentParameter(120, "SelectedValue", SelectedMonthId);
                    // Only stores the choice; nothing is sent until the dialog's primary button
                    // confirms.
                    dialogBuilder.AddComponentParameter(121, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => SelectedMonthId = value));
                    dialogBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
    }
}
