/*
 * Lists customers or suppliers in a Blazor component. It fetches one list and filters it by the
 * selected customer type. Startup reads the page size from a JavaScript function, reads office,
 * year and organisation data from browser local storage, picks the starting type from the
 * organisation type, and then loads the list. Adding an entry opens a form dialog keyed by
 * AccountId, and confirming that dialog reloads the list. A feedback panel builds a feedback
 * object, checks its rating and text, and submits it through the customers client. Export and
 * vendor-profile navigation work from the loaded list and a shared state container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Feedback;
using CYRODEX.Shared.Providers;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using static Allevik.Scoms.Accounting.Components.Setup.VendorEntryComponent;

namespace Allevik.Scoms.Accounting.Components.Setup;

public partial class CustomerSuppliersComponent : ComponentBase
{
    [Inject] public NavigationManager NavigationManager { get; set; } = null!;
    [Inject] public StateContainerService ContainerService { get; set; } = null!;
    [Inject] public IExportService ExportService { get; set; } = null!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] public ICustomersClient CustomersClient { get; set; } = null!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;

    /// <summary>
    /// Holds the full, unfiltered list as returned by the server; FilteredCustomerSuppliers is
    /// derived from it by Type and is only reassigned when this list has items.
    /// </summary>
    public List<CustomersDto> CustomerSuppliers { get; set; } = null!;
    public List<CustomersDto> FilteredCustomerSuppliers { get; set; } = null!;
    public CustomersDto CustomerSupplier { get; set; } = null!;
    public ScomsGridView<CustomersDto>? CustomerSuppliersGrid { get; set; }

    public CustomerTypes CustomerType { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;

    public short OfficeId { get; set; }
    public short YearId { get; set; }

    public bool ShowSpinner { get; set; }
    public int PageSize { get; set; }
    public bool ShowFormDialog { get; set; }
    public bool DisableFormDialogPrimaryBtn { get; set; }

    /// <summary>
    /// Account passed to the form dialog; the add button passes 0.
    /// </summary>
    public int AccountId { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }

    public DtoForProviderFeedback ProviderFeedbackForSubmit { get; set; } = null!;
    public DtoForProviders Provider { get; set; } = null!;


    public bool ShowFeedbackPanel { get; set; }
    public bool DisableFeedbackPanelPrimaryBtn { get; set; }
    public string FeedbackPanelPrimaryBtnText { get; set; } = null!;

    public bool AllowAlphaNumericPan { get; set; }


    // OnInitializedAsync
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // A leading slash is prepended to both URL segments before the submenu lookup.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);


            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                .ConfigureAwait(false);

            // Hotel organisations start on suppliers; any other organisation type starts on
            // customers. The null-conditional chain makes a missing AuthResponse or profile fall
            // through to Customer.
            CustomerType = AuthResponse?.TenantOfficesProfile?.OrgnType == OrgnTypes.Hotel
                ? CustomerTypes.Supplier
                : CustomerTypes.Customer;

            // True only when auth data was found and its UserId appears in the configured list; a
            // null AuthResponse short-circuits to false.
            AllowAlphaNumericPan = AuthResponse != null &&
                                   ScomsConfig.TenantIdsToAllowAlphaNumericPanNo.Contains(AuthResponse.UserId);

            // Runs last so the filter applied inside uses the CustomerType chosen above.
            await GetCustomersSuppliersAsync().ConfigureAwait(false);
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

    private async Task GetCustomersSuppliersAsync()
    {
        try
        {
            ShowSpinner = true;

            CustomerSuppliers = await CustomersClient.GetCusSupListAsync().ConfigureAwait(false);

            if (CustomerSuppliers?.Any() == true)
            {
                // Type is stored as a string, so the enum is cast to int and formatted. For
                // example, an enum value of 2 keeps only rows whose Type is "2".
                FilteredCustomerSuppliers =
                    CustomerSuppliers.Where(x => x.Type == ((int)CustomerType).ToString()).ToList();
                ShowSpinner = false;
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
            // Reset here as well, because the assignment inside the if runs only for a non-empty
            // result and is skipped on exceptions.
            ShowSpinner = false;
            // Not awaited. It queues a re-render on the renderer's dispatcher, because the awaits
            // above use ConfigureAwait(false) and may resume off that context.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Refilters the cached list locally without another server call; when the list is null or
    /// empty, only CustomerType changes.
    /// </summary>
    private void OnCustomerTypesChanged(CustomerTypes customerType)
    {
        CustomerType = customerType;
        
        if (CustomerSuppliers?.Any() == true)
        {
            FilteredCustomerSuppliers = CustomerSuppliers.Where(x => x.Type == ((int)customerType).ToString()).ToList();
        }
    }

    private void OpenFormDialog(int accountId)
    {
        AccountId = accountId;

        ShowFormDialog = true;

        InvokeAsync(StateHasChanged);
    }

    private async Task HandleFormDialogAsync(OnCloseResponse closeResponse)
    {
        // A false status closes the dialog with no reload; a true status closes it and fetches the
        // list again so new or edited entries appear.
        if (!closeResponse.Status)
        {
            ShowFormDialog = false;
            return;
        }

        ShowFormDialog = false;
        await GetCustomersSuppliersAsync().ConfigureAwait(false);
    }


    private (List<string> columns, List<object> data) PrepareExportData()
    {
        // Rows come from the full list rather than the filtered view, so every fetched entry of
        // both types is exported.
        List<object> data = CustomerSuppliers.Select(x => new
        {
            x.Name,
            x.Address,
            x.PanNo,
            x.Fax,
            x.Email,
            x.ContactPerson,
            x.ContactNo
        }).ToList<object>();

        // Header text follows the same order as the anonymous-type properties above; keep the two
        // aligned when adding or removing a field.
        List<string> columns =
        ["Name", "Address", "Pan No", "Fax", "Email", "Contact Person", "Contact No"];


        return (columns, data);
    }

    private async Task ExportToPdfAsync()
    {
        (List<string> columns, List<object> data) = PrepareExportData();

        await ExportService.ExportToPdfAsync(columns, data, title: "Customer/Supplier List")
            .ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        (List<string> columns, List<object> data) = PrepareExportData();

        // The file name carries today's local date converted with the NepDate extension.
        await ExportService
            .ExportToExcelAsync(columns, data, fileName: $"Customers_Suppliers_{DateTime.Now.ToNepaliDate()}")
            .ConfigureAwait(false);
    }

    private void OnAddBtnClickedAsync() => OpenFormDialog(0);

    /// <summary>
    /// Export stays disabled while the list is null or empty.
    /// </summary>
    private bool DisableExportBtn() => CustomerSuppliers?.Any() != true;

    /**
     * send feedback 
     */
    private void OpenFeedbackPanel(CustomersDto customer)
    {
        // The provider id is the account id as a string, and Type is fixed to the customer value
        // rather than the current CustomerType. Rating starts at 0, so submission is rejected
        // until UpdateRatings stores a positive value.
        ProviderFeedbackForSubmit = new DtoForProviderFeedback
        {
            ProviderId = customer?.AccountId.ToString(),
            Type = ((int)CustomerTypes.Customer).ToString(),
            UserId = AuthResponse.UserId,
            TenantId = AuthResponse?.OrgnId.ToString(),
            CreatedDateTime = DateTime.UtcNow,
            Rating = 0
        };

        ShowFeedbackPanel = true;
        DisableFeedbackPanelPrimaryBtn = false;
        FeedbackPanelPrimaryBtnText = "Submit";
    }

    private async Task OnFeedbackSubmitAsync(bool status)
    {
        // A false status means the panel was closed without submitting.
        if (!status)
        {
            ShowFeedbackPanel = false;
            return;
        }

        try
        {
            DisableFormDialogPrimaryBtn = true;
            FeedbackPanelPrimaryBtnText = "Submitting...";

            // These checks return inside the try, so the finally block still restores the button
            // text to "Submit" and the panel stays open for correction.
            if (ProviderFeedbackForSubmit.Rating <= 0)
            {
                ToastService.ShowError("Rating is required.");
                return;
            }

            if (string.IsNullOrWhiteSpace(ProviderFeedbackForSubmit.Feedback))
            {
                ToastService.ShowError("Feedback is required.");
                return;
            }

            // The panel is hidden only after the client call completes; on an exception it stays
            // open and the error is shown as a toast.
            await CustomersClient.SubmitFeedbackAsync(ProviderFeedbackForSubmit).ConfigureAwait(false);

            ToastService.ShowSuccess("Feedback submitted successfully");
            ShowFeedbackPanel = false;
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
            DisableFeedbackPanelPrimaryBtn = false;
            FeedbackPanelPrimaryBtnText = "Submit";
        }
    }

    private void UpdateRatings(int rate)
    {
        // Called from the rating control; any value of 1 or more passes the check in
        // OnFeedbackSubmitAsync.
        ProviderFeedbackForSubmit.Rating = rate;
    }


    // GoTo profile
    private async Task GoToVendorProfileAsync(CustomersDto vendor)
    {
        // Returns silently, with no message or navigation, when the vendor profile menu is not
        // accessible to the user.
        if (!MenuService.IsMainMenuAccessible(MenuService.GetApplicationUrl("accounting"),
                MenuService.GetMainMenuUrl("accounting", "vendorProfile")))
        {
            return;
        }

        // The store is awaited before navigation so the value is already in place when the route
        // changes.
        await ContainerService.SetValueAsync("vendorId", vendor.AccountId.ToString()).ConfigureAwait(false);

        NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("accounting", "vendorProfile"));
    }
}
