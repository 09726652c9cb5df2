/*
 * Renders a collapsible side navigation bar as a Blazor component and passes itself to its child
 * content as a cascading value, so descendants can receive it and call AddNav to register entries.
 * Each new entry is appended to NavItems and triggers a re-render. Width and title visibility
 * follow the shared DynamicLayoutStateHandler's IsMenuExpanded flag, and the component re-renders
 * on that handler's OnChange event until Dispose unsubscribes. An entry counts as active when the
 * current URI ends with its URL, and an inline style block colours active entries with
 * ActiveBackgroundColor.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;

namespace Allevik.Scoms.Shared.Components.Menu.NavBar
{
    public class CYRODEXNavBar : ComponentBase, IDisposable
    {
        /// <summary>
        /// The stylesheet is split into two parts so that ActiveBackgroundColor can be written
        /// between them as the value of the .nav_active background-color.
        /// </summary>
        private const string NavBarStyleStart = "\n        .nav:hover, .bar:hover {\n            background-color: #f2f2f2;\n            border: none;\n        }\n        .nav_active {\n            background-color: ";
        private const string NavBarStyleEnd = ";\n            border: none;\n        }\n\n        @media (max-width: 1024px) {\n            .navbar-container{\n                width: 100%!important;\n            }\n\n            .nav_title{\n                display: none;\n            }\n\n            .bar{\n                display: none;\n            }\n        }\n    ";

        [Inject]
        public NavigationManager NavigationManager { get; set; }

        [Inject]
        public DynamicLayoutStateHandler DynamicLayoutStateHandler { get; set; }
        [Parameter]
        public RenderFragment? Header { get; set; }
        [Parameter]
        public required RenderFragment ChildContent { get; set; }
        [Parameter]
        public string? HeaderText { get; set; }
        [Parameter]
        public string? ThemeColor { get; set; }
        [Parameter]
        public string? HeaderTitle { get; set; }
        [Parameter]
        public string? ActiveBackgroundColor { get; set; }
        /// <summary>
        /// Entries are rendered in the order they were added, after ChildContent.
        /// </summary>
        public List<NavItem> NavItems { get; set; } = [];

        protected override void OnParametersSet()
        {
            // Removing before adding keeps exactly one subscription across repeated parameter
            // updates; without it, each update would attach StateHasChanged again and re-render
            // once more per change.
            DynamicLayoutStateHandler.OnChange -= StateHasChanged;
            DynamicLayoutStateHandler.OnChange += StateHasChanged;
        }

        private bool IsActive(string url)
        {
            var currentUri = NavigationManager.Uri;
            return currentUri.EndsWith(url);
        }
        private void ToggleNavigation()
        {

            DynamicLayoutStateHandler.ToggleMenu();
        }
        public void Dispose()
        {
            DynamicLayoutStateHandler.OnChange -= StateHasChanged;
        }
        public void AddNav(NavItem navItem)
        {
            // An item already present by List.Contains equality is ignored and causes no
            // re-render.
            if (NavItems.Contains(navItem)) return;

            NavItems.Add(navItem);
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Cascading this component lets nested content reach AddNav. Sequence numbers 0 to 2
            // belong to this tree, while RenderContent numbers its own fragment from 3 onward.
            builder.OpenComponent<CascadingValue<CYRODEXNavBar>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", new RenderFragment(RenderContent));
            builder.CloseComponent();
        }

        private void RenderContent(RenderTreeBuilder builder)
        {
            // The expanded menu has a fixed width of 220px, and the collapsed menu fills its
            // parent. The media query also forces 100% below 1024px.
            var menuWidth = DynamicLayoutStateHandler.IsMenuExpanded ? "220px" : "100%";

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "d-flex flex-column overflow-y-auto position-relative navbar-container overflow-hidden");
            builder.AddAttribute(5, "style", "width: " + menuWidth + "; background-color:white; border-radius: 3px;");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "style", "background-color: " + ThemeColor + "; color: white;");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex align-items-center gap-3 p-2 cursor-pointer");
            builder.AddAttribute(10, "style", "color:" + ThemeColor + "!important;font-size:18px");
            builder.AddAttribute(11, "title", HeaderTitle);

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "text-white");
            builder.AddAttribute(14, "style", "cursor: pointer");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavigation));
            builder.AddMarkupContent(16, "<i class=\"fa fa-bars\"></i>");
            builder.CloseElement();

            if (DynamicLayoutStateHandler.IsMenuExpanded)
            {
                // A supplied Header fragment replaces HeaderText, and neither is shown while the
                // menu is collapsed.
                if (Header == null)
                {
                    builder.OpenElement(17, "h6");
                    builder.AddAttribute(18, "class", "mb-0 nav_title");
                    builder.AddAttribute(19, "style", "font-size:15px;color:white !important;");
                    builder.AddContent(20, HeaderText);
                    builder.CloseElement();
                }
                else
                {
                    builder.AddContent(21, Header);
                }
            }

            // These calls close the header row and the themed wrapper. The outer container stays
            // open to hold ChildContent and the nav entries, and it is closed after the loop.
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(22, "\n        ");
            builder.AddContent(23, ChildContent);

            foreach (var navItem in NavItems)
            {
                // Every entry reuses sequence numbers 24 to 43, so the renderer matches entries by
                // their position in the list.
                RenderNavItem(builder, navItem);
            }

            builder.CloseElement();

            builder.AddMarkupContent(44, "\n\n    ");
            // The style element is emitted outside the container on every render, which keeps the
            // active colour in step with the current parameter.
            builder.OpenElement(45, "style");
            builder.AddMarkupContent(46, NavBarStyleStart);
            builder.AddContent(47, ActiveBackgroundColor);
            builder.AddMarkupContent(48, NavBarStyleEnd);
            builder.CloseElement();
        }

        private void RenderNavItem(RenderTreeBuilder builder, NavItem navItem)
        {
            var url = navItem?.Url;

            builder.OpenElement(24, "a");
            builder.AddAttribute(25, "href", url);
            builder.AddAttribute(26, "style", "text-decoration:none");
            // Clicking runs the item's OnClick callback, while the href attribute still drives the
            // browser navigation.
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => navItem?.OnClick.InvokeAsync()));
            builder.AddAttribute(28, "class", "nav " + (IsActive(url) ? "nav_active" : ""));

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "d-flex align-items-center gap-3 p-2 cursor-pointer position-relative");
            builder.AddAttribute(31, "style", "color:" + ThemeColor + "!important;font-size:18px");
            builder.AddAttribute(32, "title", navItem?.Title);

            // The active test is repeated here with the same URL, so the accent bar and the
            // nav_active class always agree.
            if (IsActive(navItem?.Url))
            {
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "position-absolute top-0 start-0");
                builder.AddAttribute(35, "style", "width: 3px; height: 100%; background-color: " + ThemeColor + "!important;");
                builder.CloseElement();
            }

            builder.OpenElement(36, "div");
            builder.AddAttribute(37, "class", "d-flex align-items-center justify-content-center");
            builder.OpenElement(38, "i");
            builder.AddAttribute(39, "class", navItem?.Icon);
            builder.CloseElement();
            builder.CloseElement();

            // When the menu is collapsed, only the icon is shown and the item's text is omitted.
            if (DynamicLayoutStateHandler.IsMenuExpanded)
            {
                builder.OpenElement(40, "h6");
                builder.AddAttribute(41, "class", "mb-0 nav_title");
                builder.AddAttribute(42, "style", "font-size:15px;color:black;");
                builder.AddContent(43, navItem?.Text);
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
