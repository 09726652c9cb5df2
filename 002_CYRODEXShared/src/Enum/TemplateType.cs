using System.ComponentModel;

namespace CYRODEX.Shared.Enum
{
    /// <summary>
    /// Only the first four members have explicit values; Invoice onward follow from 5 in declared
    /// order, so Invoice is 5 and DepositSlip is 21. Inserting or reordering members after
    /// IdCardStaff renumbers every later template type. Members without a Description show their
    /// member names.
    /// </summary>
    public enum TemplateType
    {
        [Description("Admit Card")]
        AdmitCard = 1,
        Certificate = 2,
        [Description("Student ID Card")]
        IdCardStudent = 3,
        [Description("Staff ID Card")]
        IdCardStaff = 4,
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
        DepositSlip
    }
}
