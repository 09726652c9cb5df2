/*
 * Staff counterpart of the student submenu page. The route supplies only SubMenuId, the title
 * comes from the submenu under the hr application's staffProfile main menu, and
 * StaffSubMenuComponent is rendered with that id. The class also holds a helper that reads the
 * device position through MAUI Geolocation and copies it into a GeolocationPosition.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.Maui.Devices.Sensors;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Mobile.Components.Pages
{
	[Route("/submenudetailsstaff/{SubMenuId}")]
    public class SubMenuDetailsForStaff : ComponentBase
    {
        [Parameter]
        public string SubMenuId { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
		[Inject]
		public SetTitleState TitleState { get; set; }
        public bool ShowSpinner { get; set; }
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                var url = MenuService.GetApplicationUrl("hr");
                var mainMenu = MenuService.GetMainMenuUrl("hr", "staffProfile");
                var submenu = MenuService.GetSubMenu(url, mainMenu, Guid.Parse(SubMenuId));
                // The null-conditional passes null to SetTitle when GetSubMenu returns null,
                // instead of throwing.
                TitleState.SetTitle(submenu?.DisplayName);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
			}
			catch (Exception e)
			{
				ToastService.ShowError(e.Message);
			}
			finally
            {
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// Awaits the device location, then maps it field by field. The timestamp becomes Unix
        /// milliseconds, so one second after the epoch gives 1000.
        /// </summary>
        private static async Task<GeolocationPosition> GetCurrentLocationAsync()
        {
            // ConfigureAwait(false) lets the rest run off the caller's context. The remaining code
            // only builds a plain object, so none of it needs the UI thread.
            Location  deviceLocation = await Geolocation.GetLocationAsync().ConfigureAwait(false);

            return new GeolocationPosition
            {
                TimeStamp = deviceLocation.Timestamp.ToUnixTimeMilliseconds(),

                Coordinates = new GeolocationCoordinates
                {
                    Latitude = deviceLocation.Latitude,
                    Longitude = deviceLocation.Longitude,
                    Altitude = deviceLocation.Altitude,
                    Accuracy = deviceLocation.Accuracy,
                    Speed = deviceLocation.Speed,
                }
            };
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<StaffSubMenuComponent>(0);
            builder.AddComponentParameter(1, "SubMenuId", SubMenuId);
            builder.CloseComponent();
        }
    }
}
