namespace CYRODEX.Shared.HRM.Leave;

public class DtoForLeaveConfiguration
{
    public int Year { get; set; }
    public bool IsActive { get; set; }
    public int AyearId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
    public int Id { get; set; }
    public int CreatedBy { get; set; }
    public int LastUpdatedBy { get; set; }
    public DateTime CreatedOn { get; set; }
    public DateTime UpdatedOn { get; set; }
    public int TypeId { get; set; }
    public string LeaveDays { get; set; }
}
