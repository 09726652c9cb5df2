/*
 * Blazor component that records a cash payment against one tenant. OnInitialized creates the
 * transaction object and sets the button state. SubmitProcessPayment then either cancels through
 * OnClose(false), or stamps the transaction with dates, tenant and fiscal year and sends it
 * through TenantTransactionClient. It shows a toast with the result and closes with OnClose(true)
 * only on success.
 */
#region Using directives

using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using System.Net.Http;

#endregion

namespace Allevik.Scoms.Auth.Components.Client;

public partial class ProcessTenantPaymentEntryComponent : ComponentBase
{
    #region Inject Services

    [Inject]
    public ITenantTransactionClient TenantTransactionClient { get; set; } = null!;

    [Inject]
    public IToastService ToastService { get; set; } = null!;

    #endregion Inject Services

    #region Parameters

    [Parameter]
    public Guid TenantId { get; set; }

    [Parameter]
    public decimal Balance { get; set; }

    [Parameter]
    public EventCallback<bool> OnClose { get; set; }

    #endregion Parameters

    #region Fields

    /// <summary>
    /// OnInitialized sets this true but its finally block resets it, so it ends false.
    /// </summary>
    private bool ShowProcessPaymentPanelSpinner { get; set; }
    private bool DisableProcessPaymentPanelPrimaryBtn { get; set; }
    private string ProcessPaymentPanelPrimaryBtnText { get; set; } = null!;

    private DtoForClientTransaction PaymentProcessTransaction { get; set; } = null!;

    #endregion Fields

    #region Methods

    protected override void OnInitialized()
    {
        try
        {
            // Only the transaction and payment types are preset here. CrAmount is read later, at
            // submit time.
            PaymentProcessTransaction = new()
            {
                TransactionType = TenantTransactionType.CASHJOURNAL,
                PaymentType = PaymentType.CASH,
            };
            ShowProcessPaymentPanelSpinner = true;
            DisableProcessPaymentPanelPrimaryBtn = false;
            ProcessPaymentPanelPrimaryBtnText = "Process Payment";
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowProcessPaymentPanelSpinner = false;
        }
    }

    private async Task SubmitProcessPayment(bool status)
    {
        // A false status means cancel, so the dialog closes without sending anything.
        if (!status)
        {
            await OnClose.InvokeAsync(false).ConfigureAwait(false);
            return;
        }

        try
        {
            // The finally block restores both values after success, an error response or an
            // exception.
            DisableProcessPaymentPanelPrimaryBtn = true;
            ProcessPaymentPanelPrimaryBtnText = "Processing...";

            PaymentProcessTransaction.CreatedDateTime = DateTime.UtcNow;
            PaymentProcessTransaction.ModifyDateTime = DateTime.UtcNow;
            PaymentProcessTransaction.TenantId = TenantId;
            PaymentProcessTransaction.FiscalId = ScomsConfig.FiscalYearId;
            // The save date is the current Nepali-calendar date as text, kept alongside the UTC
            // timestamps.
            PaymentProcessTransaction.SaveDate = NepaliDate.Now.ToString();
            // The total mirrors the credit amount, so a CrAmount of 1500 sends a TotalAmount of
            // 1500.
            PaymentProcessTransaction.TotalAmount = PaymentProcessTransaction.CrAmount;

            var response = await TenantTransactionClient.PaymentProcessingAsync(PaymentProcessTransaction).ConfigureAwait(false);
            // On failure the server message is shown and the panel stays open for another try.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            else
            {
                ToastService.ShowSuccess("Payment processed successfully.");
                // InvokeAsync returns to the renderer's context, because ConfigureAwait(false) may
                // resume on another thread.
                await InvokeAsync(() => OnClose.InvokeAsync(true)).ConfigureAwait(false);
            }
        }
        catch (HttpRequestException hex)
        {
            HandleException.HttpRequestException(hex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableProcessPaymentPanelPrimaryBtn = false;
            ProcessPaymentPanelPrimaryBtnText = "Process Payment";
        }
    }

    #endregion Methods
}
