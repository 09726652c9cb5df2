/*
 * Renders a collapsible side navigation menu and hands itself to its child content as a cascading
 * value. Descendants or other callers register entries through AddNav and AddNavGroup, which
 * append to NavItems and re-render. Whether the menu is expanded comes from the injected
 * MenuStateHandler, shared with whatever else uses it. The component follows that handler's
 * OnChange event from its first parameter set until Dispose. BuildRenderTree reads that state, the
 * header parameters and the item list to produce a header row, the child content, one row per item
 * with nested rows for open groups, and a scoped style block.
 */
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Configuration;
using CYRODEX.UI.Components.Services;

namespace CYRODEX.UI.Components.Components.NavBar
{
    public class CYRODEXNavBar : ComponentBase, IDisposable
    {
        /// <summary>
        /// Used as the text and accent colour of item rows, the background of the header band and
        /// the 3px marker beside the active item; the default comes from UiConfig.
        /// </summary>
        [Parameter] public string ThemeColor { get; set; } = UiConfig.Color.ThemeColor;
        /// <summary>
        /// Only used inside the generated style block, as the background of the nav_active class,
        /// so every active row shares this colour.
        /// </summary>
        [Parameter] public string ActiveBackgroundColor { get; set; } = UiConfig.Color.LightThemeColor;
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public MenuStateHandler MenuStateHandler { get; set; }

        /// <summary>
        /// Not a parameter, so a parent cannot bind it. It is filled at run time by AddNav and
        /// AddNavGroup, and its order is the order rows are drawn in.
        /// </summary>
        public List<NavItem> NavItems { get; set; } = new List<NavItem>();

        /// <summary>
        /// When set, this fragment replaces the HeaderText heading in the header row. Either one
        /// appears only while the menu is expanded.
        /// </summary>
        [Parameter] public RenderFragment? Header { get; set; }
        /// <summary>
        /// Rendered after the header and before the registered items. It sits inside the
        /// CascadingValue, so its descendants can receive this instance.
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }
        [Parameter] public string? HeaderText { get; set; }
        [Parameter] public string? HeaderTitle { get; set; }



        /// <summary>
        /// Detaches from the shared handler so later OnChange raises no longer call StateHasChanged
        /// on this component after it has left the page.
        /// </summary>
        public void Dispose()
        {
            MenuStateHandler.OnChange -= StateHasChanged;
        }
        /// <summary>
        /// This method runs on every parameter update, not just the first. Removing before adding
        /// keeps exactly one subscription however many times it runs, instead of piling up
        /// duplicate StateHasChanged handlers that would each fire on every menu change.
        /// </summary>
        protected override void OnParametersSet()
        {
            MenuStateHandler.OnChange -= StateHasChanged;
            MenuStateHandler.OnChange += StateHasChanged;
        }

        /// <summary>
        /// A suffix test against the full absolute URI. For example, url "/orders" is active while
        /// the browser is on an address ending in "/orders", but not on one ending in
        /// "/orders?id=1", because the query string is still part of Uri. A null url is never
        /// active, and the URI is not read in that case.
        /// </summary>
        private bool IsActive(string url)
        {
            return url != null && NavigationManager.Uri.EndsWith(url);
        }
             
        /// <summary>
        /// Only flips the shared menu state. This instance still re-renders after the click,
        /// because the callback is created with this component as receiver and ComponentBase
        /// re-renders after handling such an event.
        /// </summary>
        private void ToggleNavigation()
        {            
            MenuStateHandler.ToggleMenu();
        }

        /// <summary>
        /// Duplicates are judged by NavItem's own equality. A rejected item leaves the list
        /// untouched and causes no render. An accepted one is appended at the end and shown at
        /// once.
        /// </summary>
        public void AddNav(NavItem navItem)
        {
            if (this.NavItems.Contains(navItem))
            {
                return;
            }
            this.NavItems.Add(navItem);
            this.StateHasChanged();
        }

