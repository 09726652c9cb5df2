// Stand-in for the CommunityToolkit.Maui package, which is not served here: with no platform save
// dialog, FileSaver writes the stream under the suggested name into the user's Downloads folder,
// else Documents, else the current directory.
namespace CommunityToolkit.Maui.Storage;

public interface IFileSaver
{
    Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default);
}

public record FileSaverResult(string? FilePath, Exception? Exception)
{
    public bool IsSuccessful => Exception is null;
}

public static class FileSaver
{
    public static IFileSaver Default { get; } = new FileSaverImplementation();
}

public sealed class FileSaverImplementation : IFileSaver
{
    public async Task<FileSaverResult> SaveAsync(string fileName, Stream stream, CancellationToken cancellationToken = default)
    {
        try
        {
            var filePath = Path.Combine(GetFolder(), fileName);
            await using var file = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            await stream.CopyToAsync(file, cancellationToken).ConfigureAwait(false);
            return new FileSaverResult(filePath, null);
        }
        catch (Exception e)
        {
            return new FileSaverResult(null, e);
        }
    }

    private static string GetFolder()
    {
        var profile = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
        var downloads = string.IsNullOrEmpty(profile) ? string.Empty : Path.Combine(profile, "Downloads");
        if (Directory.Exists(downloads))
            return downloads;

        var documents = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        if (!string.IsNullOrEmpty(documents) && Directory.Exists(documents))
            return documents;

        return Directory.GetCurrentDirectory();
    }
}
