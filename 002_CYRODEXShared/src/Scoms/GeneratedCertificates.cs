namespace CYRODEX.Shared.Scoms;

public class GeneratedCertificates
{
    public int RowCount { get; set; }
    public List<CYRODEX.Shared.Dtos.Auth.CertificateDto> Certificates { get; set; }
}
