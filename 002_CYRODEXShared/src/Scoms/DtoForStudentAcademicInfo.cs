/*
 * Pairs a list of years with a list of classes, each entry an id and a name; neither list has an
 * initializer, so either may be null.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForStudentAcademicInfo
{
    public List<StudentYears> Years { get; set; }
    public List<StudentClasses> Classes{ get; set; }
}

public class StudentYears
{
    public short YearId { get; set; }
    public string YearName { get; set; }
}

public class StudentClasses
{
    public short ClassId { get; set; }
    public string ClassName { get; set; }
}
