/*
 * Entrance totals for requests, admitted and pending, with a per-institution breakdown list that
 * stays null until assigned.
 */
namespace CYRODEX.Shared.Scoms.StudentEntrance;

public class DtoForEntranceOverview
{
    public int TotalRequest { get; set; }
    public int Admitted { get; set; }
    public int Pending { get; set; }
    public List<InstitutionWiseEntranceOverview> InstitutionWiseEntranceOverviews { get; set; }
}
