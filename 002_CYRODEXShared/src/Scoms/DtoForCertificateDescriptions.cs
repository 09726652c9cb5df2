/*
 * Stores description text for each board type within an office and year, keyed by Id.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForCertificateDescriptions
{
    public string Descriptions { get; set; }
    public CYRODEX.Shared.Enum.BoardType Type { get; set; }
    public int Id { get; set; }
    public int YearId { get; set; }
    public int OfficeId { get; set; }
}
