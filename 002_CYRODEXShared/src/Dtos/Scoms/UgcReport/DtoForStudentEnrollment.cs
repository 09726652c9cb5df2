/*
 * Student counts for one program and class, held as a list of DtoForStudentSummary entries.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForStudentEnrollment
{
    public List<DtoForStudentSummary> StudentSummaries { get; set; }
    public string Program { get; set; }
    public string ClassName { get; set; }
}
