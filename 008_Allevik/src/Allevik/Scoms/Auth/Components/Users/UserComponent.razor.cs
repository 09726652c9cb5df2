/*
 * Builds a user-administration page for one tenant. The markup is written by hand as a Blazor
 * render tree: a toolbar of actions and filters, a sortable paged grid of users, and a set of
 * dialogs for per-user operations. On initialization it reads organisation info and an office id
 * from browser local storage, fills in a missing tenant id and page size, and loads the tenant's
 * users into UsersInfos plus a working copy, FilteredUsersInfos, which the user-type and
 * device-type filters replace. Each row button stores its target user, or a request object built
 * from it, on the component and raises a Show flag. The matching dialog, which is always in the
 * tree, reports the choice through an OnClose bool, and the handler then calls the auth,
 * permission or report service and toasts the outcome. Most row buttons depend on the sub-menu's
 * operation permissions or the static-actions flag; role entry and login-on-behalf have their own
 * parameters, and two buttons also pass an authorization role check.
 */
using System.Linq.Expressions;
using System.Text.Json;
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
using Allevik.Scoms.HRM.Components.Profile;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.PasswordInput;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Interface;
using static Allevik.Scoms.Shared.Helper.HandleException;
using static Allevik.Scoms.Shared.Helper.StringHelper;
using static Allevik.Scoms.Shared.Services.ActionService;
using static Allevik.Scoms.Shared.Services.MenuService;
using static Allevik.Scoms.Shared.Helper.TimeZoneHelper;
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Client.Interface;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Auth.Components.Users;

/// <summary>
/// The component has its own BuildRenderTree instead of Razor markup, so every element below is
/// emitted through RenderTreeBuilder calls. Each call's sequence number must stay fixed for its
/// source position so the diff can match frames between renders.
/// </summary>
public class UserComponent : ComponentBase
{
    /// <summary>
    /// Blazor property injection fills these services before OnInitializedAsync runs; the null!
    /// initialisers only silence nullable warnings.
    /// </summary>
    [Inject]
    public IExportService ExportService { get; set; } = null!;

    [Inject]
    public ITenantRolesUserClient TenantRolesUserClient { get; set; } = null!;

    [Inject]
    public IPermissionClient PermissionClient { get; set; } = null!;

    [Inject]
    public JsInteropService JsInteropService { get; set; } = null!;

    [Inject]
    public IReportService ReportService { get; set; } = null!;

    [Inject]
    public IAuthService AuthService { get; set; } = null!;

    [Inject]
    public IToastService ToastService { get; set; } = null!;

    [Inject]
    public ITenantService TenantService { get; set; } = null!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = null!;

    [Inject]
    public IJSRuntime JSRuntime { get; set; } = null!;

    [Inject]
    public StateContainerService ContainerService { get; set; } = null!;

    [Inject]
    public NavigationManager NavigationManager { get; set; } = null!;

    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl together select the sub-menu whose Actions and
    /// OperationPermissions drive the toolbar and the row buttons.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string? ApplicationUrl { get; set; }

    [Parameter]
    public string? MenuUrl { get; set; }

    /// <summary>
    /// Tenant whose users are listed. When blank, it is filled from the stored organisation id
    /// during initialization. It is later parsed with Guid.Parse for registration and tenant-role
    /// lookups, so it must hold a Guid string.
    /// </summary>
    [Parameter]
    public string? TenantId { get; set; }

    /// <summary>
    /// When true, the fixed Add and Refresh buttons replace the sub-menu's action buttons, and
    /// every permission-gated row button is shown whatever the sub-menu's permissions are.
    /// </summary>
    [Parameter]
    public bool ShowStaticActions { get; set; } = false;

    /// <summary>
    /// Rows per grid page. When the parent leaves it null, it is asked from the browser at
    /// initialization, and BuildUserGrid reads it with .Value.
    /// </summary>
    [Parameter]
    public int? PageSize { get; set; }

    /// <summary>
    /// Adds the Login Behalf Of row button; BuildUserActions still wraps it in a role check.
    /// </summary>
    [Parameter]
    public bool EnableLoginBehalfOfUser { get; set; } = false;

    /// <summary>
    /// Adds the Role Entry row button, which has no permission check of its own.
    /// </summary>
    [Parameter]
    public bool EnableRoleEntry { get; set; } = false;

    /// <summary>
    /// Organisation info read from local storage under "orgnInfo". Its UserName and UserId identify
    /// the acting admin in the delete, password-reset, behalf-of and cache-clear requests.
    /// </summary>
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    /// <summary>
    /// Full user list from the last load. Filtering always starts from this list, so widening a
    /// filter restores rows without a new request.
    /// </summary>
    public List<DtoForUserInfo>? UsersInfos { get; set; }

    /// <summary>
    /// What the grid shows. After a load it is the same list instance as UsersInfos; FilterUsers
    /// replaces it with new lists rather than changing the shared one.
    /// </summary>
    public List<DtoForUserInfo>? FilteredUsersInfos { get; set; }

    /// <summary>
    /// Row targeted by the delete and cache-clear dialogs. Their Open methods set it before showing
    /// the dialog, and both the confirmation text and the service calls read it.
    /// </summary>
    public DtoForUserInfo? User { get; set; }

    /// <summary>
    /// While true, BuildRenderTree shows only the loading spinner in place of the toolbar and grid.
    /// </summary>
    public bool ShowSpinner { get; set; }

    /// <summary>
    /// Reference to the rendered grid, captured in BuildUserGrid. It stays null until the grid has
    /// rendered once, and search and export act through it.
    /// </summary>
    public ScomsGridView<DtoForUserInfo>? UserGridView { get; set; }

    public bool ShowDeleteConfirmationDialog { get; set; }

    public short OfficeId { get; set; }

    /// <summary>
    /// Current filter values shown by the two dropdowns. LoadUsersAsync resets both to the enum's
    /// default value whenever the list is reloaded.
    /// </summary>
    public UserType UserType { get; set; } = UserType.All;

    public DeviceTypes DeviceType { get; set; } = DeviceTypes.All;


    // User Activities
    public bool ShowUserActivityDialog { get; set; }
    /// <summary>
    /// True while the activity report is being fetched; the dialog body shows a spinner instead of
    /// the grid.
    /// </summary>
    public bool ShowUserActivityDialogSpinner { get; set; }
    public string? UserActivityDialogTitle { get; set; }
    /// <summary>
    /// Report list returned by the report service; only the first element's UserActivities are
    /// displayed.
    /// </summary>
    public List<DtoForUserActivity>? UserActivities { get; set; }

    /// <summary>
    /// Sub-menu found at initialization. Its Actions feed the toolbar and its OperationPermissions
    /// gate row buttons; when it is null, neither appears unless ShowStaticActions is on.
    /// </summary>
    public DtoForSubMenus? SubMenu { get; set; }

