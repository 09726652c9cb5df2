/*
 * Tenant issue categories 1 to 5, each with a Description label; Other reads "Others".
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum TenantIssueType
{
    [Description("Student Info")]
    StudentInfo =1,
    [Description("Student Account")]
    StudentAccount =2,
    [Description("General Account")]
    GeneralAccount =3,
    [Description("General")]
    General =4,
    [Description("Others")]
    Other =5
}
