/*
 * Shows a tenant's roles in a sortable, paged grid and lets the user add, edit and delete roles,
 * list a role's users, and edit a role's per-office permissions in a tree. Initialization first
 * resolves the sub-menu, the page size, the organisation info and the office, and then loads the
 * roles. Each dialog works as a pair: an open method prepares the shared state, and a handle
 * method receives the dialog's close result, which is true for the primary button and false
 * otherwise. Permission editing converts between a nested application, main menu, sub-menu and
 * action hierarchy and a flat node list linked by ParentId, with SelectedNodes and
 * PreviousSelectedNodes tracking what is ticked. The markup is built by hand in BuildRenderTree,
 * and each helper opens its own region so its sequence numbers stay local.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Components.TreeView;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using static Allevik.Scoms.Shared.Helper.StringHelper;
using static Allevik.Scoms.Shared.Helper.TimeZoneHelper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Auth.Components.Roles;

/// <summary>
/// Derives straight from ComponentBase. Handlers wired through EventCallback.Factory with this as
/// receiver get a re-render from the framework when they finish, so most methods only change state
/// and never call StateHasChanged themselves.
/// </summary>
public class RolesComponent : ComponentBase
{
    #region constants

    /// <summary>
    /// Level tags stored in TreeViewFlatDataSourceDto.Key. The mapping methods use them to split
    /// the flat selection back into levels, and RenderPermissionNode uses SubMenuKey to decide
    /// which nodes get permission checkboxes.
    /// </summary>
    public const string ApplicationKey = "application"; 
    public const string MainMenuKey = "mainMenu"; 
    public const string SubMenuKey = "subMenu"; 
    public const string ActionKey = "action";

    #endregion

    #region injected services

    /// <summary>
    /// Used only to call the JavaScript function calculatePageSize when no PageSize parameter is
    /// given.
    /// </summary>
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public ITenantRoleClient TenantRoleClient { get; set; }
    [Inject] public IPermissionClient PermissionClient { get; set; }
    [Inject] public IProductClient ProductClient { get; set; }
    /// <summary>
    /// Supplies the "orgnInfo" and "officeId" entries read during initialization.
    /// </summary>
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IToastService ToastService { get; set; }

    #endregion

    #region parameters

    /// <summary>
    /// Not raised by this class; it is handed as-is to the grid's OnRowClicked, so the parent
    /// receives the clicked TenantRolesDto.
    /// </summary>
    [Parameter]
    public EventCallback<TenantRolesDto> GridRowClicked { get; set; }
    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl are used only together, to look up SubMenu during
    /// initialization; both URLs get a leading "/" before the lookup.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; }
    [Parameter] 
    public string MenuUrl { get; set; }
    /// <summary>
    /// Kept as a string and turned into a Guid with Guid.Parse or new Guid wherever a client call
    /// needs it, so it must be a valid GUID by the time roles load. When blank it is filled from
    /// the stored organisation id.
    /// </summary>
    [Parameter] 
    public string TenantId { get; set; }

    /// <summary>
    /// When true, the header shows fixed Add and Refresh buttons instead of the sub-menu's actions,
    /// and every row action is shown whatever the sub-menu's operation permissions are.
    /// </summary>
    [Parameter]
    public bool ShowStaticActions { get; set; } = false;

    /// <summary>
    /// When null it is computed through JavaScript during initialization. RenderRolesGrid reads
    /// PageSize.Value, so it must hold a value before the grid is first rendered.
    /// </summary>
    [Parameter] 
    public int? PageSize { get; set; }

    #endregion

    #region properties

    /// <summary>
    /// Filled by RefreshTenantRolesAsync and stays null until the first load succeeds. A failed
    /// refresh keeps the previous list.
    /// </summary>
    public List<TenantRolesDto> TenantRoles { get; set; }
    /// <summary>
    /// Shared by two flows: the entry dialog edits it in place through its bound inputs, and the
    /// delete flow stores the targeted role here so the handler can check its users.
    /// </summary>
    public TenantRolesDto TenantRole { get; set; }

    /// <summary>
    /// Replaced with the role's saved permissions when the permission dialog opens, and rebuilt
    /// from SelectedNodes just before saving.
    /// </summary>
    public DtoForPermissions Permissions { get; set; } = new DtoForPermissions();
    /// <summary>
    /// Flat list of every application plus the published menus, sub-menus and actions of the
    /// current product. Nodes whose ParentId is Guid.Empty are the tree's roots.
    /// </summary>
    public List<TreeViewFlatDataSourceDto> TreeViewFlatDataSource { get; set; } = new();
    /// <summary>
    /// Ticked tree nodes. After the dialog opens they are the same instances held in
    /// TreeViewFlatDataSource, so permission edits made on them show on the nodes the tree renders.
    /// </summary>
    public List<TreeViewFlatDataSourceDto> SelectedNodes { get; set; } = new();
    /// <summary>
    /// Snapshot of the last known selection. OnSelectedNodesChanged compares the tree's new
    /// selection against it by Id to find added and removed nodes.
    /// </summary>
    public List<TreeViewFlatDataSourceDto> PreviousSelectedNodes { get; set; } = new();

    /// <summary>
    /// Set by the grid's reference capture once the grid has rendered. The search box calls Search
    /// on it.
    /// </summary>
    public ScomsGridView<TenantRolesDto> TenantRolesGridView { get; set; }
    /// <summary>
    /// Organisation info read from local storage. It supplies the fallback TenantId and the user id
    /// stamped into role audit fields.
    /// </summary>
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// While true, the spinner replaces the header and grid. The four dialogs are still rendered.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;

    #region role entry dialog

    public bool ShowRoleEntryDialogSpinner { get; set; } = false;
    public bool ShowRoleEntryDialog { get; set; } = false;
    public bool DisableRoleEntryDialogPrimaryBtn { get; set; } = false;
    public string RoleEntryDialogPrimaryBtnText { get; set; } = string.Empty;
    public string RoleEntryDialogTitle { get; set; } = string.Empty;

    #endregion

    #region role delete confirmation dialog

    public bool ShowRoleDeleteConfirmationDialog { get; set; } = false;
    public bool DisableRoleDeleteConfirmationDialogPrimaryBtn { get; set; } = false;
    public string RoleDeleteConfirmatationDialogPrimaryBtnText { get; set; } = string.Empty;
    /// <summary>
    /// Role id targeted by the open delete dialog or permission dialog. Both flows write it, so it
    /// always belongs to whichever of them was opened last.
    /// </summary>
    public Guid TenantRoleId { get; set; }

    #endregion

    #region permission dialog

    public bool ShowPermissionDialogSpinner { get; set; } = false;
    public bool ShowPermissionDialog { get; set; } = false;
    public bool DisablePermissionDialogPrimaryBtn { get; set; } = false;
    public string PermissionDialogPrimaryBtnText { get; set; } = string.Empty;
    /// <summary>
    /// Read from local storage during initialization. It selects which office's permissions are
    /// loaded, and it is the only office written back on save.
    /// </summary>
    public int OfficeId { get; set; }
    public DtoForProductTreeView ProductTreeView { get; set; }
    /// <summary>
    /// Role whose users the users dialog lists. It is set when the Users action is clicked.
    /// </summary>
    public TenantRolesDto RoleForUserGrid { get; set; }
    public string PermissionDialogTitle { get; set; } = string.Empty;

    #endregion

    #region users dialog

    public bool ShowUserGridDialog { get; set; } = false;

    #endregion

    /// <summary>
    /// Sub-menu resolved for this screen. Its actions become the header buttons, and its
    /// OperationPermissions decide which row actions appear.
    /// </summary>
    public DtoForSubMenus SubMenu { get; set; }

    #endregion

    #region lifecycle hooks

    /// <summary>
    /// The order matters. The page size must exist before the grid renders, the stored organisation
    /// info must be read before TenantId can fall back to it, and TenantId must be set before roles
    /// load.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            // Looks up the sub-menu from the URL segments with leading slashes added. For example,
            // ApplicationUrl "auth" becomes "/auth".
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            
            if (!PageSize.HasValue)
            {
                // Called only when the parent passed no PageSize, so an explicit value is never
                // overwritten.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize")
                    .ConfigureAwait(false);
            }

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                .ConfigureAwait(false);

            OfficeId = await LocalStorageService.GetItemAsync<int>("officeId")
                .ConfigureAwait(false);

            // An explicit TenantId parameter always wins. Only a null, empty or whitespace value
            // takes the organisation id from storage.
            if (string.IsNullOrWhiteSpace(TenantId))
            {
                // If no organisation info is stored, TenantId stays null. Guid.Parse then throws
                // inside RefreshTenantRolesAsync, whose own catch turns the failure into an error
                // toast.
                TenantId = AuthResponse?.OrgnId.ToString();
            }

            // RefreshTenantRolesAsync catches its own errors, so these catch blocks only see
            // failures from the sub-menu lookup, the JavaScript call or local storage.
            await RefreshTenantRolesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // HTTP failures go to the shared handler together with the toast service. Any other
            // exception shows its message as an error toast.
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// Reloads the grid's data for TenantId. It is called at start-up, after a successful create,
    /// update or delete, and by the Refresh button. On failure the old list is kept and a toast is
    /// shown.
    /// </summary>
    private async Task RefreshTenantRolesAsync()
    {
        try
        {
            ShowSpinner = true;
            
            TenantRoles = await TenantRoleClient.GetTenantRolesAsync(Guid.Parse(TenantId))
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The re-render goes through InvokeAsync so StateHasChanged runs on the renderer's
            // context, whatever context the ConfigureAwait(false) continuation resumed on.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Guid.Empty means "add". The dialog opens at once with its spinner showing while an existing
    /// role is fetched, and the title and button text are chosen from the same test.
    /// </summary>
    private async Task OpenRoleEntryDialogAsync(Guid roleId)
    {
        try
        {
            ShowRoleEntryDialog = true;
            RoleEntryDialogTitle = roleId == Guid.Empty ? "Add Role" : "Update Role";
            RoleEntryDialogPrimaryBtnText = roleId == Guid.Empty ? "Add" : "Update";
            DisableRoleEntryDialogPrimaryBtn = false;
            
            ShowRoleEntryDialogSpinner = true;

            // A new role starts active with every other field at its default. An existing role is
            // loaded fresh from the server rather than taken from the grid row.
            TenantRole = roleId == Guid.Empty
                ? new TenantRolesDto()
                {
                    IsActive = true
                }
                : await TenantRoleClient.GetTenantRoleAsync(roleId)
                    .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowRoleEntryDialogSpinner = false;
        }
    }
    /// <summary>
    /// A false status means the dialog was dismissed, so it just closes. On true the role is
    /// checked, stamped and sent. The dialog stays open after a validation or server failure so the
    /// user can correct the input.
    /// </summary>
    private async Task HandleRoleEntryDialogAsync(bool status)
    {
        if (!status)
        {
            ShowRoleEntryDialog = false;
            return;
        }

        try
        {
            // Reserved role names are matched case-insensitively, so "employee" is rejected like
            // "Employee". The method returns before the button is disabled, and the dialog stays
            // open.
            if (ScomsConfig.RestrictedRoles.Contains(TenantRole.RoleName, StringComparer.OrdinalIgnoreCase))
            {
                ToastService.ShowError($"Unable to create default roles such as 'Employee' and 'Parent'. Please select a different role name.");
                return;
            }
            
            // Disables the primary button and shows progress text while the request runs. The
            // finally block always restores both.
            DisableRoleEntryDialogPrimaryBtn = true;
            RoleEntryDialogPrimaryBtnText = TenantRole.RoleId == Guid.Empty ? "Adding Role" : "Updating Role";

            // Stamps the tenant and the audit fields. UpdatedDate and UpdatedBy are set on every
            // save, CreatedDate and CreatedBy only when RoleId is still Guid.Empty. If the stored
            // user id is missing or not a GUID, Guid.Parse throws and the general catch shows its
            // message.
            TenantRole.TenantId = Guid.Parse(TenantId);
            TenantRole.UpdatedDate = DateTime.UtcNow;
            TenantRole.UpdatedBy = Guid.Parse(AuthResponse?.UserId);
            if (TenantRole.RoleId == Guid.Empty)
            {
                TenantRole.CreatedDate = DateTime.UtcNow;
                TenantRole.CreatedBy = Guid.Parse(AuthResponse?.UserId);
            }

            // The role id picks the call: Guid.Empty creates a role, and any other id updates the
            // existing one.
            var response = TenantRole.RoleId == Guid.Empty
                ? await TenantRoleClient.CreateTenantRoleAsync(TenantRole)
                    .ConfigureAwait(false)
                : await TenantRoleClient.UpdateTenantRoleAsync(TenantRole)
                    .ConfigureAwait(false);
            
            // A failure reported by the server keeps the dialog open with the server's message in
            // a toast.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            
            // The dialog is closed before the reload so the grid refresh runs with the panel
            // already hidden.
            ShowRoleEntryDialog = false;
            ToastService.ShowSuccess(TenantRole.RoleId == Guid.Empty ? "Role added successfully" : "Role updated successfully");
            
            await RefreshTenantRolesAsync()
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowRoleEntryDialogSpinner = false;
            DisableRoleEntryDialogPrimaryBtn = false;
            // TenantRole?. covers the case where the role was never loaded. Because a null RoleId
            // is not equal to Guid.Empty, the button then reads "Update".
            RoleEntryDialogPrimaryBtnText = TenantRole?.RoleId == Guid.Empty ? "Add" : "Update";
        }
    }

    /// <summary>
    /// Opens the confirmation and remembers the target. The role is looked up in the loaded list,
    /// and if no row matches, TenantRole becomes null and the user check in the handler is skipped.
    /// </summary>
    private void OpenRoleDeleteConfirmationDialog(Guid tenantRoleId)
    {
        DisableRoleDeleteConfirmationDialogPrimaryBtn = false;
        RoleDeleteConfirmatationDialogPrimaryBtnText = "Delete";
        ShowRoleDeleteConfirmationDialog = true;
        TenantRoleId = tenantRoleId;
        TenantRole = TenantRoles.FirstOrDefault(x => x.RoleId == tenantRoleId);
    }
    /// <summary>
    /// On confirmation the role is deleted unless users are still assigned to it. A refused or
    /// failed delete leaves the dialog open, and only a successful delete closes it and reloads the
    /// grid.
    /// </summary>
    private async Task HandleRoleDeleteConfirmationDialogAsync(bool status)
    {
        if (!status)
        {
            ShowRoleDeleteConfirmationDialog = false;
            return;
        }
        
        try
        {
            // A role with any TenantUserRoles entries is refused with a warning before any request
            // is sent, so users must be removed first.
            if (TenantRole?.TenantUserRoles?.Any() == true)
            {
                ToastService.ShowWarning("Role is associated with users. Please remove users from role first");
                return;
            }
            
            DisableRoleDeleteConfirmationDialogPrimaryBtn = true;
            RoleDeleteConfirmatationDialogPrimaryBtnText = "Deleting...";

            var response = await TenantRoleClient.DeleteTenantRoleAsync(TenantRoleId)
                .ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ShowRoleDeleteConfirmationDialog = false;
            ToastService.ShowSuccess("Role deleted successfully");
            
            await RefreshTenantRolesAsync()
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The button state is reset on every path, including the early returns above, so a
            // reopened dialog starts enabled.
            DisableRoleDeleteConfirmationDialogPrimaryBtn = false;
            RoleDeleteConfirmatationDialogPrimaryBtnText = "Delete";
        }
    }

    /// <summary>
    /// Loads the role's saved permissions and the product tree, builds the flat tree, and points
    /// the selection at the tree's own node instances. The dialog is shown with a spinner at once,
    /// and the spinner is cleared in finally even if loading fails.
    /// </summary>
    private async Task OpenPermissionDialogAsync(TenantRolesDto tenantRole)
    {
        try
        {
            TenantRoleId = tenantRole.RoleId;
            ShowPermissionDialog = true;
            DisablePermissionDialogPrimaryBtn = false;
            PermissionDialogPrimaryBtnText = "Save";
            ShowPermissionDialogSpinner = true;
            PermissionDialogTitle = $"Permission for {tenantRole.RoleName}";
            
            // Clears the previous role's selection and tree so nodes from an earlier dialog cannot
            // carry over.
            SelectedNodes.Clear();
            TreeViewFlatDataSource.Clear();

            // The two requests start in parallel and are awaited together. Reading .Result
            // afterwards does not block because both tasks have finished, and if either one fails,
            // the await rethrows and the catches below handle it.
            var permissionTask = Task.Run(async () => await PermissionClient
                .GetRolePermissionsAsync(tenantRole.RoleId.ToString(), TenantId, Guid.Parse(ScomsConfig.CurrentProductId),
                    OfficeId)
                .ConfigureAwait(false));

            var productTreeViewTask = Task.Run(async () => await ProductClient
                .TenantProductTreeViewAsync(new Guid(TenantId), Guid.Parse(ScomsConfig.CurrentProductId))
                .ConfigureAwait(false));

            await Task.WhenAll(permissionTask, productTreeViewTask);

            Permissions = permissionTask.Result;
            ProductTreeView = productTreeViewTask.Result;

            // With saved office permissions, SelectedNodes is seeded from them. Otherwise
            // Permissions becomes an empty object so that saving later has something to fill.
            if (Permissions?.OfficePermissions != null)
            {
                MapPermissionsDataSourceToSelectedTreeView();
            }
            else
            {
                Permissions = new DtoForPermissions();
            }

            // This runs after the permission mapping on purpose: that method clears
            // TreeViewFlatDataSource, and this one refills it and then copies OperationPermissions
            // from the seeded selection onto the matching product nodes.
            MapTreeViewFlatProductDataSource();

            // Swaps the seeded nodes for the product tree's nodes with the same Id. Saved ids
            // missing from the tree drop out: if sub-menu S is saved but no longer published, S is
            // not selected and is left out of the next save.
            var selectedNodeIds = SelectedNodes.Select(x => x.Id).ToList();
            var selectedNodesData =
                TreeViewFlatDataSource.Where(x => selectedNodeIds.Contains(x.Id)).ToList();

            SelectedNodes = selectedNodesData;
            // Takes a separate copy as the baseline, so the tree's first change treats these nodes
            // as already selected and does not reset their permissions to the full set.
            PreviousSelectedNodes = SelectedNodes.ToList();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowPermissionDialogSpinner = false;
        }
    }
    /// <summary>
    /// On true the ticked tree is converted back into Permissions and saved. A failed save keeps
    /// the dialog open with the server's message, and success closes it and clears the selection.
    /// </summary>
    private async Task HandlePermissionDialogAsync(bool status)
    {
        if (!status)
        {
            ShowPermissionDialog = false;
            return;
        }
        
        try
        {
            DisablePermissionDialogPrimaryBtn = true;
            PermissionDialogPrimaryBtnText = "Saving...";

            // Must run before the save, because Permissions still holds what was loaded when the
            // dialog opened.
            MapSelectedTreeViewToPermissionsDataSource();

            var response = await PermissionClient.SaveRolePermissionsAsync(Permissions)
                .ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }

            ShowPermissionDialog = false;
            ToastService.ShowSuccess("Permission updated successfully");
            SelectedNodes.Clear();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisablePermissionDialogPrimaryBtn = false;
            PermissionDialogPrimaryBtnText = "Save";
        }
    }

    /// <summary>
    /// Rebuilds Permissions from SelectedNodes. Nodes are grouped by level tag and nested by
    /// ParentId, so an item is kept only if its parent is also selected. For example, a ticked
    /// action whose sub-menu is unticked is dropped. The result always holds exactly one entry, for
    /// the current OfficeId.
    /// </summary>
    private void MapSelectedTreeViewToPermissionsDataSource()
    {
        var selectedApplications = SelectedNodes.Where(x => x.Key == ApplicationKey).ToList();
        var mainMenuList = SelectedNodes.Where(x => x.Key == MainMenuKey).ToList();
        var subMenuList = SelectedNodes.Where(x => x.Key == SubMenuKey).ToList();
        var actionList = SelectedNodes.Where(x => x.Key == ActionKey).ToList();

        // Replaces the whole office list, so entries loaded for other offices are not sent back in
        // this save.
        Permissions.OfficePermissions = new List<DtoForOfficePermission>
        {
            new DtoForOfficePermission
            {
                OfficeId = OfficeId,
                OfficeApplications = selectedApplications.Select(app => new OfficeApplicationsPermission
                {
                    ApplicationMenus = mainMenuList
                        .Where(m => m?.ParentId == app?.Id)
                        .Select(m => new DtoForMainMenus
                        {
                            Key = m?.ConstantKey,
                            Colors = m?.Color,
                            MainMenuId = m?.Id ?? Guid.Empty,
                            ApplicationId = m?.ParentId ?? Guid.Empty,
                            ApplicationSubMenus = subMenuList
                                .Where(s => s?.ParentId == m?.Id)
                                .Select(s => new DtoForSubMenus()
                                {
                                    Key = s?.ConstantKey,
                                    Colors = s?.Color,
                                    SubMenuId = s?.Id ?? Guid.Empty,
                                    MainMenuId = s?.ParentId ?? Guid.Empty,
                                    Title = s?.Title,
                                    Actions = actionList
                                        .Where(a => a?.ParentId == s?.Id)
                                        .Select(a => new DtoForActions
                                        {
                                            Key = a?.ConstantKey,
                                            Colors = a?.Color,
                                            ActionId = a?.Id ?? Guid.Empty,
                                            Title = a?.Title,
                                            OperationPermissions = a?.OperationPermissions,
                                            Url = a?.Url,
                                            Icon = a?.Icon,
                                            DisplayName = a?.DisplayName,
                                            HasChild = a?.HasChild ?? false,
                                            PublishMode = a?.PublishMode ?? PublishMode.Draft,
                                            OrderNo = a?.OrderNo ?? 0,
                                            ShowInNavMenu = a?.ShowInNavMenu ?? false,
                                            ToolTips = a?.ToolTips,
                                            IsActive = a?.IsActive ?? false,
                                            ButtonClass = a?.ButtonClass,
                                            Function = a?.Function,
                                            Method = a?.Method
                                        }).ToList(),
                                    OperationPermissions = s?.OperationPermissions,
                                    Components = s?.Components,
                                    Url = s?.Url,
                                    Icon = s?.Icon,
                                    DisplayName = s?.DisplayName,
                                    HasChild = s?.HasChild ?? false,
                                    PublishMode = s?.PublishMode ?? PublishMode.Draft,
                                    OrderNo = s?.OrderNo ?? 0,
                                    ShowInNavMenu = s?.ShowInNavMenu ?? false,
                                    ToolTips = s?.ToolTips,
                                    IsActive = s?.IsActive ?? false
                                }).ToList(),
                            Title = m?.Title,
                            OperationPermissions = m?.OperationPermissions,
                            Components = m?.Components,
                            Url = m?.Url,
                            Icon = m?.Icon,
                            DisplayName = m?.DisplayName,
                            HasChild = m?.HasChild ?? false,
                            PublishMode = m?.PublishMode ?? PublishMode.Draft,
                            OrderNo = m?.OrderNo ?? 0,
                            ShowInNavMenu = m?.ShowInNavMenu ?? false,
                            ToolTips = m?.ToolTips,
                            IsActive = m?.IsActive ?? false
                        }).ToList(),
                    ProductId = Guid.Parse(ScomsConfig.CurrentProductId),
                    Application = new ApplicationDto
                    {
                        ApplicationId = app?.Id ?? Guid.Empty,
                        ApplicationName = app?.Title,
                        Icon = app?.Icon,
                        Url = app?.Url,
                        Key = app?.ConstantKey,
                        Colors = app?.Color,
                        DisplayName = app?.DisplayName,
                        PublishMode = app?.PublishMode ?? PublishMode.Draft,
                        OrderNo = app?.OrderNo ?? 0
                    }
                }).ToList()
            }
        };

        // TenantId and RoleId are set last, as strings, and identify which role and tenant the
        // saved permissions belong to.
        Permissions.TenantId = TenantId;
        Permissions.RoleId = TenantRoleId.ToString();
    }
    /// <summary>
    /// Flattens the saved permissions of the current office into SelectedNodes in depth-first
    /// order: application, its main menus, their sub-menus, then their actions. It appends without
    /// clearing SelectedNodes, which the caller has already emptied. It also empties
    /// TreeViewFlatDataSource for the product mapping that follows.
    /// </summary>
    private void MapPermissionsDataSourceToSelectedTreeView()
    {
        TreeViewFlatDataSource.Clear();
        // Only the current office is used. If no entry matches, the loop below runs over an empty
        // sequence and nothing is selected.
        var officePermission = Permissions.OfficePermissions.FirstOrDefault(x => x.OfficeId == OfficeId);

        foreach (var app in officePermission?.OfficeApplications ?? Enumerable.Empty<OfficeApplicationsPermission>())
        {
            // The .Value reads require each saved item to carry its ids, flags, publish mode and
            // order. A missing value throws, and OpenPermissionDialogAsync reports it as an error
            // toast.
            TreeViewFlatDataSourceDto selectedApplication = new()
            {
                Title = app?.Application?.ApplicationName, Key = ApplicationKey,
                ConstantKey = app?.Application?.Key, Color = app?.Application?.Colors,
                Id = (app?.Application?.ApplicationId).Value, Url = app?.Application?.Url,
                Icon = app?.Application?.Icon, PublishMode = (app?.Application?.PublishMode).Value,
                OrderNo = (app?.Application?.OrderNo).Value, DisplayName = app?.Application?.DisplayName
            };

            SelectedNodes.Add(selectedApplication);

            // Each child node's ParentId is set to its parent's id, which is how the flat list
            // keeps the hierarchy.
            foreach (var mainMenu in app.ApplicationMenus)
            {
                TreeViewFlatDataSourceDto selectedMainMenu = new()
                {
                    Title = mainMenu?.Title, Key = MainMenuKey, ConstantKey = mainMenu?.Key, Color = mainMenu?.Colors,
                    Id = (mainMenu?.MainMenuId).Value, ParentId = (app?.Application?.ApplicationId).Value,
                    OperationPermissions = mainMenu?.OperationPermissions, Components = mainMenu?.Components,
                    Url = mainMenu?.Url, Icon = mainMenu?.Icon, DisplayName = mainMenu?.DisplayName, HasChild = (mainMenu?.HasChild).Value,
                    PublishMode = (mainMenu?.PublishMode).Value, OrderNo = (mainMenu?.OrderNo).Value,
                    ShowInNavMenu = (mainMenu?.ShowInNavMenu).Value, ToolTips = mainMenu?.ToolTips, IsActive = (mainMenu?.IsActive).Value
                };
                
                SelectedNodes.Add(selectedMainMenu);

                foreach (var subMenu in mainMenu.ApplicationSubMenus)
                {
                    TreeViewFlatDataSourceDto selectedSubMenu = new()
                    {
                        Title = subMenu?.Title, Key = SubMenuKey, ConstantKey = subMenu?.Key, Color = subMenu?.Colors,
                        Id = (subMenu?.SubMenuId).Value, ParentId = (mainMenu?.MainMenuId).Value,
                        OperationPermissions = subMenu?.OperationPermissions, Components = subMenu?.Components,
                        Url = subMenu?.Url, Icon = subMenu?.Icon, DisplayName = subMenu?.DisplayName,
                        HasChild = (subMenu?.HasChild).Value, PublishMode = (subMenu?.PublishMode).Value,
                        OrderNo = (subMenu?.OrderNo).Value, ShowInNavMenu = (subMenu?.ShowInNavMenu).Value, ToolTips = subMenu?.ToolTips,
                        IsActive = (subMenu?.IsActive).Value
                    };

                    SelectedNodes.Add(selectedSubMenu);

                    foreach (var action in subMenu.Actions)
                    {
                        TreeViewFlatDataSourceDto selectedAction = new()
                        {
                            Title = action?.Title, Key = ActionKey, ConstantKey = action?.Key, Color = action?.Colors,
                            Id = (action?.ActionId).Value, ParentId = (subMenu?.SubMenuId).Value,
                            OperationPermissions = action?.OperationPermissions, Url = action?.Url,
                            Icon = action?.Icon, DisplayName = action?.DisplayName, HasChild = (action?.HasChild).Value,
                            PublishMode = (action?.PublishMode).Value, OrderNo = (action?.OrderNo).Value,
                            ShowInNavMenu = (action?.ShowInNavMenu).Value, ToolTips = action?.ToolTips,
                            IsActive = (action?.IsActive).Value, ButtonClass = action?.ButtonClass, Function = action?.Function,
                            Method = action?.Method
                        };

                        SelectedNodes.Add(selectedAction);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Flattens the product's applications and their published menus, sub-menus and actions into
    /// TreeViewFlatDataSource, appending to what is already there. It then copies saved operation
    /// permissions onto the matching product nodes so the checkboxes open in their saved state.
    /// </summary>
    private void MapTreeViewFlatProductDataSource()
    {
        foreach (var app in ProductTreeView.Applications)
        {
            // Applications are always added whatever their publish mode. Only the levels below
            // them are filtered to Published items.
            TreeViewFlatDataSourceDto applicationDto = new()
            {
                Title = app?.ApplicationName, Key = ApplicationKey, ConstantKey = app?.Key, Color = app?.Colors,
                Id = app.ApplicationId, OrderNo = app?.OrderNo ?? 0, DisplayName = app?.DisplayName, Url = app?.Url,
                Icon = app?.Icon, ToolTips = app?.ToolTips, PublishMode = app?.PublishMode ?? PublishMode.Draft
            };

            TreeViewFlatDataSource.Add(applicationDto);

            // A null child collection counts as empty, so an application without menus still
            // becomes a root node with no children.
            foreach (var mainMenu in app?.MainMenus?.Where(x => x.PublishMode == PublishMode.Published) ?? Array.Empty<DtoForMainMenus>())
            {
                TreeViewFlatDataSourceDto mainMenuDto = new()
                {
                    Title = mainMenu?.Title, Key = MainMenuKey, ConstantKey = mainMenu?.Key, Color = mainMenu?.Colors,
                    Id = mainMenu.MainMenuId, ParentId = app?.ApplicationId ?? Guid.Empty,
                    OperationPermissions = mainMenu?.OperationPermissions, Components = mainMenu?.Components,
                    Url = mainMenu?.Url, Icon = mainMenu?.Icon, DisplayName = mainMenu?.DisplayName, HasChild = mainMenu?.HasChild ?? false,
                    PublishMode = mainMenu?.PublishMode ?? PublishMode.Draft, OrderNo = mainMenu?.OrderNo ?? 0,
                    ShowInNavMenu = mainMenu?.ShowInNavMenu ?? false, ToolTips = mainMenu?.ToolTips, IsActive = mainMenu?.IsActive ?? false
                };

                TreeViewFlatDataSource.Add(mainMenuDto);

                foreach (var subMenu in mainMenu?.ApplicationSubMenus?.Where(x => x.PublishMode == PublishMode.Published) ??
                        Array.Empty<DtoForSubMenus>())
                {
                    TreeViewFlatDataSourceDto subMenuDto = new()
                    {
                        Title = subMenu?.Title, Key = SubMenuKey, ConstantKey = subMenu?.Key, Color = subMenu?.Colors,
                        Id = subMenu.SubMenuId, ParentId = mainMenu?.MainMenuId ?? Guid.Empty,
                        OperationPermissions = subMenu?.OperationPermissions, Components = subMenu?.Components,
                        Url = subMenu?.Url, Icon = subMenu?.Icon, DisplayName = subMenu?.DisplayName,
                        HasChild = subMenu?.HasChild ?? false, PublishMode = subMenu?.PublishMode ?? PublishMode.Draft,
                        OrderNo = subMenu?.OrderNo ?? 0, ShowInNavMenu = subMenu?.ShowInNavMenu ?? false,
                        ToolTips = subMenu?.ToolTips, IsActive = subMenu?.IsActive ?? false
                    };

                    TreeViewFlatDataSource.Add(subMenuDto);
                    
                    foreach (var action in subMenu?.Actions?.Where(x => x.PublishMode == PublishMode.Published) ??
                             Array.Empty<DtoForActions>())
                    {
                        TreeViewFlatDataSourceDto actionDto = new()
                        {
                            Title = action?.Title, Key = ActionKey, ConstantKey = action?.Key, Color = action?.Colors,
                            Id = action.ActionId, ParentId = subMenu?.SubMenuId ?? Guid.Empty,
                            OperationPermissions = action?.OperationPermissions, Url = action?.Url,
                            Icon = action?.Icon, DisplayName = action?.DisplayName, HasChild = action?.HasChild ?? false,
                            PublishMode = action?.PublishMode ?? PublishMode.Draft, OrderNo = action?.OrderNo ?? 0,
                            ShowInNavMenu = action?.ShowInNavMenu ?? false, ToolTips = action?.ToolTips,
                            IsActive = action?.IsActive ?? false, ButtonClass = action?.ButtonClass,
                            Function = action?.Function, Method = action?.Method
                        };

                        TreeViewFlatDataSource.Add(actionDto);
                    }
                }
            }
        }

        // With nothing selected there are no saved permissions to copy, so the product nodes keep
        // the permissions they came with.
        if (!SelectedNodes.Any()) return;

        foreach (var selectedNode in SelectedNodes)
        {
            // Matching is by Id only. For example, if a saved sub-menu has Id X and permissions
            // [View], the first product node with Id X gets [View].
            var treeViewFlatDataSourceDto = TreeViewFlatDataSource.FirstOrDefault(x => x.Id == selectedNode.Id);

            if (treeViewFlatDataSourceDto != null)
            {
                treeViewFlatDataSourceDto.OperationPermissions = selectedNode.OperationPermissions;
            }
        }
    }

    /// <summary>
    /// Updates the permission list when user updates the permission checkbox.
    /// </summary>
    /// <param name="data">TreeView item for which the permission selection was changed</param>
    /// <param name="permissionType">Permission type to be updated</param>
    /// <param name="isChecked">Determine if the permission checkbox selected or deselected</param>
    private void PermissionCheckChanged(TreeViewFlatDataSourceDto data, PermissionType permissionType,
        bool isChecked)
    {
        // Checkboxes are rendered only on sub-menu nodes. Ticking a box changes nothing unless the
        // node is part of the current selection, so an unselected node's permissions stay
        // untouched.
        if (isChecked)
        {
            if (!SelectedNodes.Contains(data)) return;

            // Ticking "All" replaces the node's list with all four types. Ticking one type only
            // appends that type and does not add All.
            if (permissionType == PermissionType.All)
            {
                var selectedNode = SelectedNodes.FirstOrDefault(x => x.Id == data.Id);
                selectedNode!.OperationPermissions = new List<PermissionType>
                {
                    PermissionType.All,
                    PermissionType.View,
                    PermissionType.AddUpdate,
                    PermissionType.Delete
                };
            }
            else
            {
                SelectedNodes.FirstOrDefault(x => x.Id == data.Id)?.OperationPermissions.Add(permissionType);
            }
        }
        else
        {
            // Unticking "All" empties the list, so the Remove that follows has nothing left to
            // remove.
            if (permissionType == PermissionType.All)
            {
                SelectedNodes.FirstOrDefault(x => x.Id == data.Id)?.OperationPermissions.Clear();
            }
            
            // Unticking a single type removes it only from a selected node. Removing one type
            // leaves All in place if it was set.
            if (SelectedNodes.Contains(data))
                SelectedNodes.FirstOrDefault(x => x.Id == data.Id)?.OperationPermissions.Remove(permissionType);
        }
    }

    /// <summary>
    /// Gives each checkbox its ticked state straight from the node's own OperationPermissions list.
    /// </summary>
    private static bool GetChecked(TreeViewFlatDataSourceDto data, PermissionType permissionType)
        => data.OperationPermissions.Contains(permissionType);

    /// <summary>
    /// Stores the row's role for the users dialog and shows that dialog. No request is made here.
    /// </summary>
    private void OpenGridDialog(TenantRolesDto role)
    {
        RoleForUserGrid = role;
        ShowUserGridDialog = true;
    }

    /// <summary>
    /// Event handler to handle the add button click
    /// </summary>
    private async Task OnAddBtnClickedAsync()
    {
        // Guid.Empty tells the entry dialog to start a new role instead of loading one.
        await OpenRoleEntryDialogAsync(Guid.Empty)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Compares the tree's new selection with the previous one by Id. For example, previous {A, B}
    /// and new {B, C}: C gets all four permissions, A's list is emptied, and B keeps its
    /// permissions.
    /// </summary>
    private void OnSelectedNodesChanged(List<TreeViewFlatDataSourceDto> selectedNodes)
    {
        var newlyAddedNodes = selectedNodes.Where(selectedNode => !PreviousSelectedNodes.Any(x => x.Id == selectedNode.Id)).ToList();
        foreach (var node in newlyAddedNodes)
        {
            // Assigns a new list, so newly ticked nodes never share a permissions list with any
            // other node.
            node.OperationPermissions =
            [
                PermissionType.All,
                PermissionType.View,
                PermissionType.AddUpdate,
                PermissionType.Delete
            ];
        }
        
        var removedNodes = PreviousSelectedNodes.Where(node => !selectedNodes.Any(x => x.Id == node.Id)).ToList();
        foreach (var node in removedNodes)
        {
            // Clears the list on the node object itself, which is also the tree's node, so its
            // checkboxes show as unticked.
            node.OperationPermissions.Clear();
        }
        
        // Stores two separate copies, so neither the tree's list nor a later change to one field
        // affects the other.
        SelectedNodes = selectedNodes.ToList();
        PreviousSelectedNodes = selectedNodes.ToList();
    }

    #endregion

    #region rendering

    /// <summary>
    /// The top-level sequence numbers 0 to 6 are fixed per branch. All four dialogs are rendered on
    /// every pass, so their ShowDialog parameters alone decide whether they are visible, even while
    /// the spinner is showing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            RenderRolesHeader(builder, 1);
            RenderRolesGrid(builder, 2);
        }

        RenderRoleDeleteConfirmationDialog(builder, 3);
        RenderRoleEntryDialog(builder, 4);
        RenderPermissionDialog(builder, 5);
        RenderUserGridDialog(builder, 6);
    }

    /// <summary>
    /// Builds an &lt;i&gt; element as raw markup with the given class string, for use as a button's
    /// icon.
    /// </summary>
    private static RenderFragment IconFragment(string iconClass)
        => content => content.AddMarkupContent(0, $"<i class=\"{iconClass}\"></i>");

    /// <summary>
    /// Builds the card header: action buttons on the left, a spacer, then a search box. OpenRegion
    /// gives the content its own sequence space starting at 0.
    /// </summary>
    private void RenderRolesHeader(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
        builder.OpenElement(7, "div");

        // The fixed buttons call this class's own methods directly. Otherwise the buttons come
        // from the sub-menu's configured actions.
        if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(8);
            builder.AddComponentParameter(9, "Title", "Add Role");
            builder.AddComponentParameter(10, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
            builder.AddAttribute(12, "ChildContent", IconFragment("fa fa-plus"));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(13);
            builder.AddComponentParameter(14, "Title", "Refresh Roles");
            builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
            builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshTenantRolesAsync));
            builder.AddAttribute(17, "ChildContent", IconFragment("fa fa-refresh"));
            builder.CloseComponent();
        }
        else
        {
            // One button per sub-menu action. A click passes the action's Function to
            // ActionService, and the disabled state comes from ActionService given the action's
            // Method. With no sub-menu, no buttons are drawn.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(18);
                builder.AddComponentParameter(19, "Title", action.Title);
                builder.AddComponentParameter(20, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(21, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(22, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(23, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(24, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "i");
                    content.AddAttribute(1, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
        // Empty auto-margin div that pushes the search box to the right on wider screens.
        builder.AddMarkupContent(25, "<div class=\"mx-auto\"></div>");
        builder.OpenElement(26, "div");
        builder.AddAttribute(27, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(28);
        builder.AddComponentParameter(29, "Placeholder", "Search");
        // Each keystroke is passed to the grid's Search through the captured reference, which
        // exists only after the grid has rendered.
        builder.AddComponentParameter(30, "OnInput", EventCallback.Factory.Create<string>(this, e => TenantRolesGridView.Search(e)));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Renders the role grid bound to TenantRoles. It reads PageSize.Value, so initialization must
    /// have set the page size before this runs.
    /// </summary>
    private void RenderRolesGrid(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsGridView<TenantRolesDto>>(0);
        builder.AddComponentParameter(1, "DataSource", TenantRoles);
        builder.AddComponentParameter(2, "PageSize", PageSize.Value);
        builder.AddComponentParameter(3, "EnablePagination", true);
        builder.AddComponentParameter(4, "EnableSorting", true);
        builder.AddComponentParameter(5, "EnableHover", true);
        builder.AddComponentParameter(8, "OnRowClicked", GridRowClicked);
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<GridColumns>(0);
            grid.AddAttribute(1, "ChildContent", (RenderFragment)RenderRoleColumns);
            grid.CloseComponent();
        }));
        // Stores the grid instance in TenantRolesGridView each time it is rendered, so the search
        // box can reach it.
        builder.AddComponentReferenceCapture(7, value => TenantRolesGridView = (ScomsGridView<TenantRolesDto>)value);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Defines the four data columns and the Action column. Only Role Name and Updated At are
    /// sortable.
    /// </summary>
    private void RenderRoleColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumn>(0);
        builder.AddComponentParameter(1, "Heading", "Role Name");
        builder.AddComponentParameter(2, "Field", "RoleName");
        builder.AddComponentParameter(3, "Sortable", true);
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(4);
        builder.AddComponentParameter(5, "Heading", "No. of Users");
        // Shows the number of users in the role. If TenantUserRoles is null, the count is null and
        // the cell is left empty.
        builder.AddAttribute(6, "Template", (RenderFragment<object>)(context => cell =>
            cell.AddContent(0, (context as TenantRolesDto)?.TenantUserRoles?.Count())));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(7);
        builder.AddComponentParameter(8, "Heading", "Status");
        builder.AddComponentParameter(9, "Field", "IsActive");
        builder.AddComponentParameter(10, "Sortable", false);
        builder.AddAttribute(11, "Template", (RenderFragment<object>)(context => cell =>
        {
            var role = context as TenantRolesDto;
            cell.OpenElement(0, "span");
            // The badge colour and text both follow IsActive: brand colour with "Active", grey
            // with "Inactive".
            cell.AddAttribute(1, "class", "badge " + (role.IsActive ? "brand-background-color" : "bg-secondary"));
            cell.AddContent(2, role.IsActive ? "Active" : "Inactive");
            cell.CloseElement();
        }));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(12);
        builder.AddComponentParameter(13, "Heading", "Updated At");
        builder.AddComponentParameter(14, "Field", "UpdatedDate");
        builder.AddComponentParameter(15, "Sortable", true);
        // UpdatedDate is treated as UTC, converted to local time, then formatted. The .Value read
        // requires every row to carry an UpdatedDate.
        builder.AddAttribute(16, "Template", (RenderFragment<object>)(context => cell =>
            cell.AddContent(0, GetScomsDateTimeFormat(GetLocalTimeFromUtc(((context as TenantRolesDto)?.UpdatedDate).Value)))));
        builder.CloseComponent();

        builder.OpenComponent<GridColumn>(17);
        builder.AddComponentParameter(18, "Heading", "Action");
        builder.AddAttribute(19, "Template", (RenderFragment<object>)(context => cell =>
            RenderRoleActions(cell, context as TenantRolesDto)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Chooses which row buttons appear. AddUpdate permission, or ShowStaticActions, enables Users,
    /// Edit and Manage Permissions, while Delete permission enables Delete. For example, with only
    /// View permission and no static actions, no buttons appear.
    /// </summary>
    private void RenderRoleActions(RenderTreeBuilder builder, TenantRolesDto role)
    {
        var canAddUpdate = SubMenu?.OperationPermissions?.Contains(PermissionType.AddUpdate) == true;
        var canDelete = SubMenu?.OperationPermissions?.Contains(PermissionType.Delete) == true;

        if (canAddUpdate || ShowStaticActions)
        {
            RenderRoleActionButton(builder, 0, "Users", "p-0 m-0 brand-color", "fa fa-user",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenGridDialog(role)));

            // Reserved role names can never be edited or deleted here, though their users and
            // permissions can still be managed.
            if (!ScomsConfig.RestrictedRoles.Contains(role?.RoleName, StringComparer.OrdinalIgnoreCase))
            {
                RenderRoleActionButton(builder, 1, "Edit", "p-0 m-0 brand-color", "fa fa-edit",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRoleEntryDialogAsync(role.RoleId)));
            }
        }

        if ((canDelete || ShowStaticActions) &&
            !ScomsConfig.RestrictedRoles.Contains(role?.RoleName, StringComparer.OrdinalIgnoreCase))
        {
            RenderRoleActionButton(builder, 2, "Delete", "p-0 m-0 text-danger", "fa fa-trash",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRoleDeleteConfirmationDialog(role.RoleId)));
        }

        if (canAddUpdate || ShowStaticActions)
        {
            RenderRoleActionButton(builder, 3, "Manage Permissions", "p-0 m-0 brand-color", "fa fa-shield-alt",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPermissionDialogAsync(role)));
        }
    }

    /// <summary>
    /// Shared icon button for row actions. Its region keeps the inner sequence numbers from
    /// clashing with the other buttons in the same cell.
    /// </summary>
    private static void RenderRoleActionButton(RenderTreeBuilder builder, int sequence, string title, string buttonClass,
        string iconClass, EventCallback<MouseEventArgs> onClick)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsButton>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "OnClick", onClick);
        builder.AddComponentParameter(3, "ButtonClass", buttonClass);
        builder.AddAttribute(4, "ChildContent", IconFragment(iconClass));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// The dialog's OnClose passes true for the primary button and false otherwise into
    /// HandleRoleDeleteConfirmationDialogAsync.
    /// </summary>
    private void RenderRoleDeleteConfirmationDialog(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowDialog", ShowRoleDeleteConfirmationDialog);
        builder.AddComponentParameter(2, "PrimaryButtonText", RoleDeleteConfirmatationDialogPrimaryBtnText);
        builder.AddComponentParameter(3, "DisablePrimaryButton", DisableRoleDeleteConfirmationDialogPrimaryBtn);
        builder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<bool>(this, HandleRoleDeleteConfirmationDialogAsync));
        builder.AddAttribute(5, "Title", (RenderFragment)(title => title.AddContent(0, "Confirmation")));
        builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(0, "<p>Do you really want to delete this role?</p>")));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Side panel for adding or editing a role. Its body reads TenantRole, which
    /// OpenRoleEntryDialogAsync sets before the spinner clears.
    /// </summary>
    private void RenderRoleEntryDialog(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowDialog", ShowRoleEntryDialog);
        builder.AddComponentParameter(2, "ShowAsPanel", true);
        builder.AddComponentParameter(3, "Width", "300px");
        builder.AddComponentParameter(4, "PrimaryButtonText", RoleEntryDialogPrimaryBtnText);
        builder.AddComponentParameter(5, "DisablePrimaryButton", DisableRoleEntryDialogPrimaryBtn);
        builder.AddComponentParameter(6, "OnClose", EventCallback.Factory.Create<bool>(this, HandleRoleEntryDialogAsync));
        builder.AddAttribute(7, "Title", (RenderFragment)(title => title.AddContent(0, RoleEntryDialogTitle)));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            if (ShowRoleEntryDialogSpinner)
            {
                content.OpenComponent<ScomsSpinner>(0);
                content.CloseComponent();
            }
            else
            {
                content.OpenElement(1, "div");
                content.AddAttribute(2, "class", "mb-2");
                content.OpenComponent<ScomsTextBox>(3);
                content.AddComponentParameter(4, "Placeholder", "Role Name");
                content.AddComponentParameter(5, "Label", "Role Name");
                content.AddComponentParameter(6, "FloatingLabel", true);
                // Value and ValueChanged write edits straight into TenantRole, so the handler
                // saves whatever is typed without a separate copy.
                content.AddComponentParameter(7, "Value", TenantRole.RoleName);
                content.AddComponentParameter(8, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => TenantRole.RoleName = value));
                content.CloseComponent();
                content.CloseElement();

                content.OpenElement(9, "div");
                content.OpenComponent<ScomsCheckbox>(10);
                content.AddComponentParameter(11, "Label", "Active");
                content.AddComponentParameter(12, "Checked", TenantRole.IsActive);
                content.AddComponentParameter(13, "CheckedChanged",
                    EventCallback.Factory.Create<bool>(this, value => TenantRole.IsActive = value));
                content.CloseComponent();
                content.CloseElement();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Side panel holding the permission tree. Its body is rebuilt from TreeViewFlatDataSource and
    /// SelectedNodes on every render.
    /// </summary>
    private void RenderPermissionDialog(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowDialog", ShowPermissionDialog);
        builder.AddComponentParameter(2, "ShowAsPanel", true);
        builder.AddComponentParameter(3, "Width", "800px");
        builder.AddComponentParameter(4, "PrimaryButtonText", PermissionDialogPrimaryBtnText);
        builder.AddComponentParameter(5, "DisablePrimaryButton", DisablePermissionDialogPrimaryBtn);
        builder.AddComponentParameter(6, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePermissionDialogAsync));
        builder.AddAttribute(7, "Title", (RenderFragment)(title => title.AddContent(0, PermissionDialogTitle)));
        builder.AddAttribute(8, "ChildContent", (RenderFragment)(content =>
        {
            if (ShowPermissionDialogSpinner)
            {
                content.OpenComponent<ScomsSpinner>(0);
                content.CloseComponent();
            }
            else
            {
                // Both functions scan the whole flat list for nodes whose ParentId equals the
                // item's Id. This is how the tree finds children without a nested structure.
                var getChildNodes = new Func<TreeViewFlatDataSourceDto, IEnumerable<TreeViewFlatDataSourceDto>>(item =>
                    TreeViewFlatDataSource.Where(x => x.ParentId == item.Id).ToList());
                var hasChildNodes = new Func<TreeViewFlatDataSourceDto, bool>(item =>
                    TreeViewFlatDataSource?.Any(x => x.ParentId == item.Id) ?? false);

                content.OpenComponent<ScomsTreeView<TreeViewFlatDataSourceDto>>(1);
                content.AddComponentParameter(2, "Data", TreeViewFlatDataSource);
                // Roots are the nodes without a parent, which in practice are the application
                // nodes.
                content.AddComponentParameter(3, "RootNodes", TreeViewFlatDataSource.Where(item => item.ParentId == Guid.Empty).ToList());
                content.AddComponentParameter(4, "GetChildNodes", getChildNodes);
                content.AddComponentParameter(5, "HasChildNodes", hasChildNodes);
                content.AddComponentParameter(6, "DataSourceType", ScomsTreeDataSourceType.Referential);
                content.AddComponentParameter(7, "Id", "Id");
                content.AddComponentParameter(8, "ParentId", "ParentId");
                // The tree receives the current selection and reports changes through
                // OnSelectedNodesChanged, which assigns default permissions and records the new
                // baseline.
                content.AddComponentParameter(9, "SelectedNodes", SelectedNodes);
                content.AddComponentParameter(10, "SelectedNodesChanged",
                    EventCallback.Factory.Create<List<TreeViewFlatDataSourceDto>>(this, OnSelectedNodesChanged));
                content.AddComponentParameter(11, "SelectionMode", ScomsTreeViewSelectionMode.Multiple);
                content.AddComponentParameter(12, "EnableHover", true);
                content.AddComponentParameter(13, "MinWidth", "300px");
                content.AddComponentParameter(14, "BackgroundColor", "whitesmoke");
                content.AddComponentParameter(15, "CollapseIcon", "fa fa-minus-square");
                content.AddComponentParameter(16, "ExpandIcon", "fa fa-plus-square");
                content.AddAttribute(17, "NodeContent", (RenderFragment<TreeViewFlatDataSourceDto>)(node => nodeBuilder =>
                    RenderPermissionNode(nodeBuilder, node)));
                content.CloseComponent();
            }
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Each node shows its title. Sub-menu nodes also get the four permission checkboxes.
    /// </summary>
    private void RenderPermissionNode(RenderTreeBuilder builder, TreeViewFlatDataSourceDto node)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-1 justify-content-between align-items-center flex-grow-1");
        builder.OpenElement(2, "div");
        builder.AddContent(3, node.Title);
        builder.CloseElement();

        if (node.Key == SubMenuKey)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "d-flex gap-2");
            RenderPermissionCheckbox(builder, 6, node, PermissionType.All, "All");
            RenderPermissionCheckbox(builder, 7, node, PermissionType.View, "View");
            RenderPermissionCheckbox(builder, 8, node, PermissionType.AddUpdate, "Add/Update");
            RenderPermissionCheckbox(builder, 9, node, PermissionType.Delete, "Delete");
            builder.CloseElement();
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The checkbox reads and writes the given node's own OperationPermissions through GetChecked
    /// and PermissionCheckChanged, so a tick applies to that node alone.
    /// </summary>
    private void RenderPermissionCheckbox(RenderTreeBuilder builder, int sequence, TreeViewFlatDataSourceDto node,
        PermissionType permissionType, string label)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsCheckbox>(0);
        builder.AddComponentParameter(1, "Checked", GetChecked(node, permissionType));
        builder.AddComponentParameter(2, "CheckedChanged",
            EventCallback.Factory.Create<bool>(this, isChecked => PermissionCheckChanged(node, permissionType, isChecked)));
        builder.AddComponentParameter(3, "Label", label);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Footerless panel listing the users of RoleForUserGrid. Closing it only hides it and leaves
    /// the stored role in place.
    /// </summary>
    private void RenderUserGridDialog(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowAsPanel", true);
        builder.AddComponentParameter(2, "Width", "800px");
        builder.AddComponentParameter(3, "ShowDialog", ShowUserGridDialog);
        builder.AddComponentParameter(4, "ShowFooter", false);
        builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowUserGridDialog = false));
        builder.AddAttribute(6, "Title", (RenderFragment)(title => title.AddContent(0, "Users")));
        builder.AddAttribute(7, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<RoleUsersComponent>(0);
            content.AddComponentParameter(1, "TenantId", new Guid(TenantId));
            content.AddComponentParameter(2, "RoleId", RoleForUserGrid.RoleId);
            content.AddComponentParameter(3, "Title", RoleForUserGrid?.RoleName);
            content.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    #endregion
}
