/*
 * Shows an employee's library history as a Blazor component built in code. On initialization it
 * resolves the sub-menu, reads the "orgnInfo" auth record from local storage, and loads the
 * employee's book flows through IBookFlowClient. While ShowSpinner is true, only a spinner is
 * rendered. Otherwise it renders a tab strip with a "Book Issues" tab, shown as a paged list on
 * mobile or a sortable grid elsewhere. A "Book Requests" tab hosting MemberBookRequestsComponent
 * is added for the dev tenant or when EnableBookRequestTab is set. Both load steps report failures
 * as error toasts instead of throwing.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Library.Requests;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.Tabs;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.HRM.Components.Profile;

public class EmployeeLibraryComponent : ComponentBase
{
    /// <summary>
    /// Drives the seven plain grid columns in this order. Each Field value matches a DTO property
    /// that the list view reads directly, such as BookTitle, DueDate and ReturnedDate. A new column
    /// needs only a new pair here.
    /// </summary>
    private static readonly (string Heading, string Field)[] BookFlowColumns =
    {
        ("Title", "BookTitle"),
        ("Volume", "BookVolume"),
        ("Edition", "Edition"),
        ("Location", "Location"),
        ("Issue Date", "DateOfFlow"),
        ("Due Date", "DueDate"),
        ("Return Date", "ReturnedDate")
    };

    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IBookFlowClient BookFlowClient { get; set; }
    [Inject] public IToastService ToastService { get; set; }

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public int EmployeeId { get; set; }
    [Parameter] public StudentInfoDto PdfStudentInfo { get; set; }
    /// <summary>
    /// Only used for the mobile list view and the Book Requests tab; the desktop grid does not
    /// page.
    /// </summary>
    [Parameter] public int ListViewPageSize { get; set; } = 3;
    /// <summary>
    /// When true, the whole toolbar is skipped, which removes both the action buttons and the
    /// search box.
    /// </summary>
    [Parameter] public bool ShowStaticActionsOnly { get; set; }
    [Parameter] public bool EnableBookRequestTab { get; set; }

    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowSpinner { get; set; }
    public List<DtoForBookFlowDashboard> BookFlows { get; set; }
    /// <summary>
    /// Set by the reference capture in BuildBookFlowGridView once the grid renders. It stays unset
    /// on mobile, where the only caller, the search box, is also not rendered.
    /// </summary>
    public ScomsGridView<DtoForBookFlowDashboard> BookFlowsGridView { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// The spinner flag is set before the first await so the first render shows only the spinner.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // ConfigureAwait(false) may resume off the renderer's context, which is why
            // RefreshBookFlowAsync re-renders through InvokeAsync.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // This reloads with EmployeeId as it is at initialization; a later change to
            // EmployeeId does not trigger a reload here.
            await RefreshBookFlowAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler with the toast service; every other exception
            // shows its message as an error toast.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // RefreshBookFlowAsync has already cleared the flag in its own finally; this covers
            // failures before it runs, such as a local storage read error.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Loads the employee's book flows and always ends by clearing the spinner and re-rendering. If
    /// the call fails, BookFlows keeps its previous value, which is null on the first load.
    /// </summary>
    private async Task RefreshBookFlowAsync()
    {
        try
        {
            ShowSpinner = true;

            BookFlows = await BookFlowClient.GetBookFlowsByMemberIdAsync(EmployeeId, MemberType.Employee).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // InvokeAsync marshals StateHasChanged back onto the component's dispatcher, which the
            // earlier ConfigureAwait(false) may have left.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Returning early means no tabs, grid or reference capture exist while loading.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<ScomsTabs>(1);
        builder.AddComponentParameter(2, "BackgroundColor", ScomsConfig.ColorPalette?.Secondary);
        // Tabs are vertical on desktop and horizontal on mobile.
        builder.AddComponentParameter(3, "Vertical", !ScomsConfig.IsMobileDevice);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildTabs);
        builder.CloseComponent();
    }

    private void BuildTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsTab>(5);
        builder.AddComponentParameter(6, "Text", "Book Issues");
        builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildBookIssuesTab);
        builder.CloseComponent();

        // With no stored auth record, the comparison of a null OrgnId with the parsed Guid is
        // false, so only EnableBookRequestTab decides. Guid.Parse throws if DevTenantId is not a
        // GUID string.
        if (AuthResponse?.OrgnId == Guid.Parse(ScomsConfig.DevTenantId) || EnableBookRequestTab)
        {
            // Uses sequence numbers distinct from the first tab so that adding or removing this
            // optional tab is diffed as its own frame.
            builder.OpenComponent<ScomsTab>(106);
            builder.AddComponentParameter(107, "Text", "Book Requests");
            builder.AddAttribute(108, "ChildContent", (RenderFragment)BuildBookRequestsTab);
            builder.CloseComponent();
        }
    }

    private void BuildBookIssuesTab(RenderTreeBuilder builder)
    {
        if (!ShowStaticActionsOnly)
        {
            BuildToolbar(builder);
        }

        if (ScomsConfig.IsMobileDevice)
        {
            BuildBookFlowListView(builder);
        }
        else
        {
            BuildBookFlowGridView(builder);
        }
    }

    /// <summary>
    /// Nested card, header and flex row. The three closing calls at the end must match these three
    /// opened divs.
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card mt-1");
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card-header py-1 px-2");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "d-flex gap-1 align-items-center");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "d-flex gap-1");
        // Only actions whose Key is "bookRequestAction" become buttons. A null sub-menu or action
        // list yields no buttons rather than an exception.
        foreach (var action in SubMenu?.Actions?.Where(x => x.Key == "bookRequestAction") ?? Enumerable.Empty<DtoForActions>())
        {
            BuildActionButton(builder, action);
        }
        builder.CloseElement();

        if (!ScomsConfig.IsMobileDevice)
        {
            // The auto-margin spacer pushes the search box to the right edge of the flex row.
            builder.AddMarkupContent(25, "<div class=\"mx-auto\"></div>");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(28);
            builder.AddComponentParameter(29, "Placeholder", "Search");
            // Each keystroke is forwarded to the captured grid's Search. This relies on the grid
            // having rendered, which holds because both sit behind the same non-mobile check.
            builder.AddComponentParameter(30, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => BookFlowsGridView.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildActionButton(RenderTreeBuilder builder, DtoForActions action)
    {
        builder.OpenComponent<ScomsButton>(16);
        builder.AddComponentParameter(17, "Title", action?.Title);
        builder.AddComponentParameter(18, "ButtonClass", action?.ButtonClass);
        builder.AddComponentParameter(19, "TooltipPosition", TooltipPosition.Bottom);
        // The click delegates to ActionService with this component and the action's Function name.
        // The disabled state is evaluated from the action's Method at render time.
        builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
        builder.AddComponentParameter(21, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
        builder.AddAttribute(22, "ChildContent", (RenderFragment)(icon =>
        {
            icon.OpenElement(23, "i");
            icon.AddAttribute(24, "class", action?.Icon);
            icon.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildBookFlowListView(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsListViewComponent<DtoForBookFlowDashboard>>(31);
        builder.AddComponentParameter(32, "Height", "94%");
        builder.AddComponentParameter(33, "DataSource", BookFlows);
        builder.AddComponentParameter(34, "EnablePagination", true);
        builder.AddComponentParameter(35, "PageSize", ListViewPageSize);
        builder.AddComponentParameter(36, "CssClass", "mt-1");
        builder.AddComponentParameter(37, "Style", "background-color: whitesmoke");
        // RenderFragment<T> is a function from item to fragment. Here context is the DTO and item
        // is the builder, so the arguments are passed to BuildBookFlowItem in swapped order.
        builder.AddAttribute(38, "Template", (RenderFragment<DtoForBookFlowDashboard>)(context => item => BuildBookFlowItem(item, context)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Renders one list card: a status badge, then the title and due date beside the issue date.
    /// The return date is added only when present.
    /// </summary>
    private static void BuildBookFlowItem(RenderTreeBuilder builder, DtoForBookFlowDashboard context)
    {
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "d-flex flex-column gap-1 py-2");

        builder.OpenElement(41, "div");
        // A null, empty or whitespace ReturnedDate counts as not returned. For example,
        // ReturnedDate "" gives the red "Not Returned" badge and no Return Date line.
        if (string.IsNullOrWhiteSpace(context?.ReturnedDate))
        {
            builder.AddMarkupContent(42, "<span class=\"badge bg-danger\">Not Returned</span>");
        }
        else
        {
            builder.AddMarkupContent(43, "<span class=\"badge bg-success\">Returned</span>");
        }
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "d-flex gap-1");

        builder.OpenElement(47, "div");
        builder.AddAttribute(48, "class", "flex-grow-1");
        builder.OpenElement(49, "p");
        builder.AddMarkupContent(50, "<strong>Book:</strong> ");
        builder.AddContent(51, context?.BookTitle);
        builder.CloseElement();
        builder.OpenElement(53, "p");
        builder.AddMarkupContent(54, "<strong>Due Date:</strong> ");
        builder.AddContent(55, context?.DueDate);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "flex-grow-1");
        builder.OpenElement(59, "p");
        builder.AddMarkupContent(60, "<strong>Issue Date:</strong> ");
        builder.AddContent(61, context?.DateOfFlow);
        builder.CloseElement();
        if (!string.IsNullOrWhiteSpace(context?.ReturnedDate))
        {
            builder.OpenElement(62, "p");
            builder.AddMarkupContent(63, "<strong>Return Date:</strong> ");
            builder.AddContent(64, context?.ReturnedDate);
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    private void BuildBookFlowGridView(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForBookFlowDashboard>>(65);
        // The cast gives the parameter the IEnumerable type the grid expects rather than List.
        builder.AddComponentParameter(66, "DataSource", (IEnumerable<DtoForBookFlowDashboard>)BookFlows);
        builder.AddComponentParameter(67, "EnableSorting", true);
        builder.AddComponentParameter(68, "MaxHeight", "240px");
        builder.AddAttribute(69, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<GridColumns>(70);
            content.AddAttribute(71, "ChildContent", (RenderFragment)BuildGridColumns);
            content.CloseComponent();
        }));
        // The capture assigns the grid instance after it renders, making Search reachable from the
        // toolbar.
        builder.AddComponentReferenceCapture(105, value => BookFlowsGridView = (ScomsGridView<DtoForBookFlowDashboard>)value);
        builder.CloseComponent();
    }

    private static void BuildGridColumns(RenderTreeBuilder builder)
    {
        foreach (var (heading, field) in BookFlowColumns)
        {
            builder.OpenComponent<GridColumn>(72);
            builder.AddComponentParameter(73, "Heading", heading);
            builder.AddComponentParameter(74, "Field", field);
            builder.CloseComponent();
        }

        builder.OpenComponent<GridColumn>(100);
        builder.AddComponentParameter(101, "Heading", "Status");
        // The grid supplies each row as object, so the row is cast back to the DTO before its
        // ReturnedDate is read. Unlike the list view, the Not Returned badge here is yellow
        // (bg-warning).
        builder.AddAttribute(102, "Template", (RenderFragment<object>)(context => status =>
        {
            DtoForBookFlowDashboard data = context as DtoForBookFlowDashboard;

            if (string.IsNullOrWhiteSpace(data.ReturnedDate))
            {
                status.AddMarkupContent(103, "<span class=\"badge bg-warning\">Not Returned</span>");
            }
            else
            {
                status.AddMarkupContent(104, "<span class=\"badge bg-success\">Returned</span>");
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Delegates requests to MemberBookRequestsComponent. It passes EmployeeId as MemberId with
    /// MemberType.Employee, plus the same menu routing values and a 240px height matching the
    /// grid's MaxHeight.
    /// </summary>
    private void BuildBookRequestsTab(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MemberBookRequestsComponent>(109);
        builder.AddComponentParameter(110, "ListViewPageSize", ListViewPageSize);
        builder.AddComponentParameter(111, "Height", "240px");
        builder.AddComponentParameter(112, "SubMenuId", SubMenuId);
        builder.AddComponentParameter(113, "ApplicationUrl", ApplicationUrl);
        builder.AddComponentParameter(114, "MenuUrl", MenuUrl);
        builder.AddComponentParameter(115, "MemberId", EmployeeId);
        builder.AddComponentParameter(116, "MemberType", MemberType.Employee);
        builder.CloseComponent();
    }
}
