/*
 * Sends the first file picked in a Blazor file input to the storage client in one of two shapes.
 * UploadAsync streams the file as multipart form data and adds the DTO, serialized to JSON, as a
 * second part. UploadV2Async buffers the file into bytes, fills the DTO's file fields and a fresh
 * GUID, and sends the DTO itself. Both cap the read at 10,240,000 bytes.
 */
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http.Headers;
using System.Text.Json;

namespace Allevik.Scoms.Shared.Services;

public class FileUploadService(IStorageClient storageClient) : IFileUploadService
{


    readonly IStorageClient storageClient = storageClient;


    public async Task<Response> UploadAsync(InputFileChangeEventArgs e, DtoForFileUpload fileUpload)
    {

        // Only the first of up to ten selected files is used; picking more than ten makes
        // GetMultipleFiles throw.
        var browserFile = e.GetMultipleFiles(10).FirstOrDefault();

        var memoryContent = new MultipartFormDataContent();
        var fileStreamContent = new StreamContent(browserFile.OpenReadStream(maxAllowedSize: 10_240_000));
        fileStreamContent.Headers.ContentType = new MediaTypeHeaderValue(browserFile.ContentType);
        memoryContent.Add(fileStreamContent, "\"files\"", browserFile.Name);

        memoryContent.Add(content: new StringContent(JsonSerializer.Serialize(fileUpload)), "uploadRequest");

        return await storageClient.UploadFileAsync(memoryContent).ConfigureAwait(false);
    }

    public async Task<Response> UploadV2Async(InputFileChangeEventArgs e, DtoForFileUpload fileUpload)
    {
        var file = e.GetMultipleFiles(10).FirstOrDefault();

        using var memoryStream = new MemoryStream();
        await file.OpenReadStream(maxAllowedSize: 10_240_000).CopyToAsync(memoryStream);
        var fileBytes = memoryStream.ToArray();

        // Each call overwrites the caller's Value with a new GUID; "report.pdf" gives FileName
        // "report" and FileExtension ".pdf".
        fileUpload.Value = Guid.NewGuid().ToString();
        fileUpload.FileName = Path.GetFileNameWithoutExtension(file.Name);
        fileUpload.FileExtension = Path.GetExtension(file.Name);
        fileUpload.FileSize = file.Size.ToString();
        fileUpload.FileContentType = file.ContentType;
        fileUpload.FileContent = fileBytes;

        return await storageClient.UploadFileV2Async(fileUpload).ConfigureAwait(false);
    }
}
