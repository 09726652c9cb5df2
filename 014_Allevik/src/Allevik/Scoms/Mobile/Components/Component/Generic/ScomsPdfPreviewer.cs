/*
 * Shows a PDF preview: a toolbar of four icon buttons and a page counter above a scrollable
 * canvas, with all drawing and paging done by JavaScript functions called through IJSRuntime.
 * OnInitialized turns the spinner on, so the first render includes it. After that render,
 * OnAfterRenderAsync asks the page script to load PdfUrl, waits a second, clears the flag and
 * requests a re-render. Each button click only forwards to a named script function and changes no
 * C# state.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Spinner;

namespace Allevik.Scoms.Mobile.Components.Component.Generic;

public class ScomsPdfPreviewer : ComponentBase
{
    [Parameter]
    public string? PdfUrl { get; set; }
    [Inject]
    private IJSRuntime JSRuntime { get; set; }
    private bool ShowSpinner { get; set; }

    /// <summary>
    /// Sequence numbers must stay fixed at each call site. Each AddToolButton call consumes five,
    /// so the buttons take 2, 7, 12 and 17 and the markup after them starts at 22.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "top-bar mb-1");
        AddToolButton(builder, 2, ZoomOutAsync, "fa-solid fa-magnifying-glass-minus");
        AddToolButton(builder, 7, ZoomInAsync, "fa-solid fa-magnifying-glass-plus");
        AddToolButton(builder, 12, PrevPageAsync, "fas fa-arrow-circle-left");
        AddToolButton(builder, 17, NextPageAsync, "fas fa-arrow-circle-right");
        // This component never writes to the page-num and page-count spans or to the canvas; it
        // only gives them their ids.
        builder.AddMarkupContent(22, "<span class=\"page-info text-black\">\n        Page <span id=\"page-num\"></span> of <span id=\"page-count\"></span></span>");
        builder.CloseElement();

        builder.AddMarkupContent(23, "\n<hr>\n\n");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "overflow-x-auto");
        builder.AddAttribute(26, "style", "height: 60vh; max-width: 400px; overflow: auto;");
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(27);
            builder.CloseComponent();
        }
        builder.AddMarkupContent(28, "<canvas id=\"pdf-render\"></canvas>");
        builder.CloseElement();
    }

    private void AddToolButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string iconClass)
    {
        builder.OpenElement(sequence, "button");
        builder.AddAttribute(sequence + 1, "class", "btn btn-primary");
        builder.AddAttribute(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddMarkupContent(sequence + 3, "<i class=\"" + iconClass + "\"></i>");
        builder.CloseElement();
        builder.AddMarkupContent(sequence + 4, "\n    ");
    }

    protected override void OnInitialized() => ShowSpinner = true;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Drawn once the first render has put the canvas on the page.
        if (!firstRender) return;
        await JSRuntime.InvokeVoidAsync("LoadPdf", PdfUrl);
        // The spinner stays up for a fixed second after the LoadPdf call returns, however long the
        // script keeps working after that.
        await Task.Delay(1000).ConfigureAwait(false);
        ShowSpinner = false;
        // The ConfigureAwait(false) calls above may resume off the renderer's context, so
        // StateHasChanged is routed back through InvokeAsync.
        await InvokeAsync(StateHasChanged);
    }
    private async Task ZoomInAsync()
    {
        await JSRuntime.InvokeVoidAsync("zoomIn").ConfigureAwait(false);
    }
    private async Task ZoomOutAsync()
    {
        await JSRuntime.InvokeVoidAsync("zoomOut").ConfigureAwait(false);
    }
    private async Task NextPageAsync()
    {
        await JSRuntime.InvokeVoidAsync("showNextPage").ConfigureAwait(false);
    }
    private async Task PrevPageAsync()
    {
        await JSRuntime.InvokeVoidAsync("showPrevPage").ConfigureAwait(false);
    }
}
