/*
 * String keys for menus, screen components and action buttons, so code compares against a constant
 * instead of a typed literal. Most values are the constant name with a lower-case first letter,
 * but several are not: AccountingReport is accountingReports, BirthdayCardComponent is
 * birthdayCard, MarksEntryComponent is marksEntry and EvaluationEntryComponent is evaluationEntry.
 * Anything that matches on these keys needs the exact value, not the constant name.
 */
namespace Allevik.Scoms.Shared.Constants
{
    public static class MenuKeyConstant
    {
        public const string Students = "students";
        public const string Hr = "hr";
        public const string StudentProfile = "studentProfile";
        public const string ParentProfile = "parentProfile";
        public const string StaffProfile = "staffProfile";

        /// <summary>
        /// Only SubLedgerComponent keeps Component in its value; TransactionComponent is just
        /// transaction.
        /// </summary>
        public const string TransactionComponent = "transaction";
        public const string SubLedgerComponent = "subLedgerComponent";
        public const string Accounting = "accounting";
        public const string AccountingReport = "accountingReports";

        public const string StudentPrint = "studentPrint";
        public const string BirthdayCardComponent = "birthdayCard";

        public const string Academic = "academic";
        public const string SubmitData = "submitData";
        public const string MarksEntryComponent = "marksEntry";
        public const string EvaluationEntryComponent = "evaluationEntry";

        public const string Homework = "homework";
        public const string HomeworkComponent = "homeworkComponent";

        public const string StudentAttendance = "studentAttendance";
        /// <summary>
        /// The value, studentSubmitAttendace, is not this constant's name in camelCase; anything
        /// that matches on it must use this exact text.
        /// </summary>
        public const string StudentSubmitAttendance = "studentSubmitAttendace";

        /// <summary>
        /// PdfAction and ExcelAction are distinct keys from PdfBtn and ExcelBtn below; a check
        /// against one does not match the other.
        /// </summary>
        public const string PdfAction = "pdfAction";
        public const string ExcelAction = "excelAction";

        public const string ExamAttendanceEntry = "examAttendanceEntry";

        public const string Crm = "crm";
        public const string CrmProfile = "crmProfile";
        public const string CrmContactProfile = "crmContactProfile";

        public const string AdminConsole = "adminConsole";
        public const string TenantProfile = "tenantProfile";

        public const string TransferMarksAction = "transferMarksAction";   

        public const string VendorProfile = "vendorProfile";

        /// <summary>
        /// Button keys end in Btn, as action keys such as BookIssueAction end in Action.
        /// </summary>
        public const string AddBtn = "addBtn";
        public const string DeleteBtn = "deleteBtn";
        public const string PdfBtn = "pdfBtn";
        public const string ExcelBtn = "excelBtn";
        public const string RefreshBtn = "refreshBtn";

        public const string SalesRegisters = "salesRegisters";
        public const string PerformaRegisters = "performaRegisters";

        /// <summary>
        /// AIMS is the only all-capital constant here; its value is lowercase aims.
        /// </summary>
        public const string AIMS = "aims";
        public const string CommitteeProfile = "committeeProfile";
        public const string ContactPersonProfile = "contactPersonProfile";
        public const string EntityProfile = "entityProfile";
        public const string MemberProfile = "memberProfile";

        public const string Settings = "settings";

        public const string CashReceiveBtn = "cashReceiveBtn";
        public const string GenerateInvoiceBtn = "generateInvoiceBtn";

        public const string BookIssueAction = "bookIssueAction";
        public const string BookRequestAction = "bookRequestAction";

        public const string BulkOpeningEntries = "bulkOpeningEntries";
        public const string LessonPlans = "lessonPlans";
        public const string DailyLessonPlans = "dailyLessonPlans";
        public const string YearlyLessonPlans = "yearlyLessonPlans";
        public const string TerminalLessonPlans = "terminalLessonPlans";

        public const string ProductConversion = "productConversion";
        public const  string ApplicationInsightsReport = "applicationInsightsReport"; 
    }
}
