namespace Allevik.Scoms.Shared.Helper;

public static class UriExtensions
{
    /// <summary>
    /// The value of a query parameter of the address, or null when it has none of that name.
    /// </summary>
    public static string? GetQueryParameter(this Uri uri, string name) =>
        System.Web.HttpUtility.ParseQueryString(uri.Query)[name];
}
