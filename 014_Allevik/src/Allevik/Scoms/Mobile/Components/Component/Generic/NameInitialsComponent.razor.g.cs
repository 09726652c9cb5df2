#pragma warning disable 1591

namespace Allevik.Scoms.Mobile.Components.Component.Generic
{
    #line hidden
    using Microsoft.AspNetCore.Components;
#nullable restore
#line 1 "C:\Allevik\Projects\allevik.scoms\Allevik.Scoms.Mobile\_Imports.razor"
using Microsoft.AspNetCore.Components.Forms;

#line default
#line hidden
#nullable disable
#nullable restore
#line 2 "C:\Allevik\Projects\allevik.scoms\Allevik.Scoms.Mobile\_Imports.razor"
using Microsoft.AspNetCore.Components.Routing;

#line default
#line hidden
#nullable disable
#nullable restore
#line 3 "C:\Allevik\Projects\allevik.scoms\Allevik.Scoms.Mobile\_Imports.razor"
using Microsoft.AspNetCore.Components.Web;

#line default
#line hidden
#nullable disable
#nullable restore
#line 4 "C:\Allevik\Projects\allevik.scoms\Allevik.Scoms.Mobile\_Imports.razor"
using Microsoft.AspNetCore.Components.Web.Virtualization;

#line default
#line hidden
#nullable disable
    public partial class NameInitialsComponent : Microsoft.AspNetCore.Components.ComponentBase
    {
        #pragma warning disable 1998
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
            __builder.OpenElement(0, "div");
            __builder.AddAttribute(1, "class", "circle");
            __builder.AddAttribute(2, "b-rjwrik97iw");
            __builder.OpenElement(3, "p");
            __builder.AddAttribute(4, "class", "circle-inner");
            __builder.AddAttribute(5, "b-rjwrik97iw");
            __builder.OpenElement(6, "span");
            __builder.AddAttribute(7, "class", "name-initials-font-size");
            __builder.AddAttribute(8, "b-rjwrik97iw");
            __builder.AddContent(9, Initials);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        #pragma warning restore 1998
#nullable restore
#line 2 "C:\Allevik\Projects\allevik.scoms\Allevik.Scoms.Mobile\Components\Component\Generic\NameInitialsComponent.razor"
        [Parameter]
        public string Initials { get; set; }

#line default
#line hidden
#nullable disable
    }
}
#pragma warning restore 1591
