/*
 * Acts as the mobile app's main Blazor layout: on first render it loads the signed-in organisation
 * from local storage, works out the user type from role claims, and in parallel refreshes the
 * tenant profile, the menu permissions and, for staff, the year, office and fiscal year choices.
 * It then copies those values into the static ScomsConfig and ScomsMobileConfig settings that
 * other screens read. Local storage is the shared state: the parallel loaders write "orgnInfo",
 * "userYear", "officeId" and "fiscalYearId", and the startup code reads them back only after every
 * loader has finished. Notification, PDF preview, password change, account deletion, parent
 * profile and version update dialogs are driven by boolean flags that BuildRenderTree turns into
 * markup. A connectivity handler switches the page between the offline screen and the full layout.
 */
using Blazored.LocalStorage;
using Blazored.SessionStorage;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Networking;
using NepDate;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Client.Interface.Search;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Components.Alert;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Home;
using Allevik.Scoms.Shared.Components.Layouts;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.SourcePreviewer;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.ParentProfile;
using Allevik.Scoms.Utilities.Components.Notices;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Button = Allevik.Scoms.Shared.Components.Button.ScomsButton;
using MobileUserType = Allevik.Scoms.Mobile.Enum.MobileUserType;
using DtoForNotifications = CYRODEX.Shared.Scoms.DtoForNotifications;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Mobile.Components.Layout;

