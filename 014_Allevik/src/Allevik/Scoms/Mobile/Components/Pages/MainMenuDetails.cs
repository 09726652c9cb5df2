using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Mobile.Components.Pages
{
    /// <summary>
    /// A main menu's page, where a screen sends the user to a main menu (a parent's row to the parent's
    /// profile): renders the menu's component, which reads the record it shows from the state container.
    /// </summary>
    [Route("/{ApplicationUrl}/{MainMenuUrl}")]
    public class MainMenuDetails : ComponentBase
    {
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MainMenuUrl { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var component = MenuService.GetMenu("/" + ApplicationUrl, "/" + MainMenuUrl)?.Components?.FirstOrDefault();
            var type = component is null ? null : SubMenuSelectorOfStaffComponent.GetType(component.Type, component.ComponentName);
            if (type is null)
            {
                builder.AddMarkupContent(0, "<p>Not found!</p>");
                return;
            }
            var parameters = new Dictionary<string, object> { ["ApplicationUrl"] = ApplicationUrl, ["MenuUrl"] = MainMenuUrl, ["IdFromLocalStorage"] = true };
            builder.OpenComponent<DynamicComponent>(1);
            builder.AddComponentParameter(2, "Type", type);
            builder.AddComponentParameter(3, "Parameters", SubMenuSelectorOfStaffComponent.DeclaredParameters(type, parameters));
            builder.CloseComponent();
        }
    }
}
