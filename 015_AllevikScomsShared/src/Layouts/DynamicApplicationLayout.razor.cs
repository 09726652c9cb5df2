using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Services;
using System.Linq;

namespace Allevik.Scoms.Shared.Layouts
{
    // Defines a Blazor component for dynamic application layout routing.
    // This component is responsible for redirecting users to the appropriate page based on the menu fetched for a given ApplicationUrl.
    // It utilizes the NavigationManager for navigation and fetches menu data to determine the redirect target.
    [Route("/{ApplicationUrl}")]
    public class DynamicApplicationLayout : ComponentBase
    {
        /// <summary>
        /// Set by the framework before OnInitialized runs.
        /// </summary>
        [Inject]
        public NavigationManager NavigationManager { get; set; }

        /// <summary>
        /// Single route segment, without the leading slash.
        /// </summary>
        [Parameter]
        public string ApplicationUrl { get; set; }

        /// <summary>
        /// Runs once per component instance; menus come from the static MenuService keyed by "/"
        /// plus the route segment, and a null or empty result sends the user to "/notfound".
        /// </summary>
        protected override void OnInitialized()
        {
            // Fetch menus based on the ApplicationUrl
            var menus = MenuService.GetMenus("/" + ApplicationUrl);

            // Navigate based on the presence of menus
            NavigationManager.NavigateTo(menus != null && menus.Any()
                ? $"/{ApplicationUrl}{menus.First().Url}"
                : "/notfound");
        }
    }

}
