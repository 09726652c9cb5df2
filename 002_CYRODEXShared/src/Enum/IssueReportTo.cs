/*
 * Recipients of an issue report, numbered 1 to 6; zero unnamed.
 */
namespace CYRODEX.Shared.Enum
{
    public enum IssueReportTo
    {
        TenantProvider = 1,
        TenantConsumer = 2,
        Allevik = 3,
        SCOMS = 4,
        SysAdmin = 5,
        Technical = 6
    }
}
