/*
 * Loads one employee's schedules for a Blazor profile view and supports viewing, filtering by
 * schedule type, editing one entry, adding several entries in one batch, and deleting. On start it
 * resolves the submenu, reads the signed-in organisation info from browser local storage, and
 * fetches the list. Every change (edit, bulk create, delete) goes through the schedule client and
 * then calls RefreshEmployeeSchedulesAsync, which re-fetches the whole list and re-applies the
 * type filter. Each panel or dialog has its own visibility flag, spinner flag and primary-button
 * text. The submit handlers take a bool from the dialog: false just closes it, and true runs the
 * save.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using static Allevik.Scoms.Shared.ScomsConfig;

namespace Allevik.Scoms.HRM.Components.Profile;

public partial class EmployeeScheduleComponent
{
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Inject]
    public IEmployeeScheduleClient EmployeeScheduleClient { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    /// <summary>
    /// Used both to fetch this employee's schedule list and as the StaffId stamped on entries added
    /// in bulk.
    /// </summary>
    [Parameter]
    public int EmployeeId { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; } = default!;

    [Parameter]
    public string MenuUrl { get; set; } = default!;

    [Parameter]
    public bool ShowStaticActionsOnly { get; set; }

    /// <summary>
    /// The full list from the server; it is replaced on every refresh and never changed locally.
    /// </summary>
    public IEnumerable<DtoForEmployeeSchedule> EmployeeSchedules { get; set; } = default!;

    /// <summary>
    /// The list the grid shows. FilterEmployeeSchedules derives it from EmployeeSchedules, so it
    /// must be rebuilt after each refresh or type change.
    /// </summary>
    public IEnumerable<DtoForEmployeeSchedule> FilteredEmployeeSchedules { get; set; } = default!;

    /// <summary>
    /// The entry currently bound to the single-entry panel, or the draft row in the bulk panel.
    /// </summary>
    public DtoForEmployeeSchedule EmployeeSchedule { get; set; } = default!;

    public ScomsGridView<DtoForEmployeeSchedule> EmployeeSchedulesGridView { get; set; } = default!;

    /// <summary>
    /// The single-entry and bulk panels bind time inputs to these DateTime values, and only the
    /// time-of-day part is sent. DateTime.MinValue means the time is not set.
    /// </summary>
    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    [Parameter]
    public int ListViewPageSize { get; set; } = 3;

    public bool ShowSpinner { get; set; } = false;

    public DtoForSubMenus? SubMenu { get; set; }

    public bool ShowScheduleEntryPanel { get; set; } = false;

    public bool ShowEntryPanelSpinner { get; set; } = false;

    public bool DisableEntryPanelPrimaryBtn { get; set; } = false;

    public string EntryPanelPrimaryBtnText { get; set; } = default!;

    public bool ShowDeleteConfirmation { get; set; } = false;

    public bool DisableDeleteConfirmationPrimaryBtn { get; set; } = false;

    public string ConfirmationPrimaryBtnText { get; set; } = default!;

    public Guid ScheduleIdForDelete { get; set; }

    /// <summary>
    /// Read once at start. Its EmployeeInfo.StaffId becomes the UpdatedBy and CreatedBy values on
    /// saved entries.
    /// </summary>
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    /// <summary>
    /// The default value (zero) means no filter. Any positive value limits the grid to that type.
    /// </summary>
    public ScheduleType ScheduleType { get; set; } = default!;

    public bool ShowScheduleBulkEntryPanel { get; set; } = false;

    /// <summary>
    /// Rows collected in the bulk panel. They are sent together in one create call and cleared each
    /// time the panel opens.
    /// </summary>
    public List<DtoForEmployeeSchedule> EmployeeSchedulesToSubmit { get; set; } = new();

    public bool DisableBulkEntryPanelPrimaryBtn { get; set; } = false;

    public string BulkEntryPanelPrimaryBtnText { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Get Submenu by Menu url and Subemnu Id
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

            //Get user info from client local storage
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            await RefreshEmployeeSchedulesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Refresh Employe Schedules
    /// </summary>
    private async Task RefreshEmployeeSchedulesAsync()
    {
        try
        {
            ShowSpinner = true;
            EmployeeSchedules = await EmployeeScheduleClient.GetEmployeeScheduleAsync(EmployeeId).ConfigureAwait(false);

            FilterEmployeeSchedules();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so this code may run off the renderer's
            // context. InvokeAsync sends the re-render back to it.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Filter Employee Schedules
    /// </summary>
    private void FilterEmployeeSchedules()
    {
        // For example, if ScheduleType is 0, every schedule is listed. If it is 2, only schedules
        // of type 2 remain. ToList makes a copy, so the grid does not re-run the query on each
        // enumeration.
        FilteredEmployeeSchedules = ((int)ScheduleType > 0) ? EmployeeSchedules.Where(x => x.ScheduleType == ScheduleType).ToList() : EmployeeSchedules.ToList();
    }

    /// <summary>
    /// For button initialization on add schedule button click
    /// </summary>
    private void OnAddScheduleBtnClicked()
    {
        ShowScheduleBulkEntryPanel = true;
        DisableBulkEntryPanelPrimaryBtn = false;
        BulkEntryPanelPrimaryBtnText = "Save";
        // Clearing here drops rows left over from a batch that was cancelled earlier.
        EmployeeSchedulesToSubmit.Clear();

        // The draft row starts with the currently filtered type, so new entries default to the
        // type the user is viewing.
        EmployeeSchedule = new()
        {
            ScheduleType = ScheduleType
        };
    }

    /// <summary>
    /// Open Schedule entry panel on edit or add Schedule button click
    /// </summary>
    private async Task OpenScheduleEntryPanelAsync(DtoForEmployeeSchedule employeeSchedule)
    {
        try
        {
            ShowEntryPanelSpinner = true;
            ShowScheduleEntryPanel = true;
            DisableEntryPanelPrimaryBtn = false;
            EntryPanelPrimaryBtnText = "Save";

            // Get Schedule By Id
            EmployeeSchedule = await EmployeeScheduleClient.GetEmployeeScheduleAsync(employeeSchedule.ScheduleId).ConfigureAwait(false);

            // Html Time input only accepts DateTime datatype
            StartTime = DateTime.MinValue;
            EndTime = DateTime.MinValue;
            // The times are parsed from the grid row's strings, not from the fetched copy. A
            // string that cannot be parsed throws, and the general catch shows it as a toast.
            if (!string.IsNullOrWhiteSpace(employeeSchedule.StartTime))
            {
                StartTime = DateTime.Parse(employeeSchedule.StartTime);
            }

            if (!string.IsNullOrWhiteSpace(employeeSchedule.EndTime))
            {
                // If the schedule has no end time, EndTime stays at the DateTime.MinValue set
                // above.
                EndTime = DateTime.Parse(employeeSchedule.EndTime);
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowEntryPanelSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// On submit schedule entry panel
    /// </summary>
    private async Task OnSubmitScheduleEntryPanelAsync(bool status)
    {
        if (!status)
        {
            // Cancel only hides the panel. The edited copy is discarded the next time the panel
            // opens.
            ShowScheduleEntryPanel = false;
            return;
        }

        try
        {
            DisableEntryPanelPrimaryBtn = true;
            EntryPanelPrimaryBtnText = "Saving...";

            // Assign Parsed Time
            EmployeeSchedule.StartTime = StartTime.TimeOfDay.ToString();
            // TimeOfDay.ToString gives "hh:mm:ss". For example, 09:30 becomes "09:30:00", and an
            // unset MinValue becomes "00:00:00".
            EmployeeSchedule.EndTime = EndTime.TimeOfDay.ToString();

            // Updated At
            EmployeeSchedule.UpdatedAt = DateTime.UtcNow;
            // If there is no stored staff id, .Value throws InvalidOperationException. The general
            // catch reports it, and nothing is sent.
            EmployeeSchedule.UpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;

            // Call service according to guid
            Response response;
            // An empty ScheduleId marks a record that has never been saved. The create call takes
            // a collection, so the single entry is wrapped in one.
            if (EmployeeSchedule.ScheduleId == Guid.Empty)
            {
                response = await EmployeeScheduleClient.CreateEmployeeScheduleAsync([EmployeeSchedule]).ConfigureAwait(false);
            }
            else
            {
                response = await EmployeeScheduleClient.UpdateEmployeeScheduleAsync(EmployeeSchedule).ConfigureAwait(false);
            }

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response?.Message, true);
                // Returning inside try still runs finally, so the button is re-enabled. The panel
                // stays open so the user can retry.
                return;
            }

            ToastService.ShowSuccess("Employee schedule saved successfully.");

            ShowScheduleEntryPanel = false;

            // The panel closes before the refresh, so the next render shows the reloaded list
            // without the panel.
            await RefreshEmployeeSchedulesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            DisableEntryPanelPrimaryBtn = false;
            EntryPanelPrimaryBtnText = "Save";
        }
    }

    /// <summary>
    /// Subit bulk schedule entry panel
    /// </summary>
    private async Task OnSubmitBulkScheduleAsync(bool status)
    {
        if (!status)
        {
            ShowScheduleBulkEntryPanel = false;
            return;
        }

        try
        {
            DisableBulkEntryPanelPrimaryBtn = true;
            BulkEntryPanelPrimaryBtnText = "Saving...";

            // All collected rows go in one request. If the list is empty, the request is still
            // sent with no items.
            var response = await EmployeeScheduleClient.CreateEmployeeScheduleAsync(EmployeeSchedulesToSubmit).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response?.Message, true);
                // On failure EmployeeSchedulesToSubmit is kept, so a retry resends the same rows.
                return;
            }

            ToastService.ShowSuccess("Employee schedules created successfully.");

            ShowScheduleBulkEntryPanel = false;

            await RefreshEmployeeSchedulesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            DisableBulkEntryPanelPrimaryBtn = false;
            BulkEntryPanelPrimaryBtnText = "Save";
        }
    }

    /// <summary>
    /// Open Delete confirmatin dialog
    /// </summary>
    private void OpenDeleteConfirmation(DtoForEmployeeSchedule schedule)
    {
        // Only the id is kept. The delete call later uses this value, not the row object.
        ScheduleIdForDelete = schedule.ScheduleId;
        ShowDeleteConfirmation = true;
        DisableDeleteConfirmationPrimaryBtn = false;
        ConfirmationPrimaryBtnText = "Delete";
    }

    /// <summary>
    /// Delete Employee Schedule by its Id
    /// </summary>
    private async Task DeleteEmployeeScheduleAsync(bool status)
    {
        if (!status)
        {
            ShowDeleteConfirmation = false;
            return;
        }

        try
        {
            DisableDeleteConfirmationPrimaryBtn = true;
            ConfirmationPrimaryBtnText = "Deleting...";
            var response = await EmployeeScheduleClient.DeleteEmployeeScheduleAsync(ScheduleIdForDelete).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                // A failed delete leaves the dialog open. The finally block restores the button so
                // the user can confirm again or cancel.
                ToastService.ShowError(response.Message, true);
                return;
            }

            ToastService.ShowSuccess("Employee schedule deleted successfully");
            ShowDeleteConfirmation = false;
            await RefreshEmployeeSchedulesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            DisableDeleteConfirmationPrimaryBtn = false;
            ConfirmationPrimaryBtnText = "Delete";
        }
    }

    /// <summary>
    /// Schedule Type Combobox Change Event
    /// </summary>
    private void ScheduleTypeChanged(ScheduleType scheduleType)
    {
        // Only the local list is re-filtered. No request is made, because EmployeeSchedules
        // already holds every type.
        ScheduleType = scheduleType;

        FilterEmployeeSchedules();
    }

    /// <summary>
    /// Add Employee Schedule to give grid
    /// </summary>
    private void AddScheduleToGrid()
    {
        // Assign Parsed Time
        EmployeeSchedule.StartTime = StartTime.TimeOfDay.ToString();
        // The bulk panel's time inputs are shared across rows, so each row's times are captured as
        // strings at the moment it is added.
        EmployeeSchedule.EndTime = EndTime.TimeOfDay.ToString();

        // Updated At
        EmployeeSchedule.UpdatedAt = DateTime.UtcNow;
        EmployeeSchedule.UpdatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;

        // Created At
        EmployeeSchedule.CreatedAt = DateTime.UtcNow;
        // Created and updated fields get the same stamp, because a bulk row is always new.
        EmployeeSchedule.CreatedBy = (AuthResponse?.EmployeeInfo?.StaffId).Value;

        // Office Id
        EmployeeSchedule.OfficeId = OfficeId;

        // The target employee comes from the component parameter, so the draft's own StaffId value
        // is not used.
        EmployeeSchedule.StaffId = EmployeeId;

        EmployeeSchedulesToSubmit.Add(EmployeeSchedule);

        // A new object replaces the one just added. Otherwise the next edits in the panel would
        // change the row already in the list.
        EmployeeSchedule = new DtoForEmployeeSchedule();

        // Clear time input
        StartTime = DateTime.MinValue;
        // Resetting the times keeps the next row from inheriting the previous row's start and end
        // times.
        EndTime = DateTime.MinValue;
    }

    /// <summary>
    /// Delete Employee Schedule from given grid
    /// </summary>
    private void DeleteScheduleFromGrid(DtoForEmployeeSchedule schedule)
    {
        // Removes the first matching entry from the pending batch. If the entry is not present,
        // the list is left unchanged. Nothing is sent to the server until the batch is submitted.
        EmployeeSchedulesToSubmit.Remove(schedule);
    }
}
