/*
 * Bundles the per-staff salary rows with the list of salary heads; both lists are null until
 * assigned.
 */
namespace CYRODEX.Shared.HRM;

public class DtoForSalaryWrapper
{
    public List<DtoForStaffDetails> SalariesDetails { get; set; }
    public List<CYRODEX.Shared.Scoms.DtoForSalaryDetail> SalaryHeads { get; set; }
}
