/*
 * Fetches client details by calling the JavaScript function detectClientInfo through the injected
 * JS runtime and returns its result deserialized as a ClientInfoDetectorDto.
 */
using System;
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Dtos.ClientInfoDetector;
using Allevik.Scoms.Shared.Interface.ClientInfoDetector;

namespace Allevik.Scoms.Shared.Services.ClientInfoDetector;

public class ClientInfoDetector : IClientInfoDetector
{
    private readonly IJSRuntime jsRuntime;

    public ClientInfoDetector(IJSRuntime jsRuntime) => this.jsRuntime = jsRuntime;

    /// <inheritdoc />
    public async Task<ClientInfoDetectorDto> GetClientInfoAsync()
    {
        // ConfigureAwait(false) lets the continuation resume without the captured synchronization
        // context.
        var result = await jsRuntime.InvokeAsync<ClientInfoDetectorDto>("detectClientInfo").ConfigureAwait(false);
        return result;
    }
}
