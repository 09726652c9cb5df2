/*
 * Report formats 1 to 4; None is 1, not the default zero.
 */
namespace CYRODEX.Shared.Enum
{
    public enum HospitalReportType
    {
        None = 1,
        Tabular = 2,
        Text = 3,
        Document = 4,
    }
}
