namespace CYRODEX.Shared.Scoms;

public class CertificateGenerationResponse
{
}
