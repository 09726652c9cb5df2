/*
 * Names the category a file request targets, with values 1 to 27.
 */
namespace CYRODEX.Shared.Enum
{
    public enum FileRequestFor
    {
        Student = 1,
        Staff = 2,
        Parent = 3,
        Banner = 4,
        IdCard = 5,
        GradeSheetA4 = 6,
        GradeSheetA5 = 7,
        HomeWork = 8,
        Notice = 9,
        Logo = 10,
        TempFile = 11,
        Documentations = 12,
        Lms = 13,
        Communication = 14,
        Vouchers = 15,
        Aims = 16,
        Subscription = 17,
        SubscriptionDocument = 18,
        Conversation = 19,
        /// <summary>
        /// Documentation (20) and Documentations (12) are separate values, so match the exact
        /// member.
        /// </summary>
        Documentation = 20,
        ExportImageSetting = 21,
        /// <summary>
        /// HomeWork (8) and Homework (22) differ only in case, so case-insensitive name parsing
        /// cannot tell them apart.
        /// </summary>
        Homework = 22,
        OrganizationAssets = 23,
        StudentPicture = 24,
        StudentProfilePicture = 25,
        Student_Document = 26,
        TransactionPdfPrint = 27
    }
}
