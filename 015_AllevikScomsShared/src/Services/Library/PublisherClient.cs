/*
 * Wraps the library service's publisher endpoints in typed calls. Each method sends a request on
 * the injected HttpClient, whose base address must resolve these relative paths, and turns the
 * JSON reply into publisher data or a Response.
 */
using CYRODEX.Shared.Scoms.Library;
using System.Net.Http.Json;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Shared.Services.Library;

public class PublisherClient : IPublisherClient
{
    private readonly HttpClient httpClient;

    public PublisherClient(HttpClient httpClient) => this.httpClient = httpClient;
   
    public async Task<List<DtoForPublisher>> GetPublishersAsync()
    {
        // A non-success status throws HttpRequestException, but a literal JSON null body comes
        // back as null.
        var response = await httpClient.GetFromJsonAsync<List<DtoForPublisher>>($"library/api/1/Publisher/getpublishers");
        return response!;
    }
    
    public async Task<DtoForPublisher> GetPublisherAsync(int publisherId)
    {
        var response = await httpClient.GetFromJsonAsync<DtoForPublisher>($"library/api/1/Publisher/getpublisher?publisherId={publisherId}")!;
        return response!;
    }

    public async Task<Response> SubmitPublisherAsync(DtoForPublisher publisher)
    {
        // The status code is not checked, so the reply body is read as a Response even when the
        // post fails.
        var response = await httpClient.PostAsJsonAsync("library/api/1/Publisher/submitpublisher", publisher);
        return (await response.Content.ReadFromJsonAsync<Response>())!;
    }
}
