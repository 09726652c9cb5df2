using CYRODEX.Client.Interface.General;

namespace Allevik.Scoms.Shared.Helper;

/// <summary>
/// Helpers for the screens' uploads.
/// </summary>
public static class ScomsHelper
{
    /// <summary>
    /// Removes an uploaded file (for example a replaced profile picture) from storage.
    /// </summary>
    public static Task DeleteFileAsync(IStorageClient storageClient, string fileName, string? baseUrl) =>
        storageClient.RemoveFileAsync(baseUrl + fileName);
}
