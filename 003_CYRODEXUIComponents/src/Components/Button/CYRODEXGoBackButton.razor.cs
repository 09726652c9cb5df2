using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.Button
{
    /// <summary>
    /// Represents a "Go Back" button that navigates to the previous page.
    /// </summary>
    public class CYRODEXGoBackButton : ComponentBase
    {
        /// <summary>
        /// Represents the IJSRuntime object used for JavaScript interop.
        /// </summary>
        [Inject]
        public IJSRuntime JsRuntime { get; set; }

        /// <summary>
        /// Handles the click event of the button.
        /// </summary>
        private async Task HandleClickAsync()
        {
            // This calls the browser's own history.back. When there is no earlier history entry,
            // the browser simply stays on the current page.
            await JsRuntime.InvokeVoidAsync("history.back").ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the button markup.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "class", "btn btn-sm btn-danger");
            builder.AddAttribute(2, "title", "Go Back");
            // The click handler takes no arguments, so the mouse event data is discarded and only
            // the history call runs.
            builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
            builder.AddMarkupContent(4, "<i class=\"fa fa-arrow-left\"></i>");
            builder.CloseElement();
        }
    }
}
