/*
 * Code-behind for a Blazor page that lists the class-teacher assignments for the user's year and
 * lets the user add, edit or delete them. Initialization gets the grid page size from a JavaScript
 * call and reads office, auth, class and section data from browser local storage. It keeps only
 * the classes of the office's type, then fetches the assignments. The entry panel edits one
 * working ClassTeacher record, which OnClassChanged and the submit handler change. The delete
 * dialog keeps its target in AssignmentId between opening and confirming, and each successful save
 * or delete refetches the whole list.
 */
using Blazored.LocalStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;

using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;

using System.Net.Http;
using System.Text.Json;

namespace Allevik.Scoms.HRM.Components.Setup;

public partial class ClassTeacherSetupComponent
{
    [Inject]
    public IJSRuntime JsRuntime { get; set; }

    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; }

    [Inject] 
    public IToastService ToastService { get; set; }

    [Inject] 
    public IAssignmentClient AssignmentClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    public bool ShowSpinner { get; set; }
    public List<DtoForStudentClasses> Classes { get; set; }
    public List<DtoForStudentSection> Sections { get; set; }
    /// <summary>
    /// Sections of ClassTeacher.ClassId only; rebuilt when the panel opens and when the class
    /// changes.
    /// </summary>
    public List<DtoForStudentSection> FilteredSections { get; set; }
    public List<DtoForClassTeacherInfo> ClassTeachers { get; set; }
    /// <summary>
    /// Working record bound to the entry panel: a serialized copy when editing, a fresh object when
    /// adding.
    /// </summary>
    public DtoForClassTeacherInfo ClassTeacher { get; set; }
    public List<DtoForEmployeeDashboard> Teachers { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public ScomsGrid<DtoForClassTeacherInfo> AssignmentsGrid { get; set; }
    public bool ShowEntryPanel { get; set; }
    public bool ShowEntryPanelSpinner { get; set; }
    public bool DisableEntryPanelPrimaryBtn { get; set; }
    public string EntryPanelPrimaryBtnText { get; set; }
    public string EntryPanelTitle { get; set; }
    /// <summary>
    /// Rows per grid page, as returned by the calculatePageSize JavaScript function during
    /// initialization.
    /// </summary>
    public int PageSize { get; set; }
    /// <summary>
    /// Set when the delete dialog opens and read when the deletion is confirmed.
    /// </summary>
    public short AssignmentId { get; set; }

    public bool ShowDeleteConfirmation { get; set; }
    public bool DisableDeleteConfirmationPrimaryBtn { get; set; }
    public string DeleteConfirmationPrimaryBtnText { get; set; }

    /// <summary>
    /// The order matters: OfficeDetail must be loaded before the class filter reads its TypeId. If
    /// any step throws, the later steps are skipped and a toast shows the error.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            var classes = await this.LocalStorageService.GetItemAsync<List<DtoForStudentClasses>>("studentClasses").ConfigureAwait(false);
            // Blazored returns null for a missing key, so an absent class list or office detail
            // throws here and ends in the general catch.
            Classes = classes.Where(x => x.TypeId == (short)OfficeDetail.TypeId).ToList();

            Sections = await this.LocalStorageService.GetItemAsync<List<DtoForStudentSection>>("studentSections").ConfigureAwait(false);

            // Refresh catches its own errors, so a failed fetch still leaves Classes and Sections
            // loaded.
            await RefreshTeacherAssignmentsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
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
    /// Fetches every assignment for ScomsConfig.UserYear, passing 0 as the second argument. On an
    /// error a toast is shown and ClassTeachers keeps its previous value.
    /// </summary>
    private async Task RefreshTeacherAssignmentsAsync()
    {
        try
        {
            ShowSpinner = true;
            ClassTeachers = await AssignmentClient.GetTeacherAssignmentAsync(ScomsConfig.UserYear, 0).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits use ConfigureAwait(false) and may resume off the renderer's context, so
            // the re-render is queued through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// The class id is stored even when it is zero or negative. The early return then leaves
    /// FilteredSections and SectionId as they were for the previous class. For classId 3, only
    /// sections with ClassID 3 are kept, and the first one's SectionID is chosen, or 0 if there are
    /// none.
    /// </summary>
    private void OnClassChanged(short classId)
    {
        ClassTeacher.ClassId = classId;
        if (classId <= 0) 
            return;

        this.FilteredSections = Sections.Where(x => x.ClassID == classId).ToList();
        ClassTeacher.SectionId = this.FilteredSections.FirstOrDefault()?.SectionID ?? 0;
    }

    private async Task OnAddBtnClickedAsync()
    {
        await OpenTeacherAssignmentEntryPanelAsync(new DtoForClassTeacherInfo()).ConfigureAwait(false);
    }

    /// <summary>
    /// Both the title and the button text choose between update and add by StaffId &gt; 0. The
    /// teacher list is reloaded for ScomsConfig.OfficeId on every open.
    /// </summary>
    private async Task OpenTeacherAssignmentEntryPanelAsync(DtoForClassTeacherInfo classTeacher)
    {
        try
        {
            this.ShowEntryPanel = true;
            this.EntryPanelTitle = classTeacher.StaffId > 0 ? "Update Teacher Assignment" : "Assign Teacher";
            this.EntryPanelPrimaryBtnText = classTeacher.StaffId > 0 ? "Update" : "Save";
            this.DisableEntryPanelPrimaryBtn = false;

            this.ShowEntryPanelSpinner = true;
            
            // A StaffId above zero marks an existing assignment, which is edited on a copy, so the
            // grid row object keeps its values when the panel is cancelled. A new assignment
            // defaults to the first allowed class, or 0 when there are none.
            this.ClassTeacher = classTeacher.StaffId > 0 ? JsonSerializer.Deserialize<DtoForClassTeacherInfo>(JsonSerializer.Serialize(classTeacher)) : new DtoForClassTeacherInfo { ClassId = this.Classes.FirstOrDefault()?.ClassId ?? 0 };
            this.Teachers = await this.EmployeeInfoClient.EmployeeInfoesAsync(ScomsConfig.OfficeId, 0).ConfigureAwait(false);

            this.FilteredSections = this.Sections.Where(x => x.ClassID == this.ClassTeacher.ClassId).ToList();
            // This reads the incoming record, not the copy. A new record has SectionId 0, so it
            // gets the first section of its class, while an edit keeps its stored section.
            if (classTeacher.SectionId <= 0)
                this.ClassTeacher.SectionId = this.FilteredSections.FirstOrDefault()?.SectionID ?? 0;

        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            this.ShowEntryPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// A false status means cancel: the panel closes without saving. On true, the office and year
    /// are stamped from ScomsConfig before the record is sent.
    /// </summary>
    private async Task OnSubmitTeacherAssignmentPanel(bool status)
    {
        if (status == false)
        {
            this.ShowEntryPanel = false;
            return;
        }

        try
        {
            this.EntryPanelPrimaryBtnText = "Processing...";
            this.DisableEntryPanelPrimaryBtn = true;
            this.ClassTeacher.OfficeId = ScomsConfig.OfficeId;
            this.ClassTeacher.YearId = ScomsConfig.UserYear;

            var response = await AssignmentClient.SubmitAssignmentAsync(ClassTeacher).ConfigureAwait(false);
            // On a failed response the server message is shown and the panel stays open, so the
            // user can correct the entry and resubmit.
            if (response.IsSuccess == false)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            this.ShowEntryPanel = false;
            ToastService.ShowSuccess("Teacher assigned successfully");
            await RefreshTeacherAssignmentsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Restores the button label from StaffId, so it reads Update or Save again after
            // success or failure.
            this.EntryPanelPrimaryBtnText = this.ClassTeacher.StaffId > 0 ? "Update" : "Save";
            this.DisableEntryPanelPrimaryBtn = false;
        }
    }

    /// <summary>
    /// Each opening resets the dialog's button to an enabled Delete, whatever state an earlier
    /// attempt left it in.
    /// </summary>
    private void OpenDeleteConfirmationDialog(short assignmentId)
    {
        this.AssignmentId = assignmentId;

        this.ShowDeleteConfirmation = true;
        this.DisableDeleteConfirmationPrimaryBtn = false;
        this.DeleteConfirmationPrimaryBtnText = "Delete";
    }

    /// <summary>
    /// A false status closes the dialog without deleting. On true, the stored AssignmentId is
    /// deleted; on failure the dialog stays open with the server message shown.
    /// </summary>
    private async Task OnSubmitDeleteConfirmationPanelAsync(bool status)
    {
        if (status == false)
        {
            this.ShowDeleteConfirmation = false;
            return;
        }

        try
        {
            this.DisableDeleteConfirmationPrimaryBtn = true;
            this.DeleteConfirmationPrimaryBtnText = "Processing...";

            var response = await AssignmentClient.DeleteAssignmentAsync(this.AssignmentId).ConfigureAwait(false);
            if (response.IsSuccess == false)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            this.ShowDeleteConfirmation = false;
            ToastService.ShowSuccess("Teacher assignment deleted successfully");
            await RefreshTeacherAssignmentsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            this.DisableDeleteConfirmationPrimaryBtn = false;
            this.DeleteConfirmationPrimaryBtnText = "Delete";
        }
    }

    /// <summary>
    /// Returns true, which disables the button, unless StaffId, ClassId and SectionId are all
    /// positive. For example, StaffId 5, ClassId 2 and SectionId 0 make the second clause true, so
    /// the button stays disabled.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        return !(this.ClassTeacher.StaffId > 0 && this.ClassTeacher.ClassId > 0) || !(this.ClassTeacher.SectionId > 0);
    }
}
