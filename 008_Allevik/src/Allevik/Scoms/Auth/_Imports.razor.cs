/*
 * An empty component: its render method adds nothing, so rendering it produces no output.
 */
#pragma warning disable 1591

namespace Allevik.Scoms.Auth {
    public class _Imports : Microsoft.AspNetCore.Components.ComponentBase {
        protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        }
    }
}
#pragma warning restore 1591
