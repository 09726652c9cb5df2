/*
 * One academic year id with the CYear, SYear, Sadyear and Cadyear strings.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForYear
{
    public short AyearId { get; set; }
    public string CYear { get; set; }
    public string SYear { get; set; }
    public string Sadyear { get; set; }
    public string Cadyear { get; set; }
}
