using CYRODEX.Shared.Scoms;

namespace CYRODEX.Client.Interface.Students
{
    /// <summary>
    /// Client contract for certificates. A single certificate is fetched by int id as
    /// DtoForCertificateDash, and that same type is the input to GenerateCertificateAsync. Filtered
    /// lists come back as GeneratedCertificates, and generation returns
    /// CertificateGenerationResponse rather than the shared Response.
    /// </summary>
    public interface ICertificateClient
    {
        /// <summary>
        /// Get certificate by id
        /// </summary>
        /// <remarks>
        /// Route for client side : api/certificate/[controller]/[action]
        /// </remarks>
        /// <param name="certificateId"></param>
        /// <returns></returns>
        Task<DtoForCertificateDash> GetCertificateAsync(int certificateId);

        /// <summary>
        /// All certificates
        /// </summary>
        /// <remarks>
        /// Route for client side : api/certificate/[controller]/[action]
        /// </remarks>
        /// <param name="certificateFilter"></param>
        /// <returns></returns>
        Task<GeneratedCertificates> GetCertificatesAsync(DtoForCertificateFilter certificateFilter);

        /// <summary>
        /// Generate certificate
        /// </summary>
        /// <remarks>
        /// Route for client side : api/certificate/[controller]/[action]
        /// </remarks>
        /// <param name="generateCertificate"></param>
        /// <returns></returns>
        Task<CertificateGenerationResponse> GenerateCertificateAsync(DtoForCertificateDash generateCertificate);
    }
}
