/*
 * Lets the user choose a working office, academic year and fiscal year, then saves that choice to
 * the server and to browser local storage. On load it reads the stored "orgnInfo" auth response,
 * fetches fiscal years and years at the same time, and seeds the selection from the last login
 * office and ScomsConfig. The three change handlers only write into UserOffice. The save handler
 * may clear session storage, sends the selection through UpdateScomsUserOffice, drops the cached
 * person ids and then reloads the page.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System.Net;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Shared.Components.Home;

public partial class HomeSelectionListComponent
{
    #region Variables

    /// <summary>
    /// The selection being edited. Every change handler writes into it, and the save sends and
    /// stores this same object.
    /// </summary>
    public DtoForScomsUserOffice UserOffice { get; set; } = new();
    public List<DtoForYear> Years { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// Switches to "Saving..." while a save runs, and the finally block sets it back.
    /// </summary>
    public string SubmitBtnText { get; set; } = "Save";
    public List<DtoForOfficeDetail> UserOffices { get; set; }
    public List<DtoForFiscalYear> FiscalYears { get; set; }
    public bool ShowSpinner { get; set; }
    public bool DisableSubmitBtn { get; set; }

    #endregion

    #region Parameters

    [Inject] public ISessionStorageService SessionStorageService { get; set; }
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] public IAuthService AuthService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
    [Inject] public IUserOfficeClient UserOfficeClient { get; set; }
    [Inject] public IOfficeClient OfficeClient { get; set; }
    [Inject] public IYearClient YearClient { get; set; }
    [Inject] public IFiscalYearClient FiscalYearClient { get; set; }

    [Parameter] public bool FlexColumn { get; set; } = false;

    #endregion

    #region Events

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // If "orgnInfo" is absent, AuthResponse stays null, so UserOffices ends up null and
            // UserOffice falls back to a new object below.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            // Both master-data calls run at the same time. Task.WhenAll rethrows the first failure
            // into the catch blocks below.
            var fiscalYear = Task.Run(() => MasterDataService.GetFiscalYearsAsync());
            var yearTask = Task.Run(() => MasterDataService.GetYearsAsync());

            await Task.WhenAll(fiscalYear, yearTask).ConfigureAwait(false);

            // Both tasks have finished after WhenAll, so reading Result here does not block.
            FiscalYears = fiscalYear.Result;
            Years = yearTask.Result;

            // Keeps only the tenant offices whose OfficeId appears in the employee's
            // AssignedOffice list. The comparison with true turns a null from either chain into
            // false.
            UserOffices = AuthResponse?.TenantOfficesProfile?.UserOfficeDetails.Where(x => AuthResponse?.EmployeeInfo?.AssignedOffice.Contains(x.OfficeId) == true).ToList();
            UserOffice = AuthResponse?.EmployeeInfo?.LastLoginOffice ?? new();
            // The year, fiscal year and office come from ScomsConfig and overwrite whatever the
            // last login office held.
            UserOffice.AyearId = (int)ScomsConfig.UserYear;
            UserOffice.FAyearId = (int)ScomsConfig.FiscalYearId;
            UserOffice.SOfficeId = (int)ScomsConfig.OfficeId;
        }
        catch (HttpRequestException ex)
        {
            // Responses with 400 or 500 end silently here. Any other HTTP status, or a request
            // with no status, shows its message.
            if (ex.StatusCode != HttpStatusCode.BadRequest && ex.StatusCode != HttpStatusCode.InternalServerError)
                ToastService.ShowError(ex.Message);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message!);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    #endregion

    #region Method

    private async Task UpdateScomsUserOffice()
    {
        try
        {
            // On failure this shows the server's message and returns before anything is written to
            // local storage.
            var response = await EmployeeInfoClient.UpdateUserLoginOfficeAsync(UserOffice).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            AuthResponse.ScomsUserOffice = UserOffice;
            // Finds the tenant office that matches the chosen SOfficeId. If none matches,
            // "officeDetails" is stored as null.
            var office = AuthResponse?.TenantOfficesProfile?.UserOfficeDetails.FirstOrDefault(x => x.OfficeId == UserOffice.SOfficeId)!;

            // Stores the full auth response with the new ScomsUserOffice, then each selected id
            // under its own key.
            await LocalStorageService.SetItemAsync("orgnInfo", AuthResponse).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync("officeId", UserOffice.SOfficeId).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync("userYear", UserOffice.AyearId).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync("fiscalYearId", UserOffice.FAyearId).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync("officeDetails", office).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    private async Task ChangeOfficeIdAsync(int officeId)
    {
        // UserOffice always takes the pick. The new value is compared with the stored value, so
        // picking the stored office again keeps the filter keys below.
        var localOfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
        UserOffice.SOfficeId = (short)officeId;

        if (localOfficeId == officeId) return;

        await LocalStorageService.RemoveItemAsync("levelId").ConfigureAwait(false);
        await LocalStorageService.RemoveItemAsync("classId").ConfigureAwait(false);
        await LocalStorageService.RemoveItemAsync("sectionId").ConfigureAwait(false);
        await LocalStorageService.RemoveItemAsync("examTypeId").ConfigureAwait(false);
        await LocalStorageService.RemoveItemAsync("groupTypeId").ConfigureAwait(false);
    }

    private async Task ChangeUserWorkingYearAsync(int yearId)
    {
        var localUserYear = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
        // The id is always written. The stored "userYear" is read only for the comparison on the
        // next line.
        UserOffice.AyearId = (short)yearId;
        if (localUserYear == yearId) return;
    }

    private async Task ChangeFiscalYearAsync(int fiscalYearId)
    {
        var localFiscalYear = await LocalStorageService.GetItemAsync<short>("fiscalYearId").ConfigureAwait(false);
        // The fiscal year is written the same way, whatever value is stored under "fiscalYearId".
        UserOffice.FAyearId = (short)fiscalYearId;

        if (localFiscalYear == fiscalYearId) return;
    }

    private async Task OnConfigSelectionSaveAsync()
    {
        try
        {
            DisableSubmitBtn = true;
            SubmitBtnText = "Saving...";

            var roles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

            // Session storage is cleared only when the chosen office differs from the last login
            // office and the user lacks the "Orgn Admin" role.
            if (AuthResponse?.EmployeeInfo?.LastLoginOffice?.SOfficeId != UserOffice.SOfficeId && !roles.Contains("Orgn Admin"))
            {
                await SessionStorageService.ClearAsync().ConfigureAwait(false);
            }

            // UpdateScomsUserOffice catches its own errors and shows them as toasts, so the
            // cleanup and reload below still run when the update fails.
            await UpdateScomsUserOffice().ConfigureAwait(false);

            // Clears the cached student, parent and employee ids so that no page keeps them after
            // the change.
            await LocalStorageService.RemoveItemAsync("studentId").ConfigureAwait(false);
            await LocalStorageService.RemoveItemAsync("parentId").ConfigureAwait(false);
            await LocalStorageService.RemoveItemAsync("employeeId").ConfigureAwait(false);

            // Passing true forces a full browser reload of the current URI, so state is rebuilt
            // from the values just stored.
            NavigationManager.NavigateTo(NavigationManager.Uri, true);

        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message!);
        }
        finally
        {
            // Runs on every path, so the button is enabled again and reads "Save" even after an
            // error.
            DisableSubmitBtn = false;
            SubmitBtnText = "Save";
        }
    }


    #endregion
}
