/*
 * One institution's entrance counts (total students, admitted and pending) keyed by institution
 * name.
 */
namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class InstitutionWiseEntranceOverview
{
    public string InstitutionName { get; set; }
    public int TotalStudents { get; set; }
    public int Admitted { get; set; }
    public int Pending { get; set; }
}
