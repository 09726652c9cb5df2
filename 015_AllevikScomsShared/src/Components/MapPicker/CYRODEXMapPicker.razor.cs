/*
 * A Blazor map picker that passes its coordinates to a JavaScript `mapPicker` object and gets the
 * chosen point back. When Preview is set and both coordinates are nonzero, every render redraws a
 * preview. Opening the map sends the current and default coordinates and a .NET reference to the
 * script. The script calls OnMapLocationSelectedAsync, which stores the point, raises both change
 * callbacks for two-way binding and rerenders.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Threading.Tasks;

namespace Allevik.Scoms.Shared.Components.MapPicker;

public partial class CYRODEXMapPicker
{
    [Inject] public IJSRuntime JsRuntime { get; set; }

    [Parameter] public decimal Latitude { get; set; }
    [Parameter] public decimal Longitude { get; set; }

    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public bool FloatingLabel { get; set; }

    [Parameter]
    public EventCallback<decimal> LatitudeChanged { get; set; }

    [Parameter]
    public EventCallback<decimal> LongitudeChanged { get; set; }

    [Parameter]
    public bool Preview { get; set; }

    [Parameter]
    public string PreviewHeight { get; set; } = "140px";

    [Parameter]
    public string PreviewWidth { get; set; } = "100%";

    private bool showMap = false;
    private DotNetObjectReference<CYRODEXMapPicker> objRef;

    protected async override Task OnAfterRenderAsync(bool firstRender)
    {
        // A zero in either coordinate counts as unset, so no preview is drawn.
        if (Preview && Latitude != 0 && Longitude != 0) {
            await JsRuntime.InvokeVoidAsync("mapPicker.initPreview", Latitude, Longitude);
        }
    }

    private async Task OpenMapAsync()
    {
        showMap = true;
        // This reference is what lets the script call OnMapLocationSelectedAsync on this instance.
        objRef = DotNetObjectReference.Create(this);
        await JsRuntime.InvokeVoidAsync("mapPicker.init", Latitude, Longitude, ScomsConfig.DefaultLat, ScomsConfig.DefaultLng, objRef).ConfigureAwait(false);
    }

    private void CloseMap() => showMap = false;

    [JSInvokable]
    public async Task OnMapLocationSelectedAsync(decimal lat, decimal lng)
    {
        // Values are stored locally first, so the new point shows even when the parent binds
        // neither callback.
        Latitude = lat;
        Longitude = lng;

        await LatitudeChanged.InvokeAsync(lat);
        await LongitudeChanged.InvokeAsync(lng);

        InvokeAsync(StateHasChanged);
    }

    public void Dispose()
    {
        // objRef exists only once the map has been opened, hence the null check.
        objRef?.Dispose();
    }
}