    // User Registration
    public bool ShowUserRegistrationDialog { get; set; }
    /// <summary>
    /// Primary button state for the registration dialog. It switches to a busy text and is disabled
    /// while the request runs, and is restored in finally.
    /// </summary>
    public bool DisableUserRegistrationDialogPrimaryBtn { get; set; }
    public string? UserRegistrationDialogPrimaryBtnText { get; set; }
    /// <summary>
    /// Form model created fresh on each Add click, so entries from an earlier dialog never carry
    /// over.
    /// </summary>
    public DtoForUserRegister? UserRegister { get; set; }

    // User Password Reset
    public bool ShowPasswordResetDialog { get; set; }
    public bool DisablePasswordResetDialogPrimaryBtn { get; set; }
    public string? PasswordResetDialogPrimaryBtnText { get; set; }
    /// <summary>
    /// Request built when the reset dialog opens. It holds the target row's mobile number as the
    /// user's username, along with the admin's username.
    /// </summary>
    public DtoForResetUserPasswordByAdmin? ResetPassword { get; set; }

    // User Behalf of confirmation
    public OnBehalfOfUser? OnBehalfOfUser { get; set; }
    public bool ShowBehalfOfConfirmation { get; set; }
    public bool DisableBehalfOfConfirmationPrimaryBtn { get; set; }
    public string? BehalfOfConfirmationPrimaryBtnText { get; set; }

    // User Role Entry
    public bool ShowRoleEntry { get; set; }
    /// <summary>
    /// Mobile number of the row chosen for role entry, passed as Username to the role-entry
    /// component.
    /// </summary>
    public string? UsernameForRoleEntry { get; set; }

    // User Roles
    public bool ShowRolesDialog { get; set; }
    public string? RolesDialogTitle { get; set; }
    public bool ShowRolesSpinner { get; set; }
    /// <summary>
    /// Role names returned by the auth service for the first roles dialog, looked up by the user's
    /// mobile number.
    /// </summary>
    public List<string>? UserRoles { get; set; }

    // Tenant Cache Clear
    public bool ShowClearCacheConfirmation { get; set; }
    /// <summary>
    /// Button state for the cache-clear confirmation. It is reset to its idle values each time the
    /// dialog opens.
    /// </summary>
    public bool DisableClearCachePrimaryBtn{ get; set; }
    public string? ClearCachePrimaryBtnText { get; set; }
    
    // User Roles
    public List<TenantUserRolesDto>? Roles { get; set; }
    /// <summary>
    /// Flag for the tenant-roles dialog that lists Roles. That dialog shares RolesDialogTitle and
    /// ShowRolesSpinner with the other roles dialog.
    /// </summary>
    public bool ShowUserRolesDialog { get; set; }
    
    

    /// <summary>
    /// Runs setup at most twice. The first HttpRequestException sets retry and loops back to redo
    /// every step; a second one is reported through the toast helper and ends the loop. Any other
    /// exception is toasted with no retry. ShowSpinner is set before the first await, so the first
    /// render, which Blazor performs as soon as this method yields, shows the spinner rather than
    /// the grid.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        bool hasUnauthorizedRetry = false;
        bool retry;

        do
        {
            retry = false;

            try
            {
                ShowSpinner = true;

                // The menu service receives slash-prefixed URLs, so an ApplicationUrl of "hr" is
                // passed as "/hr"; a null URL concatenates to just "/".
                SubMenu = GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                // The ??= operator calls the browser only when the parent gave no PageSize, so an
                // explicit value is never overwritten.
                PageSize ??= await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                // ConfigureAwait(false) lets the continuation resume away from the renderer's
                // context. This is why LoadUsersAsync pushes its re-render through InvokeAsync
                // instead of calling StateHasChanged directly.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);

                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);

                // A blank TenantId falls back to the stored organisation id. If "orgnInfo" was
                // absent, AuthResponse is null here, and the resulting exception is toasted by the
                // general catch without a retry.
                if (string.IsNullOrWhiteSpace(TenantId))
                    TenantId = AuthResponse.OrgnId.ToString();

                // LoadUsersAsync catches its own exceptions, so a failed user request is toasted
                // there and does not reach the retry logic here.
                await LoadUsersAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    ex.HttpRequestException(ToastService);
                    break;
                }

                // Setting both flags makes the loop body run exactly once more; the finally block
                // still clears the spinner between the two attempts.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every attempt, including the one that breaks out of the loop, so the
                // spinner is always cleared when initialization ends.
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Fetches the tenant's users and clears filtering. It is called at initialization, by the
    /// Refresh button, and after a successful delete or registration. On failure it toasts the
    /// error and leaves the previous lists in place.
    /// </summary>
    private async Task LoadUsersAsync()
    {
        try
        {
            ShowSpinner = true;
            // Both filters go back to their default value while FilteredUsersInfos is set to the
            // whole list below, so what the dropdowns show matches the unfiltered grid.
            UserType = default;
            DeviceType = default;
            UsersInfos = await AuthService.GetUserInfoesAsync(TenantId!).ConfigureAwait(false);
            // Both properties now point at the same list. FilterUsers later swaps
            // FilteredUsersInfos for a new list and never changes this one.
            FilteredUsersInfos = UsersInfos;
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // Because of ConfigureAwait(false), the code may be running away from the renderer's
            // dispatcher; InvokeAsync schedules the re-render there. The call is not awaited, so
            // this method returns without waiting for the render.
            InvokeAsync(StateHasChanged);
        }
    }

    #region Filter users

    /// <summary>
    /// Rebuilds FilteredUsersInfos from the full list using both current filter values, so changing
    /// one filter keeps the other applied. With DeviceType All and UserType Parent, only rows whose
    /// UserType is Parent remain. With a specific device type and UserType All, only rows of that
    /// device remain. With both filters specific, a row must match both. With both set to All, the
    /// full list is restored.
    /// </summary>
    private void FilterUsers()
    {
        switch (DeviceType)
        {
            // The when guard is tested first, so the plain DeviceTypes.All case below only ever
            // sees a specific user type.
            case DeviceTypes.All when UserType == UserType.All:
                FilteredUsersInfos = UsersInfos;
                break;
            case DeviceTypes.All:
                FilteredUsersInfos = UsersInfos!.Where(x => x.UserType == UserType).ToList();
                break;
            default:
                {
                    // From here on DeviceType is specific. Returning here has the same effect as a
                    // break, because nothing follows the switch.
                    if (UserType == UserType.All)
                    {
                        FilteredUsersInfos = UsersInfos!.Where(x => x.DeviceType == DeviceType).ToList();
                        return;
                    }

                    // Reached only with both filters specific, so the condition holds and the
                    // combined filter is applied.
                    FilteredUsersInfos = DeviceType != DeviceTypes.All && UserType != UserType.All
                        ? UsersInfos!.Where(x => x.UserType == UserType && x.DeviceType == DeviceType).ToList()
                        : FilteredUsersInfos;
                    break;
                }
        }
    }

