/*
 * Drives the subscriptions area and a balance confirmation flow. Initialization reads the
 * organization auth response from local storage. Generating a confirmation requests the current
 * Nepali fiscal year's statement for the account that response references, then keeps both the
 * full HTML template and its body content. Submitting the dialog converts the body to a PDF
 * through JavaScript interop and opens it in the shared previewer. Boolean flags switch between
 * the subscriptions list, renew panel, balance dialog, spinner and service agreement views.
 */
using CYRODEX.Shared.ScomsInventory;
using Microsoft.AspNetCore.Components;
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Pos;
using Allevik.Scoms.Shared.Services;
using System.Text.RegularExpressions;
using CYRODEX.Shared.Dtos.Auth;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;

namespace Allevik.Scoms.Shared.Components.Subscriptions;

public partial class SubscriptionsContainerComponent : ComponentBase
{
    [Inject] public IPreviewer Previewer { get; set; } = default!;
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    [Inject] public JsInteropService JsInteropService { get; set; } = default!;
    [Inject] public ISubscriptionClient SubscriptionClient { get; set; } = default!;
    [Inject] public IBalanceConfirmationClient BalanceConfirmationClient { get; set; } = default!;

    public DtoForSubscriptionDetail Subscription { get; set; } = default!;
    public bool ShowSubscriptions { get; set; } = false;
    public bool ShowRenewPanel { get; set; } = false;
    public DtoForSubscriptionDetail SubscriptionDetail { get; set; } = default!;
    public string? OriginalTemplate { get; set; }
    public string? Template { get; set; }
    public bool ShowBalanceConfirmation { get; set; } = false;
    public bool ShowBalanceConfirmationPdfSpinner { get; set; } = false;
    public int SubscriptionId { get; set; } = 0;
    public bool ShowServiceAgreement { get; set; } = false;
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = default!;
    public DtoForSubscriptionDetail SubscriptionForAgreement { get; set; } = default!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            // If this read fails, AuthResponse stays null, and the later balance request then
            // throws on reading RefId; that method's catch shows the exception as a toast.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>(
                "orgnInfo", default!).ConfigureAwait(false);
        }
        catch (System.Net.Http.HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    public void OpenSubscriptions()
    {
        ShowSubscriptions = true;
        InvokeAsync(StateHasChanged);
    }

    private void OnRenew(int subscriptionId)
    {
        // The chosen id is stored for the renew panel, which opens in the same render.
        SubscriptionId = subscriptionId;
        ShowRenewPanel = true;
        InvokeAsync(StateHasChanged);
    }

    private async Task GenerateBalanceConfirmationAsync()
    {
        try
        {
            // The dialog and its spinner appear before the request starts. The finally block
            // clears only the spinner, so the dialog stays open whether the call succeeds or
            // fails.
            ShowBalanceConfirmation = true;
            ShowBalanceConfirmationPdfSpinner = true;
            // Both bounds are derived from today's Nepali date, so the statement covers the fiscal
            // year in progress, passed as strings.
            var fiscalStartDate = NepaliDate.Now.FiscalYearStartDate().ToString();
            var fiscalEndDate = NepaliDate.Now.FiscalYearEndDate().ToString();

            DtoForBalanceConfirmation balance = await BalanceConfirmationClient.GetBalanceConfirmationAsync(new BalanceConfirmationRequest
            {
                TenantId = ScomsConfig.AllevikTenantId,
                AccountId = (AuthResponse?.TenantOfficesProfile?.RefId)!.Value,
                OfficeId = (short)ScomsConfig.AllevikOfficeId,
                WithTemplate = true,
                FromDate = fiscalStartDate,
                ToDate = fiscalEndDate,
                StaffId = ScomsConfig.AllevikStaffId,
            });

            OriginalTemplate = balance.HtmlTemplate;
            // Template keeps only the body's inner HTML, which the dialog uses and which is later
            // converted to the PDF; OriginalTemplate keeps the whole document.
            Template = ExtractBodyContent(balance?.HtmlTemplate!);
            InvokeAsync(StateHasChanged);
        }
        catch (System.Net.Http.HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowBalanceConfirmationPdfSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }
    private static string ExtractBodyContent(string html)
    {
        // Singleline lets the dot span newlines, and the lazy group stops at the first closing
        // tag. For "<BODY class=x>\n<p>Hi</p>\n</body>" the result is "<p>Hi</p>". With no body
        // element the result is an empty string. A null input makes Regex.Match throw, and the
        // caller's catch reports that as a toast.
        var match = Regex.Match(html, @"<body[^>]*>(.*?)<\/body>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        return match.Success ? match.Groups[1].Value.Trim() : string.Empty;
    }

    private void OnRenewClose(bool status)
    {
        ShowRenewPanel = false;
        InvokeAsync(StateHasChanged);
    }

    private void OpenSubscriptionDialog()
    {
        // No re-render is requested here, unlike in OpenSubscriptions, so this handler relies on
        // the render Blazor performs after a UI event.
        ShowSubscriptions = true;
    }

    private async Task OnBalanceConfirmationSubmitAsync(bool status)
    {
        // Declining only closes the dialog. Accepting closes it, renders the stored body HTML to a
        // PDF in the browser, and hands the returned URL to the previewer with a fixed title.
        if (!status)
        {
            ShowBalanceConfirmation = false;
            return;
        }

        ShowBalanceConfirmation = false;
        var pdfUrl = await JsInteropService.HtmlStringToPdf(Template!);

        Previewer.OpenPreviewer(pdfUrl, "Balance Confirmation");
    }

    private void OpenServiceAgreement(DtoForSubscriptionDetail subscriptionDetail)
    {
        // The selected subscription is stored before the agreement view is shown, so that view has
        // its data on the next render.
        SubscriptionForAgreement = subscriptionDetail;
        ShowServiceAgreement = true;
        InvokeAsync(StateHasChanged);
    }
}
