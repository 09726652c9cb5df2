namespace CYRODEX.Shared.Scoms;

public class GeneratedCertificates
{
    public int RowCount { get; set; }
    public string Certificates { get; set; }
}
