/*
 * Builds and sends an individual invoice for the student on the profile. The fee lines and months
 * in the component's state are copied into the shared TransactionProcessing request. That request
 * then goes either to an estimate call, whose result a JavaScript routine renders as HTML for the
 * previewer, or to a monthly invoice call, after which the transaction list and the new invoice's
 * details are reloaded. FillIndividualInvoice has to run before either billing call, because both
 * calls send that same object. Errors are shown as toasts.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Scoms.StudentTransaction;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
	public partial class StudentProfileTransactionComponent : ComponentBase
	{
		/// <summary>
		/// A true status means the user confirmed, so the invoice is built and sent; false only
		/// closes the confirmation.
		/// </summary>
		private async Task BtnGenerateInvoice(bool status)
		{
			try
			{
				if (status)
				{
					GenerateInvoicePrimaryBtnDisable = true;
					GenerateInvoicePrimaryBtnText = "Generating...";
					FillIndividualInvoice();
					if (IsEstimatedInvoice)
					{
						var response = await BillingClient.GenerateEstimateInvoiceAsync(TransactionProcessing).ConfigureAwait(false);
						if (!response.IsSuccess)
						{
							ToastService.ShowError(response.Message);
							return;
						}

						// Only the detail lines of the first student in the response get a null
						// AccountName replaced with an empty string.
						foreach (var td in response.IntimationInfo.StudentInfos.FirstOrDefault().IntimationMaster.Details)
						{
							td.AccountName ??= string.Empty;
						}

						foreach (var studentInfo in response.IntimationInfo.StudentInfos)
						{
							// The cast to long drops any fraction before the amount becomes words,
							// so a balance of 1500.75 is written as 1500.
							studentInfo.InWords = StringHelper.AmountToWords((long)studentInfo?.IntimationMaster?.Balance!);
						}

						if (!response.IsSuccess)
						{
							ToastService.ShowError(response.Message);
							return;
						}

						GenerateIndividualInvoiceConfirmation = false;

						var transactionTemplate = await TemplateClient.GetDefaultTemplateAsync(this.OfficeId, TemplateType.SalesInvoice).ConfigureAwait(false);
						// The preview needs a default sales invoice template that has at least one
						// receipt template entry; otherwise an error is shown and nothing is
						// rendered.
						if (transactionTemplate == null || !(transactionTemplate.ReceiptTemplate?.Any() == true))
						{
							ToastService.ShowError("Invoice template is missing, please design the invoice template first, or contact with service provider.");
							return;
						}

						// On the estimate path nothing is saved; the returned HTML is only shown
						// in the previewer.
						var htmlString = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", response?.IntimationInfo?.StudentInfos, transactionTemplate?.TemplateMaster, transactionTemplate?.ReceiptTemplate);
						Previewer.OpenPreviewer(htmlString, "Estimated Invoice");
					}
					else
					{
						var response = await BillingClient.MonthlyInvoiceAsync(TransactionProcessing).ConfigureAwait(false);
						if (!response.IsSuccess)
						{
							ToastService.ShowError(response.Message);
							return;
						}

						GenerateIndividualInvoiceConfirmation = false;

						// The transaction list is refreshed first, so the new invoice is in it when
						// its details are loaded; the dialog then closes.
						await RefreshTransactionAsync().ConfigureAwait(false);
						await TransactionDetailsAsync(response.InvoiceId, "B", ClassId).ConfigureAwait(false);
						ShowIndividualBillDialog = false;
					}
				}
				else
				{
					// On a declined confirmation, no request is built or sent.
					GenerateIndividualInvoiceConfirmation = false;
				}
			}
			catch (HttpRequestException httpRequestEx)
			{
				HandleException.HttpRequestException(httpRequestEx, ToastService);
			}
			catch (Exception ex)
			{
				ToastService.ShowError(ex.Message);
			}
			finally
			{
				// The confirmation flag is cleared on every exit, including the early returns and
				// caught exceptions.
				GenerateIndividualInvoiceConfirmation = false;
			}

		}

		/// <summary>
		/// The student, class, office and year of the individual invoice, its month(s) and its fee lines.
		/// </summary>
		private void FillIndividualInvoice()
		{
			TransactionProcessing.StudentId = StudentId;
			TransactionProcessing.ClassId = (int)ClassId;
			// One month gives its own name; otherwise the first and last names are joined, so
			// January through March gives "January to March". An empty list also takes this branch
			// and gives " to ".
			if (UpCommingBilledMonthsForGrid.Count == 1)
			{
				TransactionProcessing.MonthName = UpCommingBilledMonthsForGrid.FirstOrDefault()?.MonthName ?? "";
				TransactionProcessing.Remarks = UpCommingBilledMonthsForGrid.FirstOrDefault()?.MonthName ?? "";
			}
			else
			{
				TransactionProcessing.MonthName = $"{UpCommingBilledMonthsForGrid.FirstOrDefault()?.MonthName} to {UpCommingBilledMonthsForGrid.LastOrDefault()?.MonthName}";
				TransactionProcessing.Remarks = $"{UpCommingBilledMonthsForGrid.FirstOrDefault()?.MonthName} to {UpCommingBilledMonthsForGrid.LastOrDefault()?.MonthName}";
			}
			TransactionProcessing.UserId = (short)(AuthResponse?.EmployeeInfo?.StaffId)!;
			TransactionProcessing.OfficeId = OfficeId;
			TransactionProcessing.IOfficeId = (short)OfficeDetails?.IOfficeID!;
			TransactionProcessing.VOfficeId = (short)OfficeDetails?.vOfficeID!;
			TransactionProcessing.YearId = YearId;
			// A new list replaces the old lines, so repeated calls do not pile up lines.
			TransactionProcessing.InvoiceDetails = new List<InvoiceDetail>();
			// Only applicable account setups produce invoice lines.
			foreach (var accountSetup in StudentAccountSetupList?.Where(accountSetup => accountSetup.Applicable)!)
			{
				foreach (var billedMonth in UpCommingBilledMonthsForGrid)
				{
					// An annual or "none" fee gets one line dated to the first billed month, and
					// the break skips the remaining months. Over three months, an annual fee of
					// 2000 yields one line, while a monthly fee of 500 yields three lines.
					if (accountSetup.Period.ToUpper() is "ANNUAL" or "NONE")
					{
						TransactionProcessing.InvoiceDetails.Add(new InvoiceDetail
						{
							Id = (int)(accountSetup?.IncomeTypeId)!,
							Period = (accountSetup?.Period.ToUpper() switch
							{
								"ANNUAL" => IntimationPeriod.Annually,
								"NONE" => IntimationPeriod.None,
								_ => IntimationPeriod.Monthly
							}).ToString(),
							MonthId = (short)(UpCommingBilledMonthsForGrid.FirstOrDefault()?.MonthId)!,
							Amount = (decimal)accountSetup?.Rate!,
							Discount = (decimal)accountSetup?.Discount!,
						});
						break;
					}
					// Any other period gets one Monthly line for each billed month, each with that
					// month's id.
					TransactionProcessing.InvoiceDetails.Add(new InvoiceDetail
					{
						Id = (int)(accountSetup?.IncomeTypeId)!,
						Period = (accountSetup?.Period.ToUpper() switch
						{
							"ANNUAL" => IntimationPeriod.Annually,
							"NONE" => IntimationPeriod.None,
							_ => IntimationPeriod.Monthly
						}).ToString(),
						MonthId = (short)(billedMonth?.MonthId)!,
						Amount = (decimal)accountSetup?.Rate!,
						Discount = (decimal)accountSetup?.Discount!,
					});
				}
			}
			TransactionProcessing.GroupId = GroupId;
			TransactionProcessing.ShiftId = ShiftId;
			TransactionProcessing.LoginUserId = AuthResponse?.UserId;
		}
	}
}
