/*
 * Sends a local file to object storage in a single HTTP PUT with a bearer header built from two
 * keys. The whole file is read into memory and sent as binary to a fixed host, at a path made from
 * the bucket and object names. Each call creates and disposes its own HttpClient.
 */
using DocumentFormat.OpenXml.Wordprocessing;
using CYRODEX.Shared.Interface;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace CYRODEX.Shared.Servces
{
    /// <summary>
    /// Uploads one local file as a PUT of its raw bytes and turns any non-success status into an
    /// exception.
    /// </summary>
    public class MediaService : IMediaService
    {
        public MediaService() { }
       public async Task FileUploadAsync(string accessKey, string secretKey, string bucketName, string filePath, string objectName)
        {
            using var httpClient = new HttpClient();
            // The header value is the access key and secret key joined by a colon.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", accessKey + ":" + secretKey);

            // File.ReadAllBytes loads the entire file at once, so memory use grows with file size;
            // a missing path throws before any request is made.
            using var fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/octet-stream");

            // Bucket and object names go into the path exactly as passed, with no escaping here.
            var response = await httpClient.PutAsync($"https://{"ap-south-1.linodeobjects.com"}/{bucketName}/{objectName}", fileContent);

            if (!response.IsSuccessStatusCode)
            {
                // Any non-2xx status throws with the status code and reason phrase, so callers
                // learn of failure only through this exception.
                throw new Exception($"Failed to upload file. Status code: {response.StatusCode}. Reason: {response.ReasonPhrase}");
            }
        }
    }
}
