using Blazored.LocalStorage;
using System.Net.Http.Headers;

namespace CYRODEX.Client.Helpers;

public static class HttpClientHelper
{
    public static void SetTokenInHeader(this HttpClient httpClient, ILocalStorageService? localStorageService)
    {
        if (localStorageService is null)
        {
            return;
        }
        _ = SetTokenInHeaderAsync(httpClient, localStorageService);
    }

    private static async Task SetTokenInHeaderAsync(HttpClient httpClient, ILocalStorageService localStorageService)
    {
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
