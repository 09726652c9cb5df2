namespace CYRODEX.Shared.Scoms;

public class DtoForTeacherSchedule
{
    public string Sun { get; set; }
    public string Mon { get; set; }
    public string Tue { get; set; }
    public string Wed { get; set; }
    public string Thu { get; set; }
    public string Fri { get; set; }
    public string Sat { get; set; }
}
