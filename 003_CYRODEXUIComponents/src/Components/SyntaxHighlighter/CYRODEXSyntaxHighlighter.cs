/*
 * Wraps its child content in pre and code elements, with Class on the code element. After the
 * first render it calls the global JavaScript function loadHighlighter, so the markup is already
 * in the DOM when that function runs; later renders do not call it again, and a null Class leaves
 * the code element without a class attribute.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.SyntaxHighlighter;

public class CYRODEXSyntaxHighlighter : ComponentBase
{
    [Inject] public IJSRuntime JSRuntime { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Parameter] public string? Class { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await JSRuntime.InvokeVoidAsync("loadHighlighter").ConfigureAwait(false);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "pre");
        __builder.OpenElement(1, "code");
        __builder.AddAttribute(2, "class", Class);
        __builder.AddContent(3, ChildContent);
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
