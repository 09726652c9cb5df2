/*
 * Handles file storage through the server: uploads by multipart form or JSON, file listings with
 * or without metadata, single files, templates, downloads and deletions. Failures reach the caller
 * in different ways. Uploads and download deserialize the body whatever the status, and
 * FetchFilesAsync maps a 404 to an empty list. GetTemplateAsync turns every failure into an empty
 * string, and the two deletes discard the response.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Helpers;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Download;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Storage;
using CYRODEX.Shared.Scoms;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace CYRODEX.Client.Services.General;

public class StorageClient : IStorageClient
{
    private readonly HttpClient httpClient;
    private readonly ILocalStorageService? localStorageService;

    /// <summary>
    /// When no ILocalStorageService is supplied, localStorageService defaults to null, and that
    /// null is what the helper receives.
    /// </summary>
    public StorageClient(HttpClient httpClient, ILocalStorageService localStorageService =null)
    {
        this.httpClient=httpClient;
        this.localStorageService = localStorageService;
        // The helper runs once, in the constructor, before any request is made through this
        // client.
        HttpClientHelper.SetTokenInHeader(this.httpClient, this.localStorageService);
    }
    public async Task<Response> UploadFileAsync(MultipartFormDataContent content)
    {
        // The caller builds the MultipartFormDataContent, including its field names and file
        // parts, and it is sent as the request body as built.
        var response=await httpClient.PostAsync($"/general/api/1/storage/fileupload", content).ConfigureAwait(false);
        var result = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(result, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
    }

    public async Task<Response> UploadFileV2Async(DtoForFileUpload fileUpload)
    {
        var response = await httpClient.PostAsJsonAsync($"/general/api/1/storage/fileuploadv2", fileUpload).ConfigureAwait(false);
        var result = await response.Content.ReadAsStringAsync();
        return System.Text.Json.JsonSerializer.Deserialize<Response>(result, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
    }

    public async Task<string> FetchFileAsync(string containerName, string fileName)
    {
        // The body must be a JSON string literal, not raw file bytes. GetFromJsonAsync throws on a
        // non-success status.
        return await httpClient.GetFromJsonAsync<string>($"general/api/1/Storage/file?routeName={containerName}&fileName={fileName}").ConfigureAwait(false);
        
    }
    public async Task<List<string>> FetchFilesAsync(string containerName)
    {
        // Only a 404 becomes an empty list; any other error status or network failure still throws
        // to the caller.
        try
        {
            return await httpClient.GetFromJsonAsync<List<string>>($"general/api/1/Storage/filelist?routeName={containerName}").ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            return new List<string>();
        }
    }

    public async Task<List<DtoForFilesWithMetadata>> FetchFileWithMetaDataAsync(string routeName)
    {
        return await httpClient.GetFromJsonAsync<List<DtoForFilesWithMetadata>>($"general/api/1/Storage/fileslistwithmetadata?routeName={routeName}").ConfigureAwait(false);
    }

    public async Task RemoveFileAsync(string fileUrl)
    {
        // The response is discarded, so the task completes once a reply arrives, whatever its
        // status; only a transport failure throws.
        await httpClient.DeleteAsync($"general/api/1/Storage/deletefile?fileUrl={fileUrl}").ConfigureAwait(false);
    }

    public async Task<string> GetTemplateAsync(string root, string containerName, string fileName)
    {
        try
        {
            // The template text is returned raw rather than JSON-deserialized. A non-success
            // status, a 404 exception, or any other exception, cancellation included, each give
            // string.Empty.
            var response = await httpClient.GetAsync($"general/api/1/Storage/template?root={root}&containerName={containerName}&fileName={fileName}").ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            }
            else
            {
                return string.Empty;
            }
        }
        catch (HttpRequestException ex) when (ex.StatusCode == HttpStatusCode.NotFound)
        {
            return string.Empty;
        }
        catch (Exception)
        {
            return string.Empty;
        }

    }
    public async Task<DownloadResponse> DownloadAsync(DownloadRequest request)
    {
        var response=await httpClient.PostAsJsonAsync($"general/api/1/Storage/download",request).ConfigureAwait(false);
        var content= await response.Content.ReadAsStringAsync();

        return JsonSerializer.Deserialize<DownloadResponse>(content, new JsonSerializerOptions() { PropertyNameCaseInsensitive = true });
    }

    /// <summary>
    /// Removes the student's earlier profile pictures, keeping fileUrl; like RemoveFileAsync, the response is discarded.
    /// </summary>
    public async Task DeleteStudentOldImagesAsync(string fileUrl, int studentId)
    {
        await httpClient.DeleteAsync($"general/api/1/Storage/deletestudentoldimages?fileUrl={fileUrl}&studentId={studentId}").ConfigureAwait(false);
    }
}
