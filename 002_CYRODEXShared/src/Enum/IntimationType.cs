/*
 * Intimation kinds 1 to 28; the first four use short names with Description labels.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum IntimationType
    {
        /// <summary>
        /// B and P show "Invoice" and "Receipt" only through their Description; the members named
        /// Invoice (15) and Receipt (23) are other values.
        /// </summary>
        [Description("Invoice")]
        B = 1,
        [Description("Receipt")]
        P = 2,

        /// <summary>
        /// Ir and Rr carry reverse labels but differ from InvoiceReverse (16) and ReceiptReverse
        /// (24).
        /// </summary>
        [Description("Invoice Reverse")]
        Ir = 3,
        [Description("Receipt Reverse")]
        Rr = 4,
        InvoiceDueBill = 5,
        Admission = 6,
        Bill = 7,
        BillPrinted = 8,
        BookInvoice = 9,
        Bus = 10,
        Cancel = 11,
        CashReceipt = 12,
        Fees = 13,
        Fine = 14,
        Invoice = 15,
        InvoiceReverse = 16,
        Misc = 17,
        MonthlyFee = 18,
        MonthlyInvoice = 19,
        MonthlyPayment = 20,
        OtherIntimation = 21,
        RealTime = 22,
        Receipt = 23,
        ReceiptReverse = 24,
        Receive = 25,
        Reverse = 26,
        StudentAdmission = 27,
        TutionFee = 28
    }
}