    /// <summary>
    /// Bound to the user-type dropdown's SelectedValueChanged. It stores the new value and
    /// refilters using the current device type.
    /// </summary>
    private void OnUserTypeChanged(UserType userType)
    {
        UserType = userType;
        FilterUsers();
    }

    /// <summary>
    /// Bound to the device-type dropdown. It stores the new value and refilters using the current
    /// user type.
    /// </summary>
    private void OnDeviceTypeChanged(DeviceTypes deviceType)
    {
        DeviceType = deviceType;
        FilterUsers();
    }

    #endregion

    #region Search user

    /// <summary>
    /// Passes the text to the grid, which searches within its own data source. The search box is
    /// rendered only together with the grid, so the captured reference is set by the time input
    /// arrives.
    /// </summary>
    private void SearchUser(string value)
    {
        UserGridView!.Search(value);
    }

    #endregion

    #region Users

    /// <summary>
    /// Opens a profile page for an employee or parent row. The relevant id is written to local
    /// storage under "employeeId" or "parentId" before navigating. Any other user type does
    /// nothing. If the menu lookup returns null, navigation falls back to an empty relative URL.
    /// </summary>
    private async Task HandleRowSelectAsync(DtoForUserInfo userInfo)
    {
        switch (userInfo.UserType)
        {
            case UserType.Employee:
            case UserType.EmployeeApprover:
                await LocalStorageService.SetItemAsync("employeeId", userInfo?.ScomsStaffId)
                    .ConfigureAwait(false);
                NavigationManager.NavigateTo(GetApplicationAndMainMenuUrl("hr", "staffProfile") ?? "");
                break;
            case UserType.Parent:
                await LocalStorageService.SetItemAsync("parentId", userInfo?.ParentId)
                    .ConfigureAwait(false);
                NavigationManager.NavigateTo(GetApplicationAndMainMenuUrl("students", "parentProfile") ?? "");
                break;
        }
    }

    #region User delete confirmation

    /// <summary>
    /// Remembers the row so the confirmation text and the delete call both use it, then shows the
    /// dialog.
    /// </summary>
    private void OpenDeleteConfirmationDialog(DtoForUserInfo userInfo)
    {
        User = userInfo;
        ShowDeleteConfirmationDialog = true;
    }

    /// <summary>
    /// A false status only hides the dialog. A true status deletes User, passing the stored admin
    /// username. On success the list is reloaded before the dialog is hidden. On a non-success
    /// status the body is parsed as a Response and its Message is toasted, and the dialog stays
    /// open so the user can try again.
    /// </summary>
    private async Task HandleUserDeleteConfirmationAsync(bool status)
    {
        try
        {
            if (!status)
            {
                ShowDeleteConfirmationDialog = false;
                return;
            }

            var response = await AuthService.DeleteUserAsync(AuthResponse?.UserName, User.UserId)
                .ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                ToastService.ShowSuccess("User deleted successfully");

                await LoadUsersAsync().ConfigureAwait(false);

                ShowDeleteConfirmationDialog = false;
            }
            else
            {
                var errorResponse = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                // Deserialize uses the default System.Text.Json options, which match property
                // names case-sensitively, so the error body's names must match Response's casing.
                var error = JsonSerializer.Deserialize<Response>(errorResponse);

                ToastService.ShowError(error!.Message);
            }
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    #endregion

    #region User-activity

    /// <summary>
    /// The dialog opens at once with a spinner, and the report is looked up by the user's mobile
    /// number.
    /// </summary>
    private async Task OpenUserActivityDialogAsync(DtoForUserInfo user)
    {
        try
        {
            ShowUserActivityDialog = true;
            ShowUserActivityDialogSpinner = true;
            UserActivityDialogTitle = $"Activity Report of {user.UserFullName}";

            UserActivities = await ReportService.GetUserActivityReportAsync(user.MobileNo)
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // The spinner is cleared on both success and failure; the dialog itself stays open
            // until its close callback clears ShowUserActivityDialog.
            ShowUserActivityDialogSpinner = false;
        }
    }

    #endregion

    #region User Registration

    /// <summary>
    /// Prepares a fresh registration form with a generated password, passing 10 as the length
    /// argument, and copies it into the confirmation field. Both password inputs therefore start
    /// filled, and the primary button becomes enabled as soon as a mobile number is typed.
    /// </summary>
    private void OnAddBtnClicked()
    {
        UserRegistrationDialogPrimaryBtnText = "Register";
        DisableUserRegistrationDialogPrimaryBtn = false;
        UserRegister = new DtoForUserRegister();
        ShowUserRegistrationDialog = true;
        UserRegister.Password = GenerateRandomPassword(10);
        UserRegister.ComparePassword = UserRegister?.Password;
    }

    /// <summary>
    /// A false status closes the dialog without sending anything. A true status stamps the tenant
    /// id on the form and registers the user. On success it toasts, closes the dialog and reloads
    /// the list; on failure it toasts the server's message and keeps the form open for editing.
    /// </summary>
    private async Task HandleUserRegistrationDialogAsync(bool status)
    {
        if (!status)
        {
            ShowUserRegistrationDialog = false;
            return;
        }

        try
        {
            UserRegistrationDialogPrimaryBtnText = "Registering...";
            DisableUserRegistrationDialogPrimaryBtn = true;
            // Guid.Parse throws FormatException if TenantId isn't a Guid; the general catch shows
            // that as a toast.
            UserRegister!.TenantId = Guid.Parse(TenantId!);
            // The form's only identity field is the mobile mask bound to UserName, so the same
            // value is also sent as MobileNo.
            UserRegister!.MobileNo = UserRegister.UserName;

            var response = await AuthService.UserRegisterAsync(UserRegister).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                ToastService.ShowSuccess("User registered successfully");

                ShowUserRegistrationDialog = false;

                await LoadUsersAsync().ConfigureAwait(false);
            }
            else
            {
                var errorResponse = await response.Content.ReadAsStringAsync()
                    .ConfigureAwait(false);

                var error = JsonSerializer.Deserialize<Response>(errorResponse);

                ToastService.ShowError(error?.Message);
            }
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Restored even after success, when the dialog is already hidden; the next Add click
            // sets these values again anyway.
            UserRegistrationDialogPrimaryBtnText = "Register";
            DisableUserRegistrationDialogPrimaryBtn = false;
        }
    }

    #endregion

    #region Password Reset

    /// <summary>
    /// Builds the reset request from the row's mobile number and the stored admin's username.
    /// Either can end up null or blank, and SubmitPasswordResetAsync rejects that before calling
    /// the service.
    /// </summary>
    private void OpenPasswordResetDialog(DtoForUserInfo user)
    {
        PasswordResetDialogPrimaryBtnText = "Reset";
        DisablePasswordResetDialogPrimaryBtn = false;

        ShowPasswordResetDialog = true;

        ResetPassword = new DtoForResetUserPasswordByAdmin
        {
            UserUserName = user?.MobileNo,
            AdminUserName = AuthResponse?.UserName
        };
    }

