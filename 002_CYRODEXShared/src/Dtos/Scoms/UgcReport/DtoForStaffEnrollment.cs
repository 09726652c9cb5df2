/*
 * Groups staff counts by group and position within one office, each count a DtoForStaffSummary
 * with a name and a number, plus a Key string.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForStaffEnrollment
{
    public List<DtoForStaffSummary> StaffSummaries { get; set; }
    public string GroupName { get; set; }
    public string PositionName { get; set; }
    public int OfficeId { get; set; }
    public string OfficeName { get; set; }
    public string Key { get; set; }
}
