/*
 * Declares one asynchronous upload taking credentials, a bucket name, a local path and an object
 * name.
 */
namespace CYRODEX.Shared.Interface;

public interface IMediaService
{
    Task FileUploadAsync(string accessKey, string secretKey, string bucketName, string filePath, string objectName);
}
