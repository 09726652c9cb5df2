/*
 * Shows a service agreement for a subscription. On initialization it reads the organisation and
 * office entries from local storage, then fetches client info by the stored organisation id. Any
 * exception raised there is shown as a toast rather than thrown. The dialog handler either closes
 * at once, or converts the printable section to a PDF, previews it and then closes.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Shared.Components.SoftwareInfo;

public partial class ServiceAgreementComponent : ComponentBase
{
    [Inject]
    public IClientService ClientService { get; set; } = default!;

    [Inject]
    public ISubscriptionClient SubscriptionClient { get; set; } = default!;

    [Inject]
    public JsInteropService JsInteropService { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public IPreviewer Previewer { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Parameter]
    public EventCallback OnClose { get; set; }

    [Parameter]
    public DtoForSubscriptionDetail Subscription { get; set; } = default!;

    private bool DisablePrimaryBtn { get; set; }

    private string _printableSectionId = "printable";

    private decimal Rate { get; set; }

    private DtosForOrgnAuthResponse? AuthResponse { get; set; }

    private DtoForOfficeDetail? OfficeDetail { get; set; }

    private bool ShowSpinner { get; set; }

    private DtoForScomsClientRegister Client { get; set; } = default!;

    private SubscriptionType SubscriptionType { get; set; }

    private string PrimaryBtnText { get; set; } = "Print";

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                .ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails")
                .ConfigureAwait(false);
            // If "orgnInfo" is absent, AuthResponse is null and .Value throws
            // InvalidOperationException. The general catch then shows its message, leaving Client
            // unset and skipping the rate and type lines below.
            Client = await ClientService.ClientInfoAsync((AuthResponse?.OrgnId)!.Value).ConfigureAwait(false);
            // Without a Subscription, the agreement falls back to a rate of 150 and a monthly
            // term.
            Rate = Subscription?.SubscriptionPrice ?? 150m;
            SubscriptionType = Subscription?.SubscriptionType ?? SubscriptionType.Monthly;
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
            // Runs after success and failure alike, so the spinner is cleared whichever path
            // initialization took.
            ShowSpinner = false;
        }
    }

    private async Task HandleAgreementDialogAsync(bool status)
    {
        // A false status means the dialog was dismissed, so only OnClose is raised.
        if (!status)
        {
            await OnClose.InvokeAsync().ConfigureAwait(false);
            return;
        }

        // The button shows progress and is disabled while the HTML-to-PDF conversion is awaited.
        PrimaryBtnText = "Processing...";
        DisablePrimaryBtn = true;
        var pdfUrl = await JsInteropService.HtmlToPdf(_printableSectionId).ConfigureAwait(false);
        // A null or blank URL skips the preview, but the dialog still closes below.
        if (!string.IsNullOrWhiteSpace(pdfUrl))
        {
            Previewer.OpenPreviewer(pdfUrl, "Service Agreement");
        }

        await InvokeAsync(() => OnClose.InvokeAsync()).ConfigureAwait(false);
        PrimaryBtnText = "Print";
        DisablePrimaryBtn = false;
    }
}
