/*
 * Shows a report of student scholarships as a Blazor component whose markup is built by hand in
 * BuildRenderTree, with Level, Class and Section dropdowns that narrow which students are fetched.
 * On start it loads page size, office details and the level, class and section lists, then walks
 * the cascade: a level change refilters classes and selects the first, which refilters sections
 * and selects the first, which fetches scholarship data. The fetched wrapper feeds either a
 * summary grid with two discount columns per income head, or a detail grid for one selected income
 * head. The same wrapper and the ShowDetailsGrid and SelectedIncomeId state drive Excel and PDF
 * export through PrepareExportData.
 */
#pragma warning disable CA2007
#pragma warning disable CA1416
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.UI.Components.Interface;
using System.Net.Http;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using CYRODEX.Shared.Scoms;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Scoms.StudentTransaction;
using CYRODEX.Shared.Dtos.Auth;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports;

/// <summary>
/// The cascade handlers and RefreshScholarshipsAsync write the shared selection state (LevelId,
/// ClassId, SectionId, ScholarshipWrapper, SelectedIncomeId) that both rendering and export read,
/// so the grids and exported files reflect the last fetch.
/// </summary>
public class StudentScholarshipReportComponent : ComponentBase
{
    [Inject] public IMasterDataService MasterDataService { get; set; } = null!;
    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public IStudentClassClient StudentClassClient { get; set; } = null!;
    [Inject] public ILevelsClient LevelsClient { get; set; } = null!;
    [Inject] public IStudentSectionClient StudentSectionClient { get; set; } = null!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    [Inject] public ITransactionClient TransactionClient { get; set; } = null!;
    /// <summary>
    /// Together with ApplicationUrl and MenuUrl, this identifies the sub-menu whose actions become
    /// the toolbar buttons; the two URLs are given a leading slash before lookup.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; } = Guid.Empty;
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;
    /// <summary>
    /// Assigned in OnInitializedAsync; BuildRenderTree enumerates its Actions on every render.
    /// </summary>
    public DtoForSubMenus SubMenu { get; set; } = null!;
    //======================================
    public ScomsGrid<DtoForStudentWrapper> ScholarshipGridView { get; set; } = null!;
    /// <summary>
    /// Starts as an empty instance so rendering and export can run before the first fetch
    /// completes; each refresh replaces it, and a failed fetch leaves the previous value.
    /// </summary>
    public DtoForStudentScholarshipWrapper ScholarshipWrapper { get; set; } = new DtoForStudentScholarshipWrapper();
    /// <summary>
    /// Rows per grid page, taken from a JavaScript call at start-up.
    /// </summary>
    public int PageSize { get; set; }
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Selected level, class and section; 0 means no selection and is what the cascade passes down
    /// when a filtered list is empty.
    /// </summary>
    public short LevelId { get; set; } = 0;
    public int ClassId { get; set; } = 0;
    public int SectionId { get; set; } = 0;
    public DtoForOfficeDetail? OfficeDetail { get; set; } = null!;
    /// <summary>
    /// Full lists loaded once; Levels is kept only for the office's TypeId.
    /// </summary>
    public List<DtoForLevels> Levels { get; set; } = null!;
    public List<DtoForStudentClasses> Classes { get; set; } = null!;
    /// <summary>
    /// Subsets of Classes and Sections matching the current level and class, used as dropdown data
    /// sources.
    /// </summary>
    public List<DtoForStudentClasses> FilteredClasses { get; set; } = null!;
    public List<DtoForStudentSection> Sections { get; set; } = null!;
    public List<DtoForStudentSection> FilteredSections { get; set; } = null!;
    /// <summary>
    /// Switches between the summary grid and the detail grid and also decides which export layout
    /// PrepareExportData builds.
    /// </summary>
    public bool ShowDetailsGrid { get; set; }
    /// <summary>
    /// Income head shown in detail mode; reset to the first income head after each fetch, or 0 when
    /// there are none.
    /// </summary>
    public int SelectedIncomeId { get; set; } = 0;

