/*
 * A message handler that puts the stored bearer token on each outgoing request. On a 401 for a
 * request that carried a token, it asks IAuthService to refresh the session and sends the same
 * request once more with the new token. IAuthService is resolved from the service provider only
 * when a refresh is needed.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Auth;
using Microsoft.Extensions.DependencyInjection;
using System.Net;
using System.Net.Http.Headers;

namespace CYRODEX.Client.Helpers;

public class RefreshTokenHandler(ILocalStorageService localStorageService, IServiceProvider serviceProvider) : DelegatingHandler
{
    private readonly ILocalStorageService localStorageService = localStorageService;
    private readonly IServiceProvider serviceProvider = serviceProvider;
    /// <summary>
    /// Set while a refresh is running; any 401 seen meanwhile is returned as is instead of starting
    /// another refresh.
    /// </summary>
    private bool refreshing;

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        var token = await localStorageService.GetItemAsync<string>("authToken", cancellationToken).ConfigureAwait(false);
        if (!string.IsNullOrWhiteSpace(token))
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        var response = await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        // Only a 401 on a request that had a token triggers refresh; anonymous requests, other
        // statuses and 401s during a refresh pass straight through.
        if (response.StatusCode != HttpStatusCode.Unauthorized || refreshing || string.IsNullOrWhiteSpace(token))
        {
            return response;
        }

        refreshing = true;
        try
        {
            var result = await serviceProvider.GetRequiredService<IAuthService>().RefreshTokenAsync(null).ConfigureAwait(false);
            // A failed or tokenless refresh hands the original 401 response back to the caller.
            if (result?.IsAuthSuccessful != true || string.IsNullOrWhiteSpace(result.Token))
            {
                return response;
            }
            response.Dispose();
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", result.Token);
        }
        finally
        {
            refreshing = false;
        }
        return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
    }
}
