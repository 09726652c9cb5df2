/*
 * Extension helpers over HttpClient used by the API clients. One copies the stored bearer token
 * onto a client's default headers; the other reads JSON while treating 204 No Content as a
 * caller-chosen value.
 */
using Blazored.LocalStorage;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;

namespace CYRODEX.Client.Helpers;

public static class HttpClientHelper
{
    public static void SetTokenInHeader(this HttpClient httpClient, ILocalStorageService? localStorageService)
    {
        if (localStorageService is null)
        {
            return;
        }
        // Not awaited: the call returns while the storage read is still pending, and the header
        // appears only once that read completes.
        _ = SetTokenInHeaderAsync(httpClient, localStorageService);
    }

    /// <summary>
    /// GetFromJsonAsync, except that a 204 No Content answers <paramref name="noContent"/> instead
    /// of failing to parse its empty body. Any other failed status throws HttpRequestException.
    /// </summary>
    public static async Task<T?> GetFromJsonOrAsync<T>(this HttpClient httpClient, string requestUri, T? noContent)
    {
        using var response = await httpClient.GetAsync(requestUri).ConfigureAwait(false);
        if (response.StatusCode == HttpStatusCode.NoContent)
        {
            return noContent;
        }
        // EnsureSuccessStatusCode throws HttpRequestException carrying StatusCode, which the
        // clients' catch filters test for 404.
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<T>().ConfigureAwait(false);
    }

    private static async Task SetTokenInHeaderAsync(HttpClient httpClient, ILocalStorageService localStorageService)
    {
        // Any storage failure is swallowed, leaving the client's existing Authorization header
        // unchanged.
        try
        {
            var token = await localStorageService.GetItemAsync<string>("authToken").ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(token))
            {
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            }
        }
        catch (Exception)
        {
        }
    }
}
