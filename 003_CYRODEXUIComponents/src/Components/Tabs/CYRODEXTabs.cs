using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace CYRODEX.UI.Components.Components.Tabs
{
    /// <summary>
    /// Container that cascades itself as a CascadingValue to its children. Pages is filled only
    /// through AddPage, and Active is the page whose button gets the tab-active class.
    /// </summary>
    public class CYRODEXTabs : ComponentBase
    {
        /// <summary>
        /// Gets or sets the color of the tab text.
        /// </summary>
        [Parameter] public string Color { get; set; } = "black";

        /// <summary>
        /// Gets or sets the color of the active tab text.
        /// </summary>
        [Parameter] public string ActiveColor { get; set; } = "black";

        /// <summary>
        /// Gets or sets the background color of the tabs.
        /// </summary>
        [Parameter] public string BackgroundColor { get; set; } = "rgba(255, 255, 255, 0.71)";

        /// <summary>
        /// Gets the collection of tab pages.
        /// </summary>
        List<CYRODEXTab> Pages { get; } = new();

        /// <summary>
        /// Gets or sets the content to be rendered inside the tabs.
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the ID of the active tab by default.
        /// </summary>
        [Parameter] public string ActiveTabId { get; set; }

        /// <summary>
        /// Gets or sets a callback that is invoked when the active tab changes.
        /// </summary>
        [Parameter] public EventCallback<string> ActiveTabIdChanged { get; set; }

        /// <summary>
        /// Gets or sets a callback that is invoked when the tab selection changes.
        /// </summary>
        [Parameter] public EventCallback<string> OnSelectionChange { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the tabs should be vertical.
        /// </summary>
        [Parameter] public bool Vertical { get; set; }

        /// <summary>
        /// Gets or sets the currently active tab.
        /// </summary>
        public CYRODEXTab Active { get; set; }

        /// <summary>
        /// Called when parameters are set.
        /// Sets the active tab based on <see cref="ActiveTabId"/>.
        /// Triggers state change to update the UI.
        /// </summary>
        protected override void OnParametersSet()
        {
            // On the first pass no child has rendered yet, so Pages is empty and the lookup finds
            // nothing. AddPage repeats the lookup as each page registers. A blank or whitespace id
            // keeps the current page.
            if (!string.IsNullOrWhiteSpace(ActiveTabId))
            {
                // An id with no matching page keeps the previous Active instead of clearing it.
                Active = Pages.FirstOrDefault(x => x.Id == ActiveTabId) ?? Active;
            }

            InvokeAsync(StateHasChanged);
        }
       
        /// <summary>
        /// Adds a new tab page to the collection of pages.
        /// If this is the first tab added, sets it as the active tab.
        /// Updates the active tab based on <see cref="ActiveTabId"/> if specified.
        /// Triggers state change to update the UI.
        /// </summary>
        /// <param name="welnozoTab">The tab page to add.</param>
        internal void AddPage(CYRODEXTab welnozoTab)
        {
            Pages.Add(welnozoTab);

            if (Pages.Count == 1)
            {
                Active = welnozoTab;
            }

            // An ActiveTabId that matches no page leaves Active null until a page with that id
            // registers. With no id, the first registered page stays active.
            if (!string.IsNullOrWhiteSpace(ActiveTabId))
            {
                Active = Pages.FirstOrDefault(x => x.Id == ActiveTabId);
            }
            else
            {
                Active = Pages.FirstOrDefault();
            }

            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Removes a tab page that has left the render tree, so that a page rendered again is
        /// listed once.
        /// Triggers state change to update the UI.
        /// </summary>
        /// <param name="welnozoTab">The tab page to remove.</param>
        internal void RemovePage(CYRODEXTab welnozoTab)
        {
            Pages.Remove(welnozoTab);
            InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Returns the CSS class for the tab button based on its active state.
        /// </summary>
        /// <param name="page">The tab page to evaluate.</param>
        /// <returns>"tab" if the page is not active; otherwise, "tab-active".</returns>
        private string GetButtonClass(CYRODEXTab page)
        {
            // Compares by reference, so only the exact instance held in Active is marked.
            return page != Active ? "tab" : "tab-active";
        }

        /// <summary>
        /// Activates the specified tab page and triggers relevant events.
        /// </summary>
        /// <param name="page">The tab page to activate.</param>
        private async Task ActivatePageAsync(CYRODEXTab page)
        {
            // ActiveTabId is updated locally before the callbacks, so the next render matches even
            // if the parent does not bind it back. ActiveTabIdChanged fires first, then
            // OnSelectionChange, both with the same id.
            Active = page;
            ActiveTabId = page.Id;
            await ActiveTabIdChanged.InvokeAsync(ActiveTabId);
            await OnSelectionChange.InvokeAsync(page.Id);
            InvokeAsync(StateHasChanged);
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Sequence numbers are fixed per source position. The vertical branch uses 3–23 and
            // the horizontal one 24–43, so switching Vertical replaces the markup instead of
            // diffing one layout into the other.
            __builder.OpenComponent<CascadingValue<CYRODEXTabs>>(0);
            __builder.AddComponentParameter(1, "Value", this);
            __builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
            {
                if (Vertical)
                {
                    content.OpenElement(3, "div");
                    content.AddAttribute(4, "class", "row welnozo-tab-container");
                    content.OpenElement(5, "div");
                    content.AddAttribute(6, "class", "col-12 col-md-2");
                    content.OpenElement(7, "div");
                    content.AddAttribute(8, "class", "d-flex flex-md-column gap-2");
                    content.AddAttribute(9, "style", "overflow-y: auto");
                    // Both layouts list only pages with Show set. The horizontal one also adds a
                    // title tooltip.
                    foreach (var tabPage in Pages.Where(x => x.Show))
                    {
                        content.OpenElement(10, "button");
                        content.AddAttribute(11, "type", "button");
                        content.AddAttribute(12, "class", "btn btn-sm welnozo-tab text-start text-nowrap " + GetButtonClass(tabPage));
                        // Inline style outranks the class rules below. On the active button,
                        // BackgroundColor and Color override the white background and #002a5c text
                        // of tab-active, so only bold text and the ActiveColor bottom border set
                        // it apart.
                        content.AddAttribute(13, "style", "background-color: " + BackgroundColor + "; color: " + Color + ";");
                        // A false value makes Blazor omit the attribute, so only disabled pages
                        // get it.
                        content.AddAttribute(14, "disabled", tabPage.IsDisabled);
                        content.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ActivatePageAsync(tabPage)));
                        if (tabPage.TabTemplate != null)
                        {
                            content.OpenElement(16, "div");
                            content.AddAttribute(17, "class", "d-flex gap-1 align-items-center");
                            content.AddContent(18, tabPage.TabTemplate);
                            content.CloseElement();
                        }
                        else
                        {
                            content.AddContent(19, tabPage.Text);
                        }

                        content.CloseElement();
                    }

                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(20, "\n            ");
                    content.OpenElement(21, "div");
                    content.AddAttribute(22, "class", "col-12 mt-1 mt-lg-0 col-md-10");
                    content.AddContent(23, ChildContent);
                    content.CloseElement();
                    content.CloseElement();
                }
                else
                {
                    content.OpenElement(24, "div");
                    content.AddAttribute(25, "class", "scrollable-tabs");
                    content.OpenElement(26, "div");
                    content.AddAttribute(27, "class", "btn-group");
                    content.AddAttribute(28, "role", "group");
                    foreach (var tabPage in Pages.Where(x => x.Show))
                    {
                        content.OpenElement(29, "button");
                        content.AddAttribute(30, "type", "button");
                        content.AddAttribute(31, "class", "btn btn-sm welnozo-tab " + GetButtonClass(tabPage));
                        content.AddAttribute(32, "style", "background-color: " + BackgroundColor + "; color: " + Color + ";");
                        content.AddAttribute(33, "disabled", tabPage.IsDisabled);
                        content.AddAttribute(34, "title", tabPage.Title);
                        content.AddAttribute(35, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ActivatePageAsync(tabPage)));
                        if (tabPage.TabTemplate != null)
                        {
                            content.OpenElement(36, "div");
                            content.AddAttribute(37, "class", "d-flex gap-1 align-items-center");
                            content.AddContent(38, tabPage.TabTemplate);
                            content.CloseElement();
                        }
                        else
                        {
                            content.AddContent(39, tabPage.Text);
                        }

                        content.CloseElement();
                    }

                    content.CloseElement();
                    content.CloseElement();
                    content.AddMarkupContent(40, "\n        ");
                    content.OpenElement(41, "div");
                    content.AddAttribute(42, "class", "mt-1");
                    content.AddContent(43, ChildContent);
                    content.CloseElement();
                }
            }));
            __builder.CloseComponent();
            __builder.AddMarkupContent(44, "\n\n");
            // These rules are global, not scoped to this instance. With several tab sets on a
            // page, every .tab-active border takes the ActiveColor of whichever style block the
            // browser applies last.
            __builder.OpenElement(45, "style");
            // Below 1000px wide, the horizontal strip scrolls sideways instead of wrapping.
            __builder.AddMarkupContent(46, "@media (max-width: 1000px) {\n        .scrollable-tabs {\n            overflow-x: auto;\n            overflow-y: hidden;\n            white-space: nowrap;\n        }\n    }\n    \n    .tab-active {\n        background-color: white;\n        color: #002a5c;\n        font-weight: bold;\n        border-bottom: 3px solid ");
            __builder.AddContent(47, ActiveColor);
            __builder.AddMarkupContent(48, ";\n    }\n    \n    .tab{\n        background-color: white;\n    }\n");
            __builder.CloseElement();
        }
    }
}
