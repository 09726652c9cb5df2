/*
 * Lets a user load a filtered list of students, tick some of them and confirm their upgrade in a
 * dialog. Initialization reads the office id from local storage. The refresh handler then stores
 * the level, class, section, year and group filters and loads the matching students for that
 * office. The checkbox handlers keep StudentIds as the current selection. The dialog refuses to
 * open on an empty selection, and confirming it clears the selection and reloads the list.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using CYRODEX.UI.Components.Interface;
using System.Net.Http;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Utilities.Components.StudentUpgrade;
public partial class StudentUpgradeComponent : ComponentBase
{
    #region Inject
    [Inject]
    public IToastService ToastService { get; set; }
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; }
    #endregion
    #region Properties
    /// <summary>
    /// Ids of the ticked students. The select-all handler replaces this whole list, while a single
    /// checkbox adds or removes one id.
    /// </summary>
    public List<int> StudentIds { get; set; } = [];
    /// <summary>
    /// Filters copied in by the refresh handler and sent with the student list request; they stay
    /// zero until the first refresh.
    /// </summary>
    public short FromLevelId { get; set; }
    public short FromClassId { get; set; }
    public short FromSectionId { get; set; }
    public short FromYearId { get; set; }
    public short GroupTypeId { get; set; }
    public bool ShowUpgradeDialog { get; set; } = false;
    public List<DtoForStudentInfo>? StudentInfos { get; set; }
    public ScomsGrid<DtoForStudentInfo> StudentInfoGrid { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    public bool SelectAll { get; set; } = false; // Track select-all checkbox state
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Read from the "officeId" local storage entry during initialization and sent with every
    /// student list request.
    /// </summary>
    public short FromOfficeId { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    #endregion
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;


            // Both url segments get a leading slash before the submenu lookup, so a MenuUrl of "x"
            // is looked up as "/x".
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            FromOfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Runs on success and on failure, so the spinner never stays on after initialization.
            ShowSpinner = false;
        }
    }



    public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId, short examTypeId, short yearId, short groupTypeId, string className, string sectionName, string examTypeName, string year, string groupType, List<DtoForStudentClasses> Classes, List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
    {
        try
        {
            ShowSpinner = true;
            // The filters are stored first because the load below reads them from these
            // properties, not from the arguments.
            FromClassId = classId;
            FromSectionId = sectionId;
            FromYearId = yearId;
            FromLevelId = levelId;
            GroupTypeId = groupTypeId;
            // Reset the list
            StudentInfos?.Clear();
            // Clearing the ids and the select-all flag keeps a selection made under the previous
            // filter from carrying into the new list.
            StudentIds?.Clear();
            SelectAll = false;

            InvokeAsync(StateHasChanged);

            // Refresh the student grid
            await LoadStudentInfoesAsync().ConfigureAwait(false);

            InvokeAsync(StateHasChanged);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }
    public void ClearGrid()
    {
        StudentInfos?.Clear();
        StudentIds?.Clear();
        SelectAll = false;
    }

    /// <summary>
    /// Reads the filters stored by the refresh handler and the office id from initialization, and
    /// replaces StudentInfos with the result; errors are shown as toasts instead of being thrown to
    /// the caller.
    /// </summary>
    private async Task LoadStudentInfoesAsync()
    {
        try
        {
            ShowSpinner = true;
            // Arguments go in the order year, office, class, group type, section.
            StudentInfos = await StudentInfoesClient.GetStudentInfoListAsync(FromYearId, FromOfficeId, FromClassId, GroupTypeId, FromSectionId).ConfigureAwait(false);

        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private void OpenUpgradeDialog()
    {
        // An empty selection shows an error and leaves the dialog closed.
        if (StudentIds?.Any() is false)
        {
            ToastService.ShowError("Please select at least one student to upgrade.");
            return;
        }
        {
            ShowUpgradeDialog = true;
        }
    }

    private async Task HandleUpgradeToDialogAsync(bool status)
    {
        // A false status means the dialog was dismissed, so only the dialog closes and the
        // selection is kept.
        if (status is false)
        {
            ShowUpgradeDialog = false;
            return;
        }
        ShowUpgradeDialog = false;
        // After a confirmed upgrade the selection is reset and the list is reloaded with the same
        // filters.
        StudentIds?.Clear();
        SelectAll = false;
        await LoadStudentInfoesAsync().ConfigureAwait(false);
    }


    private void OnCheckboxChanged(ChangeEventArgs args, int studentId)
    {
        // Only boolean checkbox values are handled; any other value changes nothing.
        if (args.Value is bool isChecked)
        {
            if (isChecked)
            {
                StudentIds.Add(studentId);
            }
            else
            {
                StudentIds.Remove(studentId);
            }
        }
    }

    private void OnSelectAllCheckboxChanged(ChangeEventArgs args)
    {
        if (args.Value is bool isChecked)
        {
            SelectAll = isChecked; // Update SelectAll state
            // Checking select-all replaces the list rather than appending to it, so ids already
            // ticked one by one are not repeated. For example, with 4 ticked and rows 3, 4, 5
            // loaded, the selection becomes 3, 4, 5.
            if (isChecked)
            {
                // Add all loaded students to the list
                StudentIds = StudentInfos.Select(x => x.StudentId).ToList();

            }
            else
            {
                // Clear the list if unchecked
                StudentIds.Clear();

            }
        }
    }
}
