/*
 * Holds the state and logic behind the student payment markup. It has injected storage, toast and
 * payment services, student and office identifiers passed in as parameters, and the dialog and
 * amount state. OnInitializedAsync loads the organisation profile from local storage, and
 * OpenPaymentConfirmation presets the amount and remarks. SubmitPaymentAsync registers a
 * transaction with the payment client and, only if that succeeds, passes a gateway request built
 * from it to the captured form component.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Payment.ConnectIps;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared.Components.Payment;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentOnlinePaymentComponent : ComponentBase
{
  [Inject]
  public ILocalStorageService LocalStorageService { get; set; }

  [Inject]
  public IToastService ToastService { get; set; }

  [Inject]
  public IPaymentClient PaymentClient { get; set; }

  [Parameter]
  public short OfficeId { get; set; }

  [Parameter]
  public int StudentId { get; set; }

  [Parameter]
  public int ParentId { get; set; }

  [Parameter]
  public int ClassId { get; set; }

  [Parameter]
  public short VOfficeId { get; set; }

  [Parameter]
  public short IOfficeId { get; set; }

  [Parameter]
  public short YearId { get; set; }

  [Parameter]
  public double Balance { get; set; }

  /// <summary>
  /// Read from local storage under the key orgnInfo. The gateway ids, staff id and organisation
  /// type used in a payment all come from here.
  /// </summary>
  public DtosForOrgnAuthResponse AuthResponse { get; set; }
  public double PaymentAmount { get; set; }
  public bool ShowPaymentConfirmationDialog { get; set; }
  /// <summary>
  /// Used as both Remarks and Particulars of the transaction and of the gateway request.
  /// </summary>
  public string RemarksForPayment { get; set; }
  public bool ShowPaymentSpinner { get; set; }
  public ConnectIpsFormComponent PaymentFormRef { get; set; }

  protected override async Task OnInitializedAsync()
  {
    try
    {
      // If reading storage throws, AuthResponse stays null, the Pay Online button never shows, and
      // the error appears as a toast.
      AuthResponse =
        await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>(
          "orgnInfo").ConfigureAwait(false);
    }
    catch (HttpRequestException ex)
    {
      HandleException.HttpRequestException(ex, ToastService);
    }
    catch (Exception ex)
    {
      ToastService.ShowError(ex.Message, true);
    }
  }

  private void OpenPaymentConfirmation()
  {
    ShowPaymentConfirmationDialog = true;
    // A positive balance becomes a due payment prefilled with the full balance, for example 2500
    // gives PaymentAmount 2500. Zero or less becomes an advance payment starting at 0.
    RemarksForPayment =
      Balance > 0 ? "Due payment through online" : "Advance payment through online";
    if (Balance > 0)
    {
      PaymentAmount = Balance;
    }
    else
    {
      PaymentAmount = 0;
    }
  }

  private async Task SubmitPaymentAsync()
  {
    try
    {
      // The callback comes through an EventCallback bound to this component, so a re-render at the
      // first await can show the spinner while the calls are pending.
      ShowPaymentSpinner = true;
      PaymentTransactionDto paymentTransaction = new()
      {
        CreatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
        LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
        OfficeId = OfficeId,
        YearId = YearId,
        StudentId = StudentId,
        ParentId = ParentId,
        SaveDate = NepaliDate.Now.ToString(),
        Amount = (int)Math.Round(PaymentAmount * 100),
        Remarks = RemarksForPayment,
        ClassId = ClassId,
        VOfficeId = VOfficeId,
        IOfficeId = IOfficeId,
        CreatedDateTime = DateTime.UtcNow,
        LastUpdatedDateTime = DateTime.UtcNow,
        MerchantId = AuthResponse?.TenantOfficesProfile?.PgMerchantId,
        AppId = AuthResponse?.TenantOfficesProfile?.PgAppId,
        AppName = AuthResponse?.TenantOfficesProfile?.PgAppName,
        TxnDate = DateTime.Now.ToString("dd-MM-yyyy"),
        TxnCrncy = "NPR",
        Particulars = RemarksForPayment,
        OrgnTypes = (AuthResponse?.TenantOfficesProfile?.OrgnType).Value,
        EntityName = string.Empty,
      };
      PaymentTransactionResponseDto paymentTransactionResponse =
        await PaymentClient.SubmitPaymentTransactionAsync(paymentTransaction)
          .ConfigureAwait(false);
      // On a rejected transaction no gateway request is built. The dialog stays open and the
      // finally block still hides the spinner.
      if (!paymentTransactionResponse.IsSuccess)
      {
        ToastService.ShowError(paymentTransactionResponse.Message, true);
        return;
      }

      // The gateway request reuses the registered transaction's values. The server's TransactionId
      // serves as both TxnId and ReferenceId, and its Token authorises the request.
      PaymentRequestDto paymentRequest = new()
      {
        MerchantId = paymentTransaction?.MerchantId,
        AppId = paymentTransaction?.AppId,
        AppName = paymentTransaction?.AppName,
        TxnId = paymentTransactionResponse.TransactionId,
        TxnDate = paymentTransaction?.TxnDate,
        TxnAmt = paymentTransaction?.Amount ?? 0,
        TxnCrncy = "NPR",
        ReferenceId = paymentTransactionResponse?.TransactionId,
        Remarks = paymentTransaction?.Remarks,
        Particulars = paymentTransaction?.Particulars,
        Token = paymentTransactionResponse?.Token,
      };
      await PaymentFormRef.NavigateToPaymentGatewayAsync(paymentRequest)
        .ConfigureAwait(false);
    }
    catch (HttpRequestException ex)
    {
      HandleException.HttpRequestException(ex, ToastService);
    }
    catch (Exception ex)
    {
      ToastService.ShowError(ex.Message, true);
    }
    finally
    {
      // Runs on success, on an early return and on any caught exception, so the spinner never
      // stays on after a submit ends.
      ShowPaymentSpinner = false;
    }
  }
}
