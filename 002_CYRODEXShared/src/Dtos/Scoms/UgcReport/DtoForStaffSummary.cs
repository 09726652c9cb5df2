namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForStaffSummary
{
    public string Name { get; set; }
    public string Nos { get; set; }
}