        /// <summary>
        /// Converts a group description into a NavItem with HasDropDown set, which is what routes
        /// it to the expandable branch of BuildRenderTree. Its child list is taken from
        /// navGroup.NavItems, and its initial open state from Expanded.
        /// </summary>
        public void AddNavGroup(NavGroup navGroup)
        {
            var group = new NavItem
            {
                Text = navGroup.Text,
                Icon = navGroup.Icon,
                Url = navGroup.Url,
                IsActive = navGroup.IsActive,
                IsDisabled = navGroup.IsDisabled,
                NavItems = navGroup.NavItems,
                HasDropDown = true,
                IsExpanded = navGroup.Expanded,
            };
            // A fresh NavItem is built on every call, so whether this check blocks a repeat
            // depends entirely on how NavItem compares for equality.
            if (this.NavItems.Contains(group))
            {
                return;
            }
            this.NavItems.Add(group);
            this.StateHasChanged();
        }

        /// <summary>
        /// Flips a group between open and closed. While IsExpanded is true, BuildRenderTree draws
        /// the group's child rows directly under it. It is wired only to enabled groups.
        /// </summary>
        private void ToggleExpansion(NavItem navItem)
        {
            navItem.IsExpanded = !navItem.IsExpanded;
            this.StateHasChanged();
        }      

