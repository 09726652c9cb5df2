/*
 * Holds the settings a parent passes in: which transaction grid columns show, their header text,
 * the theme color, the grid height, the list page size and the request type. It also holds the
 * state the rest of the component works on: account setup lists, payment accounts, invoice
 * details, upcoming billed months, the balance, and flags that open dialogs or enable buttons.
 * Small helpers re-render the view, match items against the shared IncomeTypeId, and pass search
 * text on to grids and child components.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenants;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Students.Components.Reports;


namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentProfileTransactionComponent : ComponentBase
    {
        #region [ Parameters ]

        /// <summary>
        /// List Ui parameters
        /// </summary>
        [Parameter]
        public bool ShowActionButtons { get; set; } = true;

        [Parameter]
        public string ThemeColor { get; set; } = ScomsConfig.ColorPalette?.Primary;

        [Parameter]
        public bool ShowGridRefNo { get; set; } = true;

        [Parameter]
        public bool ShowGridDate { get; set; } = true;

        [Parameter]
        public bool ShowGridDrAmount { get; set; } = true;

        [Parameter]
        public bool ShowGridCrAmount { get; set; } = true;

        [Parameter]
        public bool ShowGridDiscount { get; set; } = true;

        [Parameter]
        public bool ShowGridBalance { get; set; } = true;

        [Parameter]
        public bool ShowGridRemarks { get; set; } = true;

        [Parameter]
        public bool ShowGridAction { get; set; } = true;

        [Parameter]
        public string GridRefNoDisplayName { get; set; } = "Ref No";

        [Parameter]
        public string GridDrAmountDisplayName { get; set; } = "Dr Amount";

        [Parameter]
        public string GridCrAmountDisplayName { get; set; } = "Cr Amount";

        [Parameter]
        public bool EnableOnlinePaymentForMobile{ get; set; } = true;

        /// <summary>
        /// Kept as a string so a value with its unit, such as the default "300px", can be given as
        /// is.
        /// </summary>
        [Parameter]
        public string TransactionGridMaxHeight { get; set; } = "300px";
        [Parameter]
        public RequestType RequestType { get; set; } = RequestType.Add;
        [Parameter]
        
        
        public int ListViewPageSize { get; set; } = 3;
        #endregion
        
        public List<DtoForStudentAccountSetup> StudentAccountSetupList { get; set; } = new();
        
        public List<DtoForStudentAccountSetup> ExistingStudentAccountSetupList { get; set; } = new();
        
        public DtoForTransactionProcessing TransactionProcessing { get; set; } = new();
        
        public List<DtoForPaymentAccount> PaymentAccounts { get; set; } = new();
        
        public List<InvoiceDetail> InvoiceDetails { get; set; } = new();
        
        public List<DtoForUpCommingBilledMonth> UpCommingBilledMonthsForDropdown { get; set; } = new();
        
        public List<DtoForUpCommingBilledMonth> UpCommingBilledMonthsForGrid { get; set; } = new();
        
        /// <summary>
        /// Nullable, but it starts at 0 rather than null, so it reads as a zero balance until it is
        /// set.
        /// </summary>
        public double? BalanceAmount { get; set; } = 0;

        public bool ShowMiscBillDialog { get; set; } = false;

        public bool ShowFeeRecieveDialog { get; set; } = false;

        public bool ShowAccountSetupDialog { get; set; } = false;

        public bool DisableFeeSubmitBtn { get; set; } = true;

        public bool AdvanceAmountConfirmationDialog { get; set; } = false;

        public bool AdvanceAmountConfirmationDialogUsed { get; set; } = false;

        public bool AdvanceAmountConfirm { get; set; } = false;

        public bool ShowReturnAmountTextBox { get; set; } = false;
        public bool ShowAdvanceAmountTextBox { get; set; } = false;

        public bool IsMiscBillPayment { get; set; } = false;

        public bool DisableMiscBillSubmitBtn { get; set; } = true;

        public bool IncomeTypeAlreadyExistsDialog { get; set; } = false;

        public bool ShowIndividualBillDialog { get; set; } = false;

        public bool GenerateIndividualInvoiceConfirmation { get; set; } = false;

        public bool DisableIndividualBillPrimaryBtn { get; set; } = true;
        /// <summary>
        /// The generate invoice button starts with the text "Yes" and starts enabled, because the
        /// flag below defaults to false.
        /// </summary>
        public string GenerateInvoicePrimaryBtnText { get; set; } = "Yes";

        public bool GenerateInvoicePrimaryBtnDisable { get; set; } = false;

        /// <summary>
        /// Created empty rather than left null, so bindings can read its members before a real
        /// account is chosen.
        /// </summary>
        public DtoForFeeReceivedAccount SelectedFeeReceiveAccount { get; set; } = new DtoForFeeReceivedAccount();

        public TenantPaymentGatewayConfiguration TenantPaymentGatewayConfiguration { get; set; } = new TenantPaymentGatewayConfiguration();


        /// <summary>
        /// Students List
        /// </summary>
        [Parameter]
        public List<DtoForStudentDetail> StudentDetails { get; set; } = new();

        /// <summary>
        /// StateHasChanged asks Blazor to render the component again, which is needed when state
        /// changes outside a normal UI event handler.
        /// </summary>
        private void RefreshData()
        {
            StateHasChanged();
        }

        /// <summary>
        /// Matches the income type whose IncomeTypeId equals the component's current IncomeTypeId,
        /// so it can serve as a predicate for Find or Where.
        /// </summary>
        private bool FilterIncomeTypeById(DtoForIncomeType x)
        {
            return x.IncomeTypeId == IncomeTypeId;
        }

        /// <summary>
        /// Compares the invoice detail's Id, not an income type field, against the same
        /// IncomeTypeId used by the filter above.
        /// </summary>
        private bool FilterInvoiceDetailById(InvoiceDetail x)
        {
            return x.Id == IncomeTypeId;
        }

        /// <summary>
        /// This handler and the three below pass the search text unchanged to the grid or child
        /// component each one targets.
        /// </summary>
        private void StudentStatementsSearch(string e)
        {
            StudentStatementsGridView.Search(e);
        }

        void TransactionSearch(string e)
        {
            StudentTransactionsGridView.Search(e);
        }

        void DiscountReportsSearch(string e)
        {
            DiscountReportsGridView.Search(e);
        }

        void PaymentTransactionSearch(string e)
        {
            OnlinePaymentsComponent.SearchPaymentTransaction(e);
        }
        /// <summary>
        /// Returns the child's task instead of awaiting it, so the caller awaits the search to
        /// finish.
        /// </summary>
        Task SearchExternalStatements(string e)
        {
            return ExternalStatementsComponent.SearchExternalStatementsAsync(e);
        }
    }
}
