/*
 * One labelled count: a Name with its Nos value held as an int.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public class DtoForStaffSummary
{
    public string Name { get; set; }
    public int Nos { get; set; }
}