/// <summary>
/// Layout component written directly as a render tree. Every field marked [Inject] is filled by
/// dependency injection before OnInitializedAsync runs, and the rest of the state is public
/// properties that BuildRenderTree reads on each render.
/// </summary>
public class MainLayout : LayoutComponentBase
{
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public ILocationSyncService LocationSyncService { get; set; }
    [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] public IJSRuntime JSRuntime { get; set; }
    [Inject] public IClientService ClientService { get; set; }
    [Inject] public IProductClient ProductClient { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    [Inject] public StateContainerService ContainerService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public IAuthService AuthService { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ISearchClient SearchClient { get; set; }
    [Inject] public INotificationsClient NotificationsClient { get; set; }
    [Inject] public IPermissionClient PermissionClient { get; set; }
    [Inject] public MenuLoadingState MenuLoadingState { get; set; }
    [Inject] public IUserOfficeClient UserOfficeClient { get; set; }
    [Inject] public Mobile.State.SetTitleState TitleState { get; set; }
    [Inject] public ISessionStorageService SessionStorageService { get; set; }
    [Inject] public IFiscalYearClient FiscalYearClient { get; set; }
    [Inject] public IYearClient YearClient { get; set; }
    [Inject] public IOfficeClient OfficeClient { get; set; }
    [Inject] public RefreshMasterData RefreshMasterData { get; set; }
    [Inject] public IParentClient ParentClient { get; set; }
    
    /// <summary>
    /// Full notification list for the bell panel. It starts empty and is filled only when the bell
    /// button is clicked, in OnNotificationButtonClickedAsync. The panel splits it into read and
    /// unread items by IsViewd.
    /// </summary>
    public List<DtoForNotifications> Notifications { get; set; } = [];

    /// <summary>
    /// Set through the component reference capture in BuildRenderTree. It stays null until the
    /// connected layout branch has rendered at least once.
    /// </summary>
    public TopHeader? TopHeader { get; set; }
    /// <summary>
    /// Captured when the notification section renders. NotificationDetailsAsync calls
    /// CollapseNotificationPanel on it, so opening a notification assumes the connected layout has
    /// already rendered.
    /// </summary>
    public NotificationComponent<DtoForNotifications>? NotificationComponent { get; set; }

    /// <summary>
    /// Organisation login data read from the "orgnInfo" local storage key. It is read once before
    /// the parallel loaders run and again after them, so the copy held here has any profile or
    /// office details those loaders saved.
    /// </summary>
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    /// <summary>
    /// Badge count shown on the notification bell. RefreshUnreadNotificationCountAsync sets it at
    /// startup and again after each notification is opened and marked read.
    /// </summary>
    public int UnreadNotificationCount { get; set; } = 0;
    public bool ShowNoticeDetails { get; set; } = false;
    /// <summary>
    /// Holds the opened notification's RefId, which is passed to the notice details component as
    /// NoticeId. It stays 0 when the notification has no reference.
    /// </summary>
    public int NoticeIdForDetails { get; set; } = 0;
    public bool ShowSpinner { get; set; } = false;
    public DtoForNotifications NotificationDetailsForDialog { get; set; } = null;
    /// <summary>
    /// True only when MAUI reports NetworkAccess.Internet. It is set by CheckConnectivity during
    /// startup and later by OnConnectivityChanged, and it decides between the offline screen and
    /// the full layout.
    /// </summary>
    private bool IsConnected { get; set; }

    public bool ShowPdfPreviewerDialog { get; set; }
    public string? PdfUrl { get; set; }
    public bool ShowDeletionRequestDialog { get; set; }
    public bool IsNotice { get; set; }

    public bool ShowParentForm { get; set; }
    public DtoForParent ParentDetails { get; set; }
    /// <summary>
    /// Role names read from the authentication state's claims. They set the mobile user type and
    /// decide whether menus come from the full product tree ("Orgn Admin") or from per-user
    /// permissions.
    /// </summary>
    public List<string?>? Roles { get; set; }
    public bool ShowPasswordResetDialog { get; set; }
    public bool DisablePasswordResetDialogPrimaryBtn { get; set; }
    public string PasswordResetDialogPrimaryBtnText { get; set; }
    public DtoForChangePassword ChangePassword { get; set; } = new();
    /// <summary>
    /// Relative URL of the staff GPS tracker submenu page. The render tree keeps that page on
    /// screen while offline instead of replacing it with the no-internet screen.
    /// </summary>
    public string? BusTrackerUrl { get; set; }
    /// <summary>
    /// Set only after startup has fully configured the app. OnConnectivityChanged uses it to decide
    /// whether a regained connection needs a full page reload.
    /// </summary>
    public bool MainPageInitialized { get; set; }
    public bool NotificationSpinner { get; set; }
    public bool ShowVersionUpdateNotice { get; set; } = false;
    /// <summary>
    /// Notifications that qualify for the startup popup: pop-up allowed, not yet viewed and not yet
    /// expired. They are filled only when unread notifications exist at startup.
    /// </summary>
    public List<DtoForNotifications>? PopupNotifications { get; set; }
    public bool ShowNotificationsPopup { get; set; }

    public DtoForScomsClientRegister? ClientInfo { get; set; }
    public bool ShowClientSpinner { get; set; } = false;
    /// <summary>
    /// Academic years loaded by the staff startup loader. The navbar uses them to show the name of
    /// the selected year next to the page title.
    /// </summary>
    public List<DtoForYear> Years { get; set; }
    /// <summary>
    /// Startup pipeline: it routes public pages, validates the stored login, classifies the user,
    /// runs the loaders in parallel and then applies their results to static config. The do/while
    /// gives one extra full pass after the first HttpRequestException of any status. A second one
    /// is handed to HandleException, after a logout if the status is 401, and the loop ends. Other
    /// exceptions only raise a toast and are not retried.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            // The main spinner replaces the whole layout body while this pass runs. The finally
            // block clears it on every exit path, including the early returns.
            ShowSpinner = true;
            try
            {
                // When there is no internet the whole setup is skipped. The render tree then shows
                // the offline screen, and OnConnectivityChanged reloads the page once the
                // connection comes back.
                CheckConnectivity();

                if (IsConnected)
                {
                    // Contact and privacy pages can be opened without a stored login, so they are
                    // matched in the URI and routed before any login check.
                    if (NavigationManager.Uri.Contains("org-contact"))
                    {
                        NavigationManager.NavigateTo("/org-contact");
                        return;
                    }

                    if (NavigationManager.Uri.Contains("contact-us"))
                    {
                        NavigationManager.NavigateTo("/contact-us");
                        return;
                    }

                    if (NavigationManager.Uri.Contains("privacy-policy"))
                    {
                        NavigationManager.NavigateTo("/privacy-policy");
                        return;
                    }
                    
                    // Without stored organisation data or its tenant office profile nothing below
                    // can be configured, so the user is logged out instead.
                    AuthResponse =
                        await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                    if (AuthResponse is null)
                    {
                        await AuthService.LogoutAsync();
                        return;
                    }

                    if (AuthResponse?.TenantOfficesProfile is null)
                    {
                        await AuthService.LogoutAsync();
                        return;
                    }

                    // Sets the flag that RefreshTenantProfileAsync checks, so the parallel refresh
                    // below fetches a fresh tenant office profile on this startup.
                    await LocalStorageService.SetItemAsync("RefreshTenantProfile", true);

                    Roles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);

                    // An empty role list means the user may not use the app, so the user is sent
                    // to the 403 page and setup stops.
                    if (Roles?.Any() == false)
                    {
                        NavigationManager.NavigateTo("/403");
                        return;
                    }

                    // Role rules, traced case by case: {"Parent","Parents"} gives Parent.
                    // {"Parent","Teacher"} or {"Parents","Parent","Teacher"} gives StaffAndParent,
                    // because it holds a parent role plus at least one other. A lone {"Parents"}
                    // gives Parent. Any set without either parent role, such as {"Teacher"}, gives
                    // Staff.
                    if (Roles.Contains("Parent") && Roles.Contains("Parents") && Roles.Count == 2)
                    {
                        ScomsMobileConfig.MobileUserType = MobileUserType.Parent;
                    }
                    else if ((Roles.Contains("Parent") || Roles.Contains("Parents")) && Roles.Count >= 2)
                        ScomsMobileConfig.MobileUserType = MobileUserType.StaffAndParent;
                    else if (Roles.Contains("Parent") || Roles.Contains("Parents"))
                        ScomsMobileConfig.MobileUserType = MobileUserType.Parent;
                    else ScomsMobileConfig.MobileUserType = MobileUserType.Staff;

                    // The tenant profile refresh and the menu load run for every user type. Only
                    // staff, including staff who are also parents, need the year, office and
                    // fiscal year setup, so that task is added only for them.
                    var tasks = new List<Task>
                    {
                        RefreshTenantProfileAsync(),
                        LoadDynamicMenusAsync(),
                    };

                    if (ScomsMobileConfig.MobileUserType is MobileUserType.Staff
                        or MobileUserType.StaffAndParent)
                        tasks.Add(LoadUserYearOfficeFiscalYearAsync());
                    
                    // Every loader must finish before the next steps, because they read local
                    // storage keys that the loaders write, such as "orgnInfo" and "userYear".
                    await Task.WhenAll(tasks).ConfigureAwait(false);

                    // Read again because RefreshTenantProfileAsync and
                    // LoadUserYearOfficeFiscalYearAsync may have saved an updated "orgnInfo" with
                    // a new tenant profile or office list.
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                    
                    if (AuthResponse is not null)
                    {
                        if (ScomsMobileConfig.MobileUserType is MobileUserType.Staff or MobileUserType.StaffAndParent)
                        {
                            // These keys were written by LoadUserYearOfficeFiscalYearAsync. The
                            // office id then picks the matching entry in UserOfficeDetails, whose
                            // vOfficeID and IOfficeID are cast to short. When no office matches,
                            // both become 0.
                            ScomsConfig.UserYear = await LocalStorageService.GetItemAsync<short>("userYear");
                            ScomsConfig.OfficeId = await LocalStorageService.GetItemAsync<short>("officeId");
                            ScomsConfig.FiscalYearId =
                                await LocalStorageService.GetItemAsync<short>("fiscalYearId");
                            ScomsConfig.VOfficeId = (short)(AuthResponse?.TenantOfficesProfile?.UserOfficeDetails
                                .FirstOrDefault(x => x.OfficeId == ScomsConfig.OfficeId)?.vOfficeID ?? 0);
                            ScomsConfig.IOfficeId = (short)(AuthResponse?.TenantOfficesProfile?.UserOfficeDetails
                                .FirstOrDefault(x => x.OfficeId == ScomsConfig.OfficeId)?.IOfficeID ?? 0);
                        }

                        // Both picture bases are the tenant's ProfilePictureBaseUrl with a fixed
                        // folder appended, for example base "B" gives "BStudent/Images/". Picture
                        // file names are later added to these bases.
                        ScomsConfig.StudentProfilePictureBaseUrl =
                            $"{AuthResponse?.TenantOfficesProfile?.ProfilePictureBaseUrl}Student/Images/";
                        ScomsConfig.EmployeeProfilePictureBaseUrl =
                            $"{AuthResponse?.TenantOfficesProfile?.ProfilePictureBaseUrl}Staff/Images/";
                        // Dialog headers fall back to the product icon when the tenant has no logo
                        // URL.
                        ScomsConfig.ClientLogoUrlForDialog =
                            string.IsNullOrWhiteSpace(AuthResponse?.TenantOfficesProfile?.LogoUrl)
                                ? ScomsConfig.ProductIcon
                                : AuthResponse?.TenantOfficesProfile?.LogoUrl;
                        // Calls a JavaScript function named "isMobileDevice" that the host page
                        // must define. A missing function throws here and ends up in the general
                        // catch as a toast.
                        ScomsConfig.IsMobileDevice = await JSRuntime.InvokeAsync<bool>("isMobileDevice");

                        // ColorConfigs holds tenant colours as JSON. Its Primary value is used for
                        // both the app bar and the primary colour. Tenants without it get the
                        // default palette, which the style block at the end of the render tree
                        // then injects.
                        if (!string.IsNullOrWhiteSpace(AuthResponse?.TenantOfficesProfile.ColorConfigs))
                        {
                            var colorConfig =
                                JsonSerializer.Deserialize<ColorConfigDto>(AuthResponse.TenantOfficesProfile
                                    .ColorConfigs);

                            ScomsConfig.ColorPalette = new ColorPalette
                            {
                                AppBarColor = colorConfig?.Primary,
                                Primary = colorConfig?.Primary,
                                Secondary = colorConfig?.Secondary
                            };
                        }
                        else
                        {
                            ScomsConfig.ColorPalette = ScomsConfig.DefaultColorPalette;
                        }

                        // The unread count is fetched in the background with showPopup set, so
                        // startup does not wait on the notification service. Unread pop-up
                        // notifications then open the popup dialog.
                        _ = Task.Run(async () => { await RefreshUnreadNotificationCountAsync(true); });
                        UpdateDeviceType();
                        _ = Task.Run(async () => { await LocationSyncService.SyncStoredLocationsAsync(); });

                        // version checking
                        var versionCheck =
                            string.Compare(ScomsConfig.ClientInfo?.AppVersion, ScomsConfig.AppVersion,
                                StringComparison.Ordinal);
                        // Ordinal string comparison: a positive result means the client info
                        // version sorts after the running app version, for example "2.0.1" against
                        // "2.0.0", and the update dialog is then shown.
                        if (versionCheck > 0)
                        {
                            ShowVersionUpdateNotice = true;
                        }

                        // Looks up the GPS tracker submenu by its application, menu and submenu
                        // keys to build the tracker page URL that the offline check in
                        // BuildRenderTree compares against.
                        var gpsTrackerSubmenuId = MenuService.GetSubMenuIdFromKey("hr", "staffProfile", "gpsTracker");
                        BusTrackerUrl = $"/submenudetailsstaff/{gpsTrackerSubmenuId}";
                        // Marks startup as complete so later connectivity changes only resync
                        // locations and redraw, without reloading the page.
                        MainPageInitialized = true;

                        // ParentModifyDate works as a deadline here. The parent profile form opens
                        // only while that date is still in the future, the login is a parent with
                        // a positive id, and the stored parent has not yet updated the profile.
                        var lastModifiedDate = AuthResponse?.TenantOfficesProfile?.ParentModifyDate;
                        var now = DateTime.Now;

                        if (lastModifiedDate > now
                            && AuthResponse?.Parent?.ParentId > 0
                            && !(AuthResponse?.Parent?.ProfileUpdated ?? false)
                           )
                        {
                            ShowParentForm = true;
                        }
                    }
                }
            }
            catch (HttpRequestException e)
            {
                // The flag is set by the first failure, so only the second HttpRequestException in
                // this method reaches the handler.
                if (hasUnauthorizedRetry)
                {
                    if (e.StatusCode is HttpStatusCode.Unauthorized)
                        await AuthService.LogoutAsync();

                    HandleException.HttpRequestException(e, ToastService, AuthService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception exception)
            {
                ToastService.ShowError(exception.Message);
            }
            finally
            {
                ShowSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Fills ScomsConfig.OfficeApplicationsPermissions, which the menus and screens use. For org
    /// admins it maps the whole product tree and grants every operation on each submenu. Other
    /// users get the permission tree returned for their last login office. Any exception leaves an
    /// empty permission list, so no menus are shown.
    /// </summary>
    private async Task LoadDynamicMenusAsync()
    {
        try
        {
            // Org admins are not limited by per-user permissions. Every submenu gets each operation
            // that the screens check.
            if (Roles?.Contains("Orgn Admin") ?? false)
            {
                // Loads the full application, menu, submenu and action tree of the current product
                // for this organisation. CurrentProductId must be a valid GUID string, or
                // Guid.Parse throws and the catch empties the permissions.
                var product = await ProductClient
                    .TenantProductTreeViewAsync(AuthResponse.OrgnId.Value,
                        Guid.Parse(ScomsConfig.CurrentProductId)).ConfigureAwait(false);

                if (product is null)
                {
                    NavigationManager.NavigateTo("/403");
                }

                // Each level of the product tree is copied into the permission DTOs field by
                // field. Missing ids become Guid.Empty, missing flags become false and a missing
                // publish mode becomes Published.
                ScomsConfig.OfficeApplicationsPermissions = product.Applications.Select(app =>
                    new OfficeApplicationsPermission
                    {
                        Application = new ApplicationDto
                        {
                            ApplicationId = app?.ApplicationId ?? Guid.Empty,
                            ApplicationName = app?.ApplicationName,
                            Url = app?.Url,
                            Icon = app?.Icon,
                            Key = app?.Key,
                            Colors = app?.Colors,
                            OrderNo = app?.OrderNo ?? 0,
                            PublishMode = app?.PublishMode ?? PublishMode.Published,
                            DisplayName = app?.DisplayName
                        },
                        ApplicationMenus = app.MainMenus.Select(menu => new DtoForMainMenus
                        {
                            MainMenuId = menu?.MainMenuId ?? Guid.Empty,
                            Title = menu?.Title,
                            Url = menu?.Url,
                            Icon = menu?.Icon,
                            Key = menu.Key,
                            Colors = menu?.Colors,
                            Components = menu?.Components,
                            IsActive = menu?.IsActive ?? false,
                            HasChild = menu?.HasChild ?? false,
                            ShowInNavMenu = menu?.ShowInNavMenu ?? false,
                            PublishMode = menu?.PublishMode ?? PublishMode.Published,
                            DisplayName = menu?.DisplayName,
                            ApplicationSubMenus = menu.ApplicationSubMenus.Select(subMenu => new DtoForSubMenus
                            {
                                SubMenuId = subMenu?.SubMenuId ?? Guid.Empty,
                                Title = subMenu?.Title,
                                Url = subMenu?.Url,
                                Key = subMenu?.Key,
                                Colors = subMenu?.Colors,
                                Icon = subMenu?.Icon,
                                Components = subMenu?.Components,
                                IsActive = subMenu?.IsActive ?? false,
                                ShowInNavMenu = subMenu?.ShowInNavMenu ?? false,
                                PublishMode = subMenu?.PublishMode ?? PublishMode.Published,
                                DisplayName = subMenu?.DisplayName,
                                OperationPermissions =
                                [
                                    PermissionType.Create,
                                    PermissionType.Edit,
                                    PermissionType.Delete,
                                    PermissionType.View,
                                    PermissionType.Read,
                                    PermissionType.Update,
                                    PermissionType.AddUpdate,
                                    PermissionType.Print,
                                    PermissionType.Upload,
                                    PermissionType.Write,
                                    PermissionType.MakePayment
                                ],
                                Actions = subMenu.Actions.Select(action => new DtoForActions
                                {
                                    ActionId = action?.ActionId ?? Guid.Empty,
                                    Title = action?.Title,
                                    Url = action?.Url,
                                    Icon = action?.Icon,
                                    Key = action?.Key,
                                    Colors = action?.Colors,
                                    Components = action?.Components,
                                    IsActive = action?.IsActive ?? false,
                                    ShowInNavMenu = action?.ShowInNavMenu ?? false,
                                    PublishMode = action?.PublishMode ?? PublishMode.Published,
                                    DisplayName = action?.DisplayName,
                                    Function = action?.Function,
                                    Method = action?.Method,
                                    ButtonClass = action?.ButtonClass
                                }).ToList()
                            }).ToList()
                        }).ToList()
                    }).ToList();
                return;
            }

            // Non-admin permissions are scoped by user, organisation, product and the office id
            // from the employee's last login. When there is no login office, 0 is passed.
            var orgnData = await PermissionClient.GetUserPermissionsAsync(AuthResponse?.UserId,
                AuthResponse?.OrgnId.ToString(), Guid.Parse(ScomsConfig.CurrentProductId),
                AuthResponse?.EmployeeInfo?.LastLoginOffice?.SOfficeId ?? 0).ConfigureAwait(false);
            if (orgnData is null)
            {
                NavigationManager.NavigateTo("/403");
            }

            // The service's permission list is stored as returned, with no remapping.
            ScomsConfig.OfficeApplicationsPermissions = orgnData;
        }
        catch (Exception e)
        {
            ScomsConfig.OfficeApplicationsPermissions = [];
        }
    }

    /// <summary>
    /// Runs when the bell button is clicked. It loads the full notification list for the parent id
    /// and staff id, using 0 for whichever is missing, and uses the same retry-once pattern as
    /// startup.
    /// </summary>
    private async Task OnNotificationButtonClickedAsync()
    {
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            try
            {
                Notifications = await NotificationsClient
                    .GetUserNotificationsAsync(AuthResponse?.ParentId ?? 0,
                        AuthResponse?.EmployeeInfo?.StaffId ?? 0).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(e, ToastService, AuthService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
        } while (retry);
    }

    /// <summary>
    /// Loads the unread count. When showPopup is true and the count is positive, it also loads the
    /// full list and keeps only pop-up notifications that are unviewed and unexpired. Expiry
    /// compares Nepali calendar dates: an ExpiredOn equal to today still counts, while any earlier
    /// date drops the item.
    /// </summary>
    private async Task RefreshUnreadNotificationCountAsync(bool showPopup = false)
    {
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            try
            {
                UnreadNotificationCount = await NotificationsClient
                    .UserUnreadNotifcationCountAsync(AuthResponse?.ParentId ?? 0,
                        AuthResponse?.EmployeeInfo?.StaffId ?? 0).ConfigureAwait(false);

                if (showPopup && UnreadNotificationCount > 0)
                {
                    var notifications = await NotificationsClient.GetUserNotificationsAsync(AuthResponse?.Parent?.ParentId ?? 0,
                        AuthResponse?.EmployeeInfo?.StaffId ?? 0).ConfigureAwait(false);

                    PopupNotifications = notifications.Where(x =>
                        x.AllowPopUp && !x.IsViewd &&
                        NepaliDate.Parse(x.ExpiredOn) >= NepaliDate.Now).ToList();
                    // The popup opens only when at least one notification passed the filter, so an
                    // unread count made up of non-popup items shows no dialog.
                    ShowNotificationsPopup = PopupNotifications?.Any() ?? false;
                }
            }
            catch (HttpRequestException e)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(e, ToastService, AuthService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
        } while (retry);
    }

    /// <summary>
    /// Opens one notification: it collapses the bell panel, loads the notification, sets the notice
    /// dialog state and forces a render. Marking it read and refreshing the badge then run in the
    /// background, so the dialog does not wait for them. Non-HTTP exceptions are ignored, and the
    /// finally block always clears the notice spinner.
    /// </summary>
    private async Task NotificationDetailsAsync(int notificationId)
    {
        var hasUnauthorizedRetry = false;
        var retry = false;
        do
        {
            retry = false;
            try
            {
                NotificationSpinner = true;
                NotificationComponent!.CollapseNotificationPanel();
                var notification = await NotificationsClient.NotificationAsync(notificationId)
                    .ConfigureAwait(false);

                NotificationDetailsForDialog = notification;
                // IsNotice tells the details component whether to treat the reference id as a
                // notice. Other notification types still open the same dialog.
                IsNotice = notification.NotificationType == CYRODEX.Shared.Enum.NotificationTypes.Notice;
                NoticeIdForDetails = notification?.RefId ?? 0;

                ShowNoticeDetails = true;
                NotificationSpinner = false;
                // Rendered through InvokeAsync because, after the ConfigureAwait(false) awaits
                // above, this code may not be on the renderer's synchronization context.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                _ = Task.Run(async () =>
                {
                    await NotificationsClient.UpdateNotificationAsync(notification?.NotificationID ?? 0)
                        .ConfigureAwait(false);
                    await RefreshUnreadNotificationCountAsync().ConfigureAwait(false);
                });
            }
            catch (HttpRequestException e)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(e, ToastService, AuthService);
                    break;
                }

                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception e)
            {
                // ignored
            }
            finally
            {
                NotificationSpinner = false;
            }
        } while (retry);
    }

    /// <summary>
    /// Staff setup: it loads fiscal years, years, classes and sections in parallel, and loads the
    /// office list when the tenant profile has none. It then picks the year, fiscal year and office
    /// and saves them to local storage for startup to read. A staff member with no assigned office
    /// is shown an error and logged out.
    /// </summary>
    private async Task LoadUserYearOfficeFiscalYearAsync()
    {
        try
        {
            var userOffice = AuthResponse?.EmployeeInfo?.LastLoginOffice ?? new DtoForScomsUserOffice();
            var fiscalYearsTask = Task.Run(async () => await MasterDataService.GetFiscalYearsAsync());
            var yearsTask = Task.Run(async () => await MasterDataService.GetYearsAsync());
            // Class Teacher Setup and the section and result screens read these from local storage.
            var classesTask = Task.Run(async () => await MasterDataService.GetClassFromCacheAsync());
            var sectionsTask = Task.Run(async () => await MasterDataService.StudentSectionsAsync());

            await Task.WhenAll(fiscalYearsTask, yearsTask, classesTask, sectionsTask).ConfigureAwait(false);

            var fiscalYears = fiscalYearsTask.Result;
            Years = yearsTask.Result;

            // When the tenant profile lists no offices, every office is fetched with an empty
            // filter and saved back into "orgnInfo". The assigned office check below then has a
            // list to match against. A null AuthResponse also takes this branch through the ??
            // true.
            if (!AuthResponse?.TenantOfficesProfile?.UserOfficeDetails?.Any() ?? true)
            {
                var tenantProfile = AuthResponse.TenantOfficesProfile;

                var offices = await OfficeClient.GetOfficesAsync(string.Empty).ConfigureAwait(false);

                tenantProfile.UserOfficeDetails = offices;

                await LocalStorageService.SetItemAsync("orgnInfo", AuthResponse)
                    .ConfigureAwait(false);
            }

            // Only offices whose ids appear in the employee's AssignedOffice list count. The first
            // of them becomes the default office when the last login office is not set.
            var scomsOffices = AuthResponse?.TenantOfficesProfile?.UserOfficeDetails
                .Where(x => AuthResponse?.EmployeeInfo?.AssignedOffice.Contains(x.OfficeId) ?? false).ToList();
            if (!scomsOffices?.Any() ?? true)
            {
                ToastService.ShowError("You are not assigned to any office. Please Contact Administration!");
                await LogoutAsync().ConfigureAwait(false);
                return;
            }

            // Unset or non-positive values fall back to the newest entry by id. For example,
            // fiscal years with ids 3, 5 and 4 give 5, and an empty list gives 0.
            if (userOffice.FAyearId <= 0)
                userOffice.FAyearId =
                    fiscalYears.OrderByDescending(y => y.FYearId).FirstOrDefault()?.FYearId ?? 0;

            await LocalStorageService.SetItemAsync("fiscalYearId", userOffice.FAyearId)
                .ConfigureAwait(false);
            if (userOffice.AyearId <= 0)
                userOffice.AyearId =
                    Years.OrderByDescending(y => y.AyearId).FirstOrDefault()?.AyearId ?? 0;

            await LocalStorageService.SetItemAsync("userYear", userOffice.AyearId).ConfigureAwait(false);
            if (userOffice.SOfficeId <= 0)
                userOffice.SOfficeId = scomsOffices?.FirstOrDefault()?.OfficeId ?? 0;

            await LocalStorageService.SetItemAsync("officeId", userOffice.SOfficeId).ConfigureAwait(false);

            // Stores the full details of the chosen office under "officeDetails". When the id is
            // not in the list, the stored value is null.
            var office = AuthResponse?.TenantOfficesProfile?.UserOfficeDetails.FirstOrDefault(x =>
                x.OfficeId == userOffice.SOfficeId);
            await LocalStorageService.SetItemAsync("officeDetails", office).ConfigureAwait(false);
        }
        catch (HttpRequestException e)
        {
            // A 401 logs the user out before the shared handler shows the error. This method has
            // no retry loop.
            if (e.StatusCode is HttpStatusCode.Unauthorized)
                await AuthService.LogoutAsync().ConfigureAwait(false);

            HandleException.HttpRequestException(e, ToastService, AuthService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Logs out and then navigates to the app root. It is used for the profile blade's logout
    /// button and for staff with no assigned office.
    /// </summary>
    private async Task LogoutAsync()
    {
        try
        {
            await AuthService.LogoutAsync().ConfigureAwait(false);
            NavigationManager.NavigateTo("/");
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService, AuthService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// True on any page other than the base root. For example, the base URI itself gives an empty
    /// relative path and therefore false. The header shows the back button off the root and the
    /// brand only at the root.
    /// </summary>
    private bool ShowRequiredItemsInNavBar()
    {
        var relativePath = NavigationManager.ToBaseRelativePath(NavigationManager.Uri);
        return !string.IsNullOrWhiteSpace(relativePath);
    }

    /// <summary>
    /// Reads the current network state and subscribes the change handler to the MAUI static
    /// Connectivity event.
    /// </summary>
    private void CheckConnectivity()
    {
        IsConnected = Connectivity.NetworkAccess is NetworkAccess.Internet;
        Connectivity.ConnectivityChanged += OnConnectivityChanged;
    }

    /// <summary>
    /// MAUI may raise this event off the UI thread, so the redraw goes through InvokeAsync. A
    /// connection that returns before startup completed forces a full reload, which runs
    /// OnInitializedAsync again. Stored locations are synced in the background on every reconnect.
    /// </summary>
    private void OnConnectivityChanged(object? sender, ConnectivityChangedEventArgs e)
    {
        IsConnected = e.NetworkAccess is NetworkAccess.Internet;
        if (IsConnected)
        {
            if (!MainPageInitialized)
            {
                ReloadPage();
            }

            LocationSyncService.SyncStoredLocationsAsync().ConfigureAwait(false);
        }

        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Callback for the notice details component: it stores the PDF URL and opens the previewer
    /// dialog, whose Download button leads to OnPdfExportSubmitAsync.
    /// </summary>
    private async Task PdfExportAsync(string pdfUrl)
    {
        try
        {
            PdfUrl = pdfUrl;
            ShowPdfPreviewerDialog = true;
            await InvokeAsync(StateHasChanged);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// A false status means the dialog was dismissed, so it only closes. True downloads the PDF
    /// bytes and hands them to the CommunityToolkit file saver as "export.pdf", which lets the user
    /// pick where to save. A non-success HTTP status shows no toast, and the finally block closes
    /// the dialog on every path.
    /// </summary>
    private async Task OnPdfExportSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPdfPreviewerDialog = false;
            await InvokeAsync(StateHasChanged);
            return;
        }

        try
        {
            var client = new HttpClient();

            var response = await client.GetAsync(PdfUrl).ConfigureAwait(false);

            if (response.IsSuccessStatusCode)
            {
                var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                var stream = new MemoryStream(content);

                var result = await FileSaver.Default.SaveAsync("export.pdf", stream).ConfigureAwait(false);

                if (result.IsSuccessful)
                {
                    ToastService.ShowSuccess("PDF downloaded successfully.");
                    return;
                }

                ToastService.ShowError("Failed to download.");
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowPdfPreviewerDialog = false;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Resets the dialog's button state and starts a new change request holding only the username,
    /// so fields from an earlier attempt are cleared.
    /// </summary>
    private void OpenPasswordResetDialog()
    {
        ShowPasswordResetDialog = true;
        DisablePasswordResetDialogPrimaryBtn = false;
        PasswordResetDialogPrimaryBtnText = "Save";
        ChangePassword = new DtoForChangePassword { UserName = AuthResponse?.UserName };
    }

    /// <summary>
    /// A false status closes the dialog. Otherwise it checks password strength and then that both
    /// entries match, each failure showing a toast and leaving the dialog open. On success the user
    /// is logged out so they must sign in with the new password. A failed response's body is read
    /// as a Response and its Message is shown.
    /// </summary>
    private async Task SubmitChangePasswordDialogAsync(bool status)
    {
        if (!status)
        {
            ShowPasswordResetDialog = false;
            return;
        }

        try
        {
            DisablePasswordResetDialogPrimaryBtn = true;
            PasswordResetDialogPrimaryBtnText = "Processing...";
            if (!StringHelper.ValidatePassword(ChangePassword.NewPassword!))
            {
                ToastService.ShowError(
                    "Password must contain at least 8 characters, one uppercase letter, one lowercase letter, one digit and one special character");
                return;
            }

            if (ChangePassword.NewPassword != ChangePassword.ConfirmPassword)
            {
                ToastService.ShowError("New Password and Confirm Password does not match!");
                return;
            }

            var response = await AuthService.ChangePasswordAsync(ChangePassword).ConfigureAwait(false);
            if (response.IsSuccessStatusCode)
            {
                ToastService.ShowSuccess("Password Changed Successfully!");
                ShowPasswordResetDialog = false;
                await AuthService.LogoutAsync();
                return;
            }

            var content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            var data = System.Text.Json.JsonSerializer.Deserialize<CYRODEX.Shared.Dtos.Response.Response>(content);
            ToastService.ShowError(data?.Message);
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService, AuthService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisablePasswordResetDialogPrimaryBtn = false;
            PasswordResetDialogPrimaryBtnText = "Save";
        }
    }

    /// <summary>
    /// The second argument forces a full browser reload of the current URI instead of in-app
    /// navigation.
    /// </summary>
    private void ReloadPage()
    {
        NavigationManager.NavigateTo(NavigationManager.Uri, true);
    }

    /// <summary>
    /// Closes the update dialog in any case. When the user confirms, it opens the store link for
    /// the current OS from the client info. Other OS values give an empty string and nothing opens.
    /// </summary>
    private async Task UpdateVersionAsync(bool status)
    {
        ShowVersionUpdateNotice = false;

        if (status)
        {
            var appStoreUrl = Allevik.Scoms.Shared.ScomsConfig.Os switch
            {
                "Android" => ScomsConfig.ClientInfo?.AndroidAppUrl,
                "iOS" => ScomsConfig.ClientInfo?.iOSAppUrl,
                _ => string.Empty
            };

            if (!string.IsNullOrEmpty(appStoreUrl))
            {
                await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri(appStoreUrl))
                    .ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Runs only while the "RefreshTenantProfile" flag is true. Startup sets that flag just before
    /// calling it. The fetched profile replaces TenantOfficesProfile inside a fresh read of
    /// "orgnInfo", and a null result leaves storage unchanged.
    /// </summary>
    private async Task RefreshTenantProfileAsync()
    {
        try
        {
            if (await LocalStorageService.GetItemAsync<bool>("RefreshTenantProfile"))
            {
                var tenantOfficeProfile =
                    await ClientService.GetTenantOfficeProfileAsync(AuthResponse?.OrgnId.Value ?? Guid.Empty)
                        .ConfigureAwait(false);
                if (tenantOfficeProfile is not null)
                {
                    var authResponse =
                        await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>(
                            "orgnInfo");
                    authResponse.TenantOfficesProfile = tenantOfficeProfile;
                    await LocalStorageService.SetItemAsync("orgnInfo", authResponse)
                        .ConfigureAwait(false);
                }
            }
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService, AuthService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Any close hides the form. Only a submit marks the parent profile as updated and saves
    /// "orgnInfo", so the startup check does not open the form again.
    /// </summary>
    private async Task OnParentFormSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowParentForm = false;
            return;
        }

        ShowParentForm = false;
        AuthResponse.Parent.ProfileUpdated = true;
        await LocalStorageService.SetItemAsync("orgnInfo", AuthResponse)
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Marks the item viewed right away so the popup list shows the open-envelope icon, then opens
    /// the same details dialog as the bell panel.
    /// </summary>
    private async Task ClickedPopupNotificationAsync(DtoForNotifications notification)
    {
        notification.IsViewd = true;
        await NotificationDetailsAsync(notification.NotificationID).ConfigureAwait(false);
    }

    /// <summary>
    /// Reports the device type, user and app version to the token update endpoint in the
    /// background, with an empty device token.
    /// </summary>
    private void UpdateDeviceType()
    {
        DtoForUpdateToken tokenInfo = default;
        try
        {
            tokenInfo = new DtoForUpdateToken
            {
                DeviceToken = string.Empty,
                DeviceType = ScomsConfig.DeviceType,
                UserId = AuthResponse?.UserId,
                AppVersion = ScomsConfig.AppVersion
            };

            Task.Run(async () =>
            {
                return await AuthService.UpdateFirebaseTokeAsync(tokenInfo)
                    .ConfigureAwait(false);
            });
        }
        catch (HttpRequestException e)
        {
            HandleException.HttpRequestException(e, ToastService, AuthService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Opens the deletion dialog at once with its spinner and loads client info for the phone
    /// number. The finally block hides the spinner even on failure, and the dialog then shows an
    /// empty phone number.
    /// </summary>
    private async Task OpenDeletionRequestDialogAsync()
    {
        try
        {
            ShowClientSpinner = true;
            ShowDeletionRequestDialog = true;
            ClientInfo = await ClientService.ClientInfoAsync(AuthResponse?.OrgnId ?? Guid.Empty).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            ShowClientSpinner = false;
        }
    }

    /// <summary>
    /// Render order: notification spinner, then either the main spinner or the page and its
    /// page-level dialogs. The password, parent, popup and version dialogs and the palette style
    /// block always render, so they keep working during loading and offline. Sequence numbers must
    /// stay fixed for each source position so the renderer can diff renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (NotificationSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Loading Notice...");
            builder.CloseComponent();
        }

        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.AddComponentParameter(4, "Centered", true);
            builder.AddComponentParameter(5, "Label", "Loading...");
            builder.CloseComponent();
        }
        else
        {
            // The offline screen replaces the whole layout unless the current page is the GPS
            // tracker, which stays usable offline. Its Reload button forces a full page reload.
            if (!IsConnected && (string.IsNullOrWhiteSpace(BusTrackerUrl) || !NavigationManager.Uri.Contains(BusTrackerUrl)))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "style", "height: 100vh");
                builder.AddAttribute(8, "class", "d-flex align-items-center justify-content-center");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex flex-column gap-2 align-items-center");
                builder.AddMarkupContent(11, "<span style=\"font-size: 80px\" class=\"text-danger text-center mx-auto\"><i class=\"fa-solid fa-circle-exclamation\"></i></span>\n                ");
                builder.AddMarkupContent(12, "<h3 class=\"text-danger text-center mt-2\">No Internet Connection!!</h3>\n                ");
                builder.AddMarkupContent(13, "<p class=\"my-2 text-center\">Please try again later.</p>\n                ");
                builder.OpenComponent<Button>(14);
                builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ReloadPage));
                builder.AddAttribute(16, "ChildContent", (RenderFragment)(content => content.AddContent(17, "Reload")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
            }
            else
            {
                // Only staff users get an avatar URL, made from the employee picture base plus the
                // file name. Parents and staff without a picture get an empty string.
                var profileImageUrl = ScomsMobileConfig.MobileUserType is MobileUserType.Staff or MobileUserType.StaffAndParent
                    ? string.IsNullOrWhiteSpace(AuthResponse?.EmployeeInfo?.ProfilePicture)
                        ? string.Empty
                        : ScomsConfig.EmployeeProfilePictureBaseUrl + AuthResponse?.EmployeeInfo?.ProfilePicture
                    : string.Empty;

                builder.OpenElement(18, "div");
                builder.AddAttribute(19, "class", "sticky-nav");
                builder.OpenComponent<TopHeader>(20);
                builder.AddComponentParameter(21, "BackgroundColor", ScomsConfig.ColorPalette?.Primary);
                builder.AddComponentParameter(22, "LogoUrl", AuthResponse?.TenantOfficesProfile?.LogoUrl);
                builder.AddComponentParameter(23, "CompanyName", AuthResponse?.TenantOfficesProfile?.ShortCode);
                // Initials come from the first letter of each name, for example "Ram" and "Sharma"
                // give "RS".
                builder.AddComponentParameter(24, "ProfileShortName",
                    AuthResponse?.FirstName.Substring(0, 1) + AuthResponse?.LastName.Substring(0, 1));
                builder.AddComponentParameter(25, "ProfileFullName", AuthResponse?.FirstName + " " + AuthResponse?.LastName);
                builder.AddComponentParameter(26, "ProfileImageUrl", profileImageUrl);
                builder.AddComponentParameter(27, "ShowBackButton", ShowRequiredItemsInNavBar());
                builder.AddComponentParameter(28, "ShowProfileBlade", true);
                builder.AddComponentParameter(29, "ShowNavbarBrand", !ShowRequiredItemsInNavBar());
                builder.AddComponentParameter(30, "ShowNotification", true);
                builder.AddComponentParameter(31, "ShowNotesBlade", true);
                builder.AddComponentParameter(32, "OnProfileBladePrimaryButtonClicked",
                    EventCallback.Factory.Create(this, () => LogoutAsync()));
                builder.AddAttribute(33, "ProfileBladeContent", (RenderFragment)(blade =>
                {
                    // The home selection list appears in the profile blade only when the employee
                    // has a positive last login office id, which parent-only logins do not.
                    if (AuthResponse?.EmployeeInfo?.LastLoginOffice?.SOfficeId > 0)
                    {
                        blade.OpenElement(34, "div");
                        blade.OpenComponent<HomeSelectionListComponent>(35);
                        blade.AddComponentParameter(36, "FlexColumn", true);
                        blade.CloseComponent();
                        blade.CloseElement();
                    }

                    blade.OpenComponent<Button>(37);
                    blade.AddComponentParameter(38, "ButtonClass", "btn-primary w-100 my-2");
                    blade.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenPasswordResetDialog));
                    blade.AddAttribute(40, "ChildContent", (RenderFragment)(content =>
                        content.AddMarkupContent(41, "<i class=\"fa fa-key\"></i> Change Password\n                    ")));
                    blade.CloseComponent();
                    blade.AddMarkupContent(42, "\n                    ");
                    blade.OpenComponent<Button>(43);
                    blade.AddComponentParameter(44, "ButtonClass", "btn-danger w-100");
                    blade.AddComponentParameter(45, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDeletionRequestDialogAsync));
                    blade.AddAttribute(46, "ChildContent", (RenderFragment)(content =>
                        content.AddMarkupContent(47, "<i class=\"fa fa-trash\"></i> Request Account Deletion\n                    ")));
                    blade.CloseComponent();
                    blade.AddMarkupContent(48, "\n                    ");
                    blade.OpenElement(49, "p");
                    blade.AddAttribute(50, "class", "mt-3 text-center");
                    blade.AddContent(51, "App Version : ");
                    blade.AddContent(52, ScomsConfig.AppVersion);
                    blade.CloseElement();
                }));
                builder.AddAttribute(53, "NotificationSection", (RenderFragment)(section =>
                {
                    section.OpenComponent<NotificationComponent<DtoForNotifications>>(54);
                    section.AddComponentParameter(55, "UnreadNotificationCount", UnreadNotificationCount);
                    // Read and unread lists are filtered from the same Notifications list on each
                    // render, so marking an item viewed moves it to the read list on the next
                    // render.
                    section.AddComponentParameter(56, "DataSourceForRead", Notifications?.Where(x => x.IsViewd));
                    section.AddComponentParameter(57, "DataSourceForUnRead", Notifications?.Where(x => !x.IsViewd));
                    section.AddComponentParameter(58, "OnNoticationButtonClicked",
                        EventCallback.Factory.Create(this, OnNotificationButtonClickedAsync));
                    section.AddComponentParameter(59, "OnListItemClicked",
                        EventCallback.Factory.Create<DtoForNotifications>(this, e => NotificationDetailsAsync(e.NotificationID)));
                    section.AddAttribute(60, "NotificationResultTemplate", (RenderFragment<DtoForNotifications>)(notification => item =>
                    {
                        item.OpenElement(61, "div");
                        item.AddAttribute(62, "class", "d-flex justify-content-between px-1 py-2");
                        item.OpenElement(63, "div");
                        item.OpenElement(64, "h6");
                        item.AddContent(65, notification.NotificationDetail);
                        item.CloseElement();
                        item.AddMarkupContent(66, "\n                                    ");
                        item.OpenElement(67, "p");
                        item.AddContent(68, DateTimeHelper.TimeCalculation(TimeZoneHelper.GetLocalTimeFromUtc(notification.CreatedDateTime)));
                        item.CloseElement();
                        item.CloseElement();
                        item.AddMarkupContent(69, "\n                                ");
                        item.OpenElement(70, "div");
                        item.OpenElement(71, "i");
                        item.AddAttribute(72, "class", "fa " + (notification.IsViewd ? "fa-envelope-open" : "fa-envelope"));
                        item.CloseElement();
                        item.CloseElement();
                        item.CloseElement();
                    }));
                    section.AddComponentReferenceCapture(73, value =>
                        NotificationComponent = (NotificationComponent<DtoForNotifications>)value);
                    section.CloseComponent();
                }));
                builder.AddAttribute(74, "NavbarContent", (RenderFragment)(navbar =>
                {
                    navbar.OpenElement(75, "div");
                    // Parents and the root page see only the page title. Other staff pages add the
                    // name of the selected academic year, found by matching AyearId to
                    // ScomsConfig.UserYear, which is left blank when Years has no match.
                    if (ScomsMobileConfig.MobileUserType == MobileUserType.Parent || NavigationManager.Uri.EndsWith("/"))
                    {
                        navbar.OpenElement(76, "p");
                        navbar.AddAttribute(77, "class", "fs-6");
                        navbar.AddContent(78, TitleState.GetTitle());
                        navbar.CloseElement();
                    }
                    else
                    {
                        navbar.OpenElement(79, "p");
                        navbar.AddAttribute(80, "class", "fs-6");
                        navbar.AddContent(81, TitleState.GetTitle());
                        navbar.AddContent(82, " - ");
                        navbar.AddContent(83, Years?.FirstOrDefault(x => x.AyearId == ScomsConfig.UserYear)?.SYear);
                        navbar.CloseElement();
                    }

                    navbar.CloseElement();
                }));
                builder.AddComponentReferenceCapture(84, value => TopHeader = (TopHeader)value);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(85, "\n        ");
                builder.OpenElement(86, "div");
                builder.AddAttribute(87, "class", "container-fluid py-2");
                builder.AddAttribute(88, "style",
                    "width:100vw; overflow-x: hidden; margin-top: 50px; margin-bottom: 70px; min-height: calc(100vh - 120px); background: "
                    + ScomsConfig.Background + "; background-size: cover");
                // Inside this branch a missing connection means the user is on the GPS tracker
                // page, so a dismissible warning appears instead of the full offline screen.
                if (!IsConnected)
                {
                    builder.AddMarkupContent(89, "<div class=\"alert alert-danger alert-dismissible fade show mb-1\" role=\"alert\"><strong><i class=\"fa fa-bolt\"></i> No Internet Connection!</strong>\n                    <button type=\"button\" class=\"btn-close\" data-bs-dismiss=\"alert\" aria-label=\"Close\"></button></div>");
                }

                builder.OpenComponent<CYRODEXAlertContainer>(90);
                builder.AddComponentParameter(91, "Id", "generalAlertContainer");
                builder.CloseComponent();
                // The alerts of the app's own ToastService (Allevik.Scoms.Shared) are held by its
                // own AlertStateHandler, and shown here beside the CYRODEX ones.
                builder.OpenComponent<Allevik.Scoms.Shared.Components.Alert.AlertContainer>(143);
                builder.CloseComponent();
                builder.AddMarkupContent(92, "\n            ");
                builder.AddContent(93, Body);
                builder.CloseElement();
                builder.AddMarkupContent(94, "\n        ");
                builder.OpenComponent<FooterLayout>(95);
                builder.CloseComponent();
                builder.AddMarkupContent(96, "\n        ");
                builder.OpenComponent<Allevik.Scoms.Shared.Components.SourcePreviewer.SourcePreviewer>(97);
                builder.CloseComponent();
            }

            // Opened by NotificationDetailsAsync. Its PDF export callback opens the previewer
            // dialog below, and its close handler only hides it.
            if (ShowNoticeDetails)
            {
                builder.OpenComponent<NoticeDetailsComponent>(98);
                builder.AddComponentParameter(99, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                builder.AddComponentParameter(100, "IsNotice", IsNotice);
                builder.AddComponentParameter(101, "OnPdfExport", new Func<string, Task>(PdfExportAsync));
                builder.AddComponentParameter(102, "Notification", NotificationDetailsForDialog);
                builder.AddComponentParameter(103, "NoticeId", NoticeIdForDetails);
                builder.AddComponentParameter(104, "OnClose",
                    EventCallback.Factory.Create<bool>(this, () => { ShowNoticeDetails = false; }));
                builder.CloseComponent();
            }

            // PDF previewer dialog: its primary button is labelled Download, and its close result
            // goes to OnPdfExportSubmitAsync, where true means download.
            builder.OpenComponent<ScomsDialog>(105);
            builder.AddComponentParameter(106, "ShowDialog", ShowPdfPreviewerDialog);
            builder.AddComponentParameter(107, "Width", "500px");
            builder.AddComponentParameter(108, "PrimaryButtonText", "Download");
            builder.AddComponentParameter(109, "OnClose", EventCallback.Factory.Create<bool>(this, OnPdfExportSubmitAsync));
            builder.AddAttribute(110, "Title", (RenderFragment)(title => title.AddContent(111, "Pdf Previewer")));
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<ScomsPdfPreviewer>(113);
                content.AddComponentParameter(114, "PdfUrl", PdfUrl);
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<ScomsDialog>(115);
            builder.AddComponentParameter(116, "ShowDialog", ShowDeletionRequestDialog);
            builder.AddComponentParameter(117, "Width", "500px");
            builder.AddComponentParameter(118, "ShowFooter", false);
            builder.AddComponentParameter(119, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
            builder.AddComponentParameter(120, "OnClose",
                EventCallback.Factory.Create<bool>(this, () => { ShowDeletionRequestDialog = false; }));
            builder.AddAttribute(121, "Title", (RenderFragment)(title => title.AddContent(122, "Request Account Deletion")));
            builder.AddAttribute(123, "ChildContent", (RenderFragment)(content =>
            {
                // While client info loads, only a spinner is shown, and the return skips the
                // contact details.
                if (ShowClientSpinner)
                {
                    content.OpenComponent<ScomsSpinner>(124);
                    content.CloseComponent();
                    return;
                }

                content.OpenElement(125, "div");
                content.AddMarkupContent(126, "<p class=\"text-black\">You cannot delete your account directly through the app. Please contact the school/college head office for account deletion.</p>\n                    ");
                content.AddMarkupContent(127, "<p class=\"text-black\">For more information, please contact:</p>\n                    ");
                content.OpenElement(128, "h6");
                content.AddAttribute(129, "class", "mt-2 text-black");
                content.AddContent(130, AuthResponse?.TenantOfficesProfile?.OrgnName);
                content.CloseElement();
                content.AddMarkupContent(131, "\n                    ");
                content.OpenElement(132, "p");
                content.AddAttribute(133, "class", "text-black");
                content.AddContent(134, "Address: ");
                content.OpenElement(135, "b");
                content.AddContent(136, AuthResponse?.TenantOfficesProfile?.Address);
                content.CloseElement();
                content.CloseElement();
                content.AddMarkupContent(137, "\n                    ");
                content.OpenElement(138, "p");
                content.AddAttribute(139, "class", "text-black");
                content.AddContent(140, "Phone No: ");
                content.OpenElement(141, "b");
                content.AddContent(142, ClientInfo?.PhoneNo);
                content.CloseElement();
                content.CloseElement();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        // Password dialog: its primary button stays disabled while a request is in progress and
        // while any of the four fields is blank.
        builder.OpenComponent<ScomsDialog>(143);
        builder.AddComponentParameter(144, "ShowDialog", ShowPasswordResetDialog);
        builder.AddComponentParameter(145, "Width", "500px");
        builder.AddComponentParameter(146, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
        builder.AddComponentParameter(147, "HeaderIconUrl", ScomsConfig.LoginLogoUrl);
        builder.AddComponentParameter(148, "PrimaryButtonText", PasswordResetDialogPrimaryBtnText);
        builder.AddComponentParameter(149, "DisablePrimaryButton",
            DisablePasswordResetDialogPrimaryBtn
            || string.IsNullOrWhiteSpace(ChangePassword.UserName)
            || string.IsNullOrWhiteSpace(ChangePassword.CurrentPassword)
            || string.IsNullOrWhiteSpace(ChangePassword.NewPassword)
            || string.IsNullOrWhiteSpace(ChangePassword.ConfirmPassword));
        builder.AddComponentParameter(150, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitChangePasswordDialogAsync));
        builder.AddAttribute(151, "Title", (RenderFragment)(title => title.AddContent(152, "Change Password")));
        builder.AddAttribute(153, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(154, "div");
            content.OpenComponent<ScomsTextBox>(155);
            content.AddComponentParameter(156, "Label", "Username");
            content.AddComponentParameter(157, "Placeholder", "Username");
            content.AddComponentParameter(158, "ReadOnly", true);
            content.AddComponentParameter(159, "FloatingLabel", true);
            content.AddComponentParameter(160, "Value", ChangePassword.UserName);
            content.AddComponentParameter(161, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ChangePassword.UserName = value));
            content.CloseComponent();
            content.CloseElement();
            content.AddMarkupContent(162, "\n        ");
            content.OpenElement(163, "div");
            content.AddAttribute(164, "class", "my-2");
            content.OpenComponent<ScomsTextBox>(165);
            content.AddComponentParameter(166, "Label", "Current Password");
            content.AddComponentParameter(167, "Placeholder", "Current Password");
            content.AddComponentParameter(168, "EnableRequiredSymbol", true);
            content.AddComponentParameter(169, "FloatingLabel", true);
            content.AddComponentParameter(170, "Value", ChangePassword.CurrentPassword);
            content.AddComponentParameter(171, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ChangePassword.CurrentPassword = value));
            content.CloseComponent();
            content.CloseElement();
            content.AddMarkupContent(172, "\n        ");
            content.OpenElement(173, "div");
            content.AddAttribute(174, "class", "mb-2");
            content.OpenComponent<ScomsTextBox>(175);
            content.AddComponentParameter(176, "Label", "New Password");
            content.AddComponentParameter(177, "Placeholder", "New Password");
            content.AddComponentParameter(178, "EnableRequiredSymbol", true);
            content.AddComponentParameter(179, "FloatingLabel", true);
            content.AddComponentParameter(180, "Value", ChangePassword.NewPassword);
            content.AddComponentParameter(181, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ChangePassword.NewPassword = value));
            content.CloseComponent();
            content.CloseElement();
            content.AddMarkupContent(182, "\n        ");
            content.OpenElement(183, "div");
            content.OpenComponent<ScomsTextBox>(184);
            content.AddComponentParameter(185, "Label", "Confirm Password");
            content.AddComponentParameter(186, "Placeholder", "Confirm Password");
            content.AddComponentParameter(187, "EnableRequiredSymbol", true);
            content.AddComponentParameter(188, "FloatingLabel", true);
            content.AddComponentParameter(189, "Value", ChangePassword.ConfirmPassword);
            content.AddComponentParameter(190, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => ChangePassword.ConfirmPassword = value));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();

        // Shown when the startup parent profile check passes. Its close result goes to
        // OnParentFormSubmitAsync.
        if (ShowParentForm)
        {
            builder.OpenComponent<ParentFormComponent>(191);
            builder.AddComponentParameter(192, "EditParentFromMobile", true);
            builder.AddComponentParameter(193, "ParentId", AuthResponse?.Parent?.ParentId ?? 0);
            builder.AddComponentParameter(194, "DialogClose", EventCallback.Factory.Create<bool>(this, OnParentFormSubmitAsync));
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(195);
        builder.AddComponentParameter(196, "Width", "800px");
        builder.AddComponentParameter(197, "ShowFooter", false);
        builder.AddComponentParameter(198, "ShowHeaderIcon", false);
        builder.AddComponentParameter(199, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
        builder.AddComponentParameter(200, "OnClose",
            EventCallback.Factory.Create<bool>(this, () => { ShowNotificationsPopup = false; }));
        // The z-index is raised so the popup sits above the page content.
        builder.AddComponentParameter(201, "Zindex", "1999");
        builder.AddComponentParameter(202, "ShowDialog", ShowNotificationsPopup);
        builder.AddAttribute(203, "Title", (RenderFragment)(title => title.AddContent(204, "Notifications")));
        builder.AddAttribute(205, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(206, "div");
            content.AddAttribute(207, "style", "max-height: 60vh; overflow-y: auto;");
            content.OpenComponent<ScomsListViewComponent<DtoForNotifications>>(208);
            content.AddComponentParameter(209, "EmptyMessage", "No notification found!");
            content.AddComponentParameter(210, "OnListItemClick",
                EventCallback.Factory.Create<DtoForNotifications>(this, ClickedPopupNotificationAsync));
            // Clicking an item marks it viewed and opens the same notice details dialog that the
            // bell panel uses.
            content.AddComponentParameter(211, "DataSource", (IEnumerable<DtoForNotifications>)PopupNotifications);
            content.AddAttribute(212, "Template", (RenderFragment<DtoForNotifications>)(context => item =>
            {
                item.OpenElement(213, "div");
                item.AddAttribute(214, "class", "d-flex justify-content-between px-1 py-2");
                item.OpenElement(215, "div");
                item.OpenElement(216, "h6");
                item.AddContent(217, context.NotificationDetail);
                item.CloseElement();
                item.AddMarkupContent(218, "\n                            ");
                item.OpenElement(219, "p");
                item.AddContent(220, DateTimeHelper.TimeCalculation(TimeZoneHelper.GetLocalTimeFromUtc(context.CreatedDateTime)));
                item.CloseElement();
                item.CloseElement();
                item.AddMarkupContent(221, "\n                        ");
                item.OpenElement(222, "div");
                item.OpenElement(223, "i");
                item.AddAttribute(224, "class", "fa " + (context.IsViewd ? "fa-envelope-open" : "fa-envelope"));
                item.CloseElement();
                item.CloseElement();
                item.CloseElement();
            }));
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(225, "\n\n");
        // Injects the tenant palette into the shared Bootstrap and brand CSS classes with
        // !important so it wins over stylesheet defaults. It is rebuilt on each render, so a
        // palette set at startup takes effect on the next render.
        builder.OpenElement(226, "style");
        builder.AddMarkupContent(227, "\n    .btn-primary{\n        background-color: ");
        builder.AddContent(228, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(229, " !important;\n        border-color: ");
        builder.AddContent(230, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(231, " !important;\n    }\n    .bg-primary{\n        background-color: ");
        builder.AddContent(232, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(233, " !important;\n    }\n    .text-primary{\n        color: ");
        builder.AddContent(234, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(235, " !important;\n    }\n    .brand-color{\n        color: ");
        builder.AddContent(236, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(237, " !important;\n    }\n    .brand-background-color{\n        background-color: ");
        builder.AddContent(238, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(239, " !important;\n    }\n    .brand-background-color-light{\n        background-color: ");
        builder.AddContent(240, ScomsConfig.ColorPalette?.Secondary);
        builder.AddMarkupContent(241, " !important;\n    }\n    .date-filter-btn, .date-filter-btn:hover {\n        color: ");
        builder.AddContent(242, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(243, ";\n        border: 2px solid ");
        builder.AddContent(244, ScomsConfig.ColorPalette?.Primary);
        builder.AddMarkupContent(245, ";\n    }\n    .sticky-nav {\n        position: fixed;\n        top: 0;\n        left: 0;\n        width: 100%;\n        z-index: 2000;\n        background-color: #fff;\n    }\n    .page-content {\n        min-height: calc(100vh - 120px);\n        background: #f8f9fa; /* Adjust as needed */\n        padding: 5px;\n    }\n\n    .no-connection {\n        position: fixed;\n        height: 100vh;\n        z-index: 1000;\n    }\n\n    .no-connection .overlay {\n        position: fixed;\n        z-index: 1001;\n        top: 0;\n        left: 0;\n        width: 100%;\n        height: 100%;\n        background: white;\n        display: flex;\n        flex-direction: column;\n        justify-content: center;\n        align-items: center;\n        color: #333;\n        text-align: center;\n    }\n\n    .overlay p {\n        font-size: 2rem;\n    }\n\n    .overlay h2 {\n        margin-top: 0.5rem;\n    }\n\n    .overlay button {\n        margin-top: 1rem;\n    }\n    ul{\n        background-color: white!important;\n    }\n");
        builder.CloseElement();
        builder.AddMarkupContent(246, "\n\n");

        // Update dialog opened by the startup version check. Its close result goes to
        // UpdateVersionAsync, and its body text depends on the OS value in ScomsConfig.
        builder.OpenComponent<ScomsDialog>(247);
        builder.AddComponentParameter(248, "ShowDialog", ShowVersionUpdateNotice);
        builder.AddComponentParameter(249, "PrimaryButtonText", "Update");
        builder.AddComponentParameter(250, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
        builder.AddComponentParameter(251, "ShowHeaderIcon", false);
        builder.AddComponentParameter(252, "Width", "5000px");
        builder.AddComponentParameter(253, "OnClose", EventCallback.Factory.Create<bool>(this, UpdateVersionAsync));
        builder.AddAttribute(254, "Title", (RenderFragment)(title => title.AddContent(255, "Update Available")));
        builder.AddAttribute(256, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(257, "div");
            content.AddAttribute(258, "class", "p-2");
            // Only "Android" and "iOS" get a store message. Any other OS value leaves the dialog
            // body empty.
            switch (ScomsConfig.Os)
            {
                case "Android":
                    content.AddMarkupContent(259, "<div><p class=\"mb-3 text-center\"><i class=\"fa-brands fa-google-play\" style=\"font-size: 4rem\"></i></p>\n                        <h6 class=\"text-center\">A new version is available on the Play Store! Please update to access the latest updates and features.</h6></div>");
                    break;
                case "iOS":
                    content.AddMarkupContent(260, "<div><p class=\"mb-3 text-center\"><i class=\"fa-brands fa-app-store\" style=\"font-size: 4rem\"></i></p>\n                        <h6 class=\"text-center\">A new version is available on the App Store! Please update to access the latest updates and features.</h6></div>");
                    break;
            }

            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
