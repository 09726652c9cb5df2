namespace CYRODEX.Shared.Scoms;

public class StudentClassPeriodDto
{
    public string PeriodName { get; set; }
    public short ClassId { get; set; }
    public string StartTime { get; set; }
    public string EndTime { get; set; }
    public int PeriodId { get; set; }
}
