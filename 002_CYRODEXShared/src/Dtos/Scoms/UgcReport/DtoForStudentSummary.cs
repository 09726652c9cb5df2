/*
 * One labelled student count, with Nos as a long and a TypeId.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForStudentSummary
{
    public string Name { get; set; }
    public long Nos { get; set; }
    public int TypeId { get; set; }
}
