/*
 * Declares asynchronous file storage operations: uploading, fetching by container and file name,
 * listing a container, reading files with metadata, removing by URL, loading templates and
 * downloading. Uploads report their outcome as a Response, while removal methods return a bare
 * Task with no result.
 */
using CYRODEX.Shared.Download;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Storage;
using CYRODEX.Shared.Scoms;
using System.Net.Http;

namespace CYRODEX.Client.Interface.General;

public interface IStorageClient
{
    /// <summary>
    /// Takes multipart content that the caller has already built. The V2 variant below takes a
    /// shared upload DTO instead.
    /// </summary>
    Task<Response> UploadFileAsync(MultipartFormDataContent content);
    Task<Response> UploadFileV2Async(DtoForFileUpload fileUpload);
    Task<string> FetchFileAsync(string containerName, string fileName);
    Task<List<string>> FetchFilesAsync(string  containerName);
    Task<List<DtoForFilesWithMetadata>> FetchFileWithMetaDataAsync(string routeName);
    Task RemoveFileAsync(string fileUrl);
    Task<string> GetTemplateAsync(string root, string containerName, string fileName);
    Task<DownloadResponse> DownloadAsync(DownloadRequest request);

    /// <summary>
    /// Takes both the file URL and an int student id.
    /// </summary>
    Task DeleteStudentOldImagesAsync(string fileUrl, int studentId);
}
