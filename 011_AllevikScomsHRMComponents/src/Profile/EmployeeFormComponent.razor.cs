/*
 * Drives a three-step dialog form that creates or edits one staff record: personal details,
 * contact details, then job details. Initialization reads office, year and sign-in data from
 * browser local storage, loads lookup lists, and then either fetches the existing record or fills
 * defaults for a new one. NextAsync checks the current step before moving on, and on the last step
 * it re-checks every step, trims the text fields and hands the record to
 * SubmitEmployeeDetailsAsync. The three validators share the ErrorMessage list: each one clears
 * it, refills it and returns that same list. Address, bank and status handlers keep dependent
 * fields consistent.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Validation;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.AutoComplete;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.HRM.Components.Profile;
public partial class EmployeeFormComponent : ComponentBase
{
    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    [Inject]
    public IAddressClient AddressClient { get; set; }

    [Inject]
    public IGroupClient GroupClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Inject]
    public CYRODEX.Client.Interface.Accounting.IBankClient BankClient { get; set; }

    [Inject]
    public IOfficeClient OfficeClient { get; set; }

    /// <summary>
    /// When greater than zero, the form loads and edits that record; zero or less starts a new
    /// record.
    /// </summary>
    [Parameter]
    public int Id { get; set; }

    [Parameter]
    public string DialogTitle { get; set; }

    /// <summary>
    /// Raised with true after a successful save, or with whatever HandleDialogSubmitAsync is given.
    /// </summary>
    [Parameter]
    public EventCallback<bool> DialogClose { get; set; }

    /// <summary>
    /// Stamped onto the record just before it is submitted.
    /// </summary>
    [Parameter]
    public string TenantId { get; set; }

    /// <summary>
    /// Seeds MobileNo only for a new record; an edited record keeps its stored number.
    /// </summary>
    [Parameter]
    public string PhoneNo { get; set; }

    /// <summary>
    /// This is the record the form is bound to. On the edit path, RefreshEmployeeInfoAsync replaces
    /// the whole instance.
    /// </summary>
    public StaffMainDto EmployeeInfo { get; set; } = new StaffMainDto();

    public List<DtoForStaffDesignation> Designations { get; set; }

    public List<DtoForStaffDepartment> Departments { get; set; }

    public List<DtoForGetAllDistricts> DistrictsForCitizenship { get; set; }

    public List<DtoForScomsStaffGroup> GroupTypes { get; set; }

    public List<BankInfoDto> BankInfoes { get; set; }

    /// <summary>
    /// One list is shared by all three validators. Each validator clears it, so it only holds the
    /// result of the last check that ran.
    /// </summary>
    public List<string> ErrorMessage { get; set; } = new List<string>();

    public bool ShowSpinner { get; set; }

    /// <summary>
    /// These component references let the validators move focus to the field that failed.
    /// </summary>
    public ScomsTextBox CodeTxtBox { get; set; }

    public ScomsTextBox FirstNameTxtBox { get; set; }

    public ScomsTextBox LastNameTxtBox { get; set; }

    public ScomsTextBox FatherFirstNameTxtBox { get; set; }

    public ScomsTextBox FatherLastNameTxtBox { get; set; }

    public ScomsTextBox EmailTxtBox { get; set; }

    public ScomsTextBox CitizenShipTxtBox { get; set; }

    public ScomsTextBox BankAccountTxtBox { get; set; }

    public ScomsMaskTextBox Phn1TxtBox { get; set; }

    public ScomsMaskTextBox Phn2TxtBox { get; set; }

    /// <summary>
    /// Read from the "officeId" storage key. It scopes the bank and employee lookups and becomes
    /// the default office of a new record.
    /// </summary>
    public short OfficeId { get; set; }

    /// <summary>
    /// Read from the "userYear" storage key and stamped onto the record at submit.
    /// </summary>
    public short YearId { get; set; }

    public List<DtoForOfficeDetail> Offices { get; set; }

    public List<DtoForEmployeeDashboard> Employees { get; set; }

    /// <summary>
    /// Suggestions for the address autocomplete. The list is replaced on each search of three or
    /// more characters and emptied for shorter input.
    /// </summary>
    public List<DtoFoGetAddress> Addresses { get; set; }

    public DtoFoGetAddress SelectedAddress { get; set; }

    /// <summary>
    /// Holds the raw text last typed into the address search.
    /// </summary>
    public string AddressValue { get; set; }

    public ScomsDropdownList<string, string> BloodGroupDropdown { get; set; }

    public IEnumerable<DtoForStudentCast> Castes { get; set; }

    public bool EmployeeInfoPage { get; set; } = false;

    /// <summary>
    /// Set to false when the user first advances to that step. Nothing in this class sets it back
    /// to true.
    /// </summary>
    public bool EmployeeContactInfoPage { get; set; } = true;

    public bool EmployeeJobDetailsInfoPage { get; set; } = true;

    public bool PrevButtonDisabled { get; set; } = true;

    public bool NextButtonDisabled { get; set; } = false;

    /// <summary>
    /// Also acts as a mode flag, because NextAsync compares it with "Save" to choose between
    /// advancing and submitting. Once it is set, NextAsync submits no matter which tab is active.
    /// </summary>
    public string NextButtonText { get; set; } = "Next";

    /// <summary>
    /// ActiveTabId holds one of these three ids. Prev and NextAsync step through them in the order
    /// personal, contact, job details.
    /// </summary>
    public const string EmployeeInfoTabId = "EmployeeInfo";
    public const string EmployeeContactInfoTabId = "EmployeeContactInfo";
    public const string EmployeeJobDetailsInfoTabId = "EmployeeJobDetailsInfo";
    public string ActiveTabId = "EmployeeInfo";

    /// <summary>
    /// Read from the "orgnInfo" storage key. Its staff id fills CreatedBy and LastUpdatedBy at
    /// submit.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);
            // The master-data lists are awaited one after another.
            GroupTypes = await MasterDataService.GetStaffGroupsAsync().ConfigureAwait(false);
            Departments = await MasterDataService.GetDepartmentsAsync().ConfigureAwait(false);
            Designations = await MasterDataService.GetDesignationsAsync().ConfigureAwait(false);
            DistrictsForCitizenship = await MasterDataService.GetDistrictsAsync().ConfigureAwait(false);
            Castes = await MasterDataService.GetCastesAsync().ConfigureAwait(false);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

            // These three calls run in parallel after OfficeId has been read, because the bank and
            // employee calls depend on it.
            var banksTask = Task.Run(async () => await BankClient.GetBankInfoesAsync(OfficeId).ConfigureAwait(false));
            var officesTask = Task.Run(async () => await OfficeClient.GetOfficesAsync(string.Empty).ConfigureAwait(false));
            var employeesTask =
                Task.Run(async () => await EmployeeInfoClient.EmployeeInfoesAsync(OfficeId, 0).ConfigureAwait(false));

            // If any of the tasks faults, WhenAll rethrows its exception into the catches below.
            // Reading Result afterwards does not block, because every task has already finished.
            await Task.WhenAll(banksTask, officesTask, employeesTask).ConfigureAwait(false);

            BankInfoes = banksTask.Result;
            Offices = officesTask.Result;
            Employees = employeesTask.Result;

            if (Id > 0)
            {
                await RefreshEmployeeInfoAsync().ConfigureAwait(false);
                // Reloads suggestions using the stored place name so the autocomplete can show it.
                // SelectedAddress stays null when no suggestion has a matching VdcId.
                if (!string.IsNullOrWhiteSpace(EmployeeInfo.VdcName))
                {
                    Addresses = await AddressClient.GetAddressAsync(EmployeeInfo.VdcName).ConfigureAwait(false);
                    SelectedAddress = Addresses.FirstOrDefault(x => x.VdcId == EmployeeInfo.VdcId);
                }
            }
            else
            {
                // Defaults for a new record: the join and permanent dates are set to today's date
                // as a Nepali calendar string, the status to Continue, the ward to "0" and the
                // employment type to Permanent.
                EmployeeInfo.JoinDate = DateTime.Now.ToNepaliDate().ToString();
                EmployeeInfo.PermanentDate = DateTime.Now.ToNepaliDate().ToString();
                EmployeeInfo.OfficeId = OfficeId;
                EmployeeInfo.StatusId = (int)JobStatus.Continue;
                EmployeeInfo.WardNo = "0";
                EmployeeInfo.MobileNo = PhoneNo;
                EmployeeInfo.EmploymentType = EmploymentType.Permanent;
            }
        }
        catch (HttpRequestException ex)
        {
            // Network failures go to the shared helper, and any other exception shows its message
            // as a toast.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on every outcome, so the spinner never stays on after a failure.
            ShowSpinner = false;
        }
    }

    async Task RefreshEmployeeInfoAsync()
    {
        EmployeeInfo = await EmployeeInfoClient.EmployeeInfoAsync(Id).ConfigureAwait(false);
    }

    /// <summary>
    /// These date callbacks store the string they receive unchanged, without parsing it.
    /// </summary>
    void DobSelected(string dob)
    {
        EmployeeInfo.Dob = dob;
    }

    void JoinDateSelected(string joinDate)
    {
        EmployeeInfo.JoinDate = joinDate;
    }

    void PermanentDateSelected(string permanentDate)
    {
        EmployeeInfo.PermanentDate = permanentDate;
    }

    /// <summary>
    /// Passes the given status straight to the parent through DialogClose.
    /// </summary>
    async Task HandleDialogSubmitAsync(bool status)
    {
        await DialogClose.InvokeAsync(status).ConfigureAwait(false);
    }

    /// <summary>
    /// Moves back one step. Only the default branch disables Prev, so going from contact back to
    /// personal leaves Prev enabled until it is pressed again on the first tab.
    /// </summary>
    void Prev()
    {
        switch (ActiveTabId)
        {
            case EmployeeJobDetailsInfoTabId:
                ActiveTabId = EmployeeContactInfoTabId;
                break;
            case EmployeeContactInfoTabId:
                ActiveTabId = EmployeeInfoTabId;
                break;
            default:
                ActiveTabId = EmployeeInfoTabId;
                PrevButtonDisabled = true;
                NextButtonDisabled = false;
                break;
        }
    }

    private async Task NextAsync()
    {

        // The submit path re-runs all three validators in step order and stops at the first one
        // that fails, showing only its first message.
        if (NextButtonText == "Save")
        {
            ErrorMessage = await EmployeePersonalDetailsValidationAsync().ConfigureAwait(false); 

            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }

            ErrorMessage = await EmployeeContactDetailsValidationAsync().ConfigureAwait(false);
            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }

            ErrorMessage = EmployeeJobDetailsValidation();
            if (ErrorMessage.Any())
            {
                ToastService.ShowError(ErrorMessage.FirstOrDefault());
                return;
            }

            // Trims the free-text fields before saving. A null field stays null, because of the
            // null-conditional call.
            EmployeeInfo.FirstName = EmployeeInfo?.FirstName?.Trim();
            EmployeeInfo.LastName= EmployeeInfo?.LastName?.Trim();
            EmployeeInfo.FFirstName = EmployeeInfo?.FFirstName?.Trim();
            EmployeeInfo.FLastName = EmployeeInfo?.FLastName?.Trim();
            EmployeeInfo.CitizenshipNo = EmployeeInfo?.CitizenshipNo?.Trim();
            EmployeeInfo.Tole = EmployeeInfo?.Tole?.Trim();
            EmployeeInfo.Phone1 = EmployeeInfo?.Phone1?.Trim();
            EmployeeInfo.MobileNo = EmployeeInfo?.MobileNo?.Trim();
            EmployeeInfo.PanNo = EmployeeInfo?.PanNo?.Trim();
            EmployeeInfo.Email = EmployeeInfo?.Email?.Trim();
            EmployeeInfo.BankAc = EmployeeInfo?.BankAc?.Trim();
            await SubmitEmployeeDetailsAsync().ConfigureAwait(false);

            return;
        }

        switch (ActiveTabId)
        {
            // Advancing is allowed only when the personal-details check returns no messages.
            case EmployeeInfoTabId:
                ErrorMessage = await EmployeePersonalDetailsValidationAsync().ConfigureAwait(false);

                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }

                // The step's flag is cleared, and after a 10 ms delay the tab switches.
                EmployeeContactInfoPage = false;
                await Task.Delay(10).ConfigureAwait(false);
                ActiveTabId = EmployeeContactInfoTabId;
            break;
            case EmployeeContactInfoTabId:
                ErrorMessage = await EmployeeContactDetailsValidationAsync().ConfigureAwait(false);

                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }

                EmployeeJobDetailsInfoPage = false;
                await Task.Delay(10).ConfigureAwait(false);
                ActiveTabId = EmployeeJobDetailsInfoTabId;
                // Reaching the last step turns Next into the submit button.
                NextButtonText = "Save";
                break;
        }

        // Reached after either successful step, and also when no case matches. In both cases Prev
        // is enabled.
        PrevButtonDisabled = false;
    }

    /// <summary>
    /// The checks form one else-if chain, so at most one message is returned and the order decides
    /// which field gets reported and focused. For example, with both the first and last name empty,
    /// only "First Name is required" comes back, and the first-name box gets focus. Some branches
    /// add a message without moving focus.
    /// </summary>
    private async Task<List<string>> EmployeePersonalDetailsValidationAsync()
    {
        ErrorMessage.Clear();
        if (string.IsNullOrWhiteSpace(EmployeeInfo.FirstName))
        {
            await FirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("First Name is required");
        }
        else if(string.IsNullOrWhiteSpace(EmployeeInfo.LastName))
        {
            await LastNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Last Name is required");
        }
        else if (!string.IsNullOrWhiteSpace(EmployeeInfo.FirstName) && !EmployeeInfo.FirstName.IsAlphabets())
        {
            await FirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("First Name should not contain numeric characters");
        }
        else if (!string.IsNullOrWhiteSpace(EmployeeInfo.LastName) && !EmployeeInfo.LastName.IsAlphabets())
        {

            await LastNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Last Name should not contain numeric characters");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo.FFirstName))
        {
            await FatherFirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father FirstName is required");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo.FLastName))
        {

            await FatherLastNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father LastName is required");
        }
        else if(EmployeeInfo?.MaritalStatus <= 0)
        {
            ErrorMessage.Add("Marital Status is required");
        }
        else if (EmployeeInfo?.Gender <= 0)
        {
            ErrorMessage.Add("Gender is required");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo.BloodGroup))
        {
            await BloodGroupDropdown.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Blood Group is required");
        }
        else if (!string.IsNullOrWhiteSpace(EmployeeInfo.FFirstName) && !EmployeeInfo.FFirstName.IsAlphabets())
        {
            await FatherFirstNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's First Name should not contain numeric characters");
        }
        else if (!string.IsNullOrWhiteSpace(EmployeeInfo.FLastName) && !EmployeeInfo.FLastName.IsAlphabets())
        {

            await FatherLastNameTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Father's Last Name should not contain numeric characters");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo.Dob))
        {
            ErrorMessage.Add("Date of Birth is required");
        }
        else if (EmployeeInfo?.Gender == GenderTypes.None)
        {
            ErrorMessage.Add("Gender is required");
        }
        else if(string.IsNullOrWhiteSpace(EmployeeInfo.CitizenshipNo))
        {
            ErrorMessage.Add("Citizenship no. is required");
        }
        else if(EmployeeInfo.CDistrictId <= 0)
        {
            ErrorMessage.Add("Citizenship issued district is required");
        }

        return ErrorMessage;
    }

    /// <summary>
    /// Also a single else-if chain. The address passes only when the zone, district and place ids
    /// are all positive, and the mobile format is checked only after the number is present.
    /// </summary>
    private async Task<List<string>> EmployeeContactDetailsValidationAsync()
    {
        ErrorMessage.Clear();
        if (EmployeeInfo?.ZoneId is <= 0 || EmployeeInfo?.DistrictId is <= 0 || EmployeeInfo?.VdcId is <= 0)
        {
            ErrorMessage.Add("Address is required");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo?.WardNo))
        {
            ErrorMessage.Add("Ward no. is required");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo?.MobileNo))
        {
            ErrorMessage.Add("Mobile no. is required");
        }
        else if (!EmployeeInfo.MobileNo.IsValidMobileNumber())
        {
            // An invalid mobile number moves focus to the second masked phone box.
            await Phn2TxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Mobile no. is not valid");
        }
        else if (string.IsNullOrWhiteSpace(EmployeeInfo?.Email))
        {

            await EmailTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Email is required");
        }
        else if (!EmployeeInfo.Email.IsEmailAddress())
        {
            await EmailTxtBox.FocusAsync().ConfigureAwait(false);
            ErrorMessage.Add("Email is not valid");
        }

        return ErrorMessage;
    }

    /// <summary>
    /// Unlike the other validators, this one gathers every failing rule after the join-date check,
    /// although NextAsync shows only the first. For example, with DepartmentId 0 and GroupId 0 it
    /// returns two messages, and the toast reads "Department is required".
    /// </summary>
    private List<string> EmployeeJobDetailsValidation()
    {
        ErrorMessage.Clear();
        if (string.IsNullOrWhiteSpace(EmployeeInfo.JoinDate))
        {
            ErrorMessage.Add("Join Date is required");
            return ErrorMessage;
        }

        if (EmployeeInfo.DepartmentId <= 0)
        {
            ErrorMessage.Add("Department is required");
        }

        if (EmployeeInfo.PositionId <= 0)
        {
            ErrorMessage.Add("Designation is required");
        }

        // The bank id and the account number must be either both set or both empty.
        if (EmployeeInfo.BankId > 0 && string.IsNullOrWhiteSpace(EmployeeInfo.BankAc))
        {
            ErrorMessage.Add("Bank Account is required");
        }

        if (EmployeeInfo.BankId <= 0 && !string.IsNullOrWhiteSpace(EmployeeInfo.BankAc))
        {
            ErrorMessage.Add("Bank Name is required");
        }

        if (EmployeeInfo.OfficeId <= 0)
        {
            ErrorMessage.Add("Office is required");
        }

        if (EmployeeInfo.SelOffice <= 0)
        {
            ErrorMessage.Add("Salary office is required");
        }

        if (EmployeeInfo.GroupId <= 0)
        {
            ErrorMessage.Add("Group is required");
        }

        // Any status other than Continue needs a retire date.
        if (EmployeeInfo.StatusId != (int)JobStatus.Continue && string.IsNullOrWhiteSpace(EmployeeInfo.RetireDate))
        {
            ErrorMessage.Add("Retire date is required");
        }

        return ErrorMessage;
    }

    private async Task SubmitEmployeeDetailsAsync()
    {
        try
        {
            // Next stays disabled while the save runs, and the finally block re-enables it in
            // every outcome.
            NextButtonDisabled = true;
            EmployeeInfo.YearId = YearId;
            EmployeeInfo.TenantId = TenantId;
            // Only the first and last names are converted to title case. The father's names are
            // saved as trimmed.
            EmployeeInfo.FirstName = CaseHelper.ToTitleCase(EmployeeInfo.FirstName);
            EmployeeInfo.LastName = CaseHelper.ToTitleCase(EmployeeInfo.LastName);
            // If AuthResponse or its staff id is null, the cast throws InvalidOperationException,
            // and the generic catch shows its message as a toast.
            EmployeeInfo.CreatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            EmployeeInfo.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;
            var response = await EmployeeInfoClient.SubmitEmployeeInfoAsync(EmployeeInfo).ConfigureAwait(false);

            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Staff Saved Successfully");
                // The close is routed through the component's InvokeAsync so the parent callback
                // runs on the renderer's context. This is needed because the awaits above use
                // ConfigureAwait(false).
                await InvokeAsync(() => DialogClose.InvokeAsync(true)).ConfigureAwait(false);
                return;
            }
            NextButtonDisabled = false;
            // On a failed save, the dialog stays open and the server's message is shown.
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
            NextButtonDisabled = false;
        }
    }

    /// <summary>
    /// Copies the location ids from the chosen suggestion. A null choice sets all three ids to 0,
    /// which makes the contact check report "Address is required".
    /// </summary>
    private void OnAddressChanged(DtoFoGetAddress address)
    {
        SelectedAddress = address;
        EmployeeInfo.ZoneId = (int?)address?.ZoneId ?? 0;
        EmployeeInfo.DistrictId = (int?)address?.DistrictId ?? 0;
        EmployeeInfo.VdcId = (int?)address?.VdcId ?? 0;
    }

    /// <summary>
    /// Any typing clears the stored ids, so the text and the ids cannot disagree until a suggestion
    /// is picked.
    /// </summary>
    private async Task OnAddressInputAsync(string searchValue)
    {
        AddressValue = searchValue;
        EmployeeInfo.ZoneId = 0;
        EmployeeInfo.DistrictId = 0;
        EmployeeInfo.VdcId = 0;
        // Short input makes no request. For example, "Ka" only empties the suggestions, while
        // "Kat" queries the address service.
        if (searchValue.Length < 3)
        {
            Addresses?.Clear();
            return;
        }
        try
        {
            Addresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Clearing the bank also clears the account number, which keeps the bank pairing rule in the
    /// job check satisfied.
    /// </summary>
    private void OnBankChanged(int bankId)
    {
        EmployeeInfo.BankId = bankId;
        if (bankId <= 0)
        {
            EmployeeInfo.BankAc = string.Empty;
        }
    }

    void RetireDateSelected(string date)
    {
        EmployeeInfo.RetireDate = date;
    }

    /// <summary>
    /// Returning to Continue clears the retire date. Any other status defaults it to today's Nepali
    /// date string, so the retire-date rule passes unless the user empties the date.
    /// </summary>
    private void OnStatusChanged(int statusId)
    {
        EmployeeInfo.StatusId = statusId;
        EmployeeInfo.RetireDate = statusId == (int)JobStatus.Continue ? string.Empty : NepaliDate.Now.ToString();
    }
}
