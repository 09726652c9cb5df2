/*
 * Renders a centered row of round icon buttons, one for each action MenuService returns for the
 * application, menu and sub-menu parameters. While the pointer is over an icon, it shows that
 * action's display name as a floating label. On initialization it loads the organization auth
 * response stored under "orgnInfo" in browser local storage, and that value decides whether
 * unpublished actions are shown. A click passes the component and the action's Function to
 * ActionService.HandleActionClick. The mouse handlers set the two hover properties and the render
 * pass reads them; each callback is created with this as receiver, so the component re-renders
 * after every event.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using System.Linq;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public class StudentSettingComponent : ComponentBase
{
    #region Components' Parameters declaration
    [Inject]
    public ILocalStorageService? LocalStorageService { get; set; }

    [Parameter]
    public EventCallback OnGenerateProfile { get; set; }

    [Parameter]
    public EventCallback OnEditBtnClicked { get; set; }

    [Parameter]
    public EventCallback OnUpdateStatusBtnClicked { get; set; }

    [Parameter]
    public EventCallback OnResetBilledMonthBtnClicked { get; set; }

    [Parameter]
    public EventCallback OnUpgradeBtnClicked { get; set; }

    [Parameter]
    public EventCallback OnParentMergeBtnClicked { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string? ApplicationUrl { get; set; }

    [Parameter]
    public string? MenuUrl { get; set; }

    // local properties
    public string? HoveredAction { get; set; }

    public bool ShowHoveredActionName { get; set; }

    #endregion

    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    /// <summary>
    /// Blazor can render once before this await completes, so the first render runs with
    /// AuthResponse null and shows only published actions. The component renders again once
    /// initialization finishes.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        AuthResponse = await LocalStorageService!.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
    }

    #region Helper methods

    /// <summary>
    /// Each helper below only forwards to the matching parent callback.
    /// </summary>
    private async Task GenerateProfileBtnClickedAsync()
    {
        await OnGenerateProfile.InvokeAsync();
    }
    private async Task EditBtnClickedAsync()
    {
        await OnEditBtnClicked.InvokeAsync();
    }

    private async Task MergeParentBtnClickedAsync()
    {
        await OnParentMergeBtnClicked.InvokeAsync();
    }

    private async Task UpdateStatusBtnClickedAsync()
    {
        await OnUpdateStatusBtnClicked.InvokeAsync();
    }

    private async Task ResetBilledMonthBtnClickedAsync()
    {
        await OnResetBilledMonthBtnClicked.InvokeAsync();
    }

    private async Task UpgradeBtnClickedAsync()
    {
        await OnUpgradeBtnClicked.InvokeAsync();
    }

    /// <summary>
    /// The hovered action is remembered by display name, so two actions that share a name would
    /// both show their label.
    /// </summary>
    private void OnMenuHover(string appUrl)
    {
        HoveredAction = appUrl;
        ShowHoveredActionName = true;
    }
    #endregion

    #region Layout

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-md-4 gap-2 flex-wrap align-items-center justify-content-center my-3 my-md-5");

        // Leading slashes are added here, so both URL parameters are given without one.
        // Unpublished actions appear only when the stored organization id equals the parsed dev
        // tenant id; a null AuthResponse makes that comparison false. Guid.Parse runs once for
        // each unpublished action and throws FormatException if the configured value is not a
        // GUID.
        var visibleActions = MenuService.GetActions($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId)
            .Where(action => action.PublishMode == PublishMode.Published
                             || Guid.Parse(ScomsConfig.DevTenantId) == AuthResponse?.OrgnId);

        foreach (var action in visibleActions)
        {
            // The sequence numbers are fixed literals that repeat on every loop pass, which lets
            // the renderer diff each action's subtree by its position.
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "position-relative");
            builder.AddAttribute(4, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex flex-column gap-1");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class",
                $"app_icon d-flex flex-grow-1 align-items-center justify-content-center p-2 p-md-3 rounded-circle text-white {action?.ButtonClass}");
            builder.AddAttribute(9, "style", "height: 60px; width: 60px; cursor:pointer;");
            builder.AddAttribute(10, "onmouseover",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OnMenuHover(action?.DisplayName!)));
            // Leaving clears only the flag; HoveredAction keeps the last name until the next
            // hover.
            builder.AddAttribute(11, "onmouseleave",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowHoveredActionName = false));

            builder.OpenElement(12, "i");
            builder.AddAttribute(13, "class", action?.Icon);
            builder.AddAttribute(14, "style", "font-size: 30px;");
            builder.CloseElement();

            // This closes the icon circle and then the column wrapper. The position-relative
            // wrapper stays open, so the label below is positioned against it.
            builder.CloseElement();
            builder.CloseElement();

            // For example, hovering an action named Invoices sets HoveredAction to Invoices and
            // the flag to true, so only that action gets the label until the pointer leaves.
            if (action?.DisplayName == HoveredAction && ShowHoveredActionName)
            {
                builder.OpenElement(15, "p");
                builder.AddAttribute(16, "class", "p-1 px-2 rounded-1 text-center text-black text-nowrap d-block position-absolute");
                builder.AddAttribute(17, "style", "bottom: 80%; left: 50%; transform: translate(-50%, -50%) ;background-color: rgba(224, 224, 224, 0.51);");
                builder.AddContent(18, action?.DisplayName);
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    #endregion
}
