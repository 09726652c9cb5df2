/*
 * Forwards screen-sharing requests to browser-side JavaScript. Each method calls one global
 * function by name through the injected JS runtime, with no arguments, and returns nothing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.JSInterop;
using CYRODEX.Client.Services;

using Allevik.Scoms.Shared.Interface.ScreenShare;

namespace Allevik.Scoms.Shared.Services.ScreenShareService
{
    public class ScreenShareService : IScreenShareService
    {
        IJSRuntime jsRuntime;

        public ScreenShareService(IJSRuntime jsRuntime)
        {
            this.jsRuntime = jsRuntime;
        }

        public async Task StartScreenShareAsync()
        {
            // The name is looked up on the browser's global window object. Any JavaScript error
            // comes back to the caller as an exception.
            await jsRuntime.InvokeVoidAsync("startScreenShare").ConfigureAwait(false);
        }
        

        public async Task ReceiveScreenShareAsync()
        {
            await jsRuntime.InvokeVoidAsync("receiveScreenShare").ConfigureAwait(false);
        }

        public async Task ScreenShareAndPreview()
        {
            // ConfigureAwait(false) lets the method finish without going back to the caller's
            // context.
            await jsRuntime.InvokeVoidAsync("screenShareAndPreview").ConfigureAwait(false);
        }
    }

}
