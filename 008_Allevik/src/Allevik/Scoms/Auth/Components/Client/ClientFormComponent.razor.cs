/*
 * A Blazor form component for creating a client or, when an Id is given, editing one. On start it
 * reads the stored auth response, the state and district master lists and, in edit mode, the
 * client record with its JSON color settings and a parent modify date shown as a Nepali date. The
 * form has two tabs. NextAsync validates the client-info tab and opens the settings tab, after
 * which the same button saves through OnSubmitAsync. Saving registers or updates the client, may
 * create or update the IRD credential in profile mode, and reports the outcome to the parent
 * through OnSubmit.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Tenants;
using NepDate.Extensions;
using CYRODEX.Shared.Dtos.Organization;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Validation;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using static System.Net.Mime.MediaTypeNames;
using CYRODEX.UI.Components.Interface;
using System.Linq;
using NepDate;
using Allevik.Scoms.Shared.Dtos;
using System.Text.Json;
using CYRODEX.Shared.Dtos.Response;

namespace Allevik.Scoms.Auth.Components.Client;

public partial class ClientFormComponent : ComponentBase
{
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public Allevik.Scoms.Shared.Interface.Pos.IBalanceConfirmationClient BalanceConfirmationClient { get; set; }
    [Inject] public ITenantIrdCredentialClient TenantIrdCredentialClient { get; set; }
    [Inject] public Allevik.Scoms.Shared.Interface.IMasterDataService MasterDataService { get; set; }
    [Inject] public IClientService ClientService { get; set; }
    [Inject] public IToastService ToastService { get; set; }

    /// <summary>
    /// Guid.Empty selects create mode. Any other value selects update mode and also serves as the
    /// tenant id for IRD credentials and API key generation.
    /// </summary>
    [Parameter] public Guid Id { get; set; } = Guid.Empty;
    /// <summary>
    /// Raised with false when the form is cancelled and with true only after a successful save.
    /// </summary>
    [Parameter] public EventCallback<bool> OnSubmit { get; set; }
    /// <summary>
    /// When true, IRD credentials are loaded at start and may be saved together with the client.
    /// </summary>
    [Parameter] public bool OrganizationUpdateProfile { get; set; } = false;

    public List<DtoForGetAllStates> States { get; set; }
    public List<DtoForGetAllDistricts> Districts { get; set; }
    /// <summary>
    /// Holds the districts of the selected state for the district picker. It stays null until a
    /// state is known.
    /// </summary>
    public List<DtoForGetAllDistricts> FilteredDistricts { get; set; }
    public bool ShowSpinner { get; set; }
    public string PrimaryBtnText { get; set; }
    public bool DisablePrimaryBtn { get; set; } = false;
    public string Title { get; set; }
    public string NextButtonText { get; set; } = "Next";
    public bool NextButtonDisabled { get; set; } = false;
    const string ClientInfoTabId = "ClientInfoTabId";
    const string AppSettingTabId = "AppSettingTabId";
    /// <summary>
    /// The form always opens on the client-info tab. The settings tab stays disabled until that tab
    /// passes validation.
    /// </summary>
    string ActiveTabId = ClientInfoTabId;
    public bool DisabledClientInfoPage { get; set; } = false;
    public bool DisabledAppSettingPage { get; set; } = true;
    public bool PreviousButtonDisabled { get; set; } = true;
    public DtoForScomsClientRegister ClientInfo { get; set; } = new DtoForScomsClientRegister();
    /// <summary>
    /// ValidateClientInfo clears and refills this list on every call, so it never holds more than
    /// one message.
    /// </summary>
    public List<string> ErrorMessage { get; set; } = [];
    public ColorConfigDto ColorConfig { get; set; } = new ColorConfigDto();
    public bool ShowKeySpinner { get; set; }
    /// <summary>
    /// Holds the date as a Nepali date string for the picker. It is converted back to an English
    /// date only at submit.
    /// </summary>
    public string ParentModifyDate { get; set; }
    public bool ShowPaymentProcessPanel { get; set; } = false;
    /// <summary>
    /// Keeps the credentials exactly as fetched. The first entry is the baseline that submit
    /// compares against to detect edits.
    /// </summary>
    public List<DtoForTenantIrdCredential> IrdCredentials { get; set; } = null;
    /// <summary>
    /// The editable credential bound to the form. An Id of Guid.Empty makes submit create a new
    /// credential instead of updating one.
    /// </summary>
    public DtoForTenantIrdCredential IrdCredential { get; set; } = null;
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The UserId in this auth response is parsed later to stamp who created or updated the
            // IRD credential.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            PrimaryBtnText = Id == Guid.Empty ? "Create" : "Update";
            Title = Id == Guid.Empty ? "Create Client" : "Update Client";
            States = await MasterDataService.GetStatesAsync().ConfigureAwait(false);
            Districts = await MasterDataService.GetDistrictsAsync().ConfigureAwait(false);
            if (Id != Guid.Empty)
            {
                ClientInfo = await ClientService.ClientInfoAsync(Id).ConfigureAwait(false);
                // Color settings are stored on the client as a JSON string. A missing value yields
                // a default ColorConfigDto so the bound inputs always have an object.
                ColorConfig = ClientInfo.ColorConfigs != null ? JsonSerializer.Deserialize<ColorConfigDto>(ClientInfo.ColorConfigs) : new ColorConfigDto();
                if (ClientInfo.StateId > 0)
                {
                    // Only the saved state's districts are offered, so the district dropdown
                    // matches the loaded StateId.
                    FilteredDistricts = Districts.Where(x => x.StateId == ClientInfo.StateId).ToList();
                }
                ParentModifyDate = ClientInfo.ParentModifyDate.ToNepaliDate().ToString();
            }
            if (OrganizationUpdateProfile)
            {
                // The component Id is passed here as the tenant id.
                IrdCredentials = await TenantIrdCredentialClient.GetIrdCredentialAsync(Id).ConfigureAwait(false);
                if (IrdCredentials != null && IrdCredentials.Count > 0)
                {
                    var firstItem = IrdCredentials.FirstOrDefault();
                    // Only the first credential is used. Copying its fields into a new object
                    // keeps IrdCredentials unchanged, so submit can tell whether the user edited
                    // the username or credential.
                    IrdCredential = new DtoForTenantIrdCredential
                    {
                        Id = firstItem?.Id ?? Guid.Empty,
                        Credential = firstItem?.Credential,
                        UserName = firstItem?.UserName,
                        CreatedBy = Guid.Parse(AuthResponse?.UserId),
                        CreatedOn = DateTime.UtcNow,
                        TenantId = Id,
                    };
                }
                else
                {
                    // Gives the inputs an empty object to bind to. Its Guid.Empty Id routes a
                    // later save to the create call.
                    IrdCredential = new DtoForTenantIrdCredential();
                }
            }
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
            // Runs on success and on both caught exception paths, so the loading spinner is always
            // cleared.
            ShowSpinner = false;
        }
    }


    private async Task OnSubmitAsync(bool status)
    {
        // A false status means cancel: the parent is told and nothing is validated or saved.
        if (!status)
        {
            await OnSubmit.InvokeAsync(false).ConfigureAwait(false);
            return;
        }
        try
        {
            // Validation runs again here because the primary button can call this method without
            // going through NextAsync.
            var errors = ValidateClientInfo();
            if (errors.Any())
            {
                ToastService.ShowError(errors.FirstOrDefault());
                return;
            }
            DisablePrimaryBtn = true;
            PrimaryBtnText = Id == Guid.Empty ? "Creating..." : "Updating...";
            NextButtonDisabled = true;
            NextButtonText = "Saving...";
            // Converts the edited colors back to JSON, and the picker's Nepali date back to an
            // English date, before the DTO is sent.
            ClientInfo.ColorConfigs = JsonSerializer.Serialize(ColorConfig);
            ClientInfo.ParentModifyDate = NepaliDate.Parse(ParentModifyDate).EnglishDate;
            // The Id alone decides between register and update. Both calls report their result
            // through IsCreateSuccessful.
            var response = Id == Guid.Empty ? await ClientService.ClientRegisterAsync(ClientInfo).ConfigureAwait(false) : await ClientService.UpdateClientInfoAsync(ClientInfo).ConfigureAwait(false);
            if (!response.IsCreateSuccessful)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            var irdCredential = IrdCredentials?.FirstOrDefault();
            // The credential is saved only in profile mode, only when both fields are non-blank,
            // and only when there is no stored credential or one of them differs. For example,
            // stored username "a" edited to "b" is saved; unchanged values skip the call.
            if (OrganizationUpdateProfile && !string.IsNullOrWhiteSpace(IrdCredential?.Credential) && !string.IsNullOrWhiteSpace(IrdCredential?.UserName) && (irdCredential == null || irdCredential?.Credential.Equals(IrdCredential?.Credential) == false || irdCredential?.UserName.Equals(IrdCredential?.UserName) == false))
            {
                // Only a new credential gets creation stamps. An existing one keeps the values set
                // when it was loaded.
                if (IrdCredential.Id == Guid.Empty)
                {
                    IrdCredential.CreatedBy = Guid.Parse(AuthResponse?.UserId);
                    IrdCredential.CreatedOn = DateTime.UtcNow;
                };
               
                IrdCredential.UpdatedBy = Guid.Parse(AuthResponse?.UserId);
                IrdCredential.UpdatedOn = DateTime.UtcNow;
                IrdCredential.TenantId = Id;
                var irdResult = IrdCredential.Id == Guid.Empty ? await TenantIrdCredentialClient.CreateIrdCredentialAsync(IrdCredential).ConfigureAwait(false) : await TenantIrdCredentialClient.UpdateIrdCredentialAsync(IrdCredential).ConfigureAwait(false);
                if (!irdResult.IsSuccess)
                {
                    ToastService.ShowError(irdResult.Message);
                    // The client has already been saved at this point. Returning here skips the
                    // success toast and the OnSubmit(true) notification.
                    return;
                }
            }
            ToastService.ShowSuccess(Id == Guid.Empty ? "Client created successfully" : "Client updated successfully");
            // Dispatches the parent callback through the component's InvokeAsync, because the
            // preceding awaits use ConfigureAwait(false).
            await InvokeAsync(() => OnSubmit.InvokeAsync(true)).ConfigureAwait(false);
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
            DisablePrimaryBtn = false;
            PrimaryBtnText = Id == Guid.Empty ? "Create" : "Update";
            NextButtonDisabled = false;
            // The button texts are reset whatever the outcome, and the Next button is left reading
            // "Save" so it keeps submitting.
            NextButtonText = "Save";
        }
    }
    /// <summary>
    /// Changing the state refilters districts and clears DistrictId, so a district must be picked
    /// again for the new state.
    /// </summary>
    private void OnStateChanged(int stateId)
    {
        ClientInfo.StateId = stateId;
        ClientInfo.DistrictId = 0;
        FilteredDistricts = Districts.Where(x => x.StateId == stateId).ToList();
    }

    /// <summary>
    /// Returns to the client-info tab but leaves NextButtonText unchanged. If it already reads
    /// "Save", the next click submits instead of switching tabs.
    /// </summary>
    private void Prev()
    {
        ActiveTabId = ClientInfoTabId;
        PreviousButtonDisabled = true;
    }

    private async Task NextAsync()
    {
        // The button text doubles as the step marker: "Save" means the settings tab has been
        // reached, so the click submits instead of advancing.
        if (NextButtonText == "Save")
        {
            var errors = ValidateClientInfo();
            if (errors.Any())
            {
                ToastService.ShowError(errors.FirstOrDefault());
                return;
            }
            await OnSubmitAsync(true).ConfigureAwait(false);
            return;
        }

        switch (ActiveTabId)
        {
            case ClientInfoTabId:
                var errorMessages =  ValidateClientInfo();
                    if (errorMessages.Any())
                    {
                    ToastService.ShowError(errorMessages.FirstOrDefault());
                    return;

                }
                // The settings tab is enabled first and, after a 10 ms pause, made active.
                DisabledAppSettingPage = false;
                await Task.Delay(10).ConfigureAwait(false);
                ActiveTabId = AppSettingTabId;
                PreviousButtonDisabled = false;
                NextButtonText = "Save";
                break;
            // Tab ids other than the client-info tab leave the click with no effect.
            default:
                break;
        }
    }

    /// <summary>
    /// Rules are checked in a fixed order and stop at the first failure. For example, a form
    /// missing both state and email reports only "State is required". A password is required only
    /// in create mode.
    /// </summary>
    private List<string> ValidateClientInfo()
    {
        ErrorMessage.Clear();
        if (ClientInfo.OrgnType <= 0)
        {
            ErrorMessage.Add("Organization type is required");
            return ErrorMessage;
        }
        else if (string.IsNullOrWhiteSpace(ClientInfo?.OrgnName))
        {
            ErrorMessage.Add("Organization name is required");
            return ErrorMessage;
        }
        else if (ClientInfo?.StateId <= 0)
        {
            ErrorMessage.Add("State is required");
            return ErrorMessage;
        }
        else if (ClientInfo?.DistrictId <= 0)
        {
            ErrorMessage.Add("District is required");
            return ErrorMessage;
        }
        else if (string.IsNullOrWhiteSpace(ClientInfo?.CityName))
        {
            ErrorMessage.Add("City is required");
            return ErrorMessage;
        }
        else if (string.IsNullOrWhiteSpace(ClientInfo?.Email))
        {
            ErrorMessage.Add("Email is required");
            return ErrorMessage;
        }
        else if (!string.IsNullOrWhiteSpace(ClientInfo?.Email) && !EmailValidation.IsEmailAddress(ClientInfo?.Email))
        {
            ErrorMessage.Add("Invalid email");
            return ErrorMessage;
        }
        else if (string.IsNullOrWhiteSpace(ClientInfo?.ContactPerson))
        {
            ErrorMessage.Add("Contact person is required");
            return ErrorMessage;
        }
        else if (string.IsNullOrWhiteSpace(ClientInfo?.CPMobileNo))
        {
            ErrorMessage.Add("Mobile number is required");
            return ErrorMessage;
        }
        else if (Id == Guid.Empty && string.IsNullOrWhiteSpace(ClientInfo?.Password))
        {
            ErrorMessage.Add("Password is required");
            return ErrorMessage;
        }
        return ErrorMessage;
        
    }

    /// <summary>
    /// Requests a new API key for the tenant given by Id. Only success or failure is shown to the
    /// user.
    /// </summary>
    private async Task GenerateKeyAsync()
    {
        try
        {
            ShowKeySpinner = true;
            var generateApiKey = new DtoForGenerateApiKey() { TenantId = Id };
            var response = await ClientService.GenerateApiKeyAsync(generateApiKey).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            ToastService.ShowSuccess("Key generated successfully.");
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
            ShowKeySpinner = false;
        }
    }
    private void OnParentModifyDateSelect(string date) => ParentModifyDate = date;

    /// <summary>
    /// Unchecking the option resets the day count to 30, while checking it leaves the current count
    /// as it is.
    /// </summary>
    private void OnViewAllTransactionChecked(bool isChecked)
    {
        ClientInfo.ViewAllTransactions = isChecked;
        if(!isChecked)
        {
            ClientInfo.NoOfTransactionDays = 30;
        }
    }

    /// <summary>
    /// The IRD registration date is kept as the picker's string, without the conversion applied to
    /// ParentModifyDate.
    /// </summary>
    private void OnIrdDateSelect(string date) => ClientInfo.IrdRegDate = date;
}
