/*
 * Uploads files chosen through a Blazor InputFile, with upload details in the DTO; UploadAsync and
 * UploadV2Async share one signature and each returns a Response.
 */
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;

namespace Allevik.Scoms.Shared.Interface
{
    public interface IFileUploadService
    {
        public Task<Response> UploadAsync(InputFileChangeEventArgs e, DtoForFileUpload fileUpload);
        public Task<Response> UploadV2Async(InputFileChangeEventArgs e, DtoForFileUpload fileUpload);
    }
}
