/*
 * Renders a horizontal row of buttons, one for each entry in Actions. Each button takes its style
 * class, tooltip title and icon from its action. A click hands that same action back through
 * OnActionClicked. The optional IsActionDisable predicate decides, per action, whether the button
 * is disabled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.Dynamic
{
    // Dynamic Actions Component
    public class DynamicActions : ComponentBase
    {
        [Parameter]
        public List<DtoForActions>? Actions { get; set; }
        [Parameter]
        public EventCallback<DtoForActions> OnActionClicked { get; set; }
        [Parameter]
        public Func<DtoForActions, bool>? IsActionDisable { get; set; }
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "d-flex gap-1 align-items-center");
            // A null Actions list falls back to an empty list, so the container div still renders
            // but holds no buttons. The sequence numbers inside the loop repeat on every pass,
            // which is how the render tree expects loop content to be numbered.
            foreach(var action in (Actions ?? new List<DtoForActions>()))
            {
                __builder.OpenComponent<ScomsButton>(2);
                __builder.AddComponentParameter(3, "ButtonClass", action?.ButtonClass);
                __builder.AddComponentParameter(4, "TooltipPosition", TooltipPosition.Bottom);
                __builder.AddComponentParameter(5, "Title", action?.Title);
                // The lambda captures the foreach variable, which is fresh on each pass, so each
                // button reports its own action rather than the last one.
                __builder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>
                    (this, () => OnActionClicked.InvokeAsync(action)));
                // With no predicate set, the null result becomes false and every button is
                // enabled; otherwise the predicate runs once per action on each render.
                __builder.AddComponentParameter(7, "IsDisabled", IsActionDisable?.Invoke(action!) ?? false);
                __builder.AddAttribute(8, "ChildContent", (RenderFragment)(__builder2 =>
                {
                    __builder2.OpenElement(9, "i");
                    __builder2.AddAttribute(10, "class", action?.Icon);
                    __builder2.CloseElement();
                }));
                __builder.CloseComponent();
            }
            __builder.CloseElement();
        }
    }
}
