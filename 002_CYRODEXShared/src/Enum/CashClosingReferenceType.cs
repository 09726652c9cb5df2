/*
 * Implicit values run 0 to 6 in order, so reordering members renumbers them.
 */
namespace CYRODEX.Shared.Enum;

public enum CashClosingReferenceType
{
    OpeningCash,
    Voucher,
    InvoiceAndReceipt,
    ClosingCash,
    CashClosing,
    OpeningCashClosing,
    Total
}
