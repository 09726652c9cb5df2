/*
 * Renders an application launcher built from the configured office-application permissions, either
 * as a large grid of round icons or as a compact row of tooltip-wrapped boxes, depending on
 * SmallMenuSize. On initialization it reads the stored organization auth response from browser
 * local storage while a spinner is shown. Every parameter update rebuilds Menus from ScomsConfig,
 * sorted by OrderNo. BuildRenderTree chooses the spinner or one of the two layouts, then appends a
 * style block whose CSS values follow SmallMenuSize. The hover handlers and the large layout share
 * HoveredMenuUrl and ShowHoveredMenuName to show a floating name label.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.Tooltip;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.Menu;
public class MenuComponent : ComponentBase
{
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }
    [Inject]
    public NavigationManager NavigationManager { get; set; }
    [Parameter]
    public bool SmallMenuSize { get; set; } = false;
    [Parameter]
    public EventCallback OnMenuClick { get; set; }
    /// <summary>
    /// Filled only in OnParametersSetAsync and read by the large layout and GetActiveColor.
    /// </summary>
    public List<OfficeApplicationsPermission> Menus { get; set; }
    /// <summary>
    /// Set by OnMenuHover and compared with each entry's Url in the large layout, so only one label
    /// can match at a time.
    /// </summary>
    public string HoveredMenuUrl { get; set; }
    /// <summary>
    /// Cleared on mouse leave while HoveredMenuUrl keeps its last value, so this flag alone hides
    /// the label.
    /// </summary>
    public bool ShowHoveredMenuName { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public bool ShowSpinner { get; set; }

    protected override async Task OnInitializedAsync()
    {
        // While the storage read is awaited, the component can render before OnParametersSetAsync
        // has filled Menus. A true spinner flag makes BuildRenderTree return before any layout
        // code runs.
        ShowSpinner = true;
        AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
        ShowSpinner = false;
    }
    protected override async Task OnParametersSetAsync()
    {
        // Rebuilt on every parameter update, so a change to the shared configuration appears the
        // next time the parent passes parameters.
        Menus = ScomsConfig.OfficeApplicationsPermissions.OrderBy(x => x.Application.OrderNo).ToList();
    }

    private bool IsMenuActive(string menuUrl)
    {
        // The root path is a substring of every URI and would mark every entry active, so it is
        // excluded first.
        if(menuUrl == "/") return false;
        string CurrentUri = NavigationManager.Uri;
        // Uses a substring match against the full current URI, so "/crm" is active on a page
        // ending in "/crm/list". A null url is never active.
        return  menuUrl is not null ? CurrentUri.Contains(menuUrl) : false;
    }
    private string GetActiveColor(string menuUrl)
    {
        // Takes the first entry, in OrderNo order, whose Url contains the given one. Returns null
        // when nothing matches.
        var target = Menus.FirstOrDefault(x => x.Application.Url.Contains(menuUrl));
        return target?.Application?.Colors;
    }
    private void OnMenuHover(string appUrl)
    {
        HoveredMenuUrl = appUrl;
        ShowHoveredMenuName = true;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The spinner path returns before the style block is added, so those CSS rules are absent
        // while loading.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
            return;
        }

        if (!SmallMenuSize)
        {
            RenderLargeMenu(builder);
        }
        else
        {
            RenderSmallMenu(builder);
        }

        // Added after either layout so the .menu-box and media rules apply to whichever markup was
        // emitted.
        RenderStyles(builder);
    }

    private void RenderLargeMenu(RenderTreeBuilder builder)
    {
        // Sequence numbers mark source positions, so each loop iteration reuses 3 to 21. This is
        // how Blazor diffing expects repeated content to be numbered.
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "d-flex gap-4 flex-wrap align-items-center justify-content-center");
        foreach (var menu in Menus.OrderBy(x => x.Application.OrderNo))
        {
            builder.OpenElement(3, "a");
            builder.AddAttribute(4, "href", menu?.Application?.Url);
            builder.AddAttribute(5, "style", "text-decoration: none");
            // position-relative makes this anchor the containing block for the absolutely
            // positioned name label.
            builder.AddAttribute(6, "class", "position-relative");
            // Only raises OnMenuClick. The default action is not prevented, so the href still
            // drives navigation.
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMenuClick.InvokeAsync()));

            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex flex-column gap-1");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "app_icon d-flex flex-grow-1 align-items-center justify-content-center p-2 bg-white rounded-circle");
            builder.AddAttribute(12, "style", "height: 50px; width: 50px; color: " + menu?.Application?.Colors);
            builder.AddAttribute(13, "onmouseover", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMenuHover(menu?.Application?.Url)));
            builder.AddAttribute(14, "onmouseleave", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowHoveredMenuName = false));

            builder.OpenElement(15, "i");
            builder.AddAttribute(16, "class", menu?.Application?.Icon);
            builder.AddAttribute(17, "style", "font-size: 30px;");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Shows the label only under the hovered entry and only while the pointer is still
            // over its icon.
            if (menu.Application.Url == HoveredMenuUrl && ShowHoveredMenuName)
            {
                builder.OpenElement(18, "p");
                builder.AddAttribute(19, "class", "p-1 px-2 rounded-1 text-center text-black text-nowrap d-block position-absolute");
                // bottom 80% and the translate place the label centred above the icon circle, with
                // a translucent white background.
                builder.AddAttribute(20, "style", "bottom: 80%; left: 50%; transform: translate(-50%, -50%) ;background-color: rgba(255, 255, 255, 0.4);");
                builder.AddContent(21, menu?.Application?.ApplicationName);
                builder.CloseElement();
            }

            builder.CloseElement();
        }
        builder.CloseElement();
    }

    private void RenderSmallMenu(RenderTreeBuilder builder)
    {
        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "z-3 w-100 py-2 d-flex flex-wrap align-items-center position-relative justify-content-center gap-1");
        // Reads the configuration directly instead of Menus and skips applications that have no
        // menu entry flagged ShowInNavMenu.
        foreach (var menu in ScomsConfig.OfficeApplicationsPermissions.OrderBy(x => x.Application.OrderNo))
        {
            if (!menu.ApplicationMenus.Any(x => x.ShowInNavMenu))
            {
                continue;
            }

            builder.OpenComponent<ScomsTooltip>(24);
            builder.AddComponentParameter(25, "Position", TooltipPosition.Bottom);
            builder.AddComponentParameter(26, "Title", menu?.Application?.ApplicationName);
            // The tooltip's child content is a RenderFragment lambda that captures this
            // iteration's menu. It is built when the tooltip renders, not when this loop runs.
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
            {
                string url = menu?.Application?.Url;
                bool isActive = IsMenuActive(url);

                content.OpenElement(28, "a");
                content.AddAttribute(29, "href", url);
                content.AddAttribute(30, "style", "text-decoration:none");
                content.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMenuClick.InvokeAsync()));

                content.OpenElement(32, "div");
                content.AddAttribute(33, "class", "d-flex bg-white flex-column align-items-center justify-content-center text-center text-primary p-2 menu-box");
                // An active entry gets its application's colour as the background. "!important"
                // overrides the bg-white class, and the icon turns white to stay visible.
                content.AddAttribute(34, "style", isActive && SmallMenuSize
                    ? "background-color: " + GetActiveColor(url) + "!important; color: white !important;"
                    : "");

                content.OpenElement(35, "i");
                content.AddAttribute(36, "class", menu?.Application?.Icon);
                content.AddAttribute(37, "style", "font-size:" + (SmallMenuSize ? "20px" : "3rem") + "; color: " + (!isActive ? menu?.Application?.Colors : "white"));
                content.CloseElement();

                if (!SmallMenuSize)
                {
                    content.OpenElement(38, "h6");
                    content.AddAttribute(39, "class", "m-0 mt-1 menu-title");
                    content.AddAttribute(40, "style", "color:black !important;");
                    content.AddContent(41, menu?.Application?.DisplayName);
                    content.CloseElement();
                }

                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
        builder.CloseElement();
    }

    private void RenderStyles(RenderTreeBuilder builder)
    {
        builder.OpenElement(42, "style");
        // The stylesheet is assembled from fixed markup chunks and values picked from
        // SmallMenuSize. For example, small mode gives a 40px square .menu-box with a 10px radius
        // and a border, while large mode gives 100px with square corners and a shadow.
        builder.AddMarkupContent(43, "\n    .menu-box {\n        border-radius: ");
        builder.AddContent(44, SmallMenuSize ? "10px" : "0px");
        builder.AddMarkupContent(45, ";\n        cursor: pointer;\n        color: #002a5c !important;\n        padding: ");
        builder.AddContent(46, SmallMenuSize ? "0px" : "10px!important");
        builder.AddMarkupContent(47, ";\n        width: ");
        builder.AddContent(48, SmallMenuSize ? "40px" : "100px");
        builder.AddMarkupContent(49, "!important;\n        height: ");
        builder.AddContent(50, SmallMenuSize ? "40px" : "100px");
        builder.AddMarkupContent(51, "!important;\n        border: ");
        // An empty value produces "border: ;", a declaration the browser discards, which leaves
        // the box without that property.
        builder.AddContent(52, SmallMenuSize ? "1px solid #002a5c" : "");
        builder.AddMarkupContent(53, ";\n        box-shadow: ");
        builder.AddContent(54, SmallMenuSize ? "" : "rgba(0, 0, 0, 0.35) 0px 5px 15px");
        builder.AddMarkupContent(55, ";\n    }\n\n    .icon_image\n    {\n        height: ");
        builder.AddContent(56, SmallMenuSize ? "100%" : "80%");
        builder.AddMarkupContent(57, ";\n        width: ");
        builder.AddContent(58, SmallMenuSize ? "100%" : "80%");
        builder.AddMarkupContent(59, ";\n    }\n\n        .menu-box:hover {\n            box-shadow: ");
        builder.AddContent(60, SmallMenuSize ? "rgba(0, 0, 0, 0.35) 0px 2px 7px" : "");
        builder.AddMarkupContent(61, ";\n            background-color: ");
        builder.AddContent(62, SmallMenuSize ? "" : "#e7eff7");
        // At widths up to 425px, the media rules shrink the boxes to 30px in small mode or 80px in
        // large mode, and tighten the titles to 12px.
        builder.AddMarkupContent(63, ";\n            scale: 1.1;\n        }\n\n    .active {\n        border: 1px solid #002a5c;\n        color: white !important;\n        background-color: lightgray!important;\n    }\n\n    @media(max-width: 425px)\n    {\n        .menu-icon\n        {\n            font-size: ");
        builder.AddContent(64, SmallMenuSize ? "16px" : "2rem");
        builder.AddMarkupContent(65, "!important;\n        }\n        .menu-box{\n            width: ");
        builder.AddContent(66, SmallMenuSize ? "30px" : "80px");
        builder.AddMarkupContent(67, "!important;\n            height: ");
        builder.AddContent(68, SmallMenuSize ? "30px" : "80px");
        builder.AddMarkupContent(69, "!important;\n        }\n        .menu-title{\n            font-size: 12px !important;\n            line-height: 1;\n        }\n    }\n");
        builder.CloseElement();
    }
}