    private async Task SubmitPasswordResetAsync(bool status)
    {
        if (!status)
        {
            ShowPasswordResetDialog = false;
            return;
        }

        try
        {
            // These checks return from inside the try block, so finally still restores the button,
            // and the dialog stays open with an error toast.
            if (string.IsNullOrWhiteSpace(ResetPassword!.UserUserName))
            {
                ToastService.ShowError("Invalid user username");
                return;
            }

            if (string.IsNullOrWhiteSpace(ResetPassword!.AdminUserName))
            {
                ToastService.ShowError("Invalid admin username");
                return;
            }

            PasswordResetDialogPrimaryBtnText = "Resetting...";
            DisablePasswordResetDialogPrimaryBtn = true;

            var response = await AuthService.UserPasswordResetByAdminAsync(ResetPassword).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                ToastService.ShowSuccess("Password reset successfully");
                // Only success hides the dialog; on failure it stays open and shows the server's
                // message.
                ShowPasswordResetDialog = false;
            }
            else
            {
                var errorResponse = await response.Content.ReadAsStringAsync()
                    .ConfigureAwait(false);

                var error = JsonSerializer.Deserialize<Response>(errorResponse);

                ToastService.ShowError(error?.Message);
            }
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            PasswordResetDialogPrimaryBtnText = "Reset";
            DisablePasswordResetDialogPrimaryBtn = false;
        }
    }

    #endregion

    #region Behalf Of Confirmation

    /// <summary>
    /// Captures the requester id from the stored organisation info and the target row's id, resets
    /// the button to its idle state, and shows the confirmation.
    /// </summary>
    private void OpenBehalfOfConfirmationDialog(DtoForUserInfo user)
    {
        BehalfOfConfirmationPrimaryBtnText = "Confirm";
        DisableBehalfOfConfirmationPrimaryBtn = false;

        ShowBehalfOfConfirmation = true;

        OnBehalfOfUser = new OnBehalfOfUser
        {
            RequesterId = AuthResponse?.UserId,
            ToUserId = user?.UserId,
            TenantId = TenantId
        };
    }

    private async Task SubmitBehalfOfConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowBehalfOfConfirmation = false;
            return;
        }

        try
        {
            BehalfOfConfirmationPrimaryBtnText = "Confirming...";
            DisableBehalfOfConfirmationPrimaryBtn = true;
            
            // With forceLoad set to true, the browser reloads the app at the root with the
            // requester, target user and tenant ids in the query string, which discards this
            // component's state; the statements after the call still run in this instance.
            NavigationManager.NavigateTo($"/?requesterId={OnBehalfOfUser.RequesterId}&toUserId={OnBehalfOfUser?.ToUserId}&tenantId={TenantId}",
                true);
            
            ShowBehalfOfConfirmation = false;
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            BehalfOfConfirmationPrimaryBtnText = "Confirm";
            DisableBehalfOfConfirmationPrimaryBtn = false;
        }
    }

    #endregion

    #region User Role Entry

    /// <summary>
    /// Remembers the row's mobile number and raises the flag; BuildRoleEntry adds the role-entry
    /// component to the tree only while that flag is true.
    /// </summary>
    private void OpenRoleEntryDialog(DtoForUserInfo user)
    {
        ShowRoleEntry = true;
        UsernameForRoleEntry = user?.MobileNo;
    }

    #endregion

    #region User Roles

    /// <summary>
    /// Roles view backed by the auth service. Roles are looked up by mobile number and listed as
    /// plain strings. The dialog and spinner are shown before the request, so the panel appears
    /// before the result does.
    /// </summary>
    private async Task OpenRolesDialogAsync(DtoForUserInfo user)
    {
        try
        {
            ShowRolesDialog = true;
            ShowRolesSpinner = true;
            RolesDialogTitle = $"Roles of {user?.UserFullName}";

            UserRoles = await AuthService.GetUserRolesAsync(user?.MobileNo!)
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowRolesSpinner = false;
        }
    }
    /// <summary>
    /// Roles view backed by the tenant roles client. It passes the tenant id and user id parsed as
    /// Guids and lists each RoleName. It shares ShowRolesSpinner and RolesDialogTitle with
    /// OpenRolesDialogAsync. A UserId that isn't a Guid throws FormatException, which is toasted.
    /// </summary>
    private async Task OpenRolesOfUserAsync(DtoForUserInfo user)
    {
        try
        {
            ShowRolesSpinner = true;
            ShowUserRolesDialog = true;
            RolesDialogTitle = $"Roles of {user?.UserFullName}";

            Roles = await TenantRolesUserClient
                .GetTenantUserRolesAsync(Guid.Parse(TenantId!), Guid.Parse(user?.UserId!)).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowRolesSpinner = false;
        }
    }

    #endregion

    #region Clear Tenant Cache
    
    /// <summary>
    /// Stores the target row, resets the primary button to idle, and asks for a render through the
    /// dispatcher so the dialog appears.
    /// </summary>
    private void OpenClearCacheConfirmation(DtoForUserInfo userInfo)
    {
        User = userInfo;
        ShowClearCacheConfirmation = true;
        DisableClearCachePrimaryBtn = false;
        ClearCachePrimaryBtnText = "Clear";
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// A false status hides the dialog. A true status calls the permission client with the user id,
    /// the tenant id and the current product id taken from the organisation info; its result
    /// reports through IsSuccess and Message rather than an HTTP status. Success toasts and hides
    /// the dialog. Failure toasts the message and leaves the dialog open. In both cases finally
    /// re-enables the button.
    /// </summary>
    private async Task ClearTenantCacheAsync(bool status)
    {
        if (!status)
        {
            ShowClearCacheConfirmation = false;
            return;
        }

        try
        {
            DisableClearCachePrimaryBtn = true;
            ClearCachePrimaryBtnText = "Clearing...";
            // The product id string is parsed as a Guid. With no AuthResponse, null reaches
            // Guid.Parse, which throws ArgumentNullException into the general catch. The final
            // argument 0 is passed as given.
            var response = await PermissionClient
                .ClearUserPermissionsCacheAsync(User?.UserId!, TenantId!, Guid.Parse((AuthResponse is null ? null : ProductHelper.GetCurrentProductId(AuthResponse))!), 0).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                return;
            }
            
            ToastService.ShowSuccess("User permissions cache cleared successfully");
            ShowClearCacheConfirmation = false;
        }
        catch(HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisableClearCachePrimaryBtn = false;
            ClearCachePrimaryBtnText = "Clear";
        }
    }

    #endregion

    // Export Users
    private ExportDto<DtoForUserInfo> PrepareExportGridData()
    {
        // Exports what the grid currently holds, in its sorted order: rows drawn from
        // FilteredUsersInfos and the columns the grid reports for export. The Action column is
        // marked not exportable. UserGridView must already be captured.
        return new ExportDto<DtoForUserInfo>
        {
            Data = UserGridView!.SortedDataSource.ToList(),
            Columns = UserGridView.GetExportColumns(),
            Note = "Users List",
            FileName = "UsersList",
        };
    }

    /// <summary>
    /// Both export methods use the same prepared data and differ only in which export service call
    /// they make.
    /// </summary>
    private async Task ExportToPdfAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToPdfAsync(exportData).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var exportData = PrepareExportGridData();
        await ExportService.ExportToExcelAsync(exportData).ConfigureAwait(false);
    }

    /// <summary>
    /// Comparing with true turns a missing grid, a null source and an empty source all into a
    /// disabled button.
    /// </summary>
    private bool DisableExportBtn() => !(UserGridView?.SortedDataSource?.Any() == true);

    #endregion

    #region Layout

    /// <summary>
    /// While loading, a spinner replaces only the toolbar and grid. The dialogs are emitted on
    /// every render, so their own ShowDialog flags decide whether they are visible. The spinner
    /// branch and the toolbar branch use different sequence numbers, so the diff treats them as
    /// different content.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Loading Users");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }
        else
        {
            BuildToolbar(builder);
            BuildUserGrid(builder);
        }

        BuildDeleteConfirmationDialog(builder);
        BuildUserActivityDialog(builder);
        BuildUserRegistrationDialog(builder);
        BuildPasswordResetDialog(builder);
        BuildBehalfOfConfirmationDialog(builder);
        BuildRoleEntry(builder);
        BuildRolesDialog(builder);
        BuildUserRolesDialog(builder);
        BuildClearCacheDialog(builder);
    }

    /// <summary>
    /// Helper for icon-only button content. The caller passes the sequence number, so each button's
    /// icon frame keeps a fixed number of its own. The class text is inserted as raw markup.
    /// </summary>
    private static RenderFragment Icon(int sequence, string iconClass) =>
        iconBuilder => iconBuilder.AddMarkupContent(sequence, $"<i class=\"{iconClass}\"></i>");

    /// <summary>
    /// Lays out the action buttons on the left, a spacer, then the user-type dropdown, the
    /// device-type dropdown and the search box. The four closing calls at the end close the
    /// right-hand group, the flex row, the card header and the card, in that order.
    /// </summary>
    private void BuildToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card");
        builder.AddAttribute(5, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "card-header py-1 px-2");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

        builder.OpenElement(10, "div");
        if (ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(11);
            builder.AddComponentParameter(12, "Title", "Add User");
            builder.AddComponentParameter(13, "TooltipPosition", TooltipPosition.Bottom);
            // OnAddBtnClicked is synchronous, but an EventCallback still re-renders this component
            // after it runs, which is what makes the new dialog appear.
            builder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClicked));
            builder.AddAttribute(15, "ChildContent", Icon(16, "fa fa-plus"));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(18);
            builder.AddComponentParameter(19, "Title", "Refresh Users");
            builder.AddComponentParameter(20, "TooltipPosition", TooltipPosition.Bottom);
            // Refresh is wired straight to LoadUsersAsync, so it reloads the list and clears both
            // filters.
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadUsersAsync));
            builder.AddAttribute(22, "ChildContent", Icon(23, "fa fa-refresh"));
            builder.CloseComponent();
        }
        else if (SubMenu?.Actions != null)
        {
            // Every iteration reuses sequences 24 to 32, which the diff matches in order. foreach
            // gives each iteration its own action variable, so each button's lambda calls its own
            // action's Function.
            foreach (var action in SubMenu.Actions)
            {
                builder.OpenComponent<ScomsButton>(24);
                builder.AddComponentParameter(25, "Title", action.Title);
                builder.AddComponentParameter(26, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(27, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(28, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, (Action)(() => HandleActionClick(this, action.Function))));
                // DisableBtn receives this component and the action's Method, and is evaluated
                // again on every render.
                builder.AddComponentParameter(29, "IsDisabled", DisableBtn(this, action.Method));
                builder.AddAttribute(30, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(31, "i");
                    iconBuilder.AddAttribute(32, "class", action.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();

        // An empty auto-margin div that pushes the following filters to the right side of the row.
        builder.AddMarkupContent(33, "<div class=\"mx-auto\"></div>");

        builder.OpenElement(34, "div");
        builder.OpenComponent<ScomsDropdownList<UserType, string>>(35);
        builder.AddComponentParameter(36, "EnableFilter", true);
        // The dropdown lists the enum's names as strings and maps each one back with Enum.Parse,
        // so picking "All" yields UserType.All, and the list always matches the enum's members.
        builder.AddComponentParameter(37, "GetItemValue", new Func<string, UserType>(item => Enum.Parse<UserType>(item)));
        builder.AddComponentParameter(38, "GetItemText", new Func<string, string>(item => item));
        builder.AddComponentParameter(39, "Placeholder", "User Type");
        builder.AddComponentParameter(40, "SelectedValue", UserType);
        builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<UserType>(this, OnUserTypeChanged));
        builder.AddComponentParameter(42, "DataSource", Enum.GetNames<UserType>());
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(44, "div");
        builder.AddAttribute(45, "class", "d-flex gap-1 flex-grow-1 flex-md-grow-0");

        builder.OpenElement(46, "div");
        builder.AddAttribute(47, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsDropdownList<DeviceTypes, string>>(48);
        builder.AddComponentParameter(49, "EnableFilter", true);
        // Uses the same name-to-value mapping as the user-type list, applied to DeviceTypes.
        builder.AddComponentParameter(50, "GetItemValue", new Func<string, DeviceTypes>(item => Enum.Parse<DeviceTypes>(item)));
        builder.AddComponentParameter(51, "GetItemText", new Func<string, string>(item => item));
        builder.AddComponentParameter(52, "Placeholder", "Device Type");
        builder.AddComponentParameter(53, "SelectedValue", DeviceType);
        builder.AddComponentParameter(54, "SelectedValueChanged", EventCallback.Factory.Create<DeviceTypes>(this, OnDeviceTypeChanged));
        builder.AddComponentParameter(55, "DataSource", Enum.GetNames<DeviceTypes>());
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(57, "div");
        builder.AddAttribute(58, "class", "flex-grow-1 flex-md-grow-0");
        builder.OpenComponent<ScomsTextBox>(59);
        builder.AddComponentParameter(60, "Placeholder", "Search");
        // Every input event is forwarded to SearchUser, which uses the grid reference captured
        // when the grid below is rendered.
        builder.AddComponentParameter(61, "OnInput", EventCallback.Factory.Create<string>(this, SearchUser));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Grid over FilteredUsersInfos with five sortable data columns bound by property name and an
    /// Action column built per row. The component reference is captured after each render, so
    /// search and export act on the live grid.
    /// </summary>
    private void BuildUserGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsGridView<DtoForUserInfo>>(62);
        builder.AddComponentParameter(63, "DataSource", FilteredUsersInfos);
        builder.AddComponentParameter(64, "PageSize", PageSize!.Value);
        builder.AddComponentParameter(65, "EnablePagination", true);
        builder.AddComponentParameter(66, "EnableSorting", true);
        builder.AddComponentParameter(67, "EnableHover", true);
        builder.AddAttribute(68, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridColumns>(69);
            columnsBuilder.AddAttribute(70, "ChildContent", (RenderFragment)(columnBuilder =>
            {
                columnBuilder.OpenComponent<GridColumn>(71);
                columnBuilder.AddComponentParameter(72, "Heading", "Full Name");
                // Field values are DtoForUserInfo property names that the grid uses to display and
                // sort; renaming a property means updating these strings too.
                columnBuilder.AddComponentParameter(73, "Field", "UserFullName");
                columnBuilder.AddComponentParameter(74, "Sortable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(76);
                columnBuilder.AddComponentParameter(77, "Heading", "Mobile No.");
                columnBuilder.AddComponentParameter(78, "Field", "MobileNo");
                columnBuilder.AddComponentParameter(79, "Sortable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(81);
                columnBuilder.AddComponentParameter(82, "Heading", "Email");
                columnBuilder.AddComponentParameter(83, "Field", "UserEmail");
                columnBuilder.AddComponentParameter(84, "Sortable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(86);
                columnBuilder.AddComponentParameter(87, "Heading", "User Type");
                columnBuilder.AddComponentParameter(88, "Field", "UserType");
                columnBuilder.AddComponentParameter(89, "Sortable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(91);
                columnBuilder.AddComponentParameter(92, "Heading", "Device Type");
                columnBuilder.AddComponentParameter(93, "Field", "DeviceType");
                columnBuilder.AddComponentParameter(94, "Sortable", true);
                columnBuilder.CloseComponent();

                columnBuilder.OpenComponent<GridColumn>(96);
                columnBuilder.AddComponentParameter(97, "Heading", "Action");
                // Marked not exportable, so the grid leaves the button column out of the export
                // column list.
                columnBuilder.AddComponentParameter(98, "Exportable", false);
                // The template receives each row as object and casts it back to DtoForUserInfo so
                // the row's buttons can bind to it.
                columnBuilder.AddAttribute(99, "Template", (RenderFragment<object>)(context =>
                    actionsBuilder => BuildUserActions(actionsBuilder, context as DtoForUserInfo)));
                columnBuilder.CloseComponent();
            }));
            columnsBuilder.CloseComponent();
        }));
        // The captured reference is what SearchUser, PrepareExportGridData and DisableExportBtn
        // use.
        builder.AddComponentReferenceCapture(148, value => UserGridView = (ScomsGridView<DtoForUserInfo>)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Decides which buttons each row gets. The sub-menu's View, Delete and Edit permissions gate,
    /// respectively, the Activity button, the Delete button, and the group of Reset Password, User
    /// Roles and Clear Cache; ShowStaticActions shows all three regardless. Role Entry and Login
    /// Behalf Of depend only on their parameters, and the latter is also limited by roles.
    /// </summary>
    private void BuildUserActions(RenderTreeBuilder builder, DtoForUserInfo? user)
    {
        if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) == true || ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(100);
            builder.AddComponentParameter(101, "Title", "Activity");
            builder.AddComponentParameter(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenUserActivityDialogAsync(user!)));
            builder.AddComponentParameter(103, "ButtonClass", "p-0 m-0 brand-color");
            builder.AddAttribute(104, "ChildContent", Icon(105, "fa fa-history"));
            builder.CloseComponent();
        }

        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Delete) == true || ShowStaticActions)
        {
            // Delete is also wrapped in AuthorizeView, so it renders only for users in the named
            // role. The ChildContent form is shown only when authorization succeeds.
            builder.OpenComponent<AuthorizeView>(106);
            builder.AddComponentParameter(107, "Roles", "Orgn Admin");
            builder.AddAttribute(108, "ChildContent", (RenderFragment<AuthenticationState>)(_ => deleteBuilder =>
            {
                deleteBuilder.OpenComponent<ScomsButton>(109);
                deleteBuilder.AddComponentParameter(110, "Title", "Delete");
                deleteBuilder.AddComponentParameter(111, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmationDialog(user!)));
                deleteBuilder.AddComponentParameter(112, "ButtonClass", "p-0 m-0 text-danger");
                deleteBuilder.AddAttribute(113, "ChildContent", Icon(114, "fa fa-trash"));
                deleteBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        if (SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true || ShowStaticActions)
        {
            builder.OpenComponent<ScomsButton>(115);
            builder.AddComponentParameter(116, "Title", "Reset Password");
            builder.AddComponentParameter(117, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenPasswordResetDialog(user!)));
            builder.AddComponentParameter(118, "ButtonClass", "p-0 m-0 brand-color");
            builder.AddAttribute(119, "ChildContent", Icon(120, "fa fa-key"));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(121);
            builder.AddComponentParameter(122, "Title", "User Roles");
            // This button opens the tenant-roles view filled by OpenRolesOfUserAsync.
            builder.AddComponentParameter(123, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRolesOfUserAsync(user!)));
            builder.AddComponentParameter(124, "ButtonClass", "p-0 m-0 brand-color");
            builder.AddAttribute(125, "ChildContent", Icon(126, "fa fa-user-shield"));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(127);
            builder.AddComponentParameter(128, "Title", "Clear Cache");
            builder.AddComponentParameter(129, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenClearCacheConfirmation(user!)));
            builder.AddComponentParameter(130, "ButtonClass", "p-0 m-0 brand-color");
            builder.AddAttribute(131, "ChildContent", Icon(132, "fa fa-shuffle"));
            builder.CloseComponent();
        }

        if (EnableRoleEntry)
        {
            builder.OpenComponent<ScomsButton>(133);
            builder.AddComponentParameter(134, "Title", "Role Entry");
            builder.AddComponentParameter(135, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenRoleEntryDialog(user!)));
            builder.AddComponentParameter(136, "ButtonClass", "p-0 m-0 brand-color");
            builder.AddAttribute(137, "ChildContent", Icon(138, "fa fa-shield-alt"));
            builder.CloseComponent();
        }

        if (EnableLoginBehalfOfUser)
        {
            builder.OpenComponent<AuthorizeView>(139);
            // AuthorizeView splits the Roles string on commas, so a user in any one of the three
            // listed roles sees the button.
            builder.AddComponentParameter(140, "Roles", "Orgn Admin, Super Admin, Support");
            // Uses the Authorized fragment, so nothing is rendered for users outside those roles.
            builder.AddAttribute(141, "Authorized", (RenderFragment<AuthenticationState>)(_ => behalfBuilder =>
            {
                behalfBuilder.OpenComponent<ScomsButton>(142);
                behalfBuilder.AddComponentParameter(143, "Title", "Login Behalf Of");
                behalfBuilder.AddComponentParameter(144, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenBehalfOfConfirmationDialog(user!)));
                behalfBuilder.AddComponentParameter(145, "ButtonClass", "p-0 m-0 brand-color");
                behalfBuilder.AddAttribute(146, "ChildContent", Icon(147, "fa fa-sign-in"));
                behalfBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Always in the tree; ShowDeleteConfirmationDialog controls visibility. OnClose passes a bool
    /// that HandleUserDeleteConfirmationAsync treats as confirmation when true.
    /// </summary>
    private void BuildDeleteConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(149);
        builder.AddComponentParameter(150, "OnClose", EventCallback.Factory.Create<bool>(this, HandleUserDeleteConfirmationAsync));
        builder.AddComponentParameter(151, "PrimaryButtonText", "Yes");
        builder.AddComponentParameter(152, "SecondaryButtonText", "No");
        builder.AddComponentParameter(153, "ShowDialog", ShowDeleteConfirmationDialog);
        builder.AddAttribute(154, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(155, "Confirmation")));
        builder.AddAttribute(156, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(157, "h5");
            contentBuilder.AddContent(158, "Are you sure you want to delete the user: ");
            contentBuilder.AddContent(159, User?.UserFullName);
            contentBuilder.AddContent(160, " ?");
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildUserActivityDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(162);
        // Closing only clears the flag; the loaded activities stay in memory until the next open
        // replaces them.
        builder.AddComponentParameter(163, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowUserActivityDialog = false));
        builder.AddComponentParameter(164, "ShowAsPanel", true);
        builder.AddComponentParameter(165, "Width", "800px");
        builder.AddComponentParameter(166, "ShowFooter", false);
        builder.AddComponentParameter(167, "ShowDialog", ShowUserActivityDialog);
        builder.AddAttribute(168, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(169, UserActivityDialogTitle)));
        builder.AddAttribute(170, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            if (ShowUserActivityDialogSpinner)
            {
                contentBuilder.OpenComponent<ScomsSpinner>(171);
                contentBuilder.CloseComponent();
            }
            else
            {
                contentBuilder.OpenComponent<ScomsGrid<UserActivity>>(172);
                // Only the first report entry's activities are listed; a null report or an empty
                // list gives the grid a null source.
                contentBuilder.AddComponentParameter(173, "DataSource", UserActivities?.FirstOrDefault()?.UserActivities);
                contentBuilder.AddComponentParameter(174, "ShowPagination", true);
                contentBuilder.AddComponentParameter(175, "PageSize", 30);
                contentBuilder.AddComponentParameter(176, "StripedEnable", true);
                contentBuilder.AddComponentParameter(177, "PointerEnable", true);
                contentBuilder.AddAttribute(178, "GridHeader", (RenderFragment)(headerBuilder =>
                {
                    headerBuilder.AddMarkupContent(179, "<th>Request Time</th>");
                    headerBuilder.AddMarkupContent(180, "<th>Device Name</th>");
                    headerBuilder.AddMarkupContent(181, "<th>Country</th>");
                    headerBuilder.AddMarkupContent(182, "<th>City</th>");
                    headerBuilder.AddMarkupContent(183, "<th>Timezone</th>");
                }));
                contentBuilder.AddAttribute(184, "GridRow", (RenderFragment<UserActivity>)(activity => rowBuilder =>
                {
                    rowBuilder.OpenElement(185, "td");
                    // Request times are stored in UTC and are converted to local time before
                    // formatting.
                    rowBuilder.AddContent(186, GetScomsDateTimeFormat(GetLocalTimeFromUtc(activity.RequestTime)));
                    rowBuilder.CloseElement();
                    rowBuilder.OpenElement(188, "td");
                    rowBuilder.AddContent(189, activity?.DeviceName);
                    rowBuilder.CloseElement();
                    rowBuilder.OpenElement(191, "td");
                    rowBuilder.AddContent(192, activity?.IpInfo?.Country);
                    rowBuilder.CloseElement();
                    rowBuilder.OpenElement(194, "td");
                    rowBuilder.AddContent(195, activity?.IpInfo?.City);
                    rowBuilder.CloseElement();
                    rowBuilder.OpenElement(197, "td");
                    rowBuilder.AddContent(198, activity?.IpInfo?.Timezone);
                    rowBuilder.CloseElement();
                }));
                contentBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildUserRegistrationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(200);
        builder.AddComponentParameter(201, "ShowDialog", ShowUserRegistrationDialog);
        builder.AddComponentParameter(202, "PrimaryButtonText", UserRegistrationDialogPrimaryBtnText);
        // The primary button stays disabled while a request is running, and also while any of the
        // mobile number, password or confirmation field is blank.
        builder.AddComponentParameter(203, "DisablePrimaryButton",
            DisableUserRegistrationDialogPrimaryBtn
            || string.IsNullOrWhiteSpace(UserRegister?.UserName)
            || string.IsNullOrWhiteSpace(UserRegister?.Password)
            || string.IsNullOrWhiteSpace(UserRegister?.ComparePassword));
        builder.AddComponentParameter(204, "ShowAsPanel", true);
        builder.AddComponentParameter(205, "Width", "300px");
        builder.AddComponentParameter(206, "OnClose", EventCallback.Factory.Create<bool>(this, HandleUserRegistrationDialogAsync));
        builder.AddAttribute(207, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(208, "User Registration")));
        builder.AddAttribute(209, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(210, "div");
            contentBuilder.AddAttribute(211, "class", "mb-2");
            contentBuilder.OpenComponent<ScomsMaskTextBox>(212);
            contentBuilder.AddComponentParameter(213, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(214, "Label", "Mobile No.");
            contentBuilder.AddComponentParameter(215, "Placeholder", "Mobile No.");
            contentBuilder.AddComponentParameter(216, "Mask", "0000000000");
            // Relies on OnAddBtnClicked having created UserRegister before this content is built.
            contentBuilder.AddComponentParameter(217, "Value", UserRegister!.UserName);
            contentBuilder.AddComponentParameter(218, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => UserRegister!.UserName = value));
            // ValueExpression gives the mask box the model expression for the bound field, which
            // two-way-bound input components expect alongside Value and ValueChanged.
            contentBuilder.AddComponentParameter(219, "ValueExpression",
                (Expression<Func<string>>)(() => UserRegister!.UserName!));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(221, "div");
            contentBuilder.AddAttribute(222, "class", "mb-2");
            contentBuilder.OpenComponent<ScomsPasswordInput>(223);
            contentBuilder.AddComponentParameter(224, "Placeholder", "Password");
            contentBuilder.AddComponentParameter(225, "Label", "Password");
            contentBuilder.AddComponentParameter(226, "FloatingLabel", true);
            // Shows the generated password. The confirmation field below starts with the same
            // value, and each field writes its edits straight back to the form model.
            contentBuilder.AddComponentParameter(227, "Value", UserRegister.Password);
            contentBuilder.AddComponentParameter(228, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => UserRegister!.Password = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(230, "div");
            contentBuilder.AddAttribute(231, "class", "mb-2");
            contentBuilder.OpenComponent<ScomsPasswordInput>(232);
            contentBuilder.AddComponentParameter(233, "Placeholder", "Confirm Password");
            contentBuilder.AddComponentParameter(234, "Label", "Confirm Password");
            contentBuilder.AddComponentParameter(235, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(236, "Value", UserRegister.ComparePassword);
            contentBuilder.AddComponentParameter(237, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => UserRegister!.ComparePassword = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildPasswordResetDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(239);
        builder.AddComponentParameter(240, "ShowDialog", ShowPasswordResetDialog);
        builder.AddComponentParameter(241, "PrimaryButtonText", PasswordResetDialogPrimaryBtnText);
        builder.AddComponentParameter(242, "DisablePrimaryButton", DisablePasswordResetDialogPrimaryBtn);
        builder.AddComponentParameter(243, "Width", "500px");
        builder.AddComponentParameter(244, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitPasswordResetAsync));
        builder.AddAttribute(245, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(246, "Reset Password")));
        builder.AddAttribute(247, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(248, "p");
            contentBuilder.AddContent(249, "Are you sure you want to reset password for user: ");
            contentBuilder.AddContent(250, ResetPassword?.UserUserName);
            contentBuilder.AddContent(251, " ?");
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    private void BuildBehalfOfConfirmationDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(253);
        builder.AddComponentParameter(254, "ShowDialog", ShowBehalfOfConfirmation);
        builder.AddComponentParameter(255, "PrimaryButtonText", BehalfOfConfirmationPrimaryBtnText);
        builder.AddComponentParameter(256, "DisablePrimaryButton", DisableBehalfOfConfirmationPrimaryBtn);
        builder.AddComponentParameter(257, "Width", "600px");
        builder.AddComponentParameter(258, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitBehalfOfConfirmationAsync));
        builder.AddAttribute(259, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(260, "Confirmation")));
        builder.AddAttribute(261, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(262, "p");
            contentBuilder.AddMarkupContent(263, "Are you sure you want to perform this action on behalf of user: ");
            contentBuilder.OpenElement(264, "strong");
            // Looks up the name in the full UsersInfos using the stored target id, so it is found
            // even when the current filter hides that row.
            contentBuilder.AddContent(265,
                UsersInfos?.FirstOrDefault(x => x.UserId == OnBehalfOfUser!.ToUserId)?.UserFullName);
            contentBuilder.CloseElement();
            contentBuilder.AddMarkupContent(266, " ?");
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Unlike the dialogs, the role-entry component is in the tree only while ShowRoleEntry is
    /// true. It is therefore created afresh on each open and removed when its CloseDialog callback
    /// clears the flag.
    /// </summary>
    private void BuildRoleEntry(RenderTreeBuilder builder)
    {
        if (!ShowRoleEntry)
            return;

        builder.OpenComponent<EmployeeRoleEntryComponent>(267);
        builder.AddComponentParameter(268, "CloseDialog", EventCallback.Factory.Create<bool>(this, () => ShowRoleEntry = false));
        builder.AddComponentParameter(269, "Username", UsernameForRoleEntry);
        builder.AddComponentParameter(270, "TenantId", TenantId);
        builder.CloseComponent();
    }

    /// <summary>
    /// Lists UserRoles as strings. Its title and spinner flag are shared with BuildUserRolesDialog,
    /// so both dialog bodies show the spinner while either roles request is running.
    /// </summary>
    private void BuildRolesDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(271);
        builder.AddComponentParameter(272, "ShowDialog", ShowRolesDialog);
        builder.AddComponentParameter(273, "Width", "300px");
        builder.AddComponentParameter(274, "ShowAsPanel", true);
        builder.AddComponentParameter(275, "ShowFooter", false);
        builder.AddComponentParameter(276, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowRolesDialog = false));
        builder.AddAttribute(277, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(278, RolesDialogTitle)));
        builder.AddAttribute(279, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            if (ShowRolesSpinner)
            {
                contentBuilder.OpenComponent<ScomsSpinner>(280);
                contentBuilder.CloseComponent();
            }
            else
            {
                contentBuilder.OpenComponent<ScomsListViewComponent<string>>(281);
                contentBuilder.AddComponentParameter(282, "DataSource", UserRoles);
                contentBuilder.AddAttribute(283, "Template",
                    (RenderFragment<string>)(role => itemBuilder => itemBuilder.AddContent(284, role)));
                contentBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildUserRolesDialog(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(286);
        builder.AddComponentParameter(287, "ShowDialog", ShowUserRolesDialog);
        builder.AddComponentParameter(288, "Width", "300px");
        builder.AddComponentParameter(289, "ShowAsPanel", true);
        builder.AddComponentParameter(290, "ShowFooter", false);
        builder.AddComponentParameter(291, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowUserRolesDialog = false));
        builder.AddAttribute(292, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(293, RolesDialogTitle)));
        builder.AddAttribute(294, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            if (ShowRolesSpinner)
            {
                contentBuilder.OpenComponent<ScomsSpinner>(295);
                contentBuilder.CloseComponent();
            }
            else
            {
                // Same layout as BuildRolesDialog, but over the tenant Roles, rendering each
                // item's RoleName.
                contentBuilder.OpenComponent<ScomsListViewComponent<TenantUserRolesDto>>(296);
                contentBuilder.AddComponentParameter(297, "DataSource", Roles);
                contentBuilder.AddAttribute(298, "Template",
                    (RenderFragment<TenantUserRolesDto>)(role => itemBuilder => itemBuilder.AddContent(299, role.RoleName)));
                contentBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    private void BuildClearCacheDialog(RenderTreeBuilder builder)
    {
        // The primary button's text and disabled state come from the fields that
        // OpenClearCacheConfirmation resets and ClearTenantCacheAsync toggles.
        builder.OpenComponent<ScomsDialog>(301);
        builder.AddComponentParameter(302, "ShowDialog", ShowClearCacheConfirmation);
        builder.AddComponentParameter(303, "PrimaryButtonText", ClearCachePrimaryBtnText);
        builder.AddComponentParameter(304, "DisablePrimaryButton", DisableClearCachePrimaryBtn);
        builder.AddComponentParameter(305, "OnClose", EventCallback.Factory.Create<bool>(this, ClearTenantCacheAsync));
        builder.AddAttribute(306, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(307, "Confirmation")));
        builder.AddAttribute(308, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenElement(309, "p");
            contentBuilder.AddContent(310, "Are you sure you want to clear the permission cache for user: ");
            contentBuilder.OpenElement(311, "strong");
            // Shows the name of the row chosen in OpenClearCacheConfirmation, which sets User
            // before the dialog is opened.
            contentBuilder.AddContent(312, User!.UserFullName);
            contentBuilder.CloseElement();
            contentBuilder.AddContent(313, "?");
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    #endregion
}
