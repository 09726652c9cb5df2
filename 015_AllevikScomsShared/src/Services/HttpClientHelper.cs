/*
 * Builds an HttpClient for API calls. It first reads the stored auth token. When a token exists
 * and client information is available, it encrypts that information, asks the auth service for a
 * refresh and reads the token again. The client then gets the token as a Bearer header, the
 * product id header and the configured ApiBaseAddress. If setup fails, a toast is shown and the
 * client is still returned, possibly without headers or base address. The expiry helpers read the
 * JWT exp claim as Unix seconds and compare it with the current UTC time.
 */
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Dtos.ClientInfoDetector;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.ClientInfoDetector;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Shared.Services;
public class HttpClientHelper(
    ILocalStorageService localStorageService,
    IAuthService authService,
    IToastService toastService,
    IEncryptionService encryptionService
    ,IClientInfoDetector clientInfoDetector
    ,Microsoft.Extensions.Configuration.IConfiguration configuration
    ) : IHttpClientHelper
{
    private readonly ILocalStorageService localStorageService = localStorageService;
    private readonly IAuthService authService = authService;
    private readonly IToastService toastService = toastService;
    private readonly IClientInfoDetector clientInfoDetector = clientInfoDetector;
    private readonly IEncryptionService encryptionService = encryptionService;

    public async Task<HttpClient> GetHttpClient(Apis apis)
    {
        HttpClient client = new();
        try
        {

            var token = await VerifyTokenAsync();

            client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", token);

            client.DefaultRequestHeaders.Add("ProductId", ScomsConfig.CurrentProductId);

            client.BaseAddress = new Uri(configuration["ApiBaseAddress"]);

            return client;

        }
        catch (Exception)
        {
            toastService.ShowError("An error occurred while trying to get the http client");
        }

        return client;
    }

    protected internal async Task<string> VerifyTokenAsync()
    {

        string userToken = await localStorageService.GetItemAsync<string>("authToken").ConfigureAwait(false);
        // Without a stored token no refresh is tried, and the empty string becomes the Bearer
        // value.
        if (string.IsNullOrWhiteSpace(userToken)) return string.Empty;

        var clientInfo = await clientInfoDetector.GetClientInfoAsync().ConfigureAwait(false);
        if(clientInfo is not null)
        {
            var encryptedClientInfo = await encryptionService.EncryptAsync(System.Text.Json.JsonSerializer.Serialize(clientInfo)).ConfigureAwait(false);

            await authService.RefreshTokenAsync(encryptedClientInfo).ConfigureAwait(false);
        }

        // Reading "authToken" again returns whatever value the refresh left in local storage under
        // that key.
        return await localStorageService.GetItemAsync<string>("authToken").ConfigureAwait(false);
    }

    protected internal static bool TokenRefreshRequired(string token)
    {

        var tokenExpiration = GetTokenExpirationTime(token);

        DateTime expirationDate = DateTimeOffset.FromUnixTimeSeconds(tokenExpiration).UtcDateTime;

        // A token that expires at exactly this moment already counts as expired; an exp of 0 maps
        // to the Unix epoch and is always past.
        if (expirationDate <= DateTime.Now.ToUniversalTime()) return true;

        return false;

    }

    protected internal static long GetTokenExpirationTime(string token)
    {
        var handler = new JwtSecurityTokenHandler();
        var jsonToken = handler.ReadJwtToken(token);
        // First throws when the token has no exp claim, and long.Parse throws when its value is
        // not an integer.
        string tokenExpiration = jsonToken.Claims.First(claim => claim.Type.Equals("exp")).Value;

        return long.Parse(tokenExpiration);
    }
}
