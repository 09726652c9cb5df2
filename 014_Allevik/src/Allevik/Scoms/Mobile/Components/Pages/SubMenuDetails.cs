/*
 * A page reached with a student id, submenu id and office id in the route. On initialization it
 * finds the submenu under the students application's studentProfile main menu and sets the shared
 * title to its display name. It then renders SubMenuSelectorComponent with the three route values.
 * Lookup failures become error toasts: HTTP errors go through HandleException and others show
 * their message.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Mobile.Components.Pages
{
	[Route("/submenudetails/{StudentId}/{SubMenuId}/{OfficeId}")]
    public class SubMenuDetails : ComponentBase
    {
        [Parameter]
        public string StudentId { get; set; }
        [Parameter]
        public string SubMenuId { get; set; }
        [Parameter]
        public string OfficeId { get; set; }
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
                var url = MenuService.GetApplicationUrl("students");
                var mainMenu = MenuService.GetMainMenuUrl("students", "studentProfile");
                // A SubMenuId that is not a GUID throws FormatException here, and the general
                // catch shows it as a toast.
                var submenu = MenuService.GetSubMenu(url, mainMenu, Guid.Parse(SubMenuId));
                // If GetSubMenu returns null, reading DisplayName throws, and the general catch
                // turns that into a toast too.
                TitleState.SetTitle(submenu.DisplayName);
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
                // Clears the flag after success and after either catch.
                ShowSpinner = false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<SubMenuSelectorComponent>(0);
            // Parsed on every render, outside the try: "12" becomes 12, while a non-numeric value
            // or one outside the Int16 range throws during rendering.
            builder.AddComponentParameter(1, "OfficeId", Convert.ToInt16(OfficeId));
            builder.AddComponentParameter(2, "StudentId", StudentId);
            builder.AddComponentParameter(3, "SubMenuid", SubMenuId);
            builder.CloseComponent();
        }
    }
}
