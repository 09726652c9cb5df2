/*
 * Shows the students who use school transportation for one class and section in a sortable, paged
 * grid, with PDF and Excel export and bus-card PDF generation. On start it reads the page size
 * from JavaScript, organisation and office details from local storage, and the class and section
 * lists. It then picks the first class and that class's first section and loads the list. Dropdown
 * changes update ClassId and SectionId and reload through RefreshTransportationStudentsListAsync.
 * Export, search, column choice and bus-card generation all work on the grid instance captured
 * during rendering. ShowSpinner and ShowPdfSpinner decide what BuildRenderTree draws.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ImagePopup;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using NepDate.Extensions;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;


namespace Allevik.Scoms.Students.Components.Reports;

/// <summary>
/// The component has no markup, so all of its UI comes from BuildRenderTree.
/// </summary>
public class TransportationStudentsReport : ComponentBase
{
    #region Injection
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public IPreviewer Previewer { get; set; }
    [Inject] public BarCodeService BarCodeService { get; set; }
    [Inject] public ITemplateDesignClient TemplateClient { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    /// <summary>
    /// Read only during initialization, under the keys "orgnInfo" and "officeDetails".
    /// </summary>
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    /// <summary>
    /// Calls the page-level JavaScript functions "calculatePageSize" and "generateIDCardPdf", which
    /// must exist in the host page.
    /// </summary>
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; }
    #endregion
    #region Parameters
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string? ApplicationUrl { get; set; }

    [Parameter]
    public string? MenuUrl { get; set; }

    /// <summary>
    /// When set, this content replaces the action buttons that would otherwise be built from
    /// SubMenu.Actions.
    /// </summary>
    [Parameter] public RenderFragment? ActionTemplate { get; set; }

    /// <summary>
    /// Controls only the per-row bus card column; bulk generation through GenerateBusCardsAsync
    /// does not check this flag.
    /// </summary>
    [Parameter]
    public bool EnableBusCardGeneration { get; set; }
    #endregion
    #region Variables
    /// <summary>
    /// Its Actions become toolbar buttons when no ActionTemplate is supplied.
    /// </summary>
    public DtoForSubMenus? SubMenu { get; set; }
    public List<DtoForTransportationStudents> TransportationStudentsList { get; set; }
    /// <summary>
    /// Assigned by the reference capture whenever the grid renders. The grid is left out of the
    /// tree while ShowSpinner is true, so this stays null until the first load finishes.
    /// </summary>
    public ScomsGridView<DtoForTransportationStudents> TransportationStudentsGridView { get; set; }
    /// <summary>
    /// The value is returned by JavaScript, and the grid receives four less than this.
    /// </summary>
    public int PageSize { get; set; }
    public bool ShowSpinner { get; set; }
    public bool ShowPdfSpinner { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// 0 means no class is selected, and 0 is still passed to the student query.
    /// </summary>
    public short ClassId { get; set; }
    public short SectionId { get; set; }


    public List<DtoForStudentClasses> Classes { get; set; }
    public List<DtoForStudentSection> Sections { get; set; }
    /// <summary>
    /// The subset of Sections whose ClassID equals ClassId, rebuilt each time the class changes.
    /// </summary>
    public List<DtoForStudentSection> FilteredSections { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }

    #endregion

    #region Init

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Both URL parameters get a leading "/" before the sub-menu lookup.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Set before the first await, so the render that happens while initialization is
            // pending shows the spinner instead of the grid.
            ShowSpinner = true;
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            var classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
            Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
            // Keeps only classes whose TypeId equals the office's TypeId, which depends on
            // officeDetails being present in local storage.
            Classes = classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();

            // Picks defaults. For example, classes with ids 5 and 6 select 5, and sections whose
            // ClassID is 5 then supply the first SectionID. An empty list gives 0.
            ClassId = Classes?.FirstOrDefault()?.ClassId ?? 0;
            FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();

            SectionId = FilteredSections?.FirstOrDefault()?.SectionID ?? 0;

            // Runs only after both defaults are chosen, so the first query already uses the
            // selected class and section.
            await RefreshTransportationStudentsListAsync().ConfigureAwait(false);

        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler and any other failure shows its message. In
            // both cases the catch ends initialization without loading the list.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs even after a failure, so the grid or an empty grid replaces the spinner on the
            // render that follows initialization.
            ShowSpinner = false;
        }
    }

    #endregion
    /// <summary>
    /// Queries by the configured user year and office plus the current ClassId and SectionId. If
    /// the call throws, the assignment is skipped and the previous list stays in place.
    /// </summary>
    public async Task RefreshTransportationStudentsListAsync()
    {
        try
        {
            ShowSpinner = true;

            TransportationStudentsList = await StudentInfoesClient.GetTransportationStudentsAsync(Allevik.Scoms.Shared.ScomsConfig.UserYear, Allevik.Scoms.Shared.ScomsConfig.OfficeId, ClassId, SectionId).ConfigureAwait(false);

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
            // Queues a re-render on the renderer's dispatcher. This matters because the method is
            // also called from dropdown handlers after ConfigureAwait(false) awaits. The returned
            // task is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }


    #region Export
    /// <summary>
    /// Headings come from the grid's visible columns and rows from its visible data, in the grid's
    /// own order. Both parts are null when the grid has not been captured yet.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = TransportationStudentsGridView?.GetVisibleColumns()?
            .Select(x => x.Heading)
            .ToList();

        var data = TransportationStudentsGridView?.GetVisibleData();

        return (columns, data);
    }

    public async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        // The null argument goes to the export service as is, and the string is the document
        // title.
        await ExportService.ExportToPdfAsync(columns, data, null, "Transportation Students List").ConfigureAwait(false);
    }

    public async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        // The file name carries today's date converted to the Nepali calendar through the NepDate
        // extension.
        await ExportService.ExportToExcelAsync(columns, data, $"TransportationStudents_{DateTime.Now.ToNepaliDate()}", null, "Transportation Students List").ConfigureAwait(false);
    }

    /// <summary>
    /// True only when the grid and its sorted source exist and the source is empty. If either is
    /// null, null == false evaluates to false and the button stays enabled.
    /// </summary>
    public bool DisableExportBtn()
    {
        return TransportationStudentsGridView?.SortedDataSource?.Any() == false;
    }
    #endregion

    #region Card Generation
    /// <summary>
    /// The guard uses != true, so both a null source and an empty one show the error and stop.
    /// </summary>
    public async Task GenerateBusCardsAsync()
    {
        if (TransportationStudentsGridView.SortedDataSource?.Any() != true)
        {
            ToastService.ShowError("No student found to generate Bus card.");
            return;
        }
        ShowPdfSpinner = true;
        // Runs the card build on the thread pool and awaits it. The flag is set again and cleared
        // inside ExportBusCardsToPdfAsync as well.
        await Task.Run(async () => await ExportBusCardsToPdfAsync(TransportationStudentsGridView.SortedDataSource.ToList()).ConfigureAwait(false));
        ShowPdfSpinner = false;
    }

    /// <summary>
    /// Wraps the single row in a list so it shares the bulk export path.
    /// </summary>
    public async Task GenerateBusCardAsync(DtoForTransportationStudents studentInfo)
    {
        var studentInfos = new List<DtoForTransportationStudents> { studentInfo };
        ShowPdfSpinner = true;
        await Task.Run(async () => await ExportBusCardsToPdfAsync(studentInfos).ConfigureAwait(false));
        ShowPdfSpinner = false;
    }

    /// <summary>
    /// Builds one card per student in list order, fetches the template once after the loop, turns
    /// the cards into PDF content through JavaScript and opens the result in the previewer.
    /// </summary>
    private async Task ExportBusCardsToPdfAsync(List<DtoForTransportationStudents> studentInfoes)
    {
        try
        {
            ShowPdfSpinner = true;
            var idCards = new List<DtoForIdCard>();
            foreach (var student in studentInfoes)
            {
                // The null-conditional reads let a null entry still produce a card with null text
                // and 0 ids. ProfilePicture joins the configured base URL to the photo name, or is
                // empty when there is no photo. The QR payload is multi-line text of the student's
                // details. The barcode encodes UniqueIdentity with its text hidden.
                var idCard = new DtoForIdCard()
                {
                    FromBusStopName = student?.FromBusStopName,
                    ToBusStopName = student?.ToBusStopName,
                    FatherName = student?.FatherName,
                    ClassName = student?.ClassName,
                    MobileNo = student?.FatherMobileNo,
                    StudentMobileNo = student?.StudentMobileNo,
                    ProfilePicture = !string.IsNullOrWhiteSpace(student?.Photo) ? $"{Allevik.Scoms.Shared.ScomsConfig.StudentProfilePictureBaseUrl}{student?.Photo}" : "",
                    StudentName = student?.StudentName,
                    RollNo = student?.RollNo ?? 0,
                    SectionName = student?.SectionName,
                    StudentId = student?.StudentId ?? 0,
                    Dob = student?.Dob,
                    Address = student?.Address,
                    BloodGroup = student?.BloodGroup,
                    GroupName = student?.GroupName,
                    UserName = $"{AuthResponse?.EmployeeInfo?.FirstName} {AuthResponse?.EmployeeInfo?.LastName}",
                    QrCode = QrCodeService.GenerateQrCode($"Name: {student?.StudentName}\n" +
                                        $"Roll No: {student?.RollNo}\n" +
                                        $"Class: {student?.ClassName}\n" +
                                        $"Section: {student?.SectionName}\n" +
                                        $"Parent's Name: {student?.FatherName}\n" +
                                        $"Mobile: {student?.FatherMobileNo}\n" +
                                        $"Address: {student?.Address}\n" +
                                        $"DOB: {student?.Dob}"),
                    BarCode = await BarCodeService.GenerateBarCodeAsync(new BarCode() { Value = student?.UniqueIdentity, DisplayValue = false })
                };

                // Dob is parsed as a Nepali date and written as its Gregorian date in yyyy/MM/dd
                // form. A missing or unparsable Dob leaves an empty string.
                idCard.DobAd = !string.IsNullOrWhiteSpace(idCard.Dob)
                               ? NepaliDate.TryParse(idCard.Dob, out var dob)
                                 ? dob.EnglishDate.ToString("yyyy/MM/dd")
                                 : string.Empty
                               : string.Empty;
                idCards.Add(idCard);
            }

            // Looks up the office's default template of the bus card type, passing an empty string
            // as the last argument.
            var templateMaster = await TemplateClient.GetDefaultTemplateAsync(Allevik.Scoms.Shared.ScomsConfig.OfficeId, TemplateType.BusCard, "").ConfigureAwait(false);
            // Without a template no PDF is made. The finally block still clears the spinner and
            // re-renders.
            if (templateMaster == null)
            {
                ToastService.ShowError("Bus card template is missing, please design the bus card template first, or contact with service provider.");
                return;
            }
            // The JavaScript function receives the card list and both template parts and returns
            // the content string that the previewer opens.
            var content = await JsRuntime.InvokeAsync<string>("generateIDCardPdf", idCards, templateMaster?.TemplateMaster, templateMaster?.ReceiptTemplate);

            Previewer.OpenPreviewer(content, "Bus Card");
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message);
        }
        catch (JSException)
        {
            // Any JavaScript failure during PDF generation produces the same generic message,
            // without its details.
            ToastService.ShowError("Error while generating bus card, please try again.");
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPdfSpinner = false;
            // Runs on success, on the missing-template return and on failure, so the PDF spinner
            // never stays on screen.
            InvokeAsync(StateHasChanged);
        }
    }
    #endregion

    #region Class Select
    /// <summary>
    /// Clearing the class, which gives 0, also clears the section. The section list is then rebuilt
    /// for the new class, and another class gets its first section, before reloading.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        if (classId == 0)
        {
            SectionId = 0;
        }
        // With classId 0, this list holds only the sections whose ClassID is 0.
        FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
        if (classId != 0)
        {
            // For example, picking class 6 with sections whose SectionID values are 3 and 4
            // selects 3. A class with no sections gives 0.
            SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;
        }
        await RefreshTransportationStudentsListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// The class is kept as it is, and the refresh task is returned directly instead of being
    /// awaited here.
    /// </summary>
    private Task OnSectionChangedAsync(short sectionId)
    {
        SectionId = sectionId;
        return RefreshTransportationStudentsListAsync();
    }
    #endregion

    #region Render
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Drawn before the card and without returning, so the report stays rendered under the PDF
        // spinner.
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        // The card contains a header, and the header contains one flex row. These three elements
        // are closed together after the column chooser.
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card mt-1");
        builder.AddAttribute(5, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-header py-1 px-2");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex gap-1 flex-wrap align-items-center");

        // Action buttons
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "mt-auto");
        // A supplied ActionTemplate takes precedence over the sub-menu actions.
        if (ActionTemplate != null)
        {
            builder.AddContent(12, ActionTemplate);
        }
        else
        {
            foreach (var action in SubMenu?.Actions ?? [])
            {
                builder.OpenComponent<ScomsButton>(13);
                builder.AddComponentParameter(14, "Title", action.Title);
                builder.AddComponentParameter(15, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
                // Both the click handling and the disabled state are passed to ActionService along
                // with this component and the action's Function or Method.
                builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActionService.HandleActionClick(this, action?.Function); }));
                builder.AddComponentParameter(18, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(20, "i");
                    content.AddAttribute(21, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();

        // Class filter
        builder.OpenElement(22, "div");
        // Bound one way through SelectedValue, and each change runs OnClassChangedAsync.
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(23);
        builder.AddComponentParameter(24, "Label", "Class");
        builder.AddComponentParameter(25, "EnableFilter", true);
        builder.AddComponentParameter(26, "Clearable", true);
        builder.AddComponentParameter(27, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
        builder.AddComponentParameter(28, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(29, "SelectedValue", ClassId);
        builder.AddComponentParameter(30, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
        builder.AddComponentParameter(31, "Placeholder", "Class");
        builder.AddComponentParameter(32, "DataSource", (IEnumerable<DtoForStudentClasses>)Classes);
        builder.CloseComponent();
        builder.CloseElement();

        // Section filter
        builder.OpenElement(33, "div");
        // Its options come from FilteredSections, so they follow the selected class.
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(34);
        builder.AddComponentParameter(35, "Label", "Section");
        builder.AddComponentParameter(36, "EnableFilter", true);
        builder.AddComponentParameter(37, "Clearable", true);
        builder.AddComponentParameter(38, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
        builder.AddComponentParameter(39, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
        builder.AddComponentParameter(40, "SelectedValue", SectionId);
        builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
        builder.AddComponentParameter(42, "Placeholder", "Section");
        builder.AddComponentParameter(43, "DataSource", (IEnumerable<DtoForStudentSection>)FilteredSections);
        builder.CloseComponent();
        builder.CloseElement();

        // In the Bootstrap flex row, the empty auto-margin div pushes the search box and column
        // chooser to the right.
        builder.AddMarkupContent(44, "<div class=\"mx-auto\"></div>");

        // Search
        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "mt-auto");
        builder.OpenElement(47, "div");
        builder.OpenComponent<ScomsTextBox>(48);
        builder.AddComponentParameter(49, "Placeholder", "Search");
        // Search is delegated to the captured grid instance on each input.
        builder.AddComponentParameter(50, "OnInput", EventCallback.Factory.Create<string>(this, value => { TransportationStudentsGridView.Search(value); }));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Column chooser
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "mt-auto");
        builder.OpenComponent<ScomsButton>(53);
        builder.AddComponentParameter(54, "Title", "Choose Columns");
        builder.AddComponentParameter(55, "ButtonClass", "mt-auto btn-primary");
        builder.AddComponentParameter(56, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { TransportationStudentsGridView.ShowColumnSelector(); }));
        builder.AddAttribute(57, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(58, "<i class=\"fa fa-table-columns\"></i>")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // While data loads, the header and filters still render. The grid is replaced by a spinner
        // and rendering stops here.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(59);
            builder.CloseComponent();
            return;
        }

        // Each pair maps a column heading to the DtoForTransportationStudents property it
        // displays, so the Field names must match property names.
        var studentColumns = new (string Heading, string Field)[]
        {
            ("Student ID", "StudentId"),
            ("Student Name", "StudentName"),
            ("Class", "ClassName"),
            ("Section", "SectionName"),
            ("Roll No.", "RollNo"),
            ("Father's Name", "FatherName"),
            ("Father's Mobile No.", "FatherMobileNo"),
            ("Mother's Name", "MotherName"),
            ("Mother's Mobile No.", "MotherMobileNo"),
            ("Direction Type", "DirectionType"),
            ("Use Type", "UseType")
        };
        var routeColumns = new (string Heading, string Field)[]
        {
            ("Route", "RouteName"),
            ("From Bus Stop", "FromBusStopName"),
            ("To Bus Stop", "ToBusStopName"),
            ("Driver", "DriverName")
        };

        builder.OpenComponent<ScomsGridView<DtoForTransportationStudents>>(60);
        builder.AddComponentParameter(61, "DataSource", TransportationStudentsList);
        builder.AddComponentParameter(62, "EnableSorting", true);
        builder.AddComponentParameter(63, "EnablePagination", true);
        // Passes four rows less than the page size that JavaScript calculated.
        builder.AddComponentParameter(64, "PageSize", PageSize - 4);
        builder.AddComponentParameter(66, "AllowColumnsSelection", true);
        builder.AddAttribute(67, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridColumns>(68);
            grid.AddAttribute(69, "ChildContent", (RenderFragment)(columns =>
            {
                // Photo or initials
                columns.OpenComponent<GridColumn>(70);
                columns.AddComponentParameter(71, "Exportable", false);
                columns.AddComponentParameter(72, "Heading", "Image");
                columns.AddComponentParameter(73, "Field", "Photo");
                // The grid passes each row as object, and it is cast back to the DTO. A row
                // without a photo shows an initial instead of an image.
                columns.AddAttribute(74, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var student = context as DtoForTransportationStudents;
                    cell.OpenElement(75, "div");
                    cell.AddAttribute(76, "class", "d-flex gap-2 align-items-center");
                    if (string.IsNullOrWhiteSpace(student?.Photo))
                    {
                        cell.OpenComponent<ScomsPersona>(77);
                        cell.AddComponentParameter(78, "Size", "30px");
                        cell.AddComponentParameter(79, "BackgroundColor", Allevik.Scoms.Shared.ScomsConfig.ColorPalette.Secondary);
                        cell.AddComponentParameter(80, "Color", "black");
                        // Uses the first character of StudentName as the initial.
                        cell.AddComponentParameter(81, "Initials", student?.StudentName.Substring(0, 1));
                        cell.CloseComponent();
                    }
                    else
                    {
                        cell.OpenComponent<ImagePopup>(82);
                        cell.AddComponentParameter(83, "ImageHeight", "30px");
                        cell.AddComponentParameter(84, "ImageWidth", "30px");
                        cell.AddComponentParameter(85, "ImageUrl", Allevik.Scoms.Shared.ScomsConfig.StudentProfilePictureBaseUrl + student?.Photo);
                        cell.AddComponentParameter(86, "ImageRadius", "50%");
                        cell.CloseComponent();
                    }
                    cell.CloseElement();
                }));
                columns.CloseComponent();

                // The region gives the loop its own sequence numbering, so repeating 0 to 2 on
                // each pass does not clash with the fixed numbers around it.
                columns.OpenRegion(87);
                foreach (var (heading, field) in studentColumns)
                {
                    columns.OpenComponent<GridColumn>(0);
                    columns.AddComponentParameter(1, "Heading", heading);
                    columns.AddComponentParameter(2, "Field", field);
                    columns.CloseComponent();
                }
                columns.CloseRegion();

                // Status badge
                columns.OpenComponent<GridColumn>(88);
                columns.AddComponentParameter(89, "Heading", "Status");
                columns.AddComponentParameter(90, "Field", "IsActive");
                columns.AddAttribute(91, "Template", (RenderFragment<object>)(context => cell =>
                {
                    var student = (DtoForTransportationStudents)context;
                    // "C" shows an Active badge and "D" an Inactive badge. Any other value leaves
                    // the cell empty.
                    switch (student.IsActive)
                    {
                        case "C":
                            cell.AddMarkupContent(92, "<span class=\"badge bg-primary\">Active</span>");
                            break;
                        case "D":
                            cell.AddMarkupContent(93, "<span class=\"badge bg-secondary\">Inactive</span>");
                            break;
                    }
                }));
                columns.CloseComponent();

                columns.OpenRegion(94);
                foreach (var (heading, field) in routeColumns)
                {
                    columns.OpenComponent<GridColumn>(0);
                    columns.AddComponentParameter(1, "Heading", heading);
                    columns.AddComponentParameter(2, "Field", field);
                    columns.CloseComponent();
                }
                columns.CloseRegion();

                if (EnableBusCardGeneration)
                {
                    // Not exportable, so the button column never appears in PDF or Excel output.
                    columns.OpenComponent<GridColumn>(95);
                    columns.AddComponentParameter(96, "Exportable", false);
                    columns.AddComponentParameter(97, "Field", "BusCardAction");
                    columns.AddComponentParameter(98, "Heading", "Action");
                    columns.AddAttribute(99, "Template", (RenderFragment<object>)(context => cell =>
                    {
                        var studentInfo = context as DtoForTransportationStudents;
                        cell.OpenComponent<ScomsButton>(100);
                        cell.AddComponentParameter(101, "Title", "Generate Bus Card");
                        cell.AddComponentParameter(102, "ButtonClass", "border-0 p-0 m-0 brand-color");
                        // Each button captures its own row, so a click builds a card for that
                        // student only.
                        cell.AddComponentParameter(103, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GenerateBusCardAsync(studentInfo)));
                        cell.AddAttribute(104, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(105, "<i class=\"fa fa-id-card\"></i>")));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }
            }));
            grid.CloseComponent();
        }));
        // Stores the rendered grid so that export, search, column selection and bulk card
        // generation can reach it.
        builder.AddComponentReferenceCapture(106, component => TransportationStudentsGridView = (ScomsGridView<DtoForTransportationStudents>)component);
        builder.CloseComponent();
    }
    #endregion
}
