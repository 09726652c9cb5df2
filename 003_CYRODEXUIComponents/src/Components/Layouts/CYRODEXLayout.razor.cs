/*
 * Declares a layout component that accepts nested markup through ChildContent.
 */
using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.Layouts;

public partial class CYRODEXLayout : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
}
