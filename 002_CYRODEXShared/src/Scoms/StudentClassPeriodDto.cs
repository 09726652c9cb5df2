/*
 * One class period: name, short class id, period id, and start and end times as TimeSpan values.
 */
namespace CYRODEX.Shared.Scoms;

public class StudentClassPeriodDto
{
    public string PeriodName { get; set; }
    public short ClassId { get; set; }
    public System.TimeSpan StartTime { get; set; }
    public System.TimeSpan EndTime { get; set; }
    public int PeriodId { get; set; }
}
