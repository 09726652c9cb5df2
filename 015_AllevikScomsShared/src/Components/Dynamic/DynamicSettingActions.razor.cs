/*
 * Renders a settings sub-menu as a Bootstrap dropdown that opens to the left. An icon button
 * toggles a list of the sub-menu's actions. Clicking an entry passes that action to
 * OnActionClicked. When SettingsSubMenu is null, nothing is rendered at all.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;

namespace Allevik.Scoms.Shared.Components.Dynamic
{
    // Dynamic Setting Actions Component
    public class DynamicSettingActions: ComponentBase
    {
        [Parameter]
        public DtoForSubMenus? SettingsSubMenu { get; set; }

        [Parameter]
        public EventCallback<DtoForActions> OnActionClicked { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Because the whole tree sits inside this check, a null sub-menu produces no markup,
            // not even an empty wrapper.
            if (SettingsSubMenu is not null)
            {
                __builder.OpenElement(0, "div");
                __builder.OpenElement(1, "div");
                __builder.AddAttribute(2, "class", "dropstart d-inline-block");
                __builder.OpenElement(3, "button");
                __builder.AddAttribute(4, "class", "btn btn-sm btn-primary dropdown-toggle");
                __builder.AddAttribute(5, "type", "button");
                __builder.AddAttribute(6, "title", SettingsSubMenu?.Title);
                // data-bs-toggle hands opening and closing to Bootstrap's dropdown script.
                // aria-expanded only gives the starting state, and that script changes it when the
                // menu opens.
                __builder.AddAttribute(7, "data-bs-toggle", "dropdown");
                __builder.AddAttribute(8, "aria-expanded", "false");
                __builder.OpenElement(9, "i");
                __builder.AddAttribute(10, "class", SettingsSubMenu?.Icon);
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(11, "\n            ");
                __builder.OpenElement(12, "ul");
                __builder.AddAttribute(13, "class", "dropdown-menu");
                // A sub-menu with no action list gives an empty dropdown rather than an error. The
                // button still renders with its title and icon.
                foreach (var action in (SettingsSubMenu?.Actions ?? new List<DtoForActions>()))
                {
                    __builder.OpenElement(14, "li");
                    __builder.AddAttribute(15, "style", "cursor: pointer");
                    __builder.AddAttribute(16, "title", action.Title);
                    __builder.OpenElement(17, "a");
                    __builder.AddAttribute(18, "class", "dropdown-item d-flex gap-1 align-items-center");
                    // Each item's handler captures its own action from this pass of the loop. A
                    // click then raises OnActionClicked with exactly the entry that was shown.
                    __builder.AddAttribute<MouseEventArgs>(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>
                         (this, () => OnActionClicked.InvokeAsync(action)));
                    // The icon sits in a fixed 20px box, so the display names line up in one
                    // column even when icons differ in width or an action has none.
                    __builder.OpenElement(20, "div");
                    __builder.AddAttribute(21, "style", "width: 20px");
                    __builder.OpenElement(22, "i");
                    __builder.AddAttribute(23, "class", action?.Icon);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(24, "\n                            ");
                    __builder.OpenElement(25, "div");
                    __builder.AddContent(26, action.DisplayName);
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.CloseElement();
            }
            
        }
    }
}
