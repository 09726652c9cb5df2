namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveCategory
{
    public int LeaveCategoryId { get; set; }
    public string LeaveCategory { get; set; }
}
