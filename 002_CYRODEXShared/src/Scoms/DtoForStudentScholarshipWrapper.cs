/*
 * Pairs income heads with student wrappers for scholarship data; both lists start empty.
 */
using CYRODEX.Shared.Scoms.StudentTransaction;

namespace CYRODEX.Shared.Scoms;

public class DtoForStudentScholarshipWrapper
{
    public List<DtoForIncomeHead> IncomeHeads { get; set; } = new();
    public List<DtoForStudentWrapper> StudentWrappers { get; set; } = new();
}
