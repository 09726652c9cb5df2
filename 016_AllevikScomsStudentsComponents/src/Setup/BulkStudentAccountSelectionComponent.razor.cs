/*
 * Provides a Blazor screen where the user picks a level, class, group type and shift/section,
 * loads each student's fee settings for that combination, ticks which income accounts apply to
 * each student, and sends them back as one batch. Start-up loads master data and then cascades
 * level to class to group type and shift/section. Each change handler picks the first item of the
 * next list and ends by calling RefreshBulkAccountSetup. The loaded BulkAccountSetup is shared
 * state: row checkboxes, column-header clicks and the All Accounts box edit its fee settings in
 * place, and the confirmation dialog submits them. All markup is built by hand in BuildRenderTree.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared;
using Microsoft.AspNetCore.Components.Forms;
using System.Net.Http;
using Allevik.Scoms.Shared.Components.Button;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.Dialog;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Setup;

public class BulkStudentAccountSelectionComponent : ComponentBase
{
    /// <summary>
    /// Supplies the level, class and group type lists that are read once at start-up and then
    /// filtered in memory.
    /// </summary>
    [Inject] public IMasterDataService MasterDataService { get; set; } = null!;
    /// <summary>
    /// Loads the fee settings for the chosen combination and submits the edited batch.
    /// </summary>
    [Inject] public IBillingClient BillingClient { get; set; } = null!;
    /// <summary>
    /// Returns the shift/section choices for a class; called from OnClassChangedAsync.
    /// </summary>
    [Inject] public IStudentSectionClient StudentSectionClient { get; set; } = null!;
    [Inject] public IStudentClassClient StudentClassClient { get; set; } = null!;
    [Inject] public ILevelsClient LevelsClient { get; set; } = null!;
    [Inject] public IGroupTypeClient GroupTypeClient { get; set; } = null!;
    /// <summary>
    /// Read under the "officeDetails" key; its TypeId filters both levels and classes, so a missing
    /// entry stops start-up.
    /// </summary>
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;

    /// <summary>
    /// Used with ApplicationUrl and MenuUrl in MenuService.GetSubMenu, which receives both URL
    /// parts with a leading slash added.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }
    
    /// <summary>
    /// Holds the students and account heads for the current selection. The grids bind to its
    /// Students list directly, so checkbox edits change these objects and nothing else until the
    /// user submits.
    /// </summary>
    public DtoForStudentsBulkAccountSetup BulkAccountSetup { get; set; }

    /// <summary>
    /// Filled by component reference capture during rendering and stays null until the grid has
    /// rendered once. FeeSettingsGrid is only captured when account heads exist.
    /// </summary>
    public ScomsGrid<StudentInfoForBulkAccountSetup> StudentsGrid { get; set; }
    public ScomsGrid<StudentInfoForBulkAccountSetup> FeeSettingsGrid { get; set; }
    
    public DtoForOfficeDetail OfficeDetail { get; set; }
    public List<DtoForLevels> Levels { get; set; }
    public List<DtoForStudentClasses> Classes { get; set; }
    /// <summary>
    /// Classes narrowed to the current level and office type; this is the data source of the Class
    /// dropdown.
    /// </summary>
    public List<DtoForStudentClasses> FilteredClasses { get; set; }
    public List<DtoForGroupType> GroupTypes { get; set; }
    public List<DtoForGroupType> FilteredGroupTypes { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public List<DtoForShiftSection> ShiftSections { get; set; }
    
    /// <summary>
    /// LevelId, ClassId and GroupTypeId hold the current selections. A value of 0 means nothing is
    /// selected, and RefreshBulkAccountSetup skips the fetch in that case.
    /// </summary>
    public short LevelId { get; set; }
    public short ClassId { get; set; }
    public short GroupTypeId { get; set; }
    public DtoForShiftSection ShiftSection { get; set; }

    /// <summary>
    /// While true, BuildRenderTree draws only the spinner in place of the whole card.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// These fields and the primary-button fields drive ScomsDialog. SubmitConfirmationDialogAsync
    /// changes them while it runs.
    /// </summary>
    public bool ShowUpdateConfirmationDialog { get; set; } = false;
    public bool DisableUpdateConfirmationDialogPrimaryBtn { get; set; } = false;
    public string UpdateConfirmationDialogPrimaryBtnText { get; set; }
    public string SearchText { get; set; }
    /// <summary>
    /// Mirrors the All Accounts checkbox. The fee settings are not re-read to keep it in step.
    /// </summary>
    public bool GlobalAccountSelectionCheckbox { get; set; } = false;
    
    /// <summary>
    /// Loads the menu, office details and master lists, then runs the level cascade. The work runs
    /// in a loop so that one HttpRequestException causes one full second attempt.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Records that the single retry has been used. The second HTTP failure is reported instead
        // of retried.
        bool hasUnauthorizedRetry = false;
        bool retry = false;

        do
        {
            retry = false;

            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
                Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                GroupTypes = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
                // Selects the first level of the office's type as the default.
                LevelId = Levels.FirstOrDefault().LevelId;
                // Cascades to the first class, group type and shift/section. When all of them
                // exist, this already fetches the setup once.
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
                // Fetches again with whatever selection the cascade left. The call does nothing if
                // a class, group type or shift section is missing.
                await RefreshBulkAccountSetup().ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                // Second HTTP failure: the exception is reported and the loop ends. The finally
                // block still clears the spinner.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(httpEx, ToastService);
                    break;
                }

                // First HTTP failure: nothing is shown, and the whole load runs again from the
                // top.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Non-HTTP errors are shown once and end the loop, because retry stays false.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every pass, including the one that breaks out, so the spinner never
                // stays on after start-up.
                ShowSpinner = false;
            }

        } while (retry);
    }
    
    /// <summary>
    /// Re-fetches the bulk setup for the current selection and clears the search box. It is called
    /// by every selection handler and after a successful submit.
    /// </summary>
    private async Task RefreshBulkAccountSetup()
    {
        try
        {
            ShowSpinner = true;
            // The new data replaces the grid rows, so a search text left in the box would no
            // longer match what is shown.
            SearchText = string.Empty;
            // All three selections must be set. If any is missing, BulkAccountSetup keeps its
            // previous value, which may be an empty object set by OnClassChangedAsync. The year
            // and office come from ScomsConfig.
            if(ClassId > 0 && GroupTypeId > 0 && ShiftSection is not null)BulkAccountSetup = await BillingClient.GetBulkStudentAccountSetupAsync(ScomsConfig.UserYear, ClassId, GroupTypeId, ShiftSection.SectionId, ShiftSection.ShiftId, ScomsConfig.OfficeId).ConfigureAwait(false);
            InvokeAsync(StateHasChanged);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        } 
        finally
        {
            // Clears the spinner on both success and failure, then requests a render from the
            // component's dispatcher.
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Handles a level change and sets the Class dropdown's choices from it. It then moves on to
    /// the first class.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        LevelId = levelId;
        // Filters by both level and office type. Example: office type 2 with level 5 keeps only
        // classes where LevelId is 5 and TypeId is 2.
        FilteredClasses = Classes.Where(x => x.LevelId == levelId && x.TypeId == (int) OfficeDetail.TypeId).ToList();
        // Uses 0 when the level has no classes. OnClassChangedAsync is then skipped and a toast is
        // shown, while the group type and shift lists keep their earlier contents.
        ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
        
        if(ClassId > 0) await OnClassChangedAsync(ClassId).ConfigureAwait(false);
        else
        {
            ToastService.ShowError("No class found for the selected level.");
        }
    }

    /// <summary>
    /// Handles a class change. It loads group types and shift sections for the class, picks the
    /// first of each, and refreshes the setup only when both exist.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        // Stores the value before this check, so a 0 still clears the class selection.
        if(classId <= 0) return;
        FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == classId).ToList();
        // Uses 0 when the class has no group types. The check below treats 0 as missing.
        GroupTypeId = FilteredGroupTypes.FirstOrDefault()?.GroupID ?? 0;
        try
        {
            ShowSpinner = true;
            // Shift sections are loaded before the group-type check, so the Shift/Section dropdown
            // is filled even when the group type is missing.
            ShiftSections = await StudentSectionClient.ShiftSectionAsync(classId).ConfigureAwait(false);
            ShiftSection = ShiftSections.FirstOrDefault();
            
            if(GroupTypeId <= 0)
            {
                ToastService.ShowError("Group type is not available for the selected class.");
                // Replaces the data with an empty setup so that the grids of the previous class
                // disappear. The same happens when the shift section is missing.
                BulkAccountSetup = new DtoForStudentsBulkAccountSetup();
                return;
            }

            if (ShiftSection is null)
            {
                ToastService.ShowError("Shift section is not available for the selected class.");
                BulkAccountSetup = new DtoForStudentsBulkAccountSetup();
                return;
            }
           
            await RefreshBulkAccountSetup().ConfigureAwait(false);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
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
    /// Stores the chosen shift/section. It refetches only for a non-null choice, so clearing the
    /// dropdown keeps the old grid.
    /// </summary>
    private async Task OnShiftSectionChangedAsync(DtoForShiftSection shiftSection)
    {
        ShiftSection = shiftSection;
        if(shiftSection is null) return;
        
        await RefreshBulkAccountSetup().ConfigureAwait(false);
    }
    
    /// <summary>
    /// Stores the chosen group type. It refetches only for a positive id.
    /// </summary>
    private async Task OnGroupTypeChangedAsync(short groupTypeId)
    {
        GroupTypeId = groupTypeId;

        if (groupTypeId <= 0) return;
        
        await RefreshBulkAccountSetup().ConfigureAwait(false);
    }
    
    /// <summary>
    /// Toggles one income account column for every student; it is wired to the column header click
    /// in the fee grid.
    /// </summary>
    private void OnAccountHeadClicked(int incomeTypeId)
    {
        if(BulkAccountSetup?.Students?.Any() != true) return;
        // This is true only if every student has an applicable setting for this income type. A
        // student with no setting for it makes the result false.
        var allChecked = BulkAccountSetup.Students.All(student => student.FeeSettings.Any(setting => setting.IncomeTypeId == incomeTypeId && setting.Applicable));
        foreach (var feeSetting in BulkAccountSetup.Students.SelectMany(student => student.FeeSettings.Where(feeSetting => feeSetting.IncomeTypeId == incomeTypeId)))
        {
            // Flips the whole column to one state. Example: with 3 students and 2 ticked,
            // allChecked is false, so all 3 become ticked; a second click clears all 3.
            feeSetting.Applicable = !allChecked;
        }
    } 

    /// <summary>
    /// Opens the dialog with its primary button reset, in case an earlier submit left it disabled.
    /// </summary>
    private void OpenUpdateConfirmationDialog()
    {
        ShowUpdateConfirmationDialog = true;
        UpdateConfirmationDialogPrimaryBtnText = "Yes";
        DisableUpdateConfirmationDialogPrimaryBtn = false;
    }

    /// <summary>
    /// Receives the dialog's result. False only closes the dialog. True copies the edited fee
    /// settings into a batch request, submits it, and reloads after a successful submit.
    /// </summary>
    private async Task SubmitConfirmationDialogAsync(bool status)
    {
        if(!status)
        {
            ShowUpdateConfirmationDialog = false;
            return;
        }

        try
        {
            // Disables the Yes button and relabels it while the request runs, which blocks a
            // double submit.
            DisableUpdateConfirmationDialogPrimaryBtn = true;
            UpdateConfirmationDialogPrimaryBtnText = "Processing...";
            
           // Builds new request objects from the edited state. Each fee setting also carries its
           // student's id.
           var studentBulkAccountSetups = BulkAccountSetup.Students.Select(student => new StudentInfoForBulkAccountSetup
            {
                StudentId = student.StudentId,
                FeeSettings = student.FeeSettings.Select(feeSetting => new FeeSettingsForBulkAccountSetup
                {
                    Id = feeSetting.Id,
                    IncomeTypeId = feeSetting.IncomeTypeId,
                    Applicable = feeSetting.Applicable,
                    StudentId = student.StudentId
                }).ToList()
            }).ToList();

            var batchRequestForStudentsAccountSetup = new BatchRequestForStudentsAccountSetup
            {
                OfficeId = ScomsConfig.OfficeId,
                YearId = ScomsConfig.UserYear,
                StudentBulkAccountSetups = studentBulkAccountSetups
            };
            
            var response = await BillingClient.SubmitBulkStudentAccountSetupAsync(batchRequestForStudentsAccountSetup).ConfigureAwait(false);
            
            // On a failed response the message is shown and the dialog stays open. The finally
            // block re-enables the button so the user can try again.
            if(!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            
            ToastService.ShowSuccess("Bulk account setup has been updated successfully.");
            ShowUpdateConfirmationDialog = false;
            // Empties both lists and shows the spinner, so the old ticks vanish at once before the
            // reload.
            BulkAccountSetup.AccountHeads.Clear();
            BulkAccountSetup.Students.Clear();
            ShowSpinner = true;
            InvokeAsync(StateHasChanged);
            // Waits two seconds before the reload. RefreshBulkAccountSetup then clears the
            // spinner.
            await Task.Delay(2000).ConfigureAwait(false);
            await RefreshBulkAccountSetup().ConfigureAwait(false);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs after every path, so the button always returns to "Yes" and enabled.
            UpdateConfirmationDialogPrimaryBtnText = "Yes";
            DisableUpdateConfirmationDialogPrimaryBtn = false;
        }
    }
    
    /// <summary>
    /// Called on each keystroke in the search box. It filters the student grid, and the fee grid
    /// too when it exists.
    /// </summary>
    private void SearchInGrid(string searchText)
    {
        StudentsGrid.Search(searchText);
        // FeeSettingsGrid is only rendered and captured when account heads exist. The check keeps
        // the search off a grid that is not on screen.
        if(BulkAccountSetup?.AccountHeads?.Any() == true)
        {
            FeeSettingsGrid.Search(searchText);
        }
    }
    
    /// <summary>
    /// Sets every fee setting of every student to the checkbox value. The stored flag is updated
    /// even when no students are loaded.
    /// </summary>
    private void OnGlobalAccountSelectionChecked(bool isChecked)
    {
        GlobalAccountSelectionCheckbox = isChecked;
        if(BulkAccountSetup?.Students?.Any() != true) return;
        
        foreach (var feeSetting in BulkAccountSetup.Students.SelectMany(student => student.FeeSettings))
        {
            feeSetting.Applicable = isChecked;
        }
    }
    
    /// <summary>
    /// True when there is no setup, no students, or every student has an empty or null fee list.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return BulkAccountSetup is null 
               || BulkAccountSetup.Students?.Any() != true 
               || BulkAccountSetup.Students.All(student => student.FeeSettings?.Any() != true);
    }

    /// <summary>
    /// Builds the whole view in code. Either the spinner or the selection card with both grids and
    /// the footer is drawn; the confirmation dialog is drawn in both cases.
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
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-2 flex-column flex-md-row mt-auto justify-content-md-between");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex gap-2 flex-grow-1 flex-lg-grow-0 flex-column flex-lg-row");
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex gap-1 flex-grow-1");

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "mt-auto d-flex gap-1");
            // Draws one button per submenu action. A click calls ActionService.HandleActionClick
            // with the action's Function, and DisableBtn receives its Method to decide whether the
            // button is enabled.
            foreach (var action in SubMenu.Actions)
            {
                builder.OpenComponent<ScomsButton>(15);
                builder.AddComponentParameter(16, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(17, "Title", action?.Title);
                builder.AddComponentParameter(18, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(20, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(22, "i");
                    content.AddAttribute(23, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "d-flex gap-1 flex-grow-1 flex-lg-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(27);
            builder.AddComponentParameter(28, "Label", "Level");
            builder.AddComponentParameter(29, "EnableFilter", true);
            builder.AddComponentParameter(30, "GetItemValue", (Func<DtoForLevels, short>)(item => item.LevelId));
            builder.AddComponentParameter(31, "GetItemText", (Func<DtoForLevels, string>)(item => item.LevelName));
            builder.AddComponentParameter(32, "SelectedValue", LevelId);
            // Each dropdown binds its selected value one way and sends changes to the matching
            // handler. The handler updates the field and the cascade below it.
            builder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(34, "Placeholder", "Level");
            builder.AddComponentParameter(35, "DataSource", (IEnumerable<DtoForLevels>)Levels);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex gap-1 flex-grow-1 flex-lg-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(39);
            builder.AddComponentParameter(40, "Label", "Class");
            builder.AddComponentParameter(41, "EnableFilter", true);
            builder.AddComponentParameter(42, "GetItemValue", (Func<DtoForStudentClasses, short>)(item => item.ClassId));
            builder.AddComponentParameter(43, "GetItemText", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
            builder.AddComponentParameter(44, "SelectedValue", ClassId);
            builder.AddComponentParameter(45, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(46, "Placeholder", "Class");
            builder.AddComponentParameter(47, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "d-flex gap-1");
            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "flex-grow-1 flex-lg-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(53);
            builder.AddComponentParameter(54, "Label", "Group Type");
            builder.AddComponentParameter(55, "EnableFilter", true);
            builder.AddComponentParameter(56, "GetItemValue", (Func<DtoForGroupType, short>)(item => item.GroupID));
            builder.AddComponentParameter(57, "GetItemText", (Func<DtoForGroupType, string>)(item => item.GroupType));
            builder.AddComponentParameter(58, "SelectedValue", GroupTypeId);
            builder.AddComponentParameter(59, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnGroupTypeChangedAsync));
            builder.AddComponentParameter(60, "Placeholder", "Group Type");
            builder.AddComponentParameter(61, "DataSource", (IEnumerable<DtoForGroupType>)FilteredGroupTypes);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "flex-grow-1 flex-lg-grow-0");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "flex-grow-1 flex-lg-grow-0");
            builder.OpenComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>(67);
            builder.AddComponentParameter(68, "Label", "Shift/Section");
            builder.AddComponentParameter(69, "EnableFilter", true);
            // For this dropdown the item itself is the value, so the selected value is the
            // DtoForShiftSection object rather than an id.
            builder.AddComponentParameter(70, "GetItemValue", (Func<DtoForShiftSection, DtoForShiftSection>)(item => item));
            builder.AddComponentParameter(71, "GetItemText", (Func<DtoForShiftSection, string>)(item => item.ShiftSection));
            builder.AddComponentParameter(72, "SelectedValue", ShiftSection);
            builder.AddComponentParameter(73, "SelectedValueChanged", EventCallback.Factory.Create<DtoForShiftSection>(this, OnShiftSectionChangedAsync));
            builder.AddComponentParameter(74, "Placeholder", "Shift/Section");
            builder.AddComponentParameter(75, "DataSource", (IEnumerable<DtoForShiftSection>)ShiftSections);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(77, "div");
            builder.AddAttribute(78, "class", "d-flex flex-grow-1 align-items-end gap-1 justify-content-md-between");
            builder.OpenElement(79, "div");
            // The All Accounts box; ticking it calls OnGlobalAccountSelectionChecked.
            builder.OpenComponent<ScomsCheckbox>(80);
            builder.AddComponentParameter(81, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnGlobalAccountSelectionChecked));
            builder.AddComponentParameter(82, "Checked", GlobalAccountSelectionCheckbox);
            builder.AddComponentParameter(83, "Label", "All Accounts");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(85, "div");
            builder.AddAttribute(86, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(87);
            builder.AddComponentParameter(88, "Placeholder", "Search");
            // OnInput filters the grids as the user types. ValueChanged only stores the text, so
            // RefreshBulkAccountSetup can clear it.
            builder.AddComponentParameter(89, "OnInput", EventCallback.Factory.Create<string>(this, SearchInGrid));
            builder.AddComponentParameter(90, "Value", SearchText);
            builder.AddComponentParameter(91, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { SearchText = value; }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(93, "div");
            builder.AddAttribute(94, "class", "row");
            builder.AddAttribute(95, "style", "max-height: 60vh; overflow-y: auto;");

            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "col-6 col-md-4");
            builder.OpenComponent<ScomsGrid<StudentInfoForBulkAccountSetup>>(98);
            // The student grid and the fee grid bind to the same Students list, so the row at each
            // position shows the same student on both sides.
            builder.AddComponentParameter(99, "DataSource", BulkAccountSetup?.Students);
            builder.AddComponentParameter(102, "GridHeader", (RenderFragment)(header =>
            {
                header.AddMarkupContent(103, "<th>Student ID</th>");
                header.AddMarkupContent(104, "<th>Name</th>");
                header.AddMarkupContent(105, "<th>Type</th>");
                header.AddMarkupContent(106, "<th>Roll No</th>");
            }));
            builder.AddComponentParameter(107, "GridRow", (RenderFragment<StudentInfoForBulkAccountSetup>)(student => row =>
            {
                row.OpenElement(108, "td");
                row.AddContent(109, student?.StudentId);
                row.CloseElement();
                row.OpenElement(111, "td");
                row.AddContent(112, student?.StudentName);
                row.CloseElement();
                row.OpenElement(114, "td");
                row.AddContent(115, student?.Type);
                row.CloseElement();
                row.OpenElement(117, "td");
                row.AddContent(118, student?.RollNo);
                row.CloseElement();
            }));
            // Stores the rendered grid in StudentsGrid so SearchInGrid can call its Search method.
            builder.AddComponentReferenceCapture(119, grid => StudentsGrid = (ScomsGrid<StudentInfoForBulkAccountSetup>)grid);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(121, "div");
            builder.AddAttribute(122, "class", "col-6 col-md-8");
            // The fee grid appears only when there are account heads. Otherwise a placeholder
            // message is drawn.
            if (BulkAccountSetup?.AccountHeads?.Any() == true)
            {
                builder.OpenComponent<ScomsGrid<StudentInfoForBulkAccountSetup>>(123);
                builder.AddComponentParameter(124, "DataSource", BulkAccountSetup?.Students);
                builder.AddComponentParameter(126, "EmptyMessage", "No Fee Settings Found");
                builder.AddComponentParameter(128, "GridHeader", (RenderFragment)(header =>
                {
                    // Builds one clickable header per account head. Clicking a header toggles that
                    // income type through OnAccountHeadClicked.
                    foreach (var account in BulkAccountSetup?.AccountHeads)
                    {
                        header.OpenElement(129, "th");
                        header.OpenElement(130, "span");
                        header.AddAttribute(131, "style", "cursor: pointer!important;");
                        header.AddAttribute(132, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnAccountHeadClicked(account.IncomeTypeId)));
                        header.AddContent(133, account?.AccountName);
                        header.CloseElement();
                        header.CloseElement();
                    }
                }));
                builder.AddComponentParameter(134, "GridRow", (RenderFragment<StudentInfoForBulkAccountSetup>)(student => row =>
                {
                    // Draws one checkbox per fee setting in list order. The columns line up under
                    // the headers only when each student's FeeSettings have the same count and
                    // order as AccountHeads.
                    foreach (var feeSetting in student?.FeeSettings)
                    {
                        row.OpenElement(135, "td");
                        row.OpenComponent<ScomsCheckbox>(136);
                        row.AddComponentParameter(137, "Checked", feeSetting.Applicable);
                        // Writes the tick straight into the fee setting object. Nothing reaches
                        // the server until the dialog is confirmed.
                        row.AddComponentParameter(138, "CheckedChanged", EventCallback.Factory.Create<bool>(this, value => { feeSetting.Applicable = value; }));
                        row.CloseComponent();
                        row.CloseElement();
                    }
                }));
                builder.AddComponentReferenceCapture(139, grid => FeeSettingsGrid = (ScomsGrid<StudentInfoForBulkAccountSetup>)grid);
                builder.CloseComponent();
            }
            else
            {
                builder.AddMarkupContent(140, "<div class=\"card h-100\"><div class=\"card-body d-flex align-items-center justify-content-center\"><p>No fee settings found</p></div></div>");
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(141, "div");
            builder.AddAttribute(142, "class", "card");
            builder.OpenElement(143, "div");
            builder.AddAttribute(144, "class", "card-footer py-1 px-2 d-flex align-items-center");
            builder.AddMarkupContent(145, "<p class=\"text-danger\">*Need to configure account selection based on every shift and section before generating the monthly bulk invoice.</p><div class=\"mx-auto\"></div>");
            builder.OpenElement(146, "p");
            builder.AddContent(147, "Total Students: ");
            // Shows nothing after the label when no setup or student list is loaded.
            builder.AddContent(148, BulkAccountSetup?.Students?.Count());
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Drawn outside the spinner branch, so the dialog stays in the tree while the spinner
        // shows after a submit. Closing it calls SubmitConfirmationDialogAsync with the user's
        // choice.
        builder.OpenComponent<ScomsDialog>(149);
        builder.AddComponentParameter(150, "ShowDialog", ShowUpdateConfirmationDialog);
        builder.AddComponentParameter(151, "PrimaryButtonText", UpdateConfirmationDialogPrimaryBtnText);
        builder.AddComponentParameter(152, "DisablePrimaryButton", DisableUpdateConfirmationDialogPrimaryBtn);
        builder.AddComponentParameter(153, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitConfirmationDialogAsync));
        builder.AddAttribute(154, "Title", (RenderFragment)(title => title.AddContent(155, "Confirmation")));
        builder.AddAttribute(156, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(157, "<p>Do you want to update the Student Fee Settings?</p>")));
        builder.CloseComponent();
    }
}
