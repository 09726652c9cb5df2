using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Accounting.Components.Setup;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.Tabs;
using Allevik.Scoms.Shared.Components.Tooltip;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Utilities.Components.SmsPortal;
using Tab = Allevik.Scoms.Shared.Components.Tabs.ScomsTab;
using Allevik.Scoms.Shared.Components.Persona;
using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Accounting.Components.VendorProfile;

public partial class VendorProfileComponent : ComponentBase
{
    #region Services

    [Inject]
    public IFiscalYearService FiscalYearService { get; set; } = null!;

    [Inject]
    public JsInteropService JsInteropService { get; set; } = null!;

    [Inject]
    public IPreviewer Previewer { get; set; } = null!;

    [Inject]
    public IBalanceConfirmationClient BalanceConfirmationClient { get; set; } = null!;

    [Inject]
    public ICustomersClient CustomersClient { get; set; } = null!;

    [Inject]
    public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = null!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = null!;

    [Inject]
    public StateContainerService ContainerService { get; set; } = null!;
    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;
    [Inject]
    public IToastService ToastService { get; set; } = null!;

    #endregion

    #region Parameters

    [Parameter]
    public int Id { get; set; }


    /// <summary>
    /// Url for sub menu api call.
    /// </summary>
    [Parameter]
    public string ApplicationUrl { get; set; } = null!;

    /// <summary>
    /// Url for loading correct component
    /// </summary>
    [Parameter]
    public string MenuUrl { get; set; } = null!;

    /// <summary>
    /// Id  get from local storage 
    /// </summary>
    [Parameter]
    public bool IdFromLocalStorage { get; set; }


    #endregion Parameters

    private CustomersDto Vendor { get; set; } = null!;


    private bool ShowSpinner { get; set; }
    private bool ShowFormDialog { get; set; }

    /// <summary>
    /// This property holds list of sub menus.
    /// </summary>
    private List<DtoForSubMenus>? SubMenus { get; set; }


    private DtoForSubMenus? SettingsSubMenu { get; set; }

    private DtosForOrgnAuthResponse? AuthResponse { get; set; } = null!;

    public List<string> PhoneNumbers { get; set; } = new List<string>();
    public bool ShowSmsEntryDialog { get; set; } = false;
    public string SmsDialogTitle { get; set; } = null!;
    public bool ShowPdfSpinner { get; set; }

    /// <summary>
    /// Invoked when the component is initialized.
    /// Asynchronously loads data and handles exceptions.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // Set before any await so the first render shows the skeleton instead of reading an
            // unloaded Vendor.
            ShowSpinner = true;
            if (IdFromLocalStorage)
            {
                var storedVendorId = await ContainerService.GetValueAsync("vendorId").ConfigureAwait(false);
                // A blank or missing stored value keeps the Id parameter; a non-numeric value
                // throws and is reported by the general catch below.
                Id = string.IsNullOrWhiteSpace(storedVendorId) ? Id : int.Parse(storedVendorId!);
            }

            // Navigation back does not stop this method; the sub menus and the vendor lookup below
            // still run with Id 0.
            if (Id == 0)
                await JsInteropService.GoBackAsync().ConfigureAwait(false);

            // Both URLs get a leading slash here, so the parameters are expected without one.
            SubMenus = MenuService.GetSubMenus($"/{ApplicationUrl}", $"/{MenuUrl}");
            // The "settings" sub menu is held apart for the setting actions and is skipped when
            // the tabs are drawn.
            SettingsSubMenu = SubMenus?.FirstOrDefault(x => x.Key == "settings");
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            await RefreshVendorAsync().ConfigureAwait(false);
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
            // Runs after the nested refresh has already cleared the spinner, so the skeleton stays
            // up for the whole load.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Refreshes the vendor asynchronously.
    /// Handles HttpRequestExceptions and general exceptions.
    /// </summary>
    async Task RefreshVendorAsync()
    {
        try
        {
            ShowSpinner = true;
            // Vendor keeps its earlier value when this call throws, so a failed refresh leaves the
            // previous record on screen.
            Vendor = await CustomersClient.GetCusSupByIdAsync(Id).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // A 404 means the record does not exist, so the page shows an error and leaves; other
            // HTTP failures go to the shared handler.
            if (ex.StatusCode == HttpStatusCode.NotFound)
            {
                ToastService.ShowError("Staff not found!");
                await JsInteropService.GoBackAsync().ConfigureAwait(false);
            }
            else
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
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
    /// Handles the close event of the customer form asynchronously.
    /// </summary>
    /// <param name="status">Status indicating if the form was submitted successfully.</param>
    private async Task OnStaffFormSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowFormDialog = false;
            return;
        }

        ShowFormDialog = false;
        // A successful save reruns the full initialization, reloading sub menus and organisation
        // info as well as the vendor.
        await OnInitializedAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Handles the click event of the "Edit" button.
    /// </summary>
    void OnEditBtnClicked()
    {
        ShowFormDialog = true;
    }



    /// <summary>
    /// Gets the type based on the namespace and type name.
    /// </summary>
    /// <param name="type">Namespace of the type.</param>
    /// <param name="componentName">Name of the type.</param>
    /// <returns>Type corresponding to the provided namespace and type name.</returns>
    static Type? GetType(string type, string componentName)
    {
        // For example, "Ns.Sub" and "Widget" give "Ns.Sub.Widget".
        string typeName = type + '.' + componentName;
        return ResolveType(typeName);
    }
    /// <summary>
    /// This method resolves component name to find correct type for the dynamic component to render.
    /// </summary>
    /// <param name="typeName"></param>
    /// <returns></returns>
    static Type? ResolveType(string typeName)
    {
        // Only assemblies already loaded into the domain are searched; the first one that defines
        // the full name wins, and null is returned when none does.
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        return assemblies
                .Select(assembly => assembly.GetType(typeName))
                .FirstOrDefault(type => type != null);
    }

    /// <summary>
    /// Shows the dialog dialog uses by member.
    /// </summary>
    private void EditBtnClicked()
    {
        ShowFormDialog = true;
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Handles the close event of the user form asynchronously.
    /// </summary>
    /// <param name="onClose">Response indicating if the form was submitted successfully.</param>
    async Task HandleFormDialogAsync(VendorEntryComponent.OnCloseResponse onClose)
    {

        if (!onClose.Status)
        {
            ShowFormDialog = false;
            return;
        }
        ShowFormDialog = false;
        // Only the vendor is reloaded here, unlike the staff form handler, which reruns all of
        // initialization.
        await RefreshVendorAsync().ConfigureAwait(false);
    }

    private void OpenSmsDialog(string contanctNo, string vendorName)
    {
        ShowSmsEntryDialog = true;
        // The list is cleared first so the dialog only ever holds the one number it was opened
        // for.
        PhoneNumbers.Clear();
        PhoneNumbers.Add(contanctNo);
        SmsDialogTitle = $"Send SMS to {vendorName}";
    }
}
