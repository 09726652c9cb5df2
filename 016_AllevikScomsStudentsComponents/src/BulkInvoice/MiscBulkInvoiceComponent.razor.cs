/*
 * Lets a user choose level, class, section and group filters, load the matching students, enter an
 * amount per student or one amount for every row, pick an income type, and then submit a misc
 * invoice after a confirmation dialog. The UI is built by hand in BuildRenderTree. Startup loads
 * master data and then runs the filter cascade OnLevelChangedAsync → OnClassChangedAsync →
 * RefreshStudentsListAsync, which fills Students. The grid's amount editors write straight into
 * those Students entries. SubmitMiscBillConfirmationAsync reads them back and sends one
 * transaction for each student whose amount is above zero.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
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
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Components.NumericTextBox;

namespace Allevik.Scoms.Students.Components.BulkInvoice;

public class MiscBulkInvoiceComponent : ComponentBase
{
    #region Injection

    /// <summary>
    /// Injected services are set by the framework before OnInitializedAsync runs, so they can be
    /// used from the first lifecycle call onward.
    /// </summary>
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IStudentInfoesClient IStudentInfoesClient { get; set; }
    [Inject] public IIncomeTypeClient IncomeTypeClient { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IBillingClient BillingClient { get; set; }
    [Inject] public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }

    #endregion

    #region Parameters
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    #endregion

    #region Variables
    /// <summary>
    /// Filled once during initialization and used both as the income type dropdown source and to
    /// look up the default Remarks text.
    /// </summary>
    public List<DtoForIncomeType> IncomeTypes { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public bool ShowSpinner { get; set; }
    public int PageSize { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public List<DtoForStudentInfo> Students { get; set; }
    public Scoms.Shared.Components.Grid.ScomsGridView<DtoForStudentInfo> StudentsGridView { get; set; }
    public List<DtoForLevels> Levels { get; set; }
    public List<DtoForStudentClasses> Classes { get; set; }
    /// <summary>
    /// FilteredClasses, FilteredSections and FilteredGroupTypes are subsets of the full lists,
    /// rebuilt whenever the level or class selection changes; the dropdowns bind to these, not to
    /// the full lists.
    /// </summary>
    public List<DtoForStudentClasses> FilteredClasses { get; set; }
    public List<DtoForStudentSection> Sections { get; set; }
    public List<DtoForStudentSection> FilteredSections { get; set; }
    public List<DtoForGroupType> GroupTypes { get; set; }
    public List<DtoForGroupType> FilteredGroupTypes { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }
    /// <summary>
    /// Zero means no income type is chosen; OnGenerateMiscBill rejects that value, and a successful
    /// submit resets it to zero.
    /// </summary>
    public short IncomeTypeId { get; set; }
    public short LevelId { get; set; }
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public short GroupTypeId { get; set; }
    public bool ShowMiscBillConfirmationDialog { get; set; }
    public bool DisableMiscBillConfirmationPrimaryBtn { get; set; }
    public string MiscBillConfirmationPrimaryBtnText { get; set; }
    public string Remarks { get; set; }
    /// <summary>
    /// Holds the value typed into the Amount column header; GenerateAmountForBulkInvoice copies it
    /// into every row and then resets it to zero.
    /// </summary>
    public decimal AmountForBulk { get; set; }
    #endregion

    #region Events
    /// <summary>
    /// Loads the menu, office detail, master lists, auth info and income types, then selects the
    /// first level so the cascade fills the other filters and the student list. A first
    /// HttpRequestException reruns the whole sequence once; a second one is reported through
    /// HandleException and ends the loop.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        bool hasUnauthorizedRetry = false;
        bool retry = false;

        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // Asks the page's JavaScript for a page size; a function named calculatePageSize
                // must be defined on the page, or the call throws and falls into the general
                // catch.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);

                // Keeps only the levels whose TypeId equals the stored office's TypeId, so the
                // Level dropdown lists only levels of this office's type.
                Levels = levels.Where(x => x.TypeId == OfficeDetail?.TypeId).ToList();
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                GroupTypes = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
                Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // Must run after Classes, GroupTypes and Sections are loaded, because the cascade
                // filters those lists. When no level matches, 0 is passed, which produces empty
                // filtered lists and a student fetch with zero IDs.
                await OnLevelChangedAsync(Levels?.FirstOrDefault()?.LevelId ?? default).ConfigureAwait(false);
                IncomeTypes = await IncomeTypeClient.GetIncomeTypesAsync().ConfigureAwait(false);

                // Success leaves the loop. The finally block still runs before control leaves the
                // try.
                break;
            }
            catch (HttpRequestException ex)
            {
                // The flag allows exactly one retry: the first HttpRequestException only sets
                // retry, and the loop runs again from the top.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Any other exception is shown as a toast. retry stays false, so the loop ends
                // after one pass.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every pass, including the break on success and the retry path.
                ShowSpinner = false;
            }
        }
        while (retry);
    }

    /// <summary>
    /// Replaces Students with a fresh fetch for the configured year and office and the current
    /// ClassId, GroupTypeId and SectionId. Because the list is replaced, any amounts typed into the
    /// grid are lost.
    /// </summary>
    private async Task RefreshStudentsListAsync()
    {
        try
        {
            ShowSpinner = true;
            Students = await IStudentInfoesClient.GetStudentInfoListAsync(
                ScomsConfig.UserYear,
                ScomsConfig.OfficeId,
                ClassId,
                GroupTypeId,
                SectionId).ConfigureAwait(false);
            // The surrounding awaits use ConfigureAwait(false), so the re-render is queued through
            // InvokeAsync onto the component's dispatcher rather than called directly.
            InvokeAsync(StateHasChanged);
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
            InvokeAsync(StateHasChanged);
        }
    }
    #endregion

    #region Common
    /// <summary>
    /// Sets the level, keeps the classes that match both the office type and this level, selects
    /// the first one (or 0) and continues the cascade. Example: if level 3 has classes 10 and 11,
    /// ClassId becomes 10, and the sections, group types and students for class 10 are then loaded.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        LevelId = levelId;
        // Classes must already be loaded; calling Where on a null list throws.
        FilteredClasses = Classes.Where(x => x.TypeId == (int?)OfficeDetail?.TypeId && x.LevelId == LevelId).ToList();
        ClassId = FilteredClasses?.FirstOrDefault()?.ClassId ?? default;
        await OnClassChangedAsync(ClassId).ConfigureAwait(false);
    }

    /// <summary>
    /// Sets the class, narrows sections and group types to that class, selects the first of each or
    /// 0 when the class has none, and reloads the students with the new IDs.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
        SectionId = FilteredSections?.FirstOrDefault()?.SectionID ?? 0;
        FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == ClassId).ToList();
        GroupTypeId = FilteredGroupTypes?.FirstOrDefault()?.GroupID ?? 0;
        await RefreshStudentsListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Changing the section only reloads students; it does not reset the class or the group type.
    /// </summary>
    private async Task OnSectionChangedAsync(short sectionId)
    {
        SectionId = sectionId;
        await RefreshStudentsListAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Like the section handler, this updates one ID and reloads students with the other selections
    /// unchanged.
    /// </summary>
    private async Task OnGroupTypeChangedAsync(short groupTypeId)
    {
        GroupTypeId = groupTypeId;
        await RefreshStudentsListAsync().ConfigureAwait(false);
    }
    #endregion

    #region Misc Bill
    /// <summary>
    /// Checks the inputs before opening the confirmation dialog. It also resets the dialog's button
    /// state in case an earlier submit left it as Processing.
    /// </summary>
    private void OnGenerateMiscBill()
    {
        if (IncomeTypeId == 0)
        {
            ToastService.ShowError("Income type is required");
            return;
        }

        // All returns true on an empty list, so an empty Students list also produces the amount
        // error. The check passes as soon as any one student has a positive amount.
        var student = Students.All(x => x.Amount <= 0);

        if (student)
        {
            ToastService.ShowError("Please add amount for at least one student.");
            return;
        }

        ShowMiscBillConfirmationDialog = true;
        MiscBillConfirmationPrimaryBtnText = "Yes";
        DisableMiscBillConfirmationPrimaryBtn = false;
        // Fills the remarks with the selected income type's AccountName; the user can edit it in
        // the dialog. It is null if no entry matches.
        Remarks = IncomeTypes.FirstOrDefault(x => x.IncomeTypeId == IncomeTypeId)?.AccountName;
    }

    /// <summary>
    /// The ! operator is lifted over bool?. With an empty list it gives true (disabled); with
    /// students it gives false. When Students is null, !null is null and ?? turns it into false.
    /// </summary>
    private bool DisableGenerateMiscBillBtn() => !(Students?.Any()) ?? false;

    /// <summary>
    /// Receives the dialog's close result. false simply hides the dialog. true builds and sends the
    /// invoice batch while the primary button shows Processing and is disabled, which blocks a
    /// second submit.
    /// </summary>
    private async Task SubmitMiscBillConfirmationAsync(bool status)
    {
        if (status == false)
        {
            ShowMiscBillConfirmationDialog = false;
            return;
        }

        try
        {
            MiscBillConfirmationPrimaryBtnText = "Processing...";
            DisableMiscBillConfirmationPrimaryBtn = true;

            // Creates one transaction per student with a positive amount. ClassId, GroupId and
            // SectionId come from the current filter selection rather than from the student row.
            // Each transaction carries a single InvoiceDetail whose Id is the chosen income type.
            var transactions =  Students
                .Where(x => x.Amount > 0)
                .Select(x => new DtoForTransactionProcessing
                {
                    StudentId = x.StudentId,
                    ClassId = ClassId,
                    GroupId = GroupTypeId,
                    SectionId = SectionId,
                    OfficeId = ScomsConfig.OfficeId,
                    YearId = ScomsConfig.UserYear,
                    VOfficeId = (short)OfficeDetail?.vOfficeID,
                    IOfficeId = (short)OfficeDetail?.IOfficeID,
                    UserId = (short)AuthResponse?.EmployeeInfo?.StaffId,
                    MonthName = "",
                    Remarks = Remarks,
                    InvoiceDetails = new List<InvoiceDetail>
                    {
                        new InvoiceDetail
                        {
                            // Example: students with amounts 500, 0 and 250 produce two
                            // transactions, for 500 and 250. The row with 0 is skipped.
                            Amount = x.Amount,
                            Id = IncomeTypeId,
                        }
                    }
              }).ToList();

            // If OfficeDetail, AuthResponse or its EmployeeInfo is null, the explicit short casts
            // above throw before this call. That exception reaches the general catch and is shown
            // as a toast.
            Response response = await BillingClient.MiscInvoiceAsync(transactions).ConfigureAwait(false);

            // On success the dialog closes, the bulk amount is cleared, the student list is
            // refetched (which clears the typed amounts) and the income type is reset, so the next
            // bill needs a fresh selection.
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Misc bill transaction successfully completed.");
                ShowMiscBillConfirmationDialog = false;
                AmountForBulk = 0;
                await RefreshStudentsListAsync().ConfigureAwait(false);
                IncomeTypeId = 0;
                // Returning from inside try still runs the finally block, which restores the
                // button for the next time the dialog opens.
                return;
            }

            // On a failed response the dialog stays open with the user's remarks, so the user can
            // retry.
            ToastService.ShowError(response.Message);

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
            // Runs on success, failure and exception alike, so the primary button never stays
            // stuck on Processing.
            MiscBillConfirmationPrimaryBtnText = "Yes";
            DisableMiscBillConfirmationPrimaryBtn = false;
        }
    }

    /// <summary>
    /// Example: with 500 in the header box, every loaded student's Amount becomes 500 and the box
    /// returns to 0. That re-disables the Generate button, which requires an amount above zero.
    /// </summary>
    private void GenerateAmountForBulkInvoice()
    {
        Students?.ForEach(x => x.Amount = AmountForBulk);
        AmountForBulk = 0;
    }
    #endregion

    #region Layout
    /// <summary>
    /// While ShowSpinner is true, the spinner replaces the toolbar and the grid. Sequence numbers
    /// are fixed literals that Blazor uses to diff each position, and each helper uses its own
    /// range. Keep them constant and do not reuse another helper's numbers.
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
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-end flex-column flex-md-row");

            RenderActionButtons(builder);
            RenderLevelAndClassFilters(builder);
            RenderSectionAndGroupFilters(builder);
            RenderIncomeTypeFilter(builder);
            // An empty spacer whose auto horizontal margin on medium screens pushes the search box
            // to the far right of the toolbar.
            builder.AddMarkupContent(90, "<div class=\"mx-0 mx-md-auto\"></div>");
            RenderSearchBox(builder);

            // These close the three divs opened above, in reverse order; they must stay balanced
            // with the opens or the tree is malformed.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            RenderStudentsGrid(builder);
        }

        // The dialog is rendered in both branches, so its open state is kept while the spinner is
        // showing, for example during the refresh after a submit.
        RenderConfirmationDialog(builder);
    }

    /// <summary>
    /// Renders one button per action of the current sub-menu. SubMenu and its Actions must be
    /// non-null, because foreach over a null result throws. Each loop pass reuses the same sequence
    /// numbers, which Blazor allows for repeated content.
    /// </summary>
    private void RenderActionButtons(RenderTreeBuilder builder)
    {
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex align-items-end gap-1");
        foreach (var action in SubMenu?.Actions)
        {
            builder.OpenComponent<ScomsButton>(10);
            builder.AddComponentParameter(11, "Title", action.Title);
            builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(13, "ButtonClass", action.ButtonClass);
            // The click and the disabled state are both delegated to ActionService, which receives
            // this component together with the action's Function or Method value.
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)(() => ActionService.HandleActionClick(this, action?.Function))));
            builder.AddComponentParameter(15, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(17, "i");
                content.AddAttribute(18, "class", action?.Icon);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void RenderLevelAndClassFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "d-flex gap-1 flex-column flex-md-row");
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "d-flex gap-1");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(26);
        builder.AddComponentParameter(27, "Label", "Level");
        builder.AddComponentParameter(28, "EnableFilter", true);
        // GetItemValue and GetItemText tell the generic dropdown which member is the key and which
        // is the label; the key type must match the short selection fields.
        builder.AddComponentParameter(29, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
        builder.AddComponentParameter(30, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
        builder.AddComponentParameter(31, "SelectedValue", LevelId);
        // Wrapping the async handler in an EventCallback makes the component re-render after the
        // whole level cascade completes.
        builder.AddComponentParameter(32, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
        builder.AddComponentParameter(33, "Placeholder", "Level");
        builder.AddComponentParameter(34, "DataSource", (IEnumerable<DtoForLevels>)Levels);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(38);
        builder.AddComponentParameter(39, "EnableFilter", true);
        builder.AddComponentParameter(40, "Label", "Class");
        builder.AddComponentParameter(41, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
        builder.AddComponentParameter(42, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(43, "SelectedValue", ClassId);
        builder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
        builder.AddComponentParameter(45, "Placeholder", "Class");
        // Binds to FilteredClasses, so the Class dropdown lists only classes valid for the current
        // level and office type.
        builder.AddComponentParameter(46, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSectionAndGroupFilters(RenderTreeBuilder builder)
    {
        builder.OpenElement(48, "div");
        builder.AddAttribute(49, "class", "d-flex gap-1 flex-column flex-md-row");
        builder.OpenElement(50, "div");
        builder.AddAttribute(51, "class", "d-flex gap-1");

        builder.OpenElement(52, "div");
        builder.AddAttribute(53, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(54);
        builder.AddComponentParameter(55, "Label", "Section");
        builder.AddComponentParameter(56, "EnableFilter", true);
        builder.AddComponentParameter(57, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
        builder.AddComponentParameter(58, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
        builder.AddComponentParameter(59, "SelectedValue", SectionId);
        builder.AddComponentParameter(60, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
        builder.AddComponentParameter(61, "Placeholder", "Section");
        // Sections and group types are bound to the class-filtered lists rebuilt in
        // OnClassChangedAsync.
        builder.AddComponentParameter(62, "DataSource", (IEnumerable<DtoForStudentSection>)FilteredSections);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(64, "div");
        builder.AddAttribute(65, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(66);
        builder.AddComponentParameter(67, "EnableFilter", true);
        builder.AddComponentParameter(68, "Label", "Group Type");
        builder.AddComponentParameter(69, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
        builder.AddComponentParameter(70, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
        builder.AddComponentParameter(71, "SelectedValue", GroupTypeId);
        builder.AddComponentParameter(72, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnGroupTypeChangedAsync));
        builder.AddComponentParameter(73, "Placeholder", "Group Type");
        builder.AddComponentParameter(74, "DataSource", (IEnumerable<DtoForGroupType>)FilteredGroupTypes);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderIncomeTypeFilter(RenderTreeBuilder builder)
    {
        builder.OpenElement(76, "div");
        builder.AddAttribute(77, "class", "d-flex gap-1 flex-column flex-md-row");
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForIncomeType>>(80);
        builder.AddComponentParameter(81, "EnableFilter", true);
        builder.AddComponentParameter(82, "Label", "Income Type");
        builder.AddComponentParameter(83, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(84, "GetItemValue", new Func<DtoForIncomeType, short>(item => item.IncomeTypeId));
        builder.AddComponentParameter(85, "GetItemText", new Func<DtoForIncomeType, string>(item => item.AccountName));
        builder.AddComponentParameter(86, "Placeholder", "Income Type");
        builder.AddComponentParameter(87, "DataSource", (IEnumerable<DtoForIncomeType>)IncomeTypes);
        builder.AddComponentParameter(88, "SelectedValue", IncomeTypeId);
        // Selecting an income type only stores the value; unlike the other filters it does not
        // reload students.
        builder.AddComponentParameter(89, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (Action<short>)(value => IncomeTypeId = value)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void RenderSearchBox(RenderTreeBuilder builder)
    {
        builder.OpenElement(91, "div");
        builder.AddAttribute(92, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(93);
        builder.AddComponentParameter(94, "Placeholder", "Search");
        // Forwards each keystroke to the grid's own Search. StudentsGridView is set by the
        // reference capture when the grid renders, and the grid renders in the same branch as this
        // box.
        builder.AddComponentParameter(95, "OnInput", EventCallback.Factory.Create<string>(this, (Action<string>)(text => StudentsGridView.Search(text))));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the students grid with five plain field columns and an Amount column whose header and
    /// cells contain editors.
    /// </summary>
    private void RenderStudentsGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Scoms.Shared.Components.Grid.ScomsGridView<DtoForStudentInfo>>(97);
        builder.AddComponentParameter(98, "DataSource", (IEnumerable<DtoForStudentInfo>)Students);
        builder.AddComponentParameter(99, "EnableSorting", true);
        builder.AddComponentParameter(100, "MaxHeight", "60vh");
        builder.AddComponentParameter(101, "EnableHover", true);
        builder.AddAttribute(102, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridColumns>(103);
            grid.AddAttribute(104, "ChildContent", (RenderFragment)(columns =>
            {
                // Each plain column takes three sequence numbers (start, +1, +2), so the starts
                // are spaced four apart to keep the ranges apart, with 125 following the last
                // range.
                AddGridColumn(columns, 105, "Student Id", "StudentId");
                AddGridColumn(columns, 109, "First Name", "FirstName");
                AddGridColumn(columns, 113, "Last Name", "LastName");
                AddGridColumn(columns, 117, "Dsbr", "DsBr");
                AddGridColumn(columns, 121, "Roll No", "RollNo");

                columns.OpenComponent<GridColumn>(125);
                columns.AddComponentParameter(126, "Heading", "Amount");
                columns.AddComponentParameter(127, "Width", "400px");
                columns.AddAttribute(128, "HeadingTemplate", (RenderFragment)RenderAmountHeading);
                // The grid passes each row as object. The cast gives the cell editor the same
                // DtoForStudentInfo instance held in Students, so edits land where the submit
                // reads them.
                columns.AddAttribute(144, "Template", (RenderFragment<object>)(context => cell => RenderAmountCell(cell, context as DtoForStudentInfo)));
                columns.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        // Stores the rendered grid instance so the search box can call it; the property stays null
        // until the grid has rendered.
        builder.AddComponentReferenceCapture(148, value => StudentsGridView = (Scoms.Shared.Components.Grid.ScomsGridView<DtoForStudentInfo>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Emits a bound column using three consecutive sequence numbers starting at the given value.
    /// </summary>
    private static void AddGridColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
    {
        builder.OpenComponent<GridColumn>(sequence);
        builder.AddComponentParameter(sequence + 1, "Heading", heading);
        builder.AddComponentParameter(sequence + 2, "Field", field);
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders the Amount header: a numeric box bound to AmountForBulk and a Generate button that
    /// applies the value to all rows.
    /// </summary>
    private void RenderAmountHeading(RenderTreeBuilder builder)
    {
        builder.OpenElement(129, "div");
        builder.AddAttribute(130, "class", "d-flex gap-1 align-items-center justify-content-between");
        builder.AddMarkupContent(131, "<th>Amount</th>");
        builder.OpenElement(132, "div");
        builder.AddAttribute(133, "class", "d-flex align-items-center justify-content-center gap-1");

        builder.OpenComponent<ScomsNumericTextBox<decimal>>(134);
        builder.AddComponentParameter(135, "Value", AmountForBulk);
        builder.AddComponentParameter(136, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (Action<decimal>)(value => AmountForBulk = value)));
        builder.CloseComponent();

        builder.OpenComponent<ScomsButton>(138);
        builder.AddComponentParameter(139, "ButtonClass", "btn-primary");
        // The button is disabled for zero or negative bulk amounts, so only a positive value can
        // be applied to the rows.
        builder.AddComponentParameter(140, "IsDisabled", AmountForBulk <= 0);
        builder.AddComponentParameter(141, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)GenerateAmountForBulkInvoice));
        builder.AddAttribute(142, "ChildContent", (RenderFragment)(content => content.AddContent(143, "Generate")));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Edits write straight into the student object's Amount, with no refetch; the value stays only
    /// until the list is next replaced.
    /// </summary>
    private void RenderAmountCell(RenderTreeBuilder builder, DtoForStudentInfo student)
    {
        builder.OpenComponent<ScomsNumericTextBox<decimal>>(145);
        builder.AddComponentParameter(146, "Value", student.Amount);
        builder.AddComponentParameter(147, "ValueChanged", EventCallback.Factory.Create<decimal>(this, (Action<decimal>)(value => student.Amount = value)));
        builder.CloseComponent();
    }

    /// <summary>
    /// The dialog reports its close result through OnClose to SubmitMiscBillConfirmationAsync. Its
    /// Remarks box edits the same Remarks value that is copied into every transaction.
    /// </summary>
    private void RenderConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(149);
        builder.AddComponentParameter(150, "ShowDialog", ShowMiscBillConfirmationDialog);
        builder.AddComponentParameter(151, "PrimaryButtonText", MiscBillConfirmationPrimaryBtnText);
        builder.AddComponentParameter(152, "DisablePrimaryButton", DisableMiscBillConfirmationPrimaryBtn);
        // The bool from OnClose is the status argument: true confirms the bill and false cancels
        // it.
        builder.AddComponentParameter(153, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitMiscBillConfirmationAsync));
        builder.AddAttribute(154, "Title", (RenderFragment)(title => title.AddContent(155, "Confirmation")));
        builder.AddAttribute(156, "ChildContent", (RenderFragment)(content =>
        {
            content.AddMarkupContent(157, "<p class=\"mb-1\">Are you sure you want to generate the misc bill?</p>");
            content.OpenComponent<ScomsTextBox>(158);
            content.AddComponentParameter(159, "Multiline", true);
            content.AddComponentParameter(160, "FloatingLabel", true);
            content.AddComponentParameter(161, "Label", "Remarks");
            content.AddComponentParameter(162, "Placeholder", "Remarks");
            content.AddComponentParameter(163, "Value", Remarks);
            content.AddComponentParameter(164, "ValueChanged", EventCallback.Factory.Create<string>(this, (Action<string>)(value => Remarks = value)));
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion
}
