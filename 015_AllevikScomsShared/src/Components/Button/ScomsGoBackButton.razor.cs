/*
 * Sends the browser one step back in its history by calling the JavaScript history.back function
 * through the injected runtime.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.Button
{
    public partial class ScomsGoBackButton : ComponentBase
    {
        [Inject]
        public IJSRuntime JsRuntime { get; set; } = null!;

        private async Task HandleClickAsync()
        {
            await JsRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
        }
    }
}
