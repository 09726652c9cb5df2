namespace CYRODEX.Shared.Scoms;

public class DtoForClassTeacherInfo
{
    public int ClassId { get; set; }
    public int StaffId { get; set; }
    public int SectionId { get; set; }
    public int OfficeId { get; set; }
    public int YearId { get; set; }
}
