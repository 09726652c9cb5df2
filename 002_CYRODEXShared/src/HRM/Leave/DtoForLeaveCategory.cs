/*
 * Pairs a short leave category id with its name.
 */
namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveCategory
{
    public short LeaveCategoryId { get; set; }
    public string LeaveCategory { get; set; }
}
