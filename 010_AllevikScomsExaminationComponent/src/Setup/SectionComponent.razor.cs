/*
 * Shows and edits student sections for a chosen level, class and shift, rendered by hand with a
 * RenderTreeBuilder instead of Razor markup. Initialization reads office, year and class data from
 * local storage, loads levels, classes and shifts, and picks the first of each as the starting
 * selection. Sections are fetched per class and then filtered by shift on the client, so changing
 * the shift never calls the server. A side panel handles add and edit: it loads or creates a
 * section, watches for changes against a snapshot, validates, submits, rewrites the cached active
 * sections in local storage and reloads the grid.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Examination.Components.Setup;

public class SectionComponent : ComponentBase
{
    #region Dependencies

    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public ILevelsClient LevelsClient { get; set; }
    [Inject] public IStudentClassClient ClassClient { get; set; }
    [Inject] public JsInteropService JsInteropService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IStudentSectionClient StudentSectionClient { get; set; }

    #endregion

    #region Parameters

    [Parameter] public Guid SubMenuId { get; set; }

    [Parameter] public string ApplicationUrl { get; set; }

    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public string TenantId { get; set; }
    [Parameter] public bool ShowStaticActions { get; set; }
    [Parameter] public int? PageSize { get; set; }

    #endregion

    #region State

    /// <summary>
    /// Drives the dialog's ShowDialog parameter; the panel stays in the render tree at all times
    /// and only this flag shows or hides it.
    /// </summary>
    public bool ShowPanel { get; set; }
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; } = "Add";
    /// <summary>
    /// Starts true so the first render shows only the spinner, before initialization has filled the
    /// lists the header and grid read.
    /// </summary>
    public bool ShowSpinner { get; set; } = true;
    /// <summary>
    /// The section open in the panel; the text box and checkbox write straight into it, so it holds
    /// unsaved edits until submit.
    /// </summary>
    public DtoForStudentSection StudentSection { get; set; }
    /// <summary>
    /// All sections of the selected class across every shift; duplicate-name validation checks
    /// against this whole list.
    /// </summary>
    public List<DtoForStudentSection>? StudentSections { get; set; }
    /// <summary>
    /// The subset of StudentSections whose ShiftID equals ShiftId; this is what the grid displays.
    /// </summary>
    public List<DtoForStudentSection>? FilteredStudentSections { get; set; }
    public List<string> ErrorMessage { get; set; } = new();
    public bool DisablePrimaryButton { get; set; }
    public List<DtoForShift>? Shifts { get; set; }
    public List<DtoForStudentClasses>? StudentClasses { get; set; }
    public List<DtoForLevels>? Levels { get; set; }
    public DtoForOfficeDetail? OfficeDetail { get; set; }
    /// <summary>
    /// Filled by the reference capture in RenderStudentSectionGrid and captured again whenever the
    /// grid is rebuilt after a spinner phase.
    /// </summary>
    public ScomsGridView<DtoForStudentSection>? StudentSectionGrid { get; set; }
    public short ShiftId { get; set; }
    public short ClassId { get; set; }
    public short OfficeId { get; set; }
    public short LevelId { get; set; }
    public short YearId { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    public bool ShowPanelSpinner { get; set; }
    /// <summary>
    /// Snapshots taken when the panel opens, compared with the live StudentSection to tell whether
    /// anything has changed.
    /// </summary>
    public string ExistingSectionName { get; set; }
    public bool ExistingIsActive { get; set; }

    #endregion

    #region Initialization

    /// <summary>
    /// Each step relies on the one before it: the office type picks the levels, the first level
    /// picks the classes, the first class picks the sections, and ShiftId must be set before the
    /// refresh filters them.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            // The ??= keeps a PageSize passed in by the parent and asks JavaScript for a size only
            // when none was given.
            PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);

            StudentClasses = await LocalStorageService
                .GetItemAsync<List<DtoForStudentClasses>>("studentClasses")
                .ConfigureAwait(false);

            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            // Levels depend on the office type stored under "officeDetails", so that key must be
            // read before this call.
            Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
            // An empty level list leaves LevelId at 0, and classes are then requested for level 0.
            LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
            // Replaces the class list just read from local storage with the server's classes for
            // the chosen level.
            StudentClasses = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
            ClassId = StudentClasses.FirstOrDefault()?.ClassId ?? 0;

            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            Shifts = await MasterDataService.GetShiftsAsync().ConfigureAwait(false);
            ShiftId = Shifts.FirstOrDefault()?.ShiftId ?? 0;

            await RefreshStudentSectionAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures are passed to the shared handler; any other exception only shows its
            // message. In both cases the spinner is cleared in finally.
            HandleException.HttpRequestException(ex, ToastService);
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

    #region Event Handlers

    /// <summary>
    /// A class change needs a new server fetch because sections are loaded per class, unlike a
    /// shift change.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        await RefreshStudentSectionAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Filters the list already in memory; when StudentSections is null the filtered list also
    /// becomes null.
    /// </summary>
    private void FilterStudentSections()
    {
        FilteredStudentSections = StudentSections?.Where(x => x.ShiftID == ShiftId).ToList();
    }

    public void StudentSectionSearch(string value)
    {
        // Hands the text to the captured grid instance, which does its own searching over the rows
        // it already holds.
        StudentSectionGrid.Search(value);
    }

    /// <summary>
    /// Changes the displayed rows only; no request is made, because StudentSections already holds
    /// every shift of the class.
    /// </summary>
    private void OnShiftChanged(short shiftId)
    {
        ShiftId = shiftId;
        FilterStudentSections();
    }

    /// <summary>
    /// Changing the level invalidates the class selection, so the class list is reloaded and
    /// ClassId resets to the first class, or 0 when there is none, before the sections are fetched.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        try
        {
            ShowSpinner = true;

            LevelId = levelId;
            StudentClasses = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
            ClassId = StudentClasses.FirstOrDefault()?.ClassId ?? 0;

            await RefreshStudentSectionAsync().ConfigureAwait(false);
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
        }
    }

    /// <summary>
    /// Shared reload used by initialization, the level and class handlers, the refresh button and a
    /// successful submit; it always fetches by the current ClassId.
    /// </summary>
    private async Task RefreshStudentSectionAsync()
    {
        try
        {
            // While ShowSpinner is true, BuildRenderTree replaces the header and grid with a
            // spinner, so the grid is rebuilt after each reload.
            ShowSpinner = true;
            StudentSections = await StudentSectionClient.StudentSectionsAsync(ClassId).ConfigureAwait(false);
            FilterStudentSections();
            // The awaits use ConfigureAwait(false), so re-rendering is requested through
            // InvokeAsync, which runs StateHasChanged on the component's dispatcher.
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
            // Asks for a second render so the cleared spinner takes effect after both success and
            // failure.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// The panel opens with its spinner first so the user sees it loading while an existing section
    /// is fetched; a SectionID above 0 means edit, anything else means add.
    /// </summary>
    private async Task ShowStudentSectionPanelAsync(DtoForStudentSection studentSection)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            PrimaryButtonText = studentSection.SectionID > 0 ? "Update" : "Add";
            PanelTitle = studentSection.SectionID > 0 ? "Edit Section" : "Add Section";
            // Edit mode reloads the section from the server instead of using the grid row; add
            // mode starts a new section already marked active.
            StudentSection = studentSection.SectionID > 0 ? await StudentSectionClient.StudentSectionAsync(studentSection.SectionID).ConfigureAwait(false) : new DtoForStudentSection { IsActive = true };
            DisablePrimaryButton = false;

            // Snapshot the loaded values so DisablePrimaryBtn can keep the primary button disabled
            // until the name or the active flag changes.
            ExistingSectionName = StudentSection?.SectionName;
            ExistingIsActive = StudentSection!.IsActive;
        }
        catch (HttpRequestException ex)
        {
            // A failed load closes the panel again so it is not left open with stale or missing
            // data.
            ShowPanel = false;
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ShowPanel = false;
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPanelSpinner = false;
        }
    }

    private async Task HandleRowSelectAsync(DtoForStudentSection studentSection)
    {
        await ShowStudentSectionPanelAsync(studentSection).ConfigureAwait(false);
    }

    /// <summary>
    /// status false is treated as a plain close; true starts the save. The finally block restores
    /// the button text even after a validation failure or a failed response.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            // The current class, shift and office selections are stamped onto the section before
            // validation, so a section is saved under whatever filters are selected at submit
            // time.
            StudentSection.ClassID = ClassId;
            StudentSection.ShiftID = ShiftId;
            StudentSection.OfficeId = OfficeId;
            ErrorMessage = ValidateSection();

            if (ErrorMessage.Any())
            {
                // Only the first message is shown, although ValidateSection can return two.
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }

            StudentSection.YearId = YearId;
            // Disabling the button and switching its text to "Adding..." or "Updating..." blocks a
            // second submit while the request is running.
            DisablePrimaryButton = true;
            PrimaryButtonText = StudentSection.SectionID > 0 ? "Updating..." : "Adding...";

            Response response = await StudentSectionClient.SubmitStudentSectionAsync(StudentSection).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            // Update local storage
            List<DtoForStudentSection> allSections = await StudentSectionClient.StudentSectionsAsync().ConfigureAwait(false);
            
            // The cache under "studentSections" is rebuilt from every section, not just this
            // class, keeping only active ones, so a section saved as inactive drops out of it.
            await LocalStorageService
                .SetItemAsync("studentSections", allSections.Where(x => x.IsActive).ToList())
                .ConfigureAwait(false);

            // Close the panel before reloading so the grid shows the saved change without the
            // dialog over it.
            ShowPanel = false;
            await RefreshStudentSectionAsync().ConfigureAwait(false);

            ToastService.ShowSuccess(StudentSection?.SectionID > 0 ? "Section updated successfully" : "New Section added successfully");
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
            DisablePrimaryButton = false;
            PrimaryButtonText = StudentSection.SectionID > 0 ? "Update" : "Add";
        }
    }

    /// <summary>
    /// True when nothing has changed. Names are compared after trimming, so an existing "A" edited
    /// to "A " still counts as unchanged; the active flag must also match. For a new section both
    /// names start null and IsActive starts true, so the button stays disabled until a name is
    /// typed. With no section loaded, false is compared with a null bool? and the method returns
    /// false.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        return string.Equals(ExistingSectionName?.Trim(), StudentSection?.SectionName?.Trim(), StringComparison.CurrentCulture)
               && ExistingIsActive == StudentSection?.IsActive;
    }

    /// <summary>
    /// Returns every failing rule in order, so an empty list means the section may be saved.
    /// </summary>
    private List<string> ValidateSection()
    {
        List<string> errorMessage = new();

        if (string.IsNullOrWhiteSpace(StudentSection.SectionName))
            errorMessage.Add("Section Name is required");
        // Rows with the same SectionID are skipped so that an edited section does not clash with
        // itself. The match ignores case, so "a" clashes with an existing "A" anywhere in the
        // class, in any shift.
        var sectionExist = StudentSections!.Where(x => x.SectionID != StudentSection.SectionID).Any(x => string.Equals(x.SectionName, StudentSection.SectionName, StringComparison.CurrentCultureIgnoreCase));

        if (sectionExist)
            errorMessage.Add("Section Name already exist");
        return errorMessage;
    }

    private async Task OnAddBtnClickedAsync()
    {
        // A default DTO has no positive SectionID, so the panel opens in add mode.
        await ShowStudentSectionPanelAsync(new()).ConfigureAwait(false);
    }

    #endregion

    #region Rendering

    /// <summary>
    /// Sequence numbers in these builders are fixed literals so Blazor's diff can match elements
    /// from one render to the next; they must stay unique and constant when markup is changed.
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
            RenderHeader(builder);
            RenderStudentSectionGrid(builder);
        }

        // The panel is rendered outside the spinner branch so it keeps its state while the grid
        // reloads behind it.
        RenderSectionPanel(builder);
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "card mt-1");
        builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-header py-1 px-2");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex gap-1");
        // RenderActions uses sequence numbers 10 to 31, which is why the numbering here resumes at
        // 32.
        RenderActions(builder);
        builder.CloseElement();

        // An empty element with mx-auto pushes the filter groups away from the action buttons.
        builder.OpenElement(32, "div");
        builder.AddAttribute(33, "class", "mx-auto");
        builder.CloseElement();

        builder.OpenElement(34, "div");
        builder.AddAttribute(35, "class", "d-flex gap-1 flex-column flex-md-row");

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(38);
        builder.AddComponentParameter(39, "EnableFilter", true);
        builder.AddComponentParameter(40, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(41, "GetItemValue", (Func<DtoForLevels, short>)(item => item.LevelId));
        builder.AddComponentParameter(42, "GetItemText", (Func<DtoForLevels, string>)(item => item.LevelName));
        builder.AddComponentParameter(43, "SelectedValue", LevelId);
        // Picking a level reloads classes and sections through OnLevelChangedAsync.
        builder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
        builder.AddComponentParameter(45, "Placeholder", "Level");
        builder.AddComponentParameter(46, "DataSource", (IEnumerable<DtoForLevels>)Levels);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(49);
        builder.AddComponentParameter(50, "EnableFilter", true);
        builder.AddComponentParameter(51, "DataSource", (IEnumerable<DtoForStudentClasses>)StudentClasses);
        builder.AddComponentParameter(52, "SelectedValue", ClassId);
        builder.AddComponentParameter(53, "GetItemText", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
        builder.AddComponentParameter(54, "GetItemValue", (Func<DtoForStudentClasses, short>)(item => item.ClassId));
        builder.AddComponentParameter(55, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
        builder.AddComponentParameter(56, "Placeholder", "Class");
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "d-flex gap-1 flex-column flex-md-row");

        builder.OpenElement(59, "div");
        builder.AddAttribute(60, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<short, DtoForShift>>(61);
        builder.AddComponentParameter(62, "EnableFilter", true);
        builder.AddComponentParameter(63, "DataSource", (IEnumerable<DtoForShift>)Shifts);
        builder.AddComponentParameter(64, "SelectedValue", ShiftId);
        builder.AddComponentParameter(65, "GetItemText", (Func<DtoForShift, string>)(item => item.ShiftName));
        builder.AddComponentParameter(66, "GetItemValue", (Func<DtoForShift, short>)(item => item.ShiftId));
        // A shift change only re-filters rows already loaded.
        builder.AddComponentParameter(67, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnShiftChanged));
        builder.AddComponentParameter(68, "Placeholder", "Shifts");
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(69, "div");
        builder.AddAttribute(70, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(71);
        builder.AddComponentParameter(72, "Placeholder", "Search");
        // Search runs on each input event and is passed straight to the grid.
        builder.AddComponentParameter(73, "OnInput", EventCallback.Factory.Create<string>(this, StudentSectionSearch));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// In static mode two fixed buttons, Refresh and Add, are drawn and the menu's actions are
    /// ignored. Otherwise one button is drawn per action of the sub-menu, and none when it has no
    /// actions.
    /// </summary>
    private void RenderActions(RenderTreeBuilder builder)
    {
        if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(10);
            builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(12, "Title", "Refresh Sections");
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshStudentSectionAsync));
            builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(iconBuilder =>
                iconBuilder.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(16);
            builder.AddComponentParameter(17, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(18, "Title", "Add Section");
            builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
            builder.AddComponentParameter(20, "ChildContent", (RenderFragment)(iconBuilder =>
                iconBuilder.AddMarkupContent(21, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();
            return;
        }

        // foreach gives every iteration its own action variable, so each button's click and icon
        // lambdas use the action of that button.
        foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
        {
            builder.OpenComponent<ScomsButton>(22);
            builder.AddComponentParameter(23, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(24, "Title", action.Title);
            builder.AddComponentParameter(25, "ButtonClass", action.ButtonClass);
            // The click is routed through ActionService with this component and the action's
            // Function value instead of calling a handler here directly.
            builder.AddComponentParameter(26, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
            // Whether the button is disabled is also decided by ActionService, using the action's
            // Method value.
            builder.AddComponentParameter(27, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
            builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(iconBuilder =>
            {
                iconBuilder.OpenElement(29, "i");
                iconBuilder.AddAttribute(30, "class", action?.Icon);
                iconBuilder.CloseElement();
            }));
            builder.CloseComponent();
        }
    }

    private void RenderStudentSectionGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForStudentSection>>(76);
        // Gets the shift-filtered list, so paging and sorting apply only within the selected
        // shift.
        builder.AddComponentParameter(77, "DataSource", FilteredStudentSections);
        // PageSize is normally filled by initialization when no parameter was supplied; if it is
        // still null the grid keeps its own default.
        if (PageSize.HasValue)
            builder.AddComponentParameter(78, "PageSize", PageSize.Value);
        builder.AddComponentParameter(79, "EnablePagination", true);
        builder.AddComponentParameter(80, "EnableSorting", true);
        builder.AddComponentParameter(81, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<GridColumns>(82);
            gridBuilder.AddComponentParameter(83, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<GridColumn>(84);
                columnBuilder.AddComponentParameter(85, "Field", "SectionName");
                columnBuilder.AddComponentParameter(86, "Heading", "Section");
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(87);
                columnBuilder.AddComponentParameter(88, "Heading", "Status");
                // The template receives the row as object and casts it back to read IsActive,
                // showing an Active or Inactive badge.
                columnBuilder.AddComponentParameter(89, "Template", (RenderFragment<object>)(context => statusBuilder =>
                {
                    DtoForStudentSection section = context as DtoForStudentSection;
                    if (section.IsActive)
                        statusBuilder.AddMarkupContent(90, "<span class=\"badge bg-primary\">Active</span>");
                    else
                        statusBuilder.AddMarkupContent(91, "<span class=\"badge bg-secondary\">Inactive</span>");
                }));
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(92);
                columnBuilder.AddComponentParameter(93, "Heading", "Action");
                columnBuilder.AddComponentParameter(94, "Template", (RenderFragment<object>)(context => actionBuilder =>
                {
                    DtoForStudentSection section = context as DtoForStudentSection;
                    // The edit button appears only when the sub-menu grants Update permission or
                    // the component runs in static-actions mode.
                    bool canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true;

                    if (!canEdit && !ShowStaticActions)
                        return;

                    actionBuilder.OpenComponent<ScomsButton>(95);
                    actionBuilder.AddComponentParameter(96, "ButtonClass", "p-0 m-0 border-0 brand-color");
                    // The row's section is captured so that a click opens the panel for that
                    // section through ShowStudentSectionPanelAsync.
                    actionBuilder.AddComponentParameter(97, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(section)));
                    actionBuilder.AddComponentParameter(98, "ChildContent", (RenderFragment)(iconBuilder =>
                        iconBuilder.AddMarkupContent(99, "<i class=\"fa fa-edit\"></i>")));
                    actionBuilder.CloseComponent();
                }));
                columnBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        // Keeps a reference to the grid so StudentSectionSearch can call its Search method.
        builder.AddComponentReferenceCapture(100, grid => StudentSectionGrid = grid as ScomsGridView<DtoForStudentSection>);
        builder.CloseComponent();
    }

    private void RenderSectionPanel(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(103);
        builder.AddComponentParameter(104, "ShowAsPanel", true);
        builder.AddComponentParameter(105, "Width", "300px");
        builder.AddComponentParameter(106, "PrimaryButtonText", PrimaryButtonText);
        // The button is disabled while a submit is running or while DisablePrimaryBtn reports no
        // change against the snapshot.
        builder.AddComponentParameter(107, "DisablePrimaryButton", DisablePrimaryButton || DisablePrimaryBtn());
        // The dialog reports its close as a bool, and HandlePanelSubmitAsync treats true as save
        // and false as cancel.
        builder.AddComponentParameter(108, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
        builder.AddComponentParameter(109, "ShowDialog", ShowPanel);
        builder.AddComponentParameter(110, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(111, PanelTitle)));
        builder.AddComponentParameter(112, "ChildContent", (RenderFragment)(panelBuilder =>
        {
            // While an existing section is loading, only a spinner is shown so the fields never
            // read a section that is not ready.
            if (ShowPanelSpinner)
            {
                panelBuilder.OpenComponent<ScomsSpinner>(113);
                panelBuilder.CloseComponent();
                return;
            }

            panelBuilder.OpenElement(114, "div");
            panelBuilder.OpenComponent<ScomsTextBox>(115);
            panelBuilder.AddComponentParameter(116, "AlphabetsOnly", true);
            panelBuilder.AddComponentParameter(117, "Label", "Section Name");
            panelBuilder.AddComponentParameter(118, "FloatingLabel", true);
            panelBuilder.AddComponentParameter(119, "Placeholder", "Section Name");
            panelBuilder.AddComponentParameter(120, "EnableRequiredSymbol", true);
            panelBuilder.AddComponentParameter(121, "Value", StudentSection.SectionName);
            // Each change writes straight into StudentSection, so the next render compares the new
            // name with the snapshot and can enable the primary button.
            panelBuilder.AddComponentParameter(122, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => StudentSection.SectionName = value));
            panelBuilder.CloseComponent();
            panelBuilder.CloseElement();

            panelBuilder.OpenElement(123, "div");
            panelBuilder.OpenComponent<ScomsCheckbox>(124);
            panelBuilder.AddComponentParameter(125, "Label", "Active");
            panelBuilder.AddComponentParameter(126, "Checked", StudentSection.IsActive);
            // Toggling Active alone also counts as a change for DisablePrimaryBtn.
            panelBuilder.AddComponentParameter(127, "CheckedChanged", EventCallback.Factory.Create<bool>(this, (bool value) => StudentSection.IsActive = value));
            panelBuilder.CloseComponent();
            panelBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion
}
