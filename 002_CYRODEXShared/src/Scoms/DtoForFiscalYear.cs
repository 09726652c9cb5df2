/*
 * A short fiscal year id with its FBsYear and FAdYear labels stored as strings.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForFiscalYear
{
    public short FYearId { get; set; }
    public string FBsYear { get; set; }
    public string FAdYear { get; set; }
}
