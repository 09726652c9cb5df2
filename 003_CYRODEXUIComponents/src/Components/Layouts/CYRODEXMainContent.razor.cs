/*
 * Declares a main-content component that accepts nested markup through ChildContent.
 */
using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.Layouts;

public partial class CYRODEXMainContent : ComponentBase
{
    [Parameter] public RenderFragment ChildContent { get; set; }
}
