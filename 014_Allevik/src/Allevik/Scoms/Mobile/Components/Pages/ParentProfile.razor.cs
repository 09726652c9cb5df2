/*
 * Renders the mobile profile page for a signed-in user who is a parent, a staff member or both. On
 * initialization it reads the stored organisation auth response from local storage, looks up
 * academic, homework and attendance menu entries through MenuService, sets IsParent and IsStaff
 * from role claims, and loads the parent profile, the staff record or both through the API
 * clients. If the first pass throws an HttpRequestException, both clients are rebuilt from
 * configured base URLs with the stored bearer token and the whole pass runs once more. A second
 * failure, or any other exception, is shown through the toast service. BuildRenderTree shows
 * skeleton placeholders while ShowSpinner is set. After loading it shows a profile card, a grid of
 * menu tiles for staff and a siblings section for parents, and tile clicks go through
 * NavigationManager.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Client.Services.HRM;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Mobile.Components.Component;
using Allevik.Scoms.Mobile.Components.Layout;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Mobile.Components.Pages;

/// <summary>
/// The render tree is built by hand, so every element's sequence number is a fixed literal. Helper
/// methods open their own region so their inner numbering can start again at zero.
/// </summary>
public class ParentProfile : ComponentBase
{
    /// <summary>
    /// Added as a bare attribute to every element built here. The same literal is also written
    /// inside the raw markup strings, so changing it means changing those strings as well.
    /// </summary>
    private const string ScopeAttribute = "b-kytthznltd";
    /// <summary>
    /// Appended right after the primary background colour in the profile card's style, which is why
    /// it starts with a semicolon.
    /// </summary>
    private const string CardShadow = ";box-shadow: -1px 9px 19px -2px rgba(84,113,180,0.98); -webkit-box-shadow: -1px 9px 19px -2px rgba(84,113,180,0.98); -moz-box-shadow: -1px 9px 19px -2px rgba(84,113,180,0.98);";

    [Inject]
    public IAuthService AuthService { get; set; } = default!;

    [Inject]
    public AuthenticationStateProvider AuthenticationStateProvider { get; set; } = default!;

    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject]
    public IParentClient ParentClient { get; set; } = default!;
    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;
    [Inject]
    public SetTitleState TitleState { get; set; } = default!;

    [Inject]
    public IHttpClientHelper HttpClientHelper { get; set; } = default!;
    /// <summary>
    /// Starts as an empty object, so the render checks on Parent.StudentsProfile do not fail before
    /// a load finishes or when the user is not a parent.
    /// </summary>
    public DtoForParentProfile Parent { get; set; } = new();
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public StaffMainDto? StaffDetail { get; set; }
    /// <summary>
    /// Set to true at the start of each load pass and set back to false in the finally block, so
    /// the skeleton stays up for the whole pass, including a retry.
    /// </summary>
    public bool ShowSpinner { get; set; }
    public Guid? SubMenuId { get; set; }
    /// <summary>
    /// Given a new GUID on every RenderSubMenu call, so the value changes even when the same
    /// submenu is chosen again.
    /// </summary>
    public string? SubMenuRefreshkey { get; set; }
    public bool IsParent { get; set; }
    public bool IsStaff { get; set; }
    public List<DtoForSubMenus> SubMenus { get; set; } = new();
    public string? ComponentName { get; set; }
    /// <summary>
    /// Each tile's DisplayName is trimmed and compared with this value to choose the highlighted
    /// tile. SelectedMenuItem overwrites it when a tile is clicked.
    /// </summary>
    public string SelectedMenu { get; set; } = "nonw";
    public List<DtoForSubMenus>? AcademicSubmenus { get; set; }
    public DtoForSubMenus? HomeworkSubMenu { get; set; }
    public DtoForSubMenus? AttendanceSubMenu { get; set; }
    /// <summary>
    /// Stays unassigned until OnInitializedAsync reads the role claims.
    /// </summary>
    public List<string> UserRoles { get; set; } = default!;



    /// <summary>
    /// Runs at most twice. The retry and retried flags allow one extra pass, and only after an
    /// HttpRequestException.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // Once true, the next pass keeps the clients built in the catch block, and a further
        // HttpRequestException is reported instead of retried.
        var retried = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                TitleState.SetTitle("My Profile");
                // A missing key leaves AuthResponse null. None of the three profile branches below
                // match then, so only the menus load.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>(
                    "orgnInfo"
                ).ConfigureAwait(false);
                // The academic application and main-menu URLs are looked up again when the marks,
                // evaluation and exam attendance tiles are clicked. They have to match the values
                // used here to pick those submenus.
                var academicUrl = MenuService.GetApplicationUrl("academic");
                var academicMainUrl = MenuService.GetMainMenuUrl("academic", "submitData");
                AcademicSubmenus = MenuService.GetSubMenus(academicUrl, academicMainUrl);
                var homeworkMainMenuUrl = MenuService.GetMainMenuUrl("academic", "homework");
                // The homework and attendance entries are single submenus found by key. They can
                // be null, and the render skips their tiles in that case.
                var homeworkSubMenuId = MenuService.GetSubMenuIdFromKey(
                    "academic",
                    "homework",
                    "homeworkComponent"
                );
                HomeworkSubMenu = MenuService.GetSubMenu(
                    academicUrl,
                    homeworkMainMenuUrl,
                    homeworkSubMenuId
                );
                var attendanceUrl = MenuService.GetApplicationUrl("students");
                var attendanceMainMenuUrl = MenuService.GetMainMenuUrl(
                    "students",
                    "studentAttendance"
                );
                var attendanceSubmenuId = MenuService.GetSubMenuIdFromKey(
                    "students",
                    "studentAttendance",
                    "studentSubmitAttendace"
                );

                AttendanceSubMenu = MenuService.GetSubMenu(
                    attendanceUrl,
                    attendanceMainMenuUrl,
                    attendanceSubmenuId
                );

                // The loop only ever sets the flags to true, so running it again on a retry pass
                // gives the same result. "Parents" makes the user a parent, and either "Employee"
                // or "General Employee" makes them staff.
                UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);
                foreach (var role in UserRoles)
                {
                    if (role == "Parents")
                    {
                        IsParent = true;
                    }
                    if (role == "Employee" || role == "General Employee")
                    {
                        IsStaff = true;
                    }
                }
                // The combined case needs both profile ids above zero and both roles. Otherwise
                // the parent-only branch is tried first and then the staff-only one. For example,
                // a user with both roles but no staff profile is loaded as a parent only.
                if ((AuthResponse?.ParentProfile?.ParentId > 0) && AuthResponse?.ScomsStaffProfile != null && AuthResponse?.ScomsStaffProfile?.StaffId > 0 && IsStaff && IsParent)
                {
                    // The retry pass keeps the clients the catch block built.
                    if (!retried)
                    {
                        var studentHttpClient = await HttpClientHelper.GetHttpClient(Apis.Info).ConfigureAwait(false);
                        ParentClient = new ParentClient(studentHttpClient, null);

                        var hrmHttpClient = await HttpClientHelper.GetHttpClient(Apis.Hrm).ConfigureAwait(false);
                        EmployeeInfoClient = new EmployeeInfoClient(hrmHttpClient, null);
                    }

                    // Both loads run at the same time. Awaiting WhenAll passes on the first
                    // failure, so an HttpRequestException from either call still reaches the retry
                    // catch. Reading Result afterwards does not block, because both tasks have
                    // already finished.
                    var parentTask = Task.Run(() => GetParent());
                    var staffTask = Task.Run(() => GetStaffDetails());
                    await Task.WhenAll(parentTask, staffTask).ConfigureAwait(false);
                    Parent = parentTask.Result;
                    StaffDetail = staffTask.Result;

                } else if (AuthResponse?.ParentProfile?.ParentId > 0 && IsParent)
                {
                    // On the first pass the client comes from HttpClientHelper for the Info API. A
                    // failure while getting it also counts as an HttpRequestException and starts
                    // the retry.
                    if (!retried)
                    {
                        var studentHttpClient = await HttpClientHelper.GetHttpClient(Apis.Info).ConfigureAwait(false);
                        ParentClient = new ParentClient(studentHttpClient, null);
                    }
                    Parent = await ParentClient.ParentWithStudentsProfileAsync(AuthResponse.ParentProfile.ParentId).ConfigureAwait(false);
                }
                else if (AuthResponse?.ScomsStaffProfile != null && AuthResponse?.ScomsStaffProfile?.StaffId > 0 && IsStaff)
                {
                    if (!retried)
                    {
                        var hrmHttpClient = await HttpClientHelper.GetHttpClient(Apis.Hrm).ConfigureAwait(false);
                        EmployeeInfoClient = new EmployeeInfoClient(hrmHttpClient, null);
                    }
                    // The staff record comes from the HRM API using the staff id in the stored
                    // auth response.
                    StaffDetail = await EmployeeInfoClient.EmployeeInfoAsync(AuthResponse.ScomsStaffProfile.StaffId).ConfigureAwait(false);
                }
                var hrUrl = MenuService.GetApplicationUrl("hr");
                var hrMainMenuUrl = MenuService.GetMainMenuUrl("hr", "staffProfile");
                // Keeps the HR staff-profile submenus except null entries and those named
                // "settings" or "fund allowance", compared without regard to case. If MenuService
                // returns null, SubMenus becomes null rather than empty, and the render checks for
                // that.
                SubMenus = MenuService.GetSubMenus(hrUrl, hrMainMenuUrl)?.Where(menu => menu != null && !menu.DisplayName.Equals("settings", StringComparison.OrdinalIgnoreCase) && menu?.DisplayName.Equals("fund allowance", StringComparison.OrdinalIgnoreCase) == false).ToList() ?? null;
            }
            catch (HttpRequestException e)
            {
                // A second HttpRequestException goes to HandleException. The loop ends because
                // retry was reset to false at the top of the pass.
                if (retried)
                {
                    HandleException.HttpRequestException(e, ToastService, null);
                }
                else
                {
                    // Both clients are rebuilt no matter which branch failed, so the retry pass
                    // can use whichever one it needs.
                    retry = true;
                    retried = true;
                    // The base addresses come from the mobile config instead of HttpClientHelper.
                    // The bearer header uses AuthResponse.Token, which is null when nothing was
                    // stored.
                    var baseStudentAddress = new Uri(ScomsMobileConfig.ApiUrls.StudentInfoApi);
                    var studentHttpClient = new HttpClient();
                    studentHttpClient.BaseAddress = baseStudentAddress;
                    studentHttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthResponse?.Token);
                    ParentClient = new ParentClient(studentHttpClient, null);

                    var baseHrmAddress = new Uri(ScomsMobileConfig.ApiUrls.HrmApi);
                    var hrmHttpClient = new HttpClient();
                    hrmHttpClient.BaseAddress = baseHrmAddress;
                    hrmHttpClient.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", AuthResponse?.Token);
                    EmployeeInfoClient = new EmployeeInfoClient(hrmHttpClient, null);
                }

            }
            catch (Exception ex)
            {
                // Any other failure ends the loop after showing the exception message. Fields that
                // were not set yet keep their earlier values.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after every pass, including the one that triggers a retry. The next pass
                // sets the flag to true again straight away.
                ShowSpinner = false;
            }
        } while (retry);
    }
    /// <summary>
    /// Used only by the combined parent-and-staff path. A missing parent id becomes 0 and is sent
    /// to the API unchanged.
    /// </summary>
    private async Task<DtoForParentProfile> GetParent()
    {
        return await ParentClient.ParentWithStudentsProfileAsync(AuthResponse?.ParentProfile?.ParentId ?? 0).ConfigureAwait(false);
    }
    /// <summary>
    /// Used only by the combined path, and sends staff id 0 when the stored profile is missing.
    /// </summary>
    private async Task<StaffMainDto> GetStaffDetails()
    {
        return await EmployeeInfoClient.EmployeeInfoAsync(AuthResponse?.ScomsStaffProfile?.StaffId ?? 0).ConfigureAwait(false);
    }
    /// <summary>
    /// Stores the chosen submenu and component name and creates a new refresh key, so anything
    /// keyed on SubMenuRefreshkey sees a change even when the same submenu is chosen again.
    /// </summary>
    void RenderSubMenu(Guid? submenuId, string componentName)
    {
        SubMenuId = submenuId;
        ComponentName = componentName;
        SubMenuRefreshkey = Guid.NewGuid().ToString();
    }
    /// <summary>
    /// Builds the route from the three values as given. A null studentId leaves an empty segment,
    /// for example /action//Ram/3.
    /// </summary>
    private void NavigateToStudentProfile(int? studentId, string studentName, short officeId)
    {
        NavigationManager.NavigateTo($"/action/{studentId}/{studentName}/{officeId}");
    }
    private void SelectedMenuItem(string subMenuName)
    {
        SelectedMenu = subMenuName;
    }
    /// <summary>
    /// Opens the HR submenu detail page. NavigateTo forces a full page load only when the id is the
    /// gpsTracker submenu; every other submenu uses client-side navigation.
    /// </summary>
    private void RenderSelectedSubMenu(Guid? submenuId)
    {
        var gpsTrackerSubmenuId = MenuService.GetSubMenuIdFromKey("hr", "staffProfile", "gpsTracker");
        NavigationManager.NavigateTo($"/submenudetailsstaff/{submenuId}", gpsTrackerSubmenuId == submenuId ? true : false);
    }
    /// <summary>
    /// Joins the four parts with no separator except the slash before the id. Any slashes between
    /// the base, application and main-menu parts must therefore already be in those values.
    /// </summary>
    private void NavigateToSubMenu(string applicationUrl, string mainMenuUrl, Guid subMenuId, string baseUrl)
    {
        NavigationManager.NavigateTo($"{baseUrl}{applicationUrl}{mainMenuUrl}/{subMenuId.ToString()}");
    }

    /// <summary>
    /// Sections are added in this order: the profile card, the staff tile grid, then the parents'
    /// siblings card. Each depends only on the role flags and the loaded data.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The placeholders are four blocks of heights 100px, 400px and 20px, then a row of three
        // 100px blocks. Returning here skips all real content until loading ends.
        if (ShowSpinner)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, ScopeAttribute);
            AddSkeleton(builder, 2, "100px");
            builder.CloseElement();
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "mt-2");
            builder.AddAttribute(5, ScopeAttribute);
            AddSkeleton(builder, 6, "400px");
            builder.CloseElement();
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "mt-2");
            builder.AddAttribute(9, ScopeAttribute);
            AddSkeleton(builder, 10, "20px");
            builder.CloseElement();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "mt-2 gap-2 d-flex");
            builder.AddAttribute(13, ScopeAttribute);
            AddSkeleton(builder, 14, "100px");
            AddSkeleton(builder, 15, "100px");
            AddSkeleton(builder, 16, "100px");
            builder.CloseElement();
            return;
        }

        // This holds exactly when IsStaff is true, so a user who is both parent and staff gets the
        // staff card instead of the parent card.
        if (IsStaff && IsParent || IsStaff)
        {
            RenderFragment picture;
            // With no photo, the initials of the staff name are shown instead. For "Sita" and
            // "Rai" that gives "SR".
            if (string.IsNullOrWhiteSpace(StaffDetail?.Photo))
            {
                picture = NameInitials(GetInitials(StaffDetail?.FirstName, StaffDetail?.LastName));
            }
            else
            {
                // The photo value is appended straight after the configured base URL with no
                // separator added.
                var photoUrl = string.Concat(ScomsConfig.EmployeeProfilePictureBaseUrl, StaffDetail?.Photo);
                picture = pictureBuilder =>
                {
                    pictureBuilder.OpenElement(0, "img");
                    pictureBuilder.AddAttribute(1, "src", photoUrl);
                    pictureBuilder.AddAttribute(2, "alt");
                    pictureBuilder.AddAttribute(3, "class", "img-styles");
                    pictureBuilder.AddAttribute(4, ScopeAttribute);
                    pictureBuilder.CloseElement();
                };
            }
            // The staff address is built from zone, district, VDC, ward number and tole. A null
            // ward number or tole is passed as an empty string.
            RenderProfileCard(
                builder,
                20,
                StaffDetail?.FirstName,
                StaffDetail?.LastName,
                StringHelper.GenerateAddress(StaffDetail?.ZoneName, StaffDetail?.DistrictName, StaffDetail?.VdcName, StaffDetail?.WardNo?.ToString() ?? "", StaffDetail?.Tole ?? ""),
                StaffDetail?.MobileNo,
                StaffDetail?.Email,
                picture
            );
        }
        else if (IsParent)
        {
            // Parents always get an initials badge and never a photo.
            RenderProfileCard(
                builder,
                21,
                Parent?.PFirstName,
                Parent?.PLastName,
                StringHelper.GenerateAddress(Parent?.ZoneName, Parent?.DistrictName, Parent?.VdcName, Parent?.WardNo.ToString() ?? "", Parent?.Tole ?? ""),
                Parent?.MobileNo,
                Parent?.Email,
                NameInitials(GetInitials(Parent?.PFirstName, Parent?.PLastName))
            );
        }

        // The tile grid, with its two wrapper divs, is rendered only for staff. The divs are
        // closed together after all four tile groups.
        if (IsStaff)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "features-section mb-3");
            builder.AddAttribute(32, ScopeAttribute);
            builder.OpenElement(33, "div");
            builder.AddAttribute(34, "class", "row g-3");
            builder.AddAttribute(35, ScopeAttribute);
            // SubMenus can be null here when MenuService returned null during loading.
            if (SubMenus?.Any() == true)
            {
                foreach (var subMenu in SubMenus)
                {
                    // Unpublished HR submenus are still shown when the organisation id matches
                    // ScomsConfig.DevTenantId. That setting must parse as a Guid, or Guid.Parse
                    // throws during render.
                    if (subMenu.PublishMode != PublishMode.Published && Guid.Parse(ScomsConfig.DevTenantId) != AuthResponse?.OrgnId)
                    {
                        continue;
                    }
                    // Each foreach pass has its own subMenu variable, so every tile's click
                    // closure refers to its own entry.
                    RenderMenuTile(builder, 36, subMenu, () => RenderSelectedSubMenu(subMenu?.SubMenuId));
                }
            }
            if (AcademicSubmenus?.Any() == true)
            {
                foreach (var subMenu in AcademicSubmenus)
                {
                    // Only published academic entries with one of these three keys become tiles.
                    // All other academic submenus are left out.
                    if (subMenu.PublishMode == PublishMode.Published
                        && (subMenu.Key == "marksEntry" || subMenu.Key == "evaluationEntry" || subMenu.Key == "examAttendanceEntry"))
                    {
                        // Picks the route prefix by key. evaluationEntry maps to
                        // "EvaluationEntry", examAttendanceEntry to "ExamAttendance", and the
                        // remaining key, marksEntry, to "MarksEntry".
                        var baseUrl = subMenu.Key == "evaluationEntry"
                            ? "EvaluationEntry"
                            : subMenu.Key == "examAttendanceEntry" ? "ExamAttendance" : "MarksEntry";
                        RenderMenuTile(builder, 37, subMenu, () => NavigateToSubMenu(MenuService.GetApplicationUrl("academic"), MenuService.GetMainMenuUrl("academic", "submitData"), subMenu.SubMenuId, baseUrl));
                    }
                }
            }
            if (AttendanceSubMenu != null && AttendanceSubMenu.PublishMode == PublishMode.Published)
            {
                // The attendance and homework routes lowercase the main-menu URL, while the
                // academic tiles above pass theirs unchanged.
                RenderMenuTile(builder, 38, AttendanceSubMenu, () => NavigateToSubMenu(MenuService.GetApplicationUrl("students"), MenuService.GetMainMenuUrl("students", "studentAttendance").ToLower(), AttendanceSubMenu.SubMenuId, "AttendanceEntry"));
            }
            if (HomeworkSubMenu != null && HomeworkSubMenu.PublishMode == PublishMode.Published)
            {
                RenderMenuTile(builder, 39, HomeworkSubMenu, () => NavigateToSubMenu(MenuService.GetApplicationUrl("academic"), MenuService.GetMainMenuUrl("academic", "homework").ToLower(), HomeworkSubMenu.SubMenuId, "Homework"));
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        // This holds exactly when IsParent is true, so users with both roles also see the siblings
        // card.
        if (IsStaff && IsParent || IsParent)
        {
            // Shown only when the loaded parent profile lists at least one student.
            // ParentHomeComponent gets no parameters from this page.
            if (Parent.StudentsProfile?.Any() == true)
            {
                builder.OpenElement(40, "div");
                builder.AddAttribute(41, "class", "card p-2 mb-3");
                builder.AddAttribute(42, ScopeAttribute);
                builder.AddMarkupContent(43, "<span class=\"fw-bold mb-2\" b-kytthznltd>Siblings </span>\n");
                builder.OpenComponent<ParentHomeComponent>(44);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }
    }

    /// <summary>
    /// Puts the skeleton inside its own region, so several skeletons can share one parent element
    /// with different outer sequence numbers.
    /// </summary>
    private static void AddSkeleton(RenderTreeBuilder builder, int sequence, string height)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsSkeleton>(0);
        builder.AddComponentParameter(1, "Height", height);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Returns a fragment instead of rendering directly, so it can fill the same picture slot of
    /// the profile card as a photo fragment.
    /// </summary>
    private static RenderFragment NameInitials(string initials) => builder =>
    {
        builder.OpenComponent<NameInitialsComponent>(0);
        builder.AddComponentParameter(1, "Initials", initials);
        builder.CloseComponent();
    };

    /// <summary>
    /// string.Concat treats null as empty. For "Sita" and null this gives "S", and two missing
    /// names give an empty string.
    /// </summary>
    private static string GetInitials(string? firstName, string? lastName)
    {
        return string.Concat(FirstLetter(firstName), FirstLetter(lastName));
    }

    private static string? FirstLetter(string? name)
    {
        // Takes the first UTF-16 character of the name, or null when the name is null or empty.
        return string.IsNullOrEmpty(name) ? null : name.Substring(0, 1);
    }

    /// <summary>
    /// Lays out the name, address, mobile number and email as white text on the left and the
    /// picture fragment on the right. The whole card sits in a region at the given sequence.
    /// </summary>
    private static void RenderProfileCard(RenderTreeBuilder builder, int sequence, string? firstName, string? lastName, string? address, string? mobileNo, string? email, RenderFragment picture)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card rounded-3 mb-3");
        // When AppColors is null the style starts with "background-color:" followed directly by
        // the shadow rules.
        builder.AddAttribute(2, "style", string.Concat("background-color:", ScomsMobileConfig.AppColors?.Primary, CardShadow));
        builder.AddAttribute(3, ScopeAttribute);
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-body rounded-3");
        builder.AddAttribute(6, ScopeAttribute);
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "d-flex flex-row gap-3");
        builder.AddAttribute(9, ScopeAttribute);
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "address-info flex-grow-1");
        builder.AddAttribute(12, ScopeAttribute);
        builder.OpenElement(13, "label");
        builder.AddAttribute(14, "class", "form-check-label text-white");
        builder.AddAttribute(15, "for", "flexRadioDefaultAddress1");
        builder.AddAttribute(16, ScopeAttribute);
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "fw-bold mb-0 h6");
        builder.AddAttribute(19, "style", "color:white");
        builder.AddAttribute(20, ScopeAttribute);
        builder.AddContent(21, firstName);
        builder.AddContent(22, " ");
        builder.AddContent(23, lastName);
        builder.CloseElement();
        // Each detail line is a raw markup icon followed by text content. Name, address, mobile
        // and email go in through AddContent, so those values are written as text and not parsed
        // as markup.
        builder.AddMarkupContent(24, "\n<br b-kytthznltd>\n<i class=\"fa fa-map-marker-alt\" aria-hidden=\"true\" b-kytthznltd></i>\n");
        builder.AddContent(25, address);
        builder.AddMarkupContent(26, "\n<br b-kytthznltd>\n<i class=\"fa fa-phone\" aria-hidden=\"true\" b-kytthznltd></i>\n");
        builder.AddContent(27, mobileNo);
        builder.AddMarkupContent(28, "\n<br b-kytthznltd>\n<i class=\"fa fa-envelope\" aria-hidden=\"true\" b-kytthznltd></i>\n");
        builder.AddContent(29, email);
        builder.AddMarkupContent(30, "\n<br b-kytthznltd>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "category-img");
        builder.AddAttribute(33, ScopeAttribute);
        // The fragment is rendered in place inside the right-hand column.
        builder.AddContent(34, picture);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Two click handlers are wired here. The outer column records the tile as selected, and the
    /// inner card body runs the open action. A click on the body reaches both, because DOM click
    /// events bubble.
    /// </summary>
    private void RenderMenuTile(RenderTreeBuilder builder, int sequence, DtoForSubMenus? subMenu, Action open)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "col-md-4 col-sm-3 col-4");
        builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectedMenuItem(subMenu?.DisplayName)));
        builder.AddAttribute(3, ScopeAttribute);
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card rounded-3 w-100");
        // A selected tile uses the primary colour with white text and the others use the secondary
        // colour with black text. Both sides are trimmed before comparing, so names that differ
        // only in outer spaces still match.
        builder.AddAttribute(6, "style", string.Concat(" height:105px; ", subMenu?.DisplayName.Trim() == SelectedMenu.Trim()
            ? string.Concat("background-color:", ScomsMobileConfig.AppColors?.Primary, "; color: white;")
            : string.Concat("background-color:", ScomsMobileConfig.AppColors?.Secondary, "; color: black;")));
        builder.AddAttribute(7, ScopeAttribute);
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "card-body");
        builder.AddAttribute(10, "style", "padding:10px");
        // The open action passed in by the caller runs here, so each tile group can navigate to
        // its own route.
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, open));
        builder.AddAttribute(12, ScopeAttribute);
        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "icon-wrapper text-center");
        builder.AddAttribute(15, ScopeAttribute);
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "noti-box mb-2 mx-auto ");
        // The icon box uses the submenu's own Colors value as its background. A null value leaves
        // the style as "background-color:" with nothing after it.
        builder.AddAttribute(18, "style", string.Concat("background-color:", subMenu?.Colors));
        builder.AddAttribute(19, ScopeAttribute);
        builder.OpenElement(20, "i");
        builder.AddAttribute(21, "class", subMenu?.Icon);
        builder.AddAttribute(22, ScopeAttribute);
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(23, "p");
        builder.AddAttribute(24, "class", "fw-bold mb-0 fs-small responsive-text");
        builder.AddAttribute(25, "style", "margin-top:10px !important");
        builder.AddAttribute(26, ScopeAttribute);
        builder.AddContent(27, subMenu?.DisplayName);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }
}
