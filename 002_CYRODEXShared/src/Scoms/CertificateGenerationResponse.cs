/*
 * Reports whether a certificate was generated, with its id and a message.
 */
namespace CYRODEX.Shared.Scoms;

public class CertificateGenerationResponse
{
    public bool IsSuccess { get; set; }
    public int CertificateId { get; set; }
    public string Message { get; set; }
}
