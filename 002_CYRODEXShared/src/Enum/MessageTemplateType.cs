/*
 * Message template kinds numbered 1 to 7, from BillGeneration to PasswordResetByAdmin.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MessageTemplateType
    {
        BillGeneration = 1,
        CaseAssignment = 2,
        CaseEscelate = 3,
        GeneralUserRegister = 4,
        IssueReport = 5,
        PasswordReset = 6,
        PasswordResetByAdmin = 7
    }
}
