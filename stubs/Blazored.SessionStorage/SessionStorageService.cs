// Stand-in for the Blazored.SessionStorage package, which is not served here: the browser's
// sessionStorage reached over JS interop, values kept as JSON (System.Text.Json), with only the
// members this tree calls.
using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.JSInterop;

namespace Blazored.SessionStorage;

public interface ISessionStorageService
{
    ValueTask ClearAsync(CancellationToken cancellationToken = default);

    ValueTask<T> GetItemAsync<T>(string key, CancellationToken cancellationToken = default);
}

public class SessionStorageService : ISessionStorageService
{
    private static readonly JsonSerializerOptions JsonOptions = new();

    private readonly IJSRuntime _jsRuntime;

    public SessionStorageService(IJSRuntime jsRuntime)
    {
        _jsRuntime = jsRuntime;
    }

    public ValueTask ClearAsync(CancellationToken cancellationToken = default)
        => _jsRuntime.InvokeVoidAsync("sessionStorage.clear", cancellationToken);

    public async ValueTask<T> GetItemAsync<T>(string key, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(key))
            throw new ArgumentNullException(nameof(key));

        string data = await _jsRuntime.InvokeAsync<string>("sessionStorage.getItem", cancellationToken, key).ConfigureAwait(false);
        if (string.IsNullOrWhiteSpace(data))
            return default;

        try
        {
            return JsonSerializer.Deserialize<T>(data, JsonOptions);
        }
        catch (JsonException) when (typeof(T) == typeof(string))
        {
            // A string written without JSON quoting (by other script) is handed back as it is.
            return (T)(object)data;
        }
    }
}

public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddBlazoredSessionStorage(this IServiceCollection services)
    {
        services.TryAddScoped<ISessionStorageService, SessionStorageService>();
        return services;
    }
}
