/*
 * Document template kinds; AdmitCard to IdCardStaff are fixed at 1 to 4, and the implicit members
 * after them run on to DepositSlip at 21.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    public enum TemplateType
    {
        [Description("Admit Card")]
        AdmitCard = 1,
        Certificate = 2,
        [Description("Student ID Card")]
        IdCardStudent = 3,
        [Description("Staff ID Card")]
        IdCardStaff = 4,
        /// <summary>
        /// Invoice takes 5 and Receipt 6; a member inserted above here would renumber every
        /// implicit value after it, down to DepositSlip.
        /// </summary>
        Invoice,
        Receipt,
        [Description("Grade Sheet")]
        GradeSheet,
        Voucher,
        [Description("Birthday Card")]
        BirthdayCard,
        [Description("Bus Card")]
        BusCard,
        [Description("Dues Reminder")]
        DuesReminder,
        [Description("Employee Birthday Card")]
        EmployeeBirthdayCard,
        [Description("Debit Note")]
        DebitNote,
        [Description("Credit Note")]
        CreditNote,
        Recommendation,
        [Description("Sales Invoice")]
        SalesInvoice,
        [Description("Sales Credit Note")]
        SalesCreditNote,
        Performa,
        [Description("POS")]
        Pos,
        [Description("Meal Wallet")]
        MealWallet,
        [Description("Deposit Slip")]
        DepositSlip,
        /// <summary>
        /// Explicit numbering resumes at 22, directly after DepositSlip, so the two blocks share no
        /// value.
        /// </summary>
        AdmitCardDesign = 22,
        Bill = 23,
        BillReturn = 24,
        BusFee = 25,
        Contract = 26,
        CreditVoucher = 27,
        /// <summary>
        /// EmpBirthdayCard (28) and StaffBirthday (41) are distinct from EmployeeBirthdayCard (12).
        /// </summary>
        EmpBirthdayCard = 28,
        Evaluation = 29,
        Fee = 30,
        Fine = 31,
        Grade = 32,
        GstInvoice = 33,
        IdCard = 34,
        Intimation = 35,
        PurchaseOrder = 36,
        Quotation = 37,
        Reminder = 38,
        SalaryVoucher = 39,
        SalesReceipt = 40,
        StaffBirthday = 41,
        /// <summary>
        /// StaffIdCard (42) differs from IdCardStaff (4), and IdCard (34) differs from both.
        /// </summary>
        StaffIdCard = 42,
        StudentReceipt = 43
    }
}