        /// <summary>
        /// The integer passed with each builder call is a fixed sequence number tied to its place
        /// in this method. The renderer uses it to match output between renders, and rows produced
        /// inside the loops reuse the same numbers on each pass.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Wrapping everything in CascadingValue with Value set to this lets any descendant in
            // ChildContent declare a cascading parameter of this type and reach AddNav or
            // AddNavGroup.
            __builder.OpenComponent<CascadingValue<CYRODEXNavBar>>(0);
            __builder.AddComponentParameter(1, "Value", this);
            __builder.AddComponentParameter(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.OpenElement(3, "div");
                __builder2.AddAttribute(4, "class", "d-flex flex-column overflow-y-auto position-relative navbar-container overflow-hidden");
                // Expanded menus are a fixed 220px wide and collapsed ones fill their parent.
                // Below 1024px the media rule in the style block forces 100% with !important,
                // which beats this inline width.
                __builder2.AddAttribute(5, "style", "width: " + (MenuStateHandler.IsExpanded ? "220px" : "100%") + "; background-color:white; border-radius: 3px;");

                __builder2.OpenElement(6, "div");
                __builder2.AddAttribute(7, "style", "background-color: " + ThemeColor + "; color: white;");
                __builder2.OpenElement(8, "div");
                __builder2.AddAttribute(9, "class", "d-flex align-items-center gap-3 p-2 cursor-pointer");
                __builder2.AddAttribute(10, "style", "color:" + ThemeColor + "!important;font-size:18px");
                // The header row's tooltip comes from HeaderTitle. HeaderText is the visible
                // heading, so the two are independent.
                __builder2.AddAttribute(11, "title", HeaderTitle);
                __builder2.OpenElement(12, "div");
                __builder2.AddAttribute(13, "class", "text-white");
                __builder2.AddAttribute(14, "style", "cursor: pointer");
                // The hamburger icon is the only element wired to ToggleNavigation, so it is the
                // one control that opens or closes the menu.
                __builder2.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleNavigation));

                __builder2.AddMarkupContent(16, "<i class=\"fa fa-bars\"></i>");
                __builder2.CloseElement();
                // When collapsed, the header shows only the hamburger icon. Header takes priority
                // over HeaderText, so HeaderText is ignored whenever Header is supplied.
                if (MenuStateHandler.IsExpanded)
                {
                    if (Header == null)
                    {
                        __builder2.OpenElement(17, "h6");
                        __builder2.AddAttribute(18, "class", "mb-0 nav_title");
                        __builder2.AddAttribute(19, "style", "font-size:15px;color:white !important;");
                        __builder2.AddContent(20, HeaderText);
                        __builder2.CloseElement();
                    }
                    else
                    {
                        __builder2.AddContent(21, Header);
                    }
                }

                // Closes the header row, then the coloured header band, so ChildContent and the
                // items fall directly inside the outer container.
                __builder2.CloseElement();
                __builder2.CloseElement();

                __builder2.AddMarkupContent(22, "\n        ");
                __builder2.AddContent(23, ChildContent);



                // Each item takes one of four shapes, chosen by HasDropDown and then IsDisabled: a
                // grey inert group, a clickable group, a grey inert link, or a real link.
                foreach (var navItem in NavItems)
                {
                    if (navItem.HasDropDown)
                    {
                        // A disabled group is drawn grey with no click handler. Its chevron still
                        // reflects IsExpanded, but its children are never drawn, because child
                        // rendering lives only in the enabled branch below.
                        if (navItem.IsDisabled)
                        {
                            __builder2.OpenElement(24, "div");
                            __builder2.AddAttribute(25, "class", "nav");
                            __builder2.AddAttribute(26, "style", "background-color:#e9ecef!important");
                            __builder2.OpenElement(27, "div");
                            __builder2.AddAttribute(28, "class", "d-flex flex-grow-1 align-items-center gap-2 p-2 cursor-pointer position-relative");
                            __builder2.AddAttribute(29, "style", "color:" + ThemeColor + "!important;font-size:18px");
                            __builder2.AddAttribute(30, "title", navItem?.Title);

                            __builder2.OpenElement(31, "div");
                            __builder2.AddAttribute(32, "class", "d-flex align-items-center justify-content-start");
                            __builder2.AddAttribute(33, "style", "width: 20px;color:#6c757d!important; height: 20px");
                            __builder2.OpenElement(34, "i");
                            __builder2.AddAttribute(35, "class", navItem?.Icon);
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            if (MenuStateHandler.IsExpanded)
                            {
                                __builder2.OpenElement(36, "h6");
                                __builder2.AddAttribute(37, "class", "mb-0 flex-grow-1 nav_title");
                                __builder2.AddAttribute(38, "style", "font-size:15px;color:#6c757d!important;");
                                __builder2.AddContent(39, navItem?.Text);
                                __builder2.CloseElement();
                            }

                            __builder2.OpenElement(40, "div");
                            __builder2.AddAttribute(41, "style", "color: #6c757d!important;");
                            __builder2.OpenElement(42, "i");
                            __builder2.AddAttribute(43, "class", "fa " + (navItem.IsExpanded ? "fa-angle-down" : "fa-angle-right"));
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            __builder2.CloseElement();
                            __builder2.CloseElement();
                        }
                        else
                        {
                            __builder2.OpenElement(44, "div");
                            __builder2.AddAttribute(45, "class", "nav");
                            // Clicking anywhere on the group row toggles only that group. The
                            // lambda captures the loop variable, so each row's handler targets its
                            // own item.
                            __builder2.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleExpansion(navItem)));
                            __builder2.AddAttribute(47, "style", "cursor: pointer");
                            __builder2.OpenElement(48, "div");
                            __builder2.AddAttribute(49, "class", "d-flex flex-grow-1 align-items-center gap-2 p-2 cursor-pointer position-relative");
                            __builder2.AddAttribute(50, "style", "color:" + ThemeColor + "!important;font-size:18px");
                            __builder2.AddAttribute(51, "title", navItem?.Title);

                            __builder2.OpenElement(52, "div");
                            __builder2.AddAttribute(53, "class", "d-flex align-items-center justify-content-start");
                            __builder2.AddAttribute(54, "style", "width: 20px; height: 20px");
                            __builder2.OpenElement(55, "i");
                            __builder2.AddAttribute(56, "class", navItem?.Icon);
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            if (MenuStateHandler.IsExpanded)
                            {
                                __builder2.OpenElement(57, "h6");
                                __builder2.AddAttribute(58, "class", "mb-0 flex-grow-1 nav_title");
                                __builder2.AddAttribute(59, "style", "font-size:15px;color:black !important;");
                                __builder2.AddContent(60, navItem?.Text);
                                __builder2.CloseElement();
                            }

                            __builder2.OpenElement(61, "div");
                            __builder2.AddAttribute(62, "class", "text-black");
                            __builder2.OpenElement(63, "i");
                            // The chevron points down while the group is open and right while it
                            // is closed, matching the state ToggleExpansion flips.
                            __builder2.AddAttribute(64, "class", "fa " + (navItem.IsExpanded ? "fa-angle-down" : "fa-angle-right"));
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            // The nested rows are emitted as siblings after the group row rather
                            // than inside it. The indent comes from the empty ps-md-2 spacer div,
                            // which adds left padding only at Bootstrap's md breakpoint and up.
                            if (navItem.IsExpanded)
                            {
                                foreach (var item in navItem.NavItems)
                                {
                                    // A disabled child is a plain grey div with no href or
                                    // handler, so it can neither navigate nor run its OnClick.
                                    if (item.IsDisabled)
                                    {
                                        __builder2.OpenElement(65, "div");
                                        __builder2.AddAttribute(66, "class", "d-flex flex-grow-1 align-items-center gap-2 p-2 cursor-pointer position-relative");
                                        __builder2.AddAttribute(67, "style", "background-color:#e9ecef!important;font-size:18px");
                                        __builder2.AddAttribute(68, "title", item?.Title);
                                        __builder2.AddMarkupContent(69, "<div class=\"ps-0 ps-md-2\"></div>\n                                    ");
                                        __builder2.OpenElement(70, "div");
                                        __builder2.AddAttribute(71, "class", "d-flex align-items-center justify-content-start");
                                        __builder2.AddAttribute(72, "style", "width: 20px; height: 20px; color:#6c757d!important;");
                                        __builder2.OpenElement(73, "i");
                                        __builder2.AddAttribute(74, "class", item?.Icon);
                                        __builder2.CloseElement();
                                        __builder2.CloseElement();

                                        if (MenuStateHandler.IsExpanded)
                                        {
                                            __builder2.OpenElement(75, "h6");
                                            __builder2.AddAttribute(76, "class", "mb-0 flex-grow-1 nav_title");
                                            __builder2.AddAttribute(77, "style", "font-size:15px;color:#6c757d!important;");
                                            __builder2.AddContent(78, item?.Text);
                                            __builder2.CloseElement();
                                        }

                                        __builder2.CloseElement();
                                    }
                                    else
                                    {
                                        __builder2.OpenElement(79, "a");
                                        __builder2.AddAttribute(80, "href", item?.Url);
                                        __builder2.AddAttribute(81, "style", "text-decoration:none;");
                                        // An enabled child both runs its OnClick callback and
                                        // keeps its href, so a click can trigger the callback and
                                        // the navigation together. The ?. yields no task when the
                                        // item is null.
                                        __builder2.AddAttribute(82, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => item?.OnClick.InvokeAsync()));
                                        // IsActive is evaluated twice per row: once for the
                                        // nav_active background class and again for the 3px left
                                        // marker drawn in ThemeColor.
                                        __builder2.AddAttribute(83, "class", "nav " + (IsActive(item?.Url) ? "nav_active" : ""));
                                        __builder2.OpenElement(84, "div");
                                        __builder2.AddAttribute(85, "class", "d-flex flex-grow-1 align-items-center gap-2 p-2 cursor-pointer position-relative");
                                        __builder2.AddAttribute(86, "style", "color:" + ThemeColor + "!important;font-size:18px");
                                        __builder2.AddAttribute(87, "title", item?.Title);

                                        if (IsActive(item?.Url))
                                        {
                                            __builder2.OpenElement(88, "div");
                                            __builder2.AddAttribute(89, "class", "position-absolute top-0 start-0");
                                            __builder2.AddAttribute(90, "style", "width: 3px; height: 100%; background-color: " + ThemeColor + "!important;");
                                            __builder2.CloseElement();
                                        }

                                        __builder2.AddMarkupContent(91, "<div class=\"ps-0 ps-md-2\"></div>\n                                        ");
                                        __builder2.OpenElement(92, "div");
                                        __builder2.AddAttribute(93, "class", "d-flex align-items-center justify-content-start");
                                        __builder2.AddAttribute(94, "style", "width: 20px; height: 20px");
                                        __builder2.OpenElement(95, "i");
                                        __builder2.AddAttribute(96, "class", item?.Icon);
                                        __builder2.CloseElement();
                                        __builder2.CloseElement();

                                        if (MenuStateHandler.IsExpanded)
                                        {
                                            __builder2.OpenElement(97, "h6");
                                            __builder2.AddAttribute(98, "class", "mb-0 flex-grow-1 nav_title");
                                            __builder2.AddAttribute(99, "style", "font-size:15px;color:black !important;");
                                            __builder2.AddContent(100, item?.Text);
                                            __builder2.CloseElement();
                                        }

                                        __builder2.CloseElement();
                                        __builder2.CloseElement();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Top-level items without a dropdown follow the same rules as group
                        // children, except that the disabled row uses tighter vertical padding.
                        if (navItem.IsDisabled)
                        {
                            __builder2.OpenElement(101, "div");
                            __builder2.AddAttribute(102, "class", "d-flex flex-grow-1 align-items-center gap-2 px-2 py-1 cursor-pointer position-relative");
                            __builder2.AddAttribute(103, "style", "background-color:#e9ecef!important;font-size:18px");
                            __builder2.AddAttribute(104, "title", navItem?.Title);

                            __builder2.OpenElement(105, "div");
                            __builder2.AddAttribute(106, "class", "d-flex align-items-center justify-content-start text-white");
                            __builder2.AddAttribute(107, "style", "width: 20px; height: 20px;color:#6c757d!important;");
                            __builder2.OpenElement(108, "i");
                            __builder2.AddAttribute(109, "class", navItem?.Icon);
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            if (MenuStateHandler.IsExpanded)
                            {
                                __builder2.OpenElement(110, "h6");
                                __builder2.AddAttribute(111, "class", "mb-0 flex-grow-1 nav_title");
                                __builder2.AddAttribute(112, "style", "font-size:15px;color:#6c757d!important;");
                                __builder2.AddContent(113, navItem?.Text);
                                __builder2.CloseElement();
                            }

                            __builder2.CloseElement();
                        }
                        else
                        {
                            // Unlike group children, a top-level link has no onclick attribute, so
                            // its OnClick is never invoked here. Only the href takes effect.
                            __builder2.OpenElement(114, "a");
                            __builder2.AddAttribute(115, "href", navItem?.Url);
                            __builder2.AddAttribute(116, "style", "text-decoration:none");
                            __builder2.AddAttribute(117, "class", "nav " + (IsActive(navItem?.Url) ? "nav_active" : ""));
                            __builder2.OpenElement(118, "div");
                            __builder2.AddAttribute(119, "class", "d-flex flex-grow-1  align-items-center gap-2 p-2 cursor-pointer position-relative");
                            __builder2.AddAttribute(120, "style", "color:" + ThemeColor + "!important;font-size:18px");
                            __builder2.AddAttribute(121, "title", navItem?.Title);

                            if (IsActive(navItem?.Url))
                            {
                                __builder2.OpenElement(122, "div");
                                __builder2.AddAttribute(123, "class", "position-absolute top-0 start-0");
                                __builder2.AddAttribute(124, "style", "width: 3px; height: 100%; background-color: " + ThemeColor + "!important;");
                                __builder2.CloseElement();
                            }
                            __builder2.OpenElement(125, "div");
                            __builder2.AddAttribute(126, "class", "d-flex align-items-center justify-content-start");
                            __builder2.AddAttribute(127, "style", "width: 20px; height: 20px");
                            __builder2.OpenElement(128, "i");
                            __builder2.AddAttribute(129, "class", navItem?.Icon);
                            __builder2.CloseElement();
                            __builder2.CloseElement();

                            // The text label is dropped when the menu is collapsed, leaving only
                            // the icon. The media rule also hides nav_title below 1024px, even
                            // while expanded.
                            if (MenuStateHandler.IsExpanded)
                            {
                                __builder2.OpenElement(130, "h6");
                                __builder2.AddAttribute(131, "class", "mb-0 flex-grow-1  nav_title");
                                __builder2.AddAttribute(132, "style", "font-size:15px;color:black !important;");
                                __builder2.AddContent(133, navItem?.Text);
                                __builder2.CloseElement();
                            }


                            __builder2.CloseElement();
                            __builder2.CloseElement();
                        }
                    }
                }
                // Closes the outer container. The style block that follows is a sibling of the
                // container, still inside the cascading fragment, so it is re-emitted on every
                // render.
                __builder2.CloseElement();

                __builder2.AddMarkupContent(134, "\n\n    ");

                __builder2.OpenElement(135, "style");
                __builder2.AddMarkupContent(136, "\n        .nav:hover, .bar:hover {\n            background-color: #f2f2f2;\n            border: none;\n        }\n        .nav_active {\n            background-color: ");
                // ActiveBackgroundColor is written into the middle of the nav_active rule, so
                // changing the parameter restyles active rows on the next render without touching
                // their markup.
                __builder2.AddContent(137, ActiveBackgroundColor);
                __builder2.AddMarkupContent(138, ";\n            border: none;\n        }\n\n        @media (max-width: 1024px) {\n            .navbar-container{\n                width: 100%!important;\n            }\n\n            .nav_title{\n                display: none;\n            }\n\n            .bar{\n                display: none;\n            }\n        }\n    ");
                __builder2.CloseElement();
            }
            ));
            // Closes the CascadingValue opened at the start. Everything between the opening and
            // this call is that component's ChildContent fragment.
            __builder.CloseComponent();
        }
    }
}
