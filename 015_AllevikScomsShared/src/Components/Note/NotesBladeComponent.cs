/*
 * Renders a file-icon button that toggles a notes panel hosting NotesComponent, and lets
 * JavaScript close that panel. After the first render it passes a DotNetObjectReference of itself
 * to the JS function registerNotesBladeComponent. The script can then call HideBladeNote, which
 * clears ShowBlade and requests a re-render. Dispose releases the reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.Note;
public class NotesBladeComponent : ComponentBase, IDisposable
{
    [Parameter]
    public bool ShowBlade { get; set; }

    [Inject]
    public IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// Stays null until the first render completes, which is why Dispose uses a null-conditional
    /// call.
    /// </summary>
    private DotNetObjectReference<NotesBladeComponent> objRef;

    public void Dispose() => objRef?.Dispose();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            // The reference is stored in objRef inside the argument so Dispose can release it.
            // Registration happens once per component instance.
            await JSRuntime.InvokeVoidAsync("registerNotesBladeComponent", objRef = DotNetObjectReference.Create(this)).ConfigureAwait(false);
        }
    }

    [JSInvokable]
    public void HideBladeNote()
    {
        // Calls from JavaScript bypass Blazor's event handling, so no render follows on its own.
        // InvokeAsync queues StateHasChanged on the component's dispatcher so the panel is
        // removed.
        ShowBlade = false;
        InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "position-relative");
        __builder.AddAttribute(2, "id", "bladeNote");
        __builder.OpenElement(3, "button");
        __builder.AddAttribute(4, "class", "btn btn-sm border-0 text-white");
        // The callback targets this component, so after ShowBlade flips it re-renders and adds or
        // removes the panel.
        __builder.AddAttribute<MouseEventArgs>(5, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<MouseEventArgs>((object)this, new System.Action(() => this.ShowBlade = !this.ShowBlade)));
        __builder.AddMarkupContent(6, "<i class=\"fa fa-file\"></i>");
        __builder.CloseElement();
        // The panel and its NotesComponent are in the render tree only while ShowBlade is true.
        // Closing removes the child, and reopening creates a fresh instance.
        if (ShowBlade)
        {

            __builder.OpenElement(7, "div");
            __builder.AddAttribute(8, "class", "position-absolute bg-white p-2 ");
            __builder.AddAttribute(9, "id", "notification_panel");
            __builder.AddAttribute(10, "style", "z-index: 100; border-radius: 10px; background-color: grey;top:40px; right: -50px; width: 400px; height: auto; box-shadow: rgba(0, 0, 0, 0.15) 1.95px 1.95px 2.6px;");
            __builder.OpenElement(11, "div");
            __builder.AddAttribute(12, "class", "overflow-y-auto");
            __builder.AddAttribute(13, "style", "max-height: 70vh; overflow-y: auto");
            __builder.AddMarkupContent(14, "<div><h3 class=\"mb-2 text-black\"><i class=\"fa fa-file\"></i>\n                        My Notes\n                    </h3></div>\n                ");
            __builder.OpenComponent<NotesComponent>(15);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        __builder.CloseElement();
        __builder.AddMarkupContent(16, "\n\n\n");
        __builder.AddMarkupContent(17, "<style>\n    .blade_menu_container{\n        box-shadow: rgb(38, 57, 77) 0px 20px 30px -10px;        \n        overflow: hidden;\n    }\n    .blade_menu_icon:hover {\n        background-color: lightgray;\n        transition: 0.3s;\n    }\n</style>");
    }
}
