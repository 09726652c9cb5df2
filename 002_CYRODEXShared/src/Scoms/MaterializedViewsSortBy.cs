/*
 * Keys for sorting materialized view rows, numbered implicitly from FiscalYear at 0 to RefNo at
 * 22, so reordering members changes every later value.
 */
namespace CYRODEX.Shared.Scoms;
public enum MaterializedViewsSortBy
{
    FiscalYear,
    BillNo,
    CustomerName,
    CustomerPan,
    BillDate,
    Amount,
    Discount,
    TaxableAmount,
    NonTaxableAmount,
    TaxAmount,
    TotalAmount,
    SyncWithIrd,
    IsBillPrinted,
    IsBillActive,
    PrintedTime,
    EnteredBy,
    PrintedBy,
    IsRealTime,
    PaymentMethod,
    PaymentType,
    VatRefundAmount,
    TransactionId,
    RefNo
}
