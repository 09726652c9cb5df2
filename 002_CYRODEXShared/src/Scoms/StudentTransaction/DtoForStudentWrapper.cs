/*
 * One student's summary (id, name, class, section, parent, mobile, roll number, scholarship type
 * and status), all text except the id, with a list of DtoForStudentAccountSetup entries.
 */
namespace CYRODEX.Shared.Scoms.StudentTransaction;

public class DtoForStudentWrapper
{
    public List<CYRODEX.Shared.Scoms.DtoForStudentAccountSetup> StudentAccountSetups { get; set; }
    public int StudentId { get; set; }
    public string Name { get; set; }
    public string ClassName { get; set; }
    public string SectionName { get; set; }
    public string ParentName { get; set; }
    public string MobileNo { get; set; }
    public string RollNo { get; set; }
    public string ScholarshipType { get; set; }
    public string Status { get; set; }
}
