/*
 * Certificate dashboard rows paired with a separate RowCount value.
 */
namespace CYRODEX.Shared.Scoms;

public class GeneratedCertificates
{
    public int RowCount { get; set; }
    public List<DtoForCertificateDash> Certificates { get; set; }
}