    /// <summary>
    /// Loads the lookups, then starts the level cascade, which ends by fetching scholarship data.
    /// Any exception is shown as a toast instead of failing the component.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // The trailing null-forgiving operator suppresses the warning only; the result is
            // later enumerated during rendering.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId)!;
            ShowSpinner = true;
            // Page size comes from a page-level JavaScript function named calculatePageSize, so
            // that function must exist in the host page.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            // Office details are read from browser local storage under the key officeDetails;
            // their TypeId filters the levels below.
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
            // Only levels whose TypeId matches the stored office's type are offered.
            Levels = levels.Where(x => x.TypeId == OfficeDetail!.TypeId).ToList();
            Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
            Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
            // Kicks off the cascade with the first permitted level so the page opens populated
            // without user input.
            await OnLevelChangedAsync(Levels.FirstOrDefault()!.LevelId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures are handed to the shared handler with the toast service; other
            // exceptions show their message directly.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Clears the spinner even on failure, so the page never stays stuck on loading.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Sets the level, limits the classes to it, then auto-selects the first class. Example: level
    /// 3 with classes 10 and 11 selects 10; with no classes it passes 0.
    /// </summary>
    async Task OnLevelChangedAsync(short levelId)
    {
        LevelId = levelId;
        FilteredClasses = Classes.Where(x => x.LevelId == LevelId).ToList();
        // The cascade always continues downward so class, section and data never go stale after a
        // level change.
        await OnClassChangedAsync(FilteredClasses.FirstOrDefault()?.ClassId ?? 0).ConfigureAwait(false);
    }

    /// <summary>
    /// Also the Class dropdown callback; clearing the dropdown passes 0, which gives an empty
    /// section list filtered on ClassID 0 only if no section has that id.
    /// </summary>
    async Task OnClassChangedAsync(int classId)
    {
        ClassId = classId;
        FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
        // Picks the first section of the class, or 0 when the class has none, and carries on to
        // the fetch.
        await OnSectionChangedAsync(FilteredSections.FirstOrDefault()?.SectionID ?? 0).ConfigureAwait(false);
    }

    /// <summary>
    /// Final step of the cascade and the Section dropdown callback; every level, class or section
    /// change ends in exactly one data fetch.
    /// </summary>
    async Task OnSectionChangedAsync(int sectionId)
    {
        SectionId = sectionId;
        await RefreshScholarshipsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches scholarship details for the configured user year and office plus the current class
    /// and section, then picks a default income head. The spinner is set before the call and
    /// cleared in finally.
    /// </summary>
    async Task RefreshScholarshipsAsync()
    {
        try
        {
            ShowSpinner = true;
            // Class and section ids of 0 are sent as they are; the level is not sent, only the
            // class and section derived from it.
            ScholarshipWrapper = await TransactionClient.GetStudentScholarshipDetailsAsync(ScomsConfig.UserYear, ScomsConfig.OfficeId, ClassId, SectionId).ConfigureAwait(false);
            // Defaults the detail view to the first income head, and 0 when the wrapper has no
            // income heads or the list is empty.
            SelectedIncomeId = ScholarshipWrapper.IncomeHeads?.FirstOrDefault()?.IncomeTypeId ?? 0;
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
            // Asks for a re-render after the spinner is cleared, because the fetch may run from
            // initialisation rather than from an event callback.
            InvokeAsync(StateHasChanged);
        }
    }

    (List<string> Header, List<object> ExportingData) PrepareExportData()
    {
        // The detail export covers only the selected income head; the summary export has one
        // column per income head.
        if (ShowDetailsGrid)
        {
            var data = ScholarshipWrapper?.StudentWrappers?
                    .Select(x =>
                    {
                        // A student enters the detail export only if one account setup matches the
                        // selected income head and has a positive discount.
                        var scholarship = x.StudentAccountSetups?.FirstOrDefault(td => td.IncomeTypeId == SelectedIncomeId && td.Discount > 0);
                        if (scholarship == null)
                        {
                            // Nulls mark skipped students and are removed by the Where after the
                            // projection.
                            return null;
                        }

                        // Column order here must match the header built below: nine student fields
                        // followed by discount, percent and remarks.
                        var row = new List<object>
                        {
                           x.StudentId,
                           x.Name,
                           x.ClassName,
                           x.SectionName,
                           x.ParentName,
                           x.MobileNo,
                           x.RollNo,
                           x.ScholarshipType,
                           x.Status,
                           scholarship.Discount,
                           scholarship.DiscountPercent,
                           scholarship.Remarks
                        };
                        return row;
                    }).Where(row => row != null).ToList<object>();

            var header = new List<string>
            {
                "Student Id",
                "Student Name",
                "Class",
                "Section",
                "Parent Name",
                "Mobile No.",
                "Roll No",
                "Scholarship",
                "Status"
            };
            // Without income heads, the header keeps only the nine student columns.
            if (ScholarshipWrapper?.IncomeHeads == null) return (header, data)!;
            header.Add("Discount");
            header.Add("Discount Percent");
            header.Add("Remarks");

            return (header, data)!;
        }
        else
        {
            // Summary export: one row per student, whether or not they have any scholarship.
            var data = ScholarshipWrapper?.StudentWrappers?
                    .Select(x =>
                    {
                        var row = new List<object>
                        {
                           x.StudentId,
                           x.Name,
                           x.ClassName,
                           x.SectionName,
                           x.ParentName,
                           x.MobileNo,
                           x.RollNo,
                           x.ScholarshipType,
                           x.Status
                        };
                        // Appends one cell per income head, in the wrapper's income-head order,
                        // which matches the header order built from the same list.
                        if (ScholarshipWrapper?.IncomeHeads != null)
                        {
                            row.AddRange(ScholarshipWrapper.IncomeHeads.Select(item =>
                            {
                                var scholarship = x.StudentAccountSetups?.FirstOrDefault(td => td.IncomeTypeId == item.IncomeTypeId);
                                // Each cell formats discount and percent together. Example: a
                                // discount of 500 at 10 percent becomes "500(10%)"; an income head
                                // with no setup for the student becomes an empty string.
                                return scholarship != null ? $"{scholarship.Discount}({scholarship.DiscountPercent}%)" : "";
                            }).Cast<object>());
                        }
                        return row;
                    }).ToList<object>();

            var header = new List<string>
            {
                "Student Id",
                "Student Name",
                "Class",
                "Section",
                "Parent Name",
                "Mobile No.",
                "Roll No",
                "Scholarship",
                "Status"
            };
            // Adds one header per income head, named by AccountName, so a row of nine student
            // fields plus N cells lines up with nine plus N headers.
            header.AddRange(ScholarshipWrapper?.IncomeHeads?.Select(item => item.AccountName) ?? Enumerable.Empty<string>());

            return (header, data)!;
        }
    }

    /// <summary>
    /// Builds rows in the current view's layout and exports them to Excel, with the file name from
    /// GetFileName and a title naming the selected income head.
    /// </summary>
    public async Task ExportToExcelAsync()
    {
        var (Header, ExportingData) = PrepareExportData();
        // The title uses SelectedIncomeId even in summary mode; if no head matches, the name is
        // blank after the colon.
        await ExportService.ExportToExcelAsync(Header, ExportingData, GetFileName(), null, $"Scholarship Report of Income Head: {ScholarshipWrapper?.IncomeHeads?.FirstOrDefault(x=>x.IncomeTypeId == SelectedIncomeId)?.AccountName}").ConfigureAwait(false);
    }

    /// <summary>
    /// Appends the class and section names when they are selected. Example: class id 5 named
    /// "Five", no section → "Scholarship_Report_Five".
    /// </summary>
    private string GetFileName()
    {
        var fileName = "Scholarship_Report";
        // Ids of 0 mean no selection, so nothing is appended; a selected id missing from the full
        // list appends only the underscore.
        if (ClassId > 0)
        {
            fileName += $"_{Classes.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName}";
        }
        if (SectionId > 0)
        {
            fileName += $"_{Sections.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName}";
        }

        return fileName;
    }

    /// <summary>
    /// Same data preparation and title as the Excel export, but passes no file name.
    /// </summary>
    public async Task ExportToPdfAsync()
    {
        var (Header, ExportingData) = PrepareExportData();
        await ExportService.ExportToPdfAsync(Header, ExportingData, null, $"Scholarship Report of Income Head: {ScholarshipWrapper?.IncomeHeads?.FirstOrDefault(x => x.IncomeTypeId == SelectedIncomeId)?.AccountName}").ConfigureAwait(false);
    }

    /// <summary>
    /// True only when the student list exists and is empty; a null wrapper or null list gives null,
    /// which is not equal to false, so the result is false.
    /// </summary>
    public bool DisableExportBtn()
    {
        return ScholarshipWrapper?.StudentWrappers?.Any() == false;
    }

    /// <summary>
    /// Builds the toolbar (action buttons, cascade dropdowns, detail toggle, optional income-head
    /// picker, search box), then either a spinner or one of two grids. Sequence numbers are fixed
    /// per source position so Blazor can diff renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mt-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 flex-wrap align-items-md-center flex-column flex-md-row");

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "mt-auto");
        // One button per sub-menu action; the same sequence numbers repeat inside the loop, which
        // Blazor accepts for repeated siblings.
        foreach (var action in SubMenu.Actions)
        {
            builder.OpenComponent<ScomsButton>(9);
            builder.AddComponentParameter(10, "Title", ((DtoForMenuDetails)action).Title);
            builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            // Clicks and disabled state are delegated to ActionService, passing this component and
            // the action's Function or Method values.
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddComponentParameter(15, "ChildContent", new RenderFragment(content =>
            {
                content.OpenElement(16, "i");
                content.AddAttribute(17, "class", ((DtoForMenuDetails)action)?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "d-flex gap-1");

        builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(21);
        builder.AddComponentParameter(22, "Label", "Level");
        builder.AddComponentParameter(23, "EnableFilter", true);
        builder.AddComponentParameter(24, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
        builder.AddComponentParameter(25, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
        builder.AddComponentParameter(26, "SelectedValue", LevelId);
        // Selecting a level re-runs the whole cascade and a fetch, not only the class list.
        builder.AddComponentParameter(27, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
        builder.AddComponentParameter(28, "Placeholder", "Level");
        builder.AddComponentParameter(29, "DataSource", (IEnumerable<DtoForLevels>)Levels);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDropdownList<int, DtoForStudentClasses>>(31);
        builder.AddComponentParameter(32, "EnableFilter", true);
        builder.AddComponentParameter(33, "Label", "Class");
        builder.AddComponentParameter(34, "GetItemValue", new Func<DtoForStudentClasses, int>(item => item.ClassId));
        builder.AddComponentParameter(35, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(36, "SelectedValue", ClassId);
        builder.AddComponentParameter(37, "Clearable", true);
        builder.AddComponentParameter(38, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnClassChangedAsync));
        builder.AddComponentParameter(39, "Placeholder", "Class");
        // Classes and sections bind to the filtered lists, so the choices always follow the parent
        // selection.
        builder.AddComponentParameter(40, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDropdownList<int, DtoForStudentSection>>(42);
        builder.AddComponentParameter(43, "EnableFilter", true);
        builder.AddComponentParameter(44, "Label", "Section");
        builder.AddComponentParameter(45, "Clearable", true);
        builder.AddComponentParameter(46, "GetItemValue", new Func<DtoForStudentSection, int>(item => item.SectionID));
        builder.AddComponentParameter(47, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
        builder.AddComponentParameter(48, "SelectedValue", SectionId);
        builder.AddComponentParameter(49, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, OnSectionChangedAsync));
        builder.AddComponentParameter(50, "Placeholder", "Section");
        builder.AddComponentParameter(51, "DataSource", (IEnumerable<DtoForStudentSection>)FilteredSections);
        builder.CloseComponent();
        builder.CloseElement();

        // Empty spacer with auto margins that separates the filter group from the controls on the
        // right.
        builder.AddMarkupContent(52, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "mt-auto");
        builder.OpenComponent<ScomsCheckbox>(55);
        builder.AddComponentParameter(56, "Label", "Show Details");
        builder.AddComponentParameter(57, "Checked", ShowDetailsGrid);
        // Toggling only flips the view; no data is fetched, since both grids read the same
        // wrapper.
        builder.AddComponentParameter(58, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => ShowDetailsGrid = value));
        builder.CloseComponent();
        builder.CloseElement();

        // The income-head picker appears only in detail mode, where it picks the single head shown
        // and exported.
        if (ShowDetailsGrid)
        {
            builder.OpenElement(59, "div");
            builder.AddAttribute(60, "class", "mt-auto");
            builder.OpenComponent<ScomsDropdownList<int, DtoForIncomeHead>>(61);
            builder.AddComponentParameter(62, "Label", "Income Head");
            builder.AddComponentParameter(63, "EnableFilter", true);
            builder.AddComponentParameter(64, "GetItemValue", new Func<DtoForIncomeHead, int>(item => item.IncomeTypeId));
            builder.AddComponentParameter(65, "GetItemText", new Func<DtoForIncomeHead, string>(item => item.AccountName));
            builder.AddComponentParameter(66, "Placeholder", "Select Income Head");
            // Null when the wrapper has no income heads, and then the dropdown gets a null data
            // source.
            builder.AddComponentParameter(67, "DataSource", (IEnumerable<DtoForIncomeHead>?)ScholarshipWrapper?.IncomeHeads?.ToList());
            builder.AddComponentParameter(68, "SelectedValue", SelectedIncomeId);
            // Changing the head only re-renders; the detail grid and export filter the already
            // fetched data.
            builder.AddComponentParameter(69, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, (int value) => SelectedIncomeId = value));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenElement(70, "div");
        builder.AddAttribute(71, "class", "mt-auto");
        builder.OpenElement(72, "div");
        builder.OpenComponent<ScomsTextBox>(73);
        builder.AddComponentParameter(74, "Placeholder", "Search");
        // Search is forwarded to the captured grid; while the spinner is shown no grid is rendered
        // and the reference stays null.
        builder.AddComponentParameter(75, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => ScholarshipGridView.Search(text)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While loading, neither grid is rendered, so the grid reference is not updated.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(76);
            builder.CloseComponent();
        }
        else if (!ShowDetailsGrid)
        {
            builder.OpenComponent<ScomsGrid<DtoForStudentWrapper>>(77);
            // The summary grid shows every fetched student, including those with no account
            // setups.
            builder.AddComponentParameter(78, "DataSource", ScholarshipWrapper?.StudentWrappers);
            builder.AddComponentParameter(79, "ShowPagination", true);
            builder.AddComponentParameter(81, "PageSize", PageSize);
            builder.AddComponentParameter(82, "AdditionalGridHeader", new RenderFragment(RenderSummarySubHeader));
            builder.AddComponentParameter(86, "GridHeader", new RenderFragment(RenderSummaryHeader));
            builder.AddComponentParameter(97, "GridRow", new RenderFragment<DtoForStudentWrapper>(RenderSummaryRow));
            // Both grid branches write the same field, so searching works in either view.
            builder.AddComponentReferenceCapture(124, reference => ScholarshipGridView = (ScomsGrid<DtoForStudentWrapper>)reference);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsGrid<DtoForStudentWrapper>>(125);
            // Detail rows are limited to students having any setup for the selected head, with no
            // check that the discount is positive.
            builder.AddComponentParameter(126, "DataSource", ScholarshipWrapper?.StudentWrappers?.Where(x => x.StudentAccountSetups?.Any(y => y.IncomeTypeId == SelectedIncomeId) == true));
            builder.AddComponentParameter(127, "ShowPagination", true);
            builder.AddComponentParameter(129, "PageSize", PageSize);
            builder.AddComponentParameter(130, "AdditionalGridHeader", new RenderFragment(RenderDetailSubHeader));
            builder.AddComponentParameter(135, "GridHeader", new RenderFragment(RenderDetailHeader));
            builder.AddComponentParameter(146, "GridRow", new RenderFragment<DtoForStudentWrapper>(RenderDetailRow));
            builder.AddComponentReferenceCapture(176, reference => ScholarshipGridView = (ScomsGrid<DtoForStudentWrapper>)reference);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Seven student header cells shared by both grids; the "colspan 7" sub-headers rely on this
    /// count.
    /// </summary>
    static void AddStudentHeaderCells(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<th>Student ID</th><th>Name</th><th>Parent Name</th><th>Mobile No.</th><th>Roll No.</th><th>Scholarship</th><th>Status</th>");
    }

    /// <summary>
    /// Writes the seven student cells in the same order as AddStudentHeaderCells; class and section
    /// are not shown in the grids although exports include them.
    /// </summary>
    static void AddStudentCells(RenderTreeBuilder builder, DtoForStudentWrapper context)
    {
        builder.OpenElement(0, "td");
        builder.AddContent(1, context?.StudentId);
        builder.CloseElement();
        builder.OpenElement(2, "td");
        builder.AddContent(3, context?.Name);
        builder.CloseElement();
        builder.OpenElement(4, "td");
        builder.AddContent(5, context?.ParentName);
        builder.CloseElement();
        builder.OpenElement(6, "td");
        builder.AddContent(7, context?.MobileNo);
        builder.CloseElement();
        builder.OpenElement(8, "td");
        builder.AddContent(9, context?.RollNo);
        builder.CloseElement();
        builder.OpenElement(10, "td");
        builder.AddContent(11, context?.ScholarshipType);
        builder.CloseElement();
        builder.OpenElement(12, "td");
        builder.AddContent(13, context?.Status);
        builder.CloseElement();
    }

    /// <summary>
    /// Second header row for the summary grid: a blank cell spanning the seven student columns,
    /// then a percent and an amount label for each income head.
    /// </summary>
    void RenderSummarySubHeader(RenderTreeBuilder builder)
    {
        // The span of 7 must follow the number of cells in AddStudentHeaderCells, or the labels
        // shift under the wrong columns.
        builder.AddMarkupContent(0, "<th colspan=\"7\"></th>");
        foreach (var _ in ScholarshipWrapper?.IncomeHeads ?? new List<DtoForIncomeHead>())
        {
            builder.AddMarkupContent(1, "<th>Dis (%)</th>");
            builder.AddMarkupContent(2, "<th>Dis Amt</th>");
        }
    }

    /// <summary>
    /// Main header: one cell per income head spanning two columns, lining up with the percent and
    /// amount cells of the sub-header and rows.
    /// </summary>
    void RenderSummaryHeader(RenderTreeBuilder builder)
    {
        AddStudentHeaderCells(builder);
        foreach (var incomeHead in ScholarshipWrapper?.IncomeHeads ?? new List<DtoForIncomeHead>())
        {
            builder.OpenElement(1, "th");
            // Two columns per head: discount percent and discount amount.
            builder.AddAttribute(2, "colspan", "2");
            builder.AddContent(3, incomeHead?.AccountName);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Row for one student: student cells, then a percent and amount cell for each income head in
    /// wrapper order, matching the headers.
    /// </summary>
    RenderFragment RenderSummaryRow(DtoForStudentWrapper context) => builder =>
    {
        AddStudentCells(builder, context);
        foreach (var incomeHead in ScholarshipWrapper?.IncomeHeads ?? new List<DtoForIncomeHead>())
        {
            // Only the first setup for the income type is shown if a student has more than one.
            var setup = context?.StudentAccountSetups?.FirstOrDefault(td => td.IncomeTypeId == incomeHead.IncomeTypeId);
            if (setup != null)
            {
                builder.OpenElement(20, "td");
                builder.AddContent(21, setup.DiscountPercent);
                builder.CloseElement();
                builder.OpenElement(22, "td");
                builder.AddContent(23, setup.Discount);
                builder.CloseElement();
            }
            else
            {
                // Two empty cells keep the columns aligned for heads with no setup for this
                // student.
                builder.AddMarkupContent(24, "<td></td><td></td>");
            }
        }
    };

    /// <summary>
    /// The detail sub-header has a fixed shape: a span of seven, then percent, amount and remarks
    /// for the single selected head.
    /// </summary>
    static void RenderDetailSubHeader(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<th colspan=\"7\"></th><th>Dis (%)</th><th>Dis Amt</th><th>Remarks</th>");
    }

    /// <summary>
    /// Header with the selected income head's name over a three-column span; blank if no head
    /// matches SelectedIncomeId.
    /// </summary>
    void RenderDetailHeader(RenderTreeBuilder builder)
    {
        AddStudentHeaderCells(builder);
        builder.OpenElement(1, "th");
        builder.AddAttribute(2, "colspan", "3");
        // SelectedIncomeId is 0 when the wrapper had no income heads, and then no name is shown.
        builder.AddContent(3, ScholarshipWrapper?.IncomeHeads?.FirstOrDefault(x => x.IncomeTypeId == SelectedIncomeId)?.AccountName);
        builder.CloseElement();
    }

    /// <summary>
    /// Detail row: student cells, then percent, amount and remarks for the selected head taken from
    /// the student's first matching setup.
    /// </summary>
    RenderFragment RenderDetailRow(DtoForStudentWrapper context) => builder =>
    {
        AddStudentCells(builder, context);
        var incomeHead = ScholarshipWrapper?.IncomeHeads?.FirstOrDefault(x => x.IncomeTypeId == SelectedIncomeId);
        // With no matching head the row stops after the student cells and adds no income-head
        // cells.
        if (incomeHead == null)
        {
            return;
        }

        var setup = context?.StudentAccountSetups?.FirstOrDefault(td => td.IncomeTypeId == incomeHead.IncomeTypeId);
        if (setup != null)
        {
            builder.OpenElement(20, "td");
            builder.AddContent(21, setup.DiscountPercent);
            builder.CloseElement();
            builder.OpenElement(22, "td");
            builder.AddContent(23, setup.Discount);
            builder.CloseElement();
            builder.OpenElement(24, "td");
            builder.AddContent(25, setup.Remarks);
            builder.CloseElement();
        }
        else
        {
            // Three empty cells keep this row the same width as the three-column header.
            builder.AddMarkupContent(26, "<td></td><td></td><td></td>");
        }
    };
}
