/*
 * Shows a map in a div with id "map" through JavaScript calls. After the first render it calls
 * initializeMap once. After every render, the first included, it calls updateBusMarker with the
 * current Latitude and Longitude, so new coordinate parameters move the marker.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Mobile.Components.Component
{
	public class BusRouteComponent : ComponentBase
	{
		[Inject]
		public IJSRuntime JSRuntime { get; set; }
		[Parameter]
		public double Latitude { get; set; }
		[Parameter]
		public double Longitude { get; set; }
		[Parameter]
		public string Height { get; set; } = "500px";
		[Parameter]
		public string Width { get; set; } = "100%";

		/// <summary>
		/// Runs once the div is in the DOM, and the firstRender check limits map initialization to
		/// once per component instance.
		/// </summary>
		protected override async Task OnAfterRenderAsync(bool firstRender)
		{
			if (firstRender)
			{
				await InitializeMap();
			}

			await UpdateMarker();
		}

		private async Task InitializeMap()
		{
			await JSRuntime.InvokeVoidAsync("initializeMap", Latitude, Longitude);
		}

		private async Task UpdateMarker()
		{
			await JSRuntime.InvokeVoidAsync("updateBusMarker", Latitude, Longitude);
		}

		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "id", "map");
			// Height and Width go into the style as given, so the defaults produce "height:500px;
			// width:100%;".
			builder.AddAttribute(2, "style", "height:" + Height + "; width:" + Width + ";");
			builder.CloseElement();
		}
	}

}
