namespace CYRODEX.Shared.HRM.Leave;

public class DtoForApplicableLeaves
{
    public int TypeId { get; set; }
    public decimal Balance { get; set; }
}
