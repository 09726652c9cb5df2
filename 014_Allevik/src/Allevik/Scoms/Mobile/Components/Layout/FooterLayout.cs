/*
 * Renders a fixed bottom navigation bar with four links (Home, Calender, Notice, Profile) and
 * colors the last clicked one with the configured primary color. Each link's click callback stores
 * its item number in selectedItem. Because the callback targets this component, the component
 * re-renders and the highlight moves.
 */
namespace Allevik.Scoms.Mobile.Components.Layout;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Mobile.Config;

public class FooterLayout : LayoutComponentBase
{
    /// <summary>
    /// Starts at 1, so Home is highlighted first. Only clicks change it, so it tracks the last link
    /// clicked rather than the current URL.
    /// </summary>
    private int selectedItem = 1;

    private void SelectMenuItem(int itemNumber)
    {
        selectedItem = itemNumber;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "footer");
        builder.AddAttribute(1, "class", "page-footer fixed-bottom border-top d-flex align-items-center");
        builder.AddAttribute(2, "style", "background-color:white;z-index: 98; height: 70px;!important;");
        builder.OpenElement(3, "nav");
        builder.AddAttribute(4, "class", "navbar navbar-expand p-0 flex-grow-1");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "navbar-nav align-items-center justify-content-between w-100 text-dark fw-bold");

        AddMenuItem(builder, 7, 1, "/", "d-flex p-1 flex-column align-items-center", "bi-house-fill", "Home");
        AddMenuItem(builder, 8, 2, "/calender", "d-flex flex-column align-items-center", "bi-calendar-fill", "Calender");
        AddMenuItem(builder, 9, 3, "/notice", "d-flex flex-column align-items-center", "bi-bell-fill", "Notice");
        AddMenuItem(builder, 10, 4, "/profile", "d-flex flex-column p-1 align-items-center", "bi-person-fill", "Profile");

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void AddMenuItem(RenderTreeBuilder builder, int sequence, int itemNumber, string href, string containerClass, string iconClass, string name)
    {
        // The region gives each item its own sequence space, so every call can reuse sequences 0
        // to 6 while the outer numbers 7 to 10 keep the items distinct.
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "a");
        builder.AddAttribute(1, "class", "nav-link text-color");
        builder.AddAttribute(2, "href", href);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectMenuItem(itemNumber)));
        // With selectedItem 2, the Calender link gets "color:" plus Primary. If AppColors is null,
        // the style is just "color:".
        builder.AddAttribute(4, "style", selectedItem == itemNumber ? "color:" + ScomsMobileConfig.AppColors?.Primary : "");
        // Markup content is inserted unencoded, so containerClass, iconClass and name are written
        // into the HTML exactly as passed.
        builder.AddMarkupContent(5, "<div class=\"" + containerClass + "\"><div class=\"icon\"><i class=\"bi " + iconClass + "\"></i></div>\n                    <div class=\"name\">" + name + "</div></div>");
        builder.CloseElement();
        builder.AddMarkupContent(6, "\n            ");
        builder.CloseRegion();
    }
}
