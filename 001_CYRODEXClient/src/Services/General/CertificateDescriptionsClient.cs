/*
 * Reads and submits certificate descriptions through the general API, fetching all of them, one by
 * numeric id, or one by BoardType. Reads map a 404 to an empty result, either an empty list or a
 * new default DTO, so callers get a non-null value for a missing record. Every other
 * HttpRequestException is rethrown as a plain Exception that carries only the message, dropping
 * the status code and the inner exception.
 */
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using System;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;

namespace CYRODEX.Client.Services.General;

public class CertificateDescriptionsClient(HttpClient httpClient) : ICertificateDescriptionsClient
{
    public async Task<Response?> SubmitCertificateDescriptionAsync(DtoForCertificateDescriptions certificateDescription)
    {
        try
        {
            // The path has no leading slash, so it resolves against the HttpClient base address
            // including any path that address has, unlike the slash-rooted paths in the other
            // clients.
            var response = await httpClient.PostAsJsonAsync("general/api/1/CertificateDescription/submitcertificatedescription", certificateDescription).ConfigureAwait(false);
            var context = await response.Content.ReadAsStringAsync();
            return JsonSerializer.Deserialize<Response>(context, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
        }
        catch (HttpRequestException ex)
        {
            throw new Exception(ex.Message);
        }
    }
    public async Task<List<DtoForCertificateDescriptions>?> GetCertificateDescriptionsAsync()
    {
        try
        {
            return await httpClient.GetFromJsonAsync<List<DtoForCertificateDescriptions>>("general/api/1/CertificateDescription/getcertificatedescriptions").ConfigureAwait(false);
        }
        catch (System.Net.Http.HttpRequestException ex) when(ex.StatusCode==HttpStatusCode.NotFound)
        {
            return [];
        }
        catch (HttpRequestException ex)
        {
            throw new Exception(ex.Message);
        }
    }
    public async Task<DtoForCertificateDescriptions?> GetCertificateDescriptionAsync(int id)
    {
        try
        {
            return await httpClient.GetFromJsonAsync<DtoForCertificateDescriptions>($"general/api/1/CertificateDescription/getcertificatedescription?id={id}").ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when(ex.StatusCode==HttpStatusCode.NotFound)
        {
            // A default-constructed DTO, not null, marks a missing id, so callers must tell it
            // apart from a real record by its contents.
            return new DtoForCertificateDescriptions();
        }
        catch (HttpRequestException ex)
        {
            throw new Exception(ex.Message);
        }
    }
    public async Task<DtoForCertificateDescriptions?> GetCertificateDescriptionAsync(BoardType type)
    {
        try
        {
            // The enum is interpolated with ToString, so a defined member is sent by its name and
            // an undefined value by its number.
            return await httpClient.GetFromJsonAsync<DtoForCertificateDescriptions>($"general/api/1/CertificateDescription/getcertificatedescriptionbytype?type={type}").ConfigureAwait(false);
        }
        catch (System.Net.Http.HttpRequestException ex) when(ex.StatusCode==HttpStatusCode.NotFound)
        {
            return new DtoForCertificateDescriptions();
        }
        catch (HttpRequestException ex)
        {
            throw new Exception(ex.Message);
        }
    }
}
