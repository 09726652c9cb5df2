/*
 * Defines a leave type for an office and year, with its category, whether it is active, and
 * whether a review is required and by whom.
 */
namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveType
{
    public int Id { get; set; }
    public string Type { get; set; }
    public DateTime CreatedOn { get; set; }
    public int CreatedBy { get; set; }
    public DateTime DateTimeUpdated { get; set; }
    public int LastUpdatedBy { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public bool ReviewRequired { get; set; }
    /// <summary>
    /// ReviewerId is a plain int, so an unset reviewer holds 0.
    /// </summary>
    public int ReviewerId { get; set; }
    public bool ReviewerIsManager { get; set; }
    public int LeaveTypeId { get; set; }
    public string LeaveType { get; set; }
    public short CategoryId { get; set; }
    public bool IsActive { get; set; }
}
