/*
 * Shows one employee's fund allowance records, plus a toolbar of menu-driven action buttons. On
 * initialization the component resolves its sub-menu from the application and menu URLs and then
 * fetches the records for EmployeeId. BuildRenderTree reads that shared state to draw a toolbar,
 * then a spinner while loading. After loading it draws a card list on mobile devices or a paged
 * grid elsewhere. The desktop search box filters through the grid instance captured during
 * rendering, so searching only works once the grid has rendered.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.HRM;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.HRM.Components.Profile;
/// <summary>
/// Writes its render tree by hand instead of using Razor markup, so every sequence number below
/// must stay stable across renders for diffing to work.
/// </summary>
public class EmployeeFundAllowanceComponent : ComponentBase
{
    [Inject] public ISalarySetUpClient SalarySetUpClient { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;

    [Parameter] public int EmployeeId { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = string.Empty;
    [Parameter] public string MenuUrl { get; set; } = string.Empty;
    [Parameter] public bool ShowStaticActionsOnly { get; set; } = false;

    /// <summary>
    /// Chooses between the spinner and the data view in BuildRenderTree; both loading paths set it
    /// and clear it around their awaits.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;

    /// <summary>
    /// Starts unassigned and is filled only by a successful fetch in RefreshFundAllowAsync; a
    /// failed fetch leaves the previous value in place.
    /// </summary>
    public List<DtoForStaffFA> FundAllowList { get; set; } = default!;

    /// <summary>
    /// Assigned by the reference capture on the desktop grid; it remains unset on mobile or while
    /// the spinner shows, which is why the search handler uses a null-conditional call.
    /// </summary>
    public ScomsGrid<DtoForStaffFA> FundAllowGrid { get; set; } = default!;

    /// <summary>
    /// Supplies the toolbar actions; null means no buttons are drawn.
    /// </summary>
    public DtoForSubMenus? SubMenu { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The slashes are added here, so ApplicationUrl and MenuUrl are expected without a
            // leading slash.
            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
            // Errors from the fetch are handled inside RefreshFundAllowAsync, so these catch
            // blocks mainly cover failures from GetSubMenu.
            await RefreshFundAllowAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch(Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Clears the flag a second time after the refresh has already cleared it; Blazor
            // re-renders after OnInitializedAsync completes, so the final state is the data view.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Can be called again after initialization to reload the records; it handles its own errors
    /// and always requests a re-render when it finishes.
    /// </summary>
    async Task RefreshFundAllowAsync()
    {
        try
        {
            ShowSpinner = true;
            // EmployeeId is narrowed to short because the client method takes a short key.
            FundAllowList = await SalarySetUpClient.GetFundAllowanceByStaffAsync((short)this.EmployeeId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // ConfigureAwait(false) may resume off the renderer's context, so the state change is
            // marshalled back through InvokeAsync before re-rendering.
            await InvokeAsync(() => StateHasChanged()).ConfigureAwait(false);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When ShowStaticActionsOnly is true, the whole toolbar card is skipped and only the
        // spinner, list or grid is rendered.
        if (!ShowStaticActionsOnly)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mt-1");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card-header py-1 px-2");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex gap-1  align-items-center");
            // SubMenu is resolved in OnInitializedAsync before the first await, so it is set by
            // the first render unless GetSubMenu threw or returned null, in which case no
            // actions are rendered.
            if (SubMenu?.Actions != null)
            foreach (var action in SubMenu.Actions)
            {
                // Sequence numbers 6 to 14 repeat for every action; Blazor tolerates this inside a
                // loop, but buttons are matched by position, not by identity.
                builder.OpenComponent<ScomsButton>(6);
                builder.AddComponentParameter(7, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(8, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(9, "Title", action?.Title);
                builder.AddComponentParameter(10, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                // The enabled state is computed from the action's Method during each render, so it
                // updates only when the component re-renders.
                builder.AddComponentParameter(11, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(13, "i");
                    content.AddAttribute(14, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            // The search box appears only on non-mobile layouts because on mobile the list view
            // provides its own search.
            if (!ScomsConfig.IsMobileDevice)
            {
                builder.AddMarkupContent(15, "<div class=\"mx-auto\"></div>\n                    ");
                builder.OpenComponent<ScomsTextBox>(16);
                builder.AddComponentParameter(17, "Width", "200px");
                builder.AddComponentParameter(18, "Placeholder", "Search");
                builder.AddComponentParameter(19, "OnInput",
                    EventCallback.Factory.Create<string>(this, (string e) => FundAllowGrid?.Search(e)));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Checked before the device branch, so no list or grid is built while loading, and on
        // desktop no grid reference is captured.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(20);
            builder.CloseComponent();
        }
        else if (ScomsConfig.IsMobileDevice)
        {
            // Each card shows badges for percentage-based and applicable entries, followed by the
            // account name and amount.
            RenderFragment<DtoForStaffFA> itemTemplate = context => item =>
            {
                item.OpenElement(29, "div");
                item.AddAttribute(30, "class", "d-flex gap-1 flex-column py-2");
                item.OpenElement(31, "div");
                item.AddAttribute(32, "class", "d-flex gap-1");
                if (context.IsPc)
                {
                    item.AddMarkupContent(33, "<div><span class=\"badge bg-primary\">Percentage</span></div>");
                }
                // Applicable is converted rather than tested directly, so the badge appears
                // whenever its value converts to true.
                if (Convert.ToBoolean(context.Applicable))
                {
                    item.AddMarkupContent(34, "<div><span class=\"badge bg-success\">Applicable</span></div>");
                }
                item.CloseElement();
                item.AddMarkupContent(35, "\n                    ");
                item.OpenElement(36, "div");
                item.AddAttribute(37, "class", "flex-grow-1");
                item.OpenElement(38, "p");
                item.AddMarkupContent(39, "<strong>Account: </strong> ");
                item.AddContent(40, context?.AccountName);
                item.CloseElement();
                item.AddMarkupContent(41, "\n                        ");
                item.OpenElement(42, "p");
                item.AddMarkupContent(43, "<strong>Amount: </strong> ");
                item.AddContent(44, context?.AValue);
                item.CloseElement();
                item.CloseElement();
                item.CloseElement();
            };

            // Sequence 25 and several later numbers are unused; the gaps are harmless as long as
            // existing numbers are not reassigned to different content.
            builder.OpenComponent<ScomsListViewComponent<DtoForStaffFA>>(21);
            builder.AddComponentParameter(22, "Height", "94%");
            builder.AddComponentParameter(23, "DataSource", FundAllowList);
            builder.AddComponentParameter(24, "EnableSearch", true);
            builder.AddComponentParameter(26, "CssClass", "mt-1");
            builder.AddComponentParameter(27, "Style", "background-color: whitesmoke");
            builder.AddComponentParameter(28, "Template", itemTemplate);
            builder.CloseComponent();
        }
        else
        {
            // The header cells must match the four cells emitted by rowTemplate, in the same
            // order.
            RenderFragment headerTemplate = header =>
            {
                header.AddMarkupContent(53, "<th>Account Name</th>\n                ");
                header.AddMarkupContent(54, "<th>Amount</th>\n                ");
                header.AddMarkupContent(55, "<th>In Percentage</th>\n                ");
                header.AddMarkupContent(56, "<th>Applicable</th>");
            };

            RenderFragment<DtoForStaffFA> rowTemplate = context => row =>
            {
                row.OpenElement(58, "td");
                row.AddContent(59, context?.AccountName);
                row.CloseElement();
                row.AddMarkupContent(60, "\n                ");
                row.OpenElement(61, "td");
                row.AddContent(62, context?.AValue);
                row.CloseElement();
                row.AddMarkupContent(63, "\n                ");
                row.OpenElement(64, "td");
                // The desktop grid prints IsPc and Applicable as their raw values instead of using
                // the badges shown on mobile.
                row.AddContent(65, context?.IsPc);
                row.CloseElement();
                row.AddMarkupContent(66, "\n                ");
                row.OpenElement(67, "td");
                row.AddContent(68, context?.Applicable);
                row.CloseElement();
            };

            // Ten rows per page, with pagination enabled; the grid receives the same FundAllowList
            // instance as the mobile list view.
            builder.OpenComponent<ScomsGrid<DtoForStaffFA>>(45);
            builder.AddComponentParameter(46, "DataSource", FundAllowList);
            builder.AddComponentParameter(47, "PageSize", 10);
            builder.AddComponentParameter(48, "ShowPagination", true);
            builder.AddComponentParameter(51, "StripedEnable", true);
            builder.AddComponentParameter(52, "GridHeader", headerTemplate);
            builder.AddComponentParameter(57, "GridRow", rowTemplate);
            // Captures the rendered grid so the toolbar search can call FundAllowGrid.Search; the
            // capture runs on every render that includes the grid.
            builder.AddComponentReferenceCapture(69, grid => FundAllowGrid = (ScomsGrid<DtoForStaffFA>)grid);
            builder.CloseComponent();
        }
    }
}
