/*
 * Holds the student profile transaction component's shared building blocks: icon and title
 * fragments, grid column sets, row templates for statement and discount entries, and small
 * selector and predicate helpers. Most of these are static, so one delegate is built per type and
 * shared by every component instance. `RenderGridColumns` turns heading/field pairs into a
 * `GridColumns` block of `GridColumn` children. The projection and selector helpers return one
 * field or an anonymous row object for other members to use. For receipt reprints,
 * `UpdateReceiptRePrint` builds a `DtoForRePrintUpdate` from a payment response and passes it to
 * `QueueRePrintUpdate`, which starts the client call without waiting for it.
 */
#nullable disable
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Constants;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Helper;
using CYRODEX.Shared.Dtos.Response;
using System.Linq.Expressions;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileTransactionComponent : ComponentBase
{
    /// <summary>
    /// `AddMarkupContent` inserts the string as raw HTML, so each icon renders as a real
    /// `&lt;i&gt;` element rather than escaped text.
    /// </summary>
    private static readonly RenderFragment RefreshIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-refresh\"></i>");
    private static readonly RenderFragment PdfIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-file-pdf\"></i>");
    private static readonly RenderFragment ExcelIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-file-excel\"></i>");
    private static readonly RenderFragment ViewIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-eye\"></i>");
    private static readonly RenderFragment EditIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-edit\"></i>");
    private static readonly RenderFragment DeleteIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-trash\"></i>");
    private static readonly RenderFragment NextIcon = builder => builder.AddMarkupContent(0, "<i class=\"fa fa-angle-right\"></i>");

    /// <summary>
    /// `AddContent` HTML-encodes plain text. Titles that need a styled `&lt;span&gt;` use
    /// `AddMarkupContent` instead.
    /// </summary>
    private static readonly RenderFragment ReverseTransactionTitle = builder => builder.AddContent(0, "Reverse Transaction");
    private static readonly RenderFragment ConfirmationTitle = builder => builder.AddContent(0, "Confirmation");
    private static readonly RenderFragment DeleteTransactionConfirmationBody = builder => builder.AddMarkupContent(0, "<p>Are you sure you want to delete this transaction?</p>");
    private static readonly RenderFragment FeeReceiveTitle = builder => builder.AddContent(0, "Fee Receive");
    private static readonly RenderFragment AccountSetupTitle = builder => builder.AddMarkupContent(0, "<span class=\"text-uppercase text-center d-block\">Account Setup</span>");
    private static readonly RenderFragment ModifyInvoiceTitle = builder => builder.AddContent(0, "Modify Invoice");
    private static readonly RenderFragment MiscBillTitle = builder => builder.AddContent(0, "Misc Bill");
    private static readonly RenderFragment IndividualInvoiceGenerationTitle = builder => builder.AddMarkupContent(0, "<span class=\"text-uppercase text-center d-block\">Individual Invoice Generation</span>");

    /// <summary>
    /// Each tuple is (heading shown, field name bound). Tuple order is the column order in the
    /// grid.
    /// </summary>
    private static readonly RenderFragment StatementGridColumns = RenderGridColumns(
        ("Date", "SaveDate"),
        ("Account", "AccountName"),
        ("Dr Amount", "DrAmount"),
        ("Cr Amount", "CrAmount"),
        ("Discount", "Discount"),
        ("Remarks", "Remarks"));

    /// <summary>
    /// The headings here differ from the field names, so "Month" binds `MonthName` and "Ref No."
    /// binds `RefNo`.
    /// </summary>
    private static readonly RenderFragment DiscountGridColumns = RenderGridColumns(
        ("Save Date", "SaveDate"),
        ("Ref No.", "RefNo"),
        ("Month", "MonthName"),
        ("Discount", "Discount"),
        ("Remarks", "Remarks"));

    /// <summary>
    /// Left block shows the account badge, the remarks and the save date. Right block shows a
    /// single amount. Sequence numbers are fixed constants per source position so Blazor's diff can
    /// match elements between renders.
    /// </summary>
    private static readonly RenderFragment<DtoForStudentStatement> StatementItemTemplate = context => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-2 align-items-center py-2");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex-grow-1");
        builder.OpenElement(4, "p");
        builder.OpenElement(5, "span");
        builder.AddAttribute(6, "class", "badge bg-primary");
        builder.AddContent(7, context?.AccountName);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(8, "p");
        builder.AddContent(9, context?.Remarks);
        builder.CloseElement();
        builder.OpenElement(10, "p");
        builder.OpenElement(11, "strong");
        builder.AddContent(12, context?.SaveDate);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "d-flex align-items-end flex-column gap-1");
        builder.OpenElement(15, "div");
        // With a null context the lifted comparison `null > 0d` is false, so the else branch runs.
        // For example, CrAmount 250 shows a red 250 whatever DrAmount holds, while CrAmount 0 with
        // DrAmount 500 shows 500 in brand colour.
        if (context?.CrAmount > 0d)
        {
            builder.OpenElement(16, "p");
            builder.AddAttribute(17, "class", "text-danger");
            builder.AddContent(18, context?.CrAmount);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(19, "p");
            builder.AddAttribute(20, "class", "brand-color");
            builder.AddContent(21, context?.DrAmount);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// The badge comes from comparing `Ref` with the enum member names. A `Ref` matching neither
    /// name leaves the first paragraph empty. The right block always shows `Discount`.
    /// </summary>
    private static readonly RenderFragment<DtoForStudentDiscountReport> DiscountItemTemplate = context => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-2 align-items-center py-2");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex-grow-1");
        builder.OpenElement(4, "p");
        // `ToString()` on an enum value yields its member name, so `Ref` must hold exactly
        // "Receipt" or "Invoice" (case-sensitive) to get a badge.
        if (context.Ref == IntimationType.Receipt.ToString())
        {
            builder.AddMarkupContent(5, "<span class=\"badge bg-danger\">Receipt</span>");
        }
        if (context.Ref == IntimationType.Invoice.ToString())
        {
            builder.AddMarkupContent(6, "<span class=\"badge bg-primary\">Invoice</span>");
        }
        builder.CloseElement();
        builder.OpenElement(7, "p");
        builder.AddContent(8, context?.Remarks);
        builder.CloseElement();
        builder.OpenElement(9, "p");
        builder.OpenElement(10, "strong");
        builder.AddContent(11, context?.SaveDate);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex align-items-end flex-column gap-1");
        builder.OpenElement(14, "div");
        builder.OpenElement(15, "p");
        builder.AddAttribute(16, "class", "brand-color");
        builder.AddContent(17, context?.Discount);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    };

    /// <summary>
    /// The lambda captures the `columns` array and walks it on every render. An empty array yields
    /// a `GridColumns` with no children. Repeating sequence numbers 2–4 inside the loop is allowed
    /// because each iteration comes from the same source position.
    /// </summary>
    private static RenderFragment RenderGridColumns(params (string Heading, string Field)[] columns) => builder =>
    {
        builder.OpenComponent<GridColumns>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            foreach (var column in columns)
            {
                columnsBuilder.OpenComponent<GridColumn>(2);
                columnsBuilder.AddComponentParameter(3, "Heading", column.Heading);
                columnsBuilder.AddComponentParameter(4, "Field", column.Field);
                columnsBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// These one-line selectors return a single field so they can be passed as delegates where a
    /// value function is expected.
    /// </summary>
    private static decimal SelectUnPaidBalance(DtoForUnPaidAccount x) => x.Balance;

    private static bool IsApplicable(DtoForStudentAccountSetup accountSetup) => accountSetup.Applicable;

    /// <summary>
    /// The anonymous row also carries `Balance`, which `StatementGridColumns` does not list as a
    /// column.
    /// </summary>
    private static object ToStatementRow(DtoForStudentStatement x) => new { x.SaveDate, x.AccountName, x.DrAmount, x.CrAmount, x.Discount, x.Balance, x.Remarks };

    private static double SelectStatementDrAmount(DtoForStudentStatement x) => x.DrAmount;

    private static double SelectStatementCrAmount(DtoForStudentStatement x) => x.CrAmount;

    private static double SelectStatementDiscount(DtoForStudentStatement x) => x.Discount;

    private static double SelectStatementBalance(DtoForStudentStatement x) => x.Balance;

    /// <summary>
    /// `Ref` is projected even though `DiscountGridColumns` shows no column for it.
    /// </summary>
    private static object ToDiscountRow(DtoForStudentDiscountReport x) => new { x.Ref, x.SaveDate, x.RefNo, x.MonthName, x.Discount, x.Remarks };

    private static decimal SelectDiscountAmount(DtoForStudentDiscountReport x) => x.Discount;

    /// <summary>
    /// The transaction selectors below return `decimal`, while the statement selectors above return
    /// `double`, matching each DTO's field types.
    /// </summary>
    private static object ToTransactionRow(DtoForStudentTransactions x) => new { x.RefNo, x.Ref, x.SaveDate, x.DrAmount, x.CrAmount, x.Discount, x.Balance, x.Remarks };

    private static decimal SelectTransactionDrAmount(DtoForStudentTransactions x) => x.DrAmount;

    private static decimal SelectTransactionCrAmount(DtoForStudentTransactions x) => x.CrAmount;

    private static decimal SelectTransactionDiscount(DtoForStudentTransactions x) => x.Discount;

    /// <summary>
    /// This predicate and the next are exact complements over the three toolbar keys, so every
    /// action lands in exactly one group. The match is case-sensitive, and a null key counts as a
    /// general action.
    /// </summary>
    private static bool IsGeneralAction(DtoForActions x) => x.Key != "refreshBtn" && x.Key != "pdfBtn" && x.Key != "excelBtn";

    private static bool IsRefreshOrExportAction(DtoForActions x) => x.Key == "refreshBtn" || x.Key == "pdfBtn" || x.Key == "excelBtn";

    /// <summary>
    /// `Enum.Parse` is case-sensitive here. It throws `ArgumentException` for an unknown name and
    /// `ArgumentNullException` for null. It also accepts numeric strings such as "2".
    /// </summary>
    private static StudentProfileTransactionType ParseTransactionType(string item) => (StudentProfileTransactionType)Enum.Parse(typeof(StudentProfileTransactionType), item);

    /// <summary>
    /// The string is parsed first, so the same exceptions as in `ParseTransactionType` apply before
    /// any description lookup.
    /// </summary>
    private static string GetTransactionTypeDescription(string item) => EnumHelper.GetDescription(ParseTransactionType(item));

    /// <summary>
    /// Only the first student info's master is checked. If `transactionDetails` or any link in the
    /// chain is null, the right-hand side is null.
    /// </summary>
    private static bool IsContraAccount(DtoForFeeReceivedAccount x, DtoForIntimationInfo transactionDetails) =>
        x.Id == transactionDetails?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.ContraId;

    /// <summary>
    /// Reads `.Value` on `ReceiptId` and `PCount`. If either is null, an
    /// `InvalidOperationException` is thrown and surfaces through the general catch as a toast.
    /// Both user ids fall back to 0 when no staff id is available. The timestamp is UTC text
    /// formatted with the current culture.
    /// </summary>
    private void UpdateReceiptRePrint(FeePaymentResponse feePaymentResponse)
    {
        try
        {
            var rePrintUpdate = new DtoForRePrintUpdate
            {
                StudentId = StudentId,
                MasterId = (feePaymentResponse?.ReceiptId).Value,
                UserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                PUserId = AuthResponse?.EmployeeInfo?.StaffId ?? 0,
                DateTime = DateTime.UtcNow.ToString(),
                PCount = (short)(feePaymentResponse.IntimationInfo?.StudentInfos?.FirstOrDefault()?.IntimationMaster?.PCount).Value,
                IntimationType = IntimationType.Receipt
            };
            // The update is handed off without awaiting, so these catch blocks only cover building
            // the DTO, not the HTTP call itself.
            QueueRePrintUpdate(rePrintUpdate);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures are handed to the shared handler, which reports through the toast
            // service.
            HandleException.HttpRequestException(ex, ToastService, null);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true, null);
        }
    }

    private void QueueRePrintUpdate(DtoForRePrintUpdate rePrintUpdate)
    {
        // `Task.Run` returns at once and the resulting task is not kept, so this method completes
        // before the reprint update reaches the server.
        Task.Run(async () => await TransactionClient.UpdateTransactionRePrintAsync(rePrintUpdate).ConfigureAwait(false));
    }

    /// <summary>
    /// The closure captures the three arguments, so each rendered button keeps its own master id
    /// and type when clicked later.
    /// </summary>
    private Action CreateRePrintHandler(int masterId, DtoForIntimationInfo transactionDetails, IntimationType refType) =>
        () => RePrint(masterId, transactionDetails, refType);

    /// <summary>
    /// Passes this component and the action's function name to the action service. A null action
    /// passes a null function name.
    /// </summary>
    private Action CreateActionClickHandler(DtoForActions action) =>
        () => ActionService.HandleActionClick(this, action?.Function);

    /// <summary>
    /// This is an instance method because it reads `ShowTransactionActionIconsOnly`. The label span
    /// is added only when that flag is false, and it is hidden on mobile through its class.
    /// </summary>
    private RenderFragment RenderActionContent(DtoForActions action) => builder =>
    {
        builder.OpenElement(0, "i");
        builder.AddAttribute(1, "class", action?.Icon);
        builder.CloseElement();
        if (!ShowTransactionActionIconsOnly)
        {
            builder.OpenElement(2, "span");
            builder.AddAttribute(3, "class", "hide_on_mobile ms-1");
            builder.AddContent(4, action?.DisplayName);
            builder.CloseElement();
        }
    };

    /// <summary>
    /// Icon-only variant with no label. It needs no instance state, so it is static.
    /// </summary>
    private static RenderFragment RenderActionIcon(DtoForActions action) => builder =>
    {
        builder.OpenElement(0, "i");
        builder.AddAttribute(1, "class", action?.Icon);
        builder.CloseElement();
    };
}
