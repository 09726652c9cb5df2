/*
 * Lists, fetches and generates certificates through endpoints under scomsinfo, using the
 * HttpClient passed to the primary constructor as it is. Each method catches HttpRequestException.
 * GetCertificateAsync maps 404 and 204 to null. Every other caught failure is rethrown as a new
 * HttpRequestException that carries only the message, so its StatusCode is null and the original
 * is not attached as the inner exception.
 */
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Scoms;
using System.Net.Http.Json;
using System.Text.Json;
using CYRODEX.Client.Helpers;

namespace CYRODEX.Client.Services.Students
{
    public class CertificateClient(HttpClient httpClient) : ICertificateClient
    {
        public async Task<GeneratedCertificates?> GetCertificatesAsync(DtoForCertificateFilter certificateFilter)
        {
            try
            {
                // The status is not checked, so an error body is deserialized into
                // GeneratedCertificates the same way as a success body.
                var response = await httpClient.PostAsJsonAsync("scomsinfo/api/1/Certificate/getcertificates", certificateFilter).ConfigureAwait(false);
                var context = await response.Content.ReadAsStringAsync();
                return JsonSerializer.Deserialize<GeneratedCertificates>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (HttpRequestException ex)
            {
                // Callers that branch on StatusCode see null here, and the stack trace now starts
                // at this method.
                throw new HttpRequestException(ex.Message);
            }
        }

        public async Task<DtoForCertificateDash?> GetCertificateAsync(int certificateId)
        {
            try
            {
                // The null passed here is GetFromJsonOrAsync's fallback; a 404 or 204 caught below
                // also gives null.
                return await httpClient.GetFromJsonOrAsync<DtoForCertificateDash>($"scomsinfo/api/1/Certificate/getcertificate?certificateId={certificateId}", null).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (ex.StatusCode == System.Net.HttpStatusCode.NotFound || ex.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    return null;
                }
                throw new HttpRequestException(ex.Message);
            }
        }

        public async Task<CertificateGenerationResponse?> GenerateCertificateAsync(DtoForCertificateDash generateCertificate)
        {
            try
            {
                var response = await httpClient.PostAsJsonAsync("scomsinfo/api/1/Certificate/generatecertificate", generateCertificate).ConfigureAwait(false);
                var context = await response.Content.ReadAsStringAsync();
                return JsonSerializer.Deserialize<CertificateGenerationResponse>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            }
            catch (HttpRequestException ex)
            {
                throw new HttpRequestException(ex.Message);
            }
        }
    }
}
