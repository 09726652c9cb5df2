using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.Tabs
{
    public partial class CYRODEXTab : IDisposable
    {
        [CascadingParameter]
        private CYRODEXTabs Parent { get; set; }

        [Parameter] public bool Show { get; set; } = true;

        [Parameter]
        public RenderFragment ChildContent { get; set; }

        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public RenderFragment TabTemplate { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter] 
        public bool IsDisabled { get; set; }

        [Parameter] 
        public string Title {  get; set; }
        /// <summary>
        /// Registers with the enclosing tab set so it can list and activate this page.
        /// </summary>
        protected override void OnInitialized()
        {
            // Needs a cascading CYRODEXTabs ancestor; without one Parent is null and this throws.
            Parent.AddPage(this);
        }

        /// <summary>
        /// Leaves the enclosing tab set when this page is removed from the render tree.
        /// </summary>
        public void Dispose()
        {
            Parent.RemovePage(this);
        }
    }
}
