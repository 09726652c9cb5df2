/*
 * Drives a notice management screen. It loads the office's notices for a Nepali date range into a
 * searchable, paged grid, and hosts three dialogs: one to create or edit a notice, one to publish
 * a notice as a notification, and one to confirm deletion. Initialization reads the sub-menu, the
 * page size, the login and office details and the level, class and section lists once. Every date
 * change, and every successful save, delete or publish, reloads the list through LoadNoticesAsync.
 * The Notice property is shared by the edit, delete and popup handlers, while Notification is
 * rebuilt each time the publish dialog opens and is then narrowed by the level, class, section and
 * recipient controls. The UI is written directly with RenderTreeBuilder, so each open/close pair
 * in the render methods must stay balanced and each sequence number fixed.
 */
#pragma warning disable CS0618, BL0005

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Text.Json;

namespace Allevik.Scoms.Utilities.Components.Notices;
/// <summary>
/// Blazor component whose state lives in public properties so the render methods, dialog callbacks
/// and loaders below can share it. Each dialog's visibility is a bool flag that a handler flips and
/// the next render passes on as ShowDialog.
/// </summary>
public class NoticeComponent : ComponentBase
{
    #region INJECT
    /// <summary>
    /// Services are injected by the framework; the null! initialisers only silence nullability
    /// warnings until injection assigns them.
    /// </summary>
    [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; } = null!;
    [Inject] public IParentClient ParentClient { get; set; } = null!;
    [Inject] public IMasterDataService MasterDataService { get; set; } = null!;
    [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject] public CYRODEX.Client.Interface.ITenantService TenantService { get; set; } = null!;
    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] public CYRODEX.Client.Interface.Auth.IAuthService AuthService { get; set; } = null!;
    [Inject] public CYRODEX.Client.Interface.Notification.INoticeService NoticeService { get; set; } = null!;
    [Inject] public CYRODEX.Client.Interface.Notification.INotificationsClient NotificationsClient { get; set; } = null!;
    [Inject] public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = null!;
    #endregion

    #region PARAMETER
    /// <summary>
    /// Passed to the notice and publish dialogs as their theme; defaults to the shared primary
    /// palette colour.
    /// </summary>
    [Parameter] public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;
    /// <summary>
    /// Together with ApplicationUrl and MenuUrl, this selects the sub-menu that OnInitializedAsync
    /// looks up, and that sub-menu supplies the toolbar actions and row permissions. The two URLs
    /// get a leading slash there.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;
    #endregion

    #region C# PARAMETER
    /// <summary>
    /// Stays null until the first load succeeds; each reload replaces the whole list, which is
    /// bound as the grid's DataSource.
    /// </summary>
    public List<DtoForNotice>? Notices { get; set; } = null!;
    /// <summary>
    /// Shared by the create/edit dialog, the delete confirmation and the popup handlers.
    /// OpenNoticeDialogAsync and OpenDeleteConfirmationDialog each overwrite it before their dialog
    /// uses it.
    /// </summary>
    public DtoForNotice Notice { get; set; } = null!;
    /// <summary>
    /// Recipient settings for publishing. OpenNotificationDialogAsync replaces this with a fresh
    /// object each time, and the level, class, section and checkbox handlers then edit its ClassId,
    /// SectionId, ParentIds and StaffIds.
    /// </summary>
    public DtoForNotifications Notification { get; set; } = new DtoForNotifications();
    public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;
    /// <summary>
    /// Page-level spinner that replaces the toolbar and grid while the first load or any notice
    /// reload runs.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;
    public bool ShowAddNoticeDialog { get; set; } = false;
    public bool DisableNoticeDialogPrimaryBtn { get; set; } = false;
    public string NoticeDialogPrimaryBtnText { get; set; } = null!;
    /// <summary>
    /// Read by both the notice dialog and the publish dialog; either one shows only a spinner while
    /// it is true.
    /// </summary>
    public bool NoticeDialogSpinner { get; set; } = false;
    public bool ShowNoticeDetailsDialog { get; set; } = false;
    public string NoticeDialogTitle { get; set; } = null!;
    /// <summary>
    /// Id handed to NoticeDetailsComponent when a row's view button is pressed.
    /// </summary>
    public int NoticeIdForDetails { get; set; } = 0;
    /// <summary>
    /// Levels holds only the levels matching the office's TypeId. Classes and AllSections hold the
    /// complete lists, and FilteredClasses and SectionsByClass are the subsets recomputed when the
    /// level or class changes in the publish dialog.
    /// </summary>
    public List<DtoForLevels> Levels { get; set; } = null!;
    public List<DtoForStudentClasses> Classes { get; set; } = null!;
    public List<DtoForStudentClasses> FilteredClasses { get; set; } = null!;
    public List<DtoForStudentSection> AllSections { get; set; } = null!;
    public List<DtoForStudentSection> SectionsByClass { get; set; } = null!;
    /// <summary>
    /// Assigned by component reference capture whenever an editor renders; the notice dialog and
    /// the publish dialog both capture into this one property.
    /// </summary>
    public ScomsRichEditor RichEditor { get; set; } = null!;
    /// <summary>
    /// Captured from the rendered grid so the search box can call its Search method.
    /// </summary>
    public ScomsGridView<DtoForNotice> NoticeGridView { get; set; } = null!;
    /// <summary>
    /// Multipart body for a notice save. OpenNoticeDialogAsync and each file pick start a new one;
    /// file parts are added on a pick, and the serialized notice is added as a "notice" part just
    /// before submit.
    /// </summary>
    public MultipartFormDataContent DataContext { get; set; } = new MultipartFormDataContent();
    public bool ShowDeleteConfirmationDialog { get; set; } = false;
    public string DeleteConfirmationDialogPrimaryBtnText { get; set; } = null!;
    public bool DisableDeleteConfirmationDialogPrimaryBtn { get; set; } = false;
    public DtoForSubMenus SubMenu { get; set; } = null!;
    /// <summary>
    /// Rows per page until OnInitializedAsync replaces it with the value returned by the
    /// calculatePageSize JavaScript function.
    /// </summary>
    public int PageSize { get; set; } = 15;
    /// <summary>
    /// The default range runs from the first day of the current Nepali month to today, both as
    /// strings, and is sent unchanged to NoticesAsync.
    /// </summary>
    public string FromDate { get; set; } = StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
    public string ToDate { get; set; } = NepDate.NepaliDate.Now.ToString();
    public bool ShowNotificationDialog { get; set; } = false;
    public bool DisableNotificationPrimaryBtn { get; set; } = false;
    public string NotificationPrimaryBtnText { get; set; } = null!;
    /// <summary>
    /// The notice being published; its title, HTML body, images and Audience drive what the publish
    /// dialog shows.
    /// </summary>
    public DtoForNotice NoticeDetailsForNotification { get; set; } = null!;
    /// <summary>
    /// Level chosen in the publish dialog. It starts as the first filtered level, or 0 when the
    /// office has none, and keeps its value between openings of the dialog.
    /// </summary>
    public short LevelId { get; set; } = 0;
    public DtoForOfficeDetail OfficeDetails { get; set; } = null!;
    /// <summary>
    /// Parents returned for the chosen class and section; each load also preselects all of them in
    /// Notification.ParentIds.
    /// </summary>
    public IEnumerable<DtoForParentWithStudent> ParentWithStudents { get; set; } = null!;
    /// <summary>
    /// Spinner for the recipient grid inside the publish dialog, separate from the page spinner.
    /// </summary>
    public bool ShowGridSpinner { get; set; } = false;
    public List<DtoForEmployeeDashboard> Employees { get; set; } = null!;
    #endregion

    #region LIFE CYCLE METHOD
    /// <summary>
    /// Loads everything the page needs, once. The sub-menu comes first because the toolbar and the
    /// action-column permissions read it. OfficeDetails must be read from local storage before
    /// levels can be filtered by its TypeId. Classes and sections are fetched in full so the
    /// publish dialog can filter them locally without more calls.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId)!;

            // Asks JavaScript for a row count that fits the page.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

            // The login and office details are stored in local storage under the keys orgnInfo and
            // officeDetails.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false)!;

            OfficeDetails = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false)!;

            List<DtoForLevels> levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);

            // Example: with levels of TypeId 1, 1 and 2 and an office TypeId of 1, two levels
            // remain.
            Levels = levels.Where(x => x.TypeId == OfficeDetails.TypeId).ToList();

            LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;

            Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);

            AllSections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);

            // Runs last, so the grid is filled only after the lookups above. It toggles
            // ShowSpinner itself, and the finally below clears the spinner again.
            await LoadNoticesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Any failure in the chain skips the remaining loads; the error is shown as a toast
            // and control falls through to the finally.
            HandleException.HttpRequestException(ex, ToastService, null);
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

    #region C# METHODS
    /// <summary>
    /// Start of the level, class, section and parents cascade. It filters the classes for the
    /// level, picks the first one and hands on to OnClassChangedAsync, which picks a section and
    /// reloads parents. Example: level 2 with classes 5 and 6 selects class 5, then that class's
    /// first section, then loads and preselects that section's parents.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        LevelId = levelId;

        FilteredClasses = Classes.Where(x => x.LevelId == levelId).ToList();

        Notification.ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;

        await OnClassChangedAsync(FilteredClasses.FirstOrDefault()!.ClassId).ConfigureAwait(false);
    }

    /// <summary>
    /// Narrows the sections to the class. When All Sections is ticked, SectionId keeps its current
    /// value (0 after AllSectionsChangedAsync) instead of being reset to the class's first section.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        Notification.ClassId = classId;

        SectionsByClass = AllSections.Where(x => x.ClassID == classId).ToList();

        if (!Notification.AllSections)
            Notification.SectionId = SectionsByClass.FirstOrDefault()?.SectionID ?? 0;

        // Cast to short because the section dropdown and its handler work with short ids.
        await OnSectionChangedAsync((short)Notification.SectionId).ConfigureAwait(false);
    }

    /// <summary>
    /// Called by the section dropdown and at the end of the class step; every section change
    /// reloads the parent list and reselects all of it.
    /// </summary>
    private async Task OnSectionChangedAsync(short sectionId)
    {
        Notification.SectionId = sectionId;

        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Fetches notices for the current FromDate to ToDate range and stores them newest first. It
    /// runs at start-up, after a date change and after each successful save, delete or publish, so
    /// the grid matches the server after those actions.
    /// </summary>
    private async Task LoadNoticesAsync()
    {
        try
        {
            ShowSpinner = true;

            List<DtoForNotice> notices = await NoticeService.NoticesAsync(FromDate, ToDate).ConfigureAwait(false);

            // Example: notices created at 09:00, 14:00 and 11:00 are listed as 14:00, 11:00,
            // 09:00.
            Notices = notices.OrderByDescending(x => x.CreatedDateTime).ToList();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, AuthService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            // The awaits above use ConfigureAwait(false), so the re-render is requested through
            // InvokeAsync, which runs it on the component's dispatcher.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Opens the create/edit panel. A positive id loads that notice from the service and switches
    /// the texts to Update; 0 starts a blank DtoForNotice with Create texts. The panel appears at
    /// once with a spinner, which the finally clears whether or not the fetch worked.
    /// </summary>
    private async Task OpenNoticeDialogAsync(int noticeId)
    {
        try
        {
            // A fresh multipart body keeps files or a notice part from an earlier opening from
            // being sent again.
            DataContext = new MultipartFormDataContent();

            ShowAddNoticeDialog = true;
            NoticeDialogSpinner = true;
            DisableNoticeDialogPrimaryBtn = false;
            NoticeDialogPrimaryBtnText = noticeId > 0 ? "Update" : "Create";
            NoticeDialogTitle = noticeId > 0 ? "Update Notice" : "Create Notice";

            Notice = noticeId > 0
                ? await NoticeService.NoticeAsync(noticeId).ConfigureAwait(false)
                : new DtoForNotice();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, AuthService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            NoticeDialogSpinner = false;
        }
    }

    /// <summary>
    /// OnClose handler for the notice panel. False comes from cancel or close and only hides the
    /// panel; true saves. A new notice (NoticeId 0 or less) gets its creator fields stamped from
    /// the logged-in user; every save sets the modifier fields, year, office and the editor's
    /// current HTML.
    /// </summary>
    private async Task HandleNoticeDialog(bool status)
    {
        if (!status)
        {
            ShowAddNoticeDialog = false;
            return;
        }

        try
        {
            DisableNoticeDialogPrimaryBtn = true;
            NoticeDialogPrimaryBtnText = Notice.NoticeId > 0 ? "Updating..." : "Creating...";

            if (Notice.NoticeId <= 0)
            {
                Notice.UserId = AuthResponse?.UserId;
                Notice.SaveDate = NepDate.NepaliDate.Now.ToString();
                Notice.CreatedDateTime = DateTime.UtcNow;
                Notice.CreatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
                // CUserID takes the same staff id as CreatedBy, narrowed to short; it is 0 when no
                // employee info exists.
                Notice.CUserID = (short)(AuthResponse?.EmployeeInfo?.StaffId ?? 0);
            }

            // These fields are refreshed on updates as well as on creation.
            Notice.MUserId = AuthResponse?.UserId;
            Notice.MDate = DateTime.UtcNow;
            Notice.LastUpdatedDateTime = DateTime.UtcNow;
            Notice.LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
            Notice.YearId = ScomsConfig.UserYear;
            Notice.OfficeId = ScomsConfig.OfficeId;
            // The description is taken from the rich editor's HTML at save time, not from a bound
            // value.
            Notice.Notice = await RichEditor.GetHTML().ConfigureAwait(false);

            string data = JsonSerializer.Serialize(Notice);

            // Adds the notice JSON next to any file parts already added by
            // OnInputFileChangedAsync, so one request carries both.
            DataContext.Add(new StringContent(data), "notice");

            Response response = await NoticeService.SubmitNoticeAsync(DataContext).ConfigureAwait(false);

            // On success the panel closes and the list reloads. On a failed response the panel
            // stays open with the server's message so the user can retry.
            if (response.IsSuccess)
            {
                ShowAddNoticeDialog = false;
                ToastService.ShowSuccess(Notice.NoticeId > 0 ? "Notice updated successfully" : "Notice created successfully");

                await LoadNoticesAsync().ConfigureAwait(false);
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, AuthService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on every outcome, so the button is enabled again and shows Update or Create to
            // match the notice.
            DisableNoticeDialogPrimaryBtn = false;
            NoticeDialogPrimaryBtnText = Notice.NoticeId > 0 ? "Update" : "Create";
        }
    }

    /// <summary>
    /// Rebuilds the multipart body from the files just picked. Each file is streamed with a
    /// 5,120,000-byte limit (1024 × 5000) and added as a part with its own file name and content
    /// type. At most 10 files are accepted per pick; a larger file or more files raises an
    /// exception, which the catch shows as a toast.
    /// </summary>
    private void OnInputFileChangedAsync(InputFileChangeEventArgs e)
    {
        int maxFileSize = 1024 * 5000;

        // A new pick replaces the files of an earlier one, as the input shows.
        DataContext = new MultipartFormDataContent();

        try
        {
            foreach (IBrowserFile file in e.GetMultipleFiles(10))
            {
                var fileContent = new StreamContent(file.OpenReadStream(maxFileSize));

                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(file.ContentType);

                // The quoted name gives each form-data part the name files in its
                // Content-Disposition header.
                DataContext.Add(content: fileContent, name: "\"files\"", fileName: file.Name);
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Only records which notice to delete and resets the button; the deletion waits for
    /// confirmation in HandleDeleteConfirmationDialogAsync.
    /// </summary>
    private void OpenDeleteConfirmationDialog(DtoForNotice notice)
    {
        Notice = notice;
        DeleteConfirmationDialogPrimaryBtnText = "Delete";
        DisableDeleteConfirmationDialogPrimaryBtn = false;
        ShowDeleteConfirmationDialog = true;
    }

    /// <summary>
    /// False only closes. True deletes the notice stored by OpenDeleteConfirmationDialog, reloads
    /// the list and then shows the toast. The finally closes the dialog on every outcome, errors
    /// included.
    /// </summary>
    private async Task HandleDeleteConfirmationDialogAsync(bool status)
    {
        if (!status)
        {
            ShowDeleteConfirmationDialog = false;
            return;
        }

        try
        {
            DisableDeleteConfirmationDialogPrimaryBtn = true;
            DeleteConfirmationDialogPrimaryBtnText = "Deleting...";

            await NoticeService.DeleteNoticeAsync(Notice.NoticeId).ConfigureAwait(false);

            await LoadNoticesAsync().ConfigureAwait(false);

            ToastService.ShowSuccess("Notice deleted successfully");
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, AuthService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowDeleteConfirmationDialog = false;
        }
    }

    /// <summary>
    /// Only sets state. BuildRenderTree renders the details component while ShowNoticeDetailsDialog
    /// is true, and the component clears that flag through its OnClose callback.
    /// </summary>
    private void OpenNoticeDetailsDialog(int noticeId)
    {
        NoticeIdForDetails = noticeId;
        ShowNoticeDetailsDialog = true;
    }

    /// <summary>
    /// Opens the panel in create mode by passing id 0.
    /// </summary>
    private async Task OnAddBtnClicked()
    {
        await OpenNoticeDialogAsync(0).ConfigureAwait(false);
    }

    /// <summary>
    /// Prepares publishing: it builds a new Notification copied from the notice, then loads
    /// candidate recipients by audience. Student and Parent run the level, class and section
    /// cascade, which loads parents and selects all of them. Teacher and Staff load employees and
    /// select all of them. Other audiences load no recipient list.
    /// </summary>
    private async Task OpenNotificationDialogAsync(DtoForNotice notice)
    {
        NoticeDetailsForNotification = notice;
        ShowNotificationDialog = true;
        // Reuses the notice dialog's spinner flag, which the publish dialog body also reads, to
        // hide the form while recipients load.
        NoticeDialogSpinner = true;

        Notification = new DtoForNotifications
        {
            NotificationType = NotificationTypes.Notice,
            RefId = notice.NoticeId,
            NotificationDetail = notice.Title,
            CreatedDateTime = DateTime.UtcNow,
            Audience = notice.Audience,
            TenantId = (AuthResponse?.OrgnId).ToString(),
            AllowPopUp = notice.AllowPopUp,
            ExpiredOn = notice.ExpiredOn
        };

        switch (notice.Audience)
        {
            case Audience.Student:
            case Audience.Parent:
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
                break;
            case Audience.Teacher:
            case Audience.Staff:
                await LoadEmployeesAsync().ConfigureAwait(false);
                break;
        }

        // Reset last, so a busy state left by an earlier publish is cleared before the user can
        // press Publish.
        DisableNotificationPrimaryBtn = false;
        NotificationPrimaryBtnText = "Publish";
        NoticeDialogSpinner = false;
    }

    /// <summary>
    /// OnClose handler for the publish dialog. The body is read before the status check because a
    /// failed call returns a JSON Response whose Message becomes the toast; on failure the dialog
    /// stays open. On success the list reloads so the grid reflects the change, and the dialog
    /// closes.
    /// </summary>
    private async Task SubmitNotificationAsync(bool status)
    {
        if (!status)
        {
            ShowNotificationDialog = false;
            return;
        }

        try
        {
            DisableNotificationPrimaryBtn = true;
            NotificationPrimaryBtnText = "Publishing...";

            HttpResponseMessage notificationResponse = await NotificationsClient.SubmitNotificationAsync(Notification).ConfigureAwait(false);

            var context = await notificationResponse.Content.ReadAsStringAsync();

            if (!notificationResponse.IsSuccessStatusCode)
            {
                // Only the error path parses the body; a successful body is not used.
                var errorResponse = JsonSerializer.Deserialize<Response>(context)!;

                ToastService.ShowError(errorResponse.Message);

                return;
            }

            ToastService.ShowSuccess("Notice published successfully");

            await LoadNoticesAsync().ConfigureAwait(false);

            ShowNotificationDialog = false;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService, AuthService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            DisableNotificationPrimaryBtn = false;
            NotificationPrimaryBtnText = "Publish";
        }
    }

    /// <summary>
    /// Example: ticking All Sections sets SectionId to 0. Unticking picks the class's first
    /// section, such as 11 out of sections 11 and 12, or 0 when the class has none. Parents are
    /// reloaded either way.
    /// </summary>
    private async Task AllSectionsChangedAsync(bool isChecked)
    {
        Notification.AllSections = isChecked;

        DtoForStudentSection? section = SectionsByClass.FirstOrDefault();

        Notification.SectionId = isChecked ? (short)0 : section is not null ? section.SectionID : (short)0;

        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Ticking Global clears the class, the section and the chosen parents, and the render hides
    /// those controls. Unticking reruns the level cascade to rebuild them.
    /// </summary>
    private async Task IsGlobalCheckedChangedAsync(bool isChecked)
    {
        Notification.IsGlobalNotice = isChecked;

        if (isChecked)
        {
            Notification.ClassId = 0;
            Notification.SectionId = 0;
            Notification.ParentIds.Clear();
        }
        else
        {
            await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Loads parents for the current year, office, class and section and selects every one of them,
    /// replacing any earlier selection, so the recipient list starts as all parents of that
    /// section.
    /// </summary>
    private async Task LoadParentsWithStudentsAsync()
    {
        try
        {
            ShowGridSpinner = true;

            ParentWithStudents = await ParentClient.GetParentsWithStudentsAsync(
                ScomsConfig.UserYear,
                ScomsConfig.OfficeId,
                (short)Notification.ClassId,
                (short)Notification.SectionId).ConfigureAwait(false);

            // Cleared before refilling so that ids from a previous class or section do not remain
            // selected.
            Notification.ParentIds.Clear();

            Notification.ParentIds.AddRange(ParentWithStudents.Select(x => x.ParentId));
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowGridSpinner = false;
        }
    }

    /// <summary>
    /// Same pattern for staff: loads the office's employees and selects all of their staff ids,
    /// replacing the earlier selection.
    /// </summary>
    private async Task LoadEmployeesAsync()
    {
        try
        {
            ShowGridSpinner = true;

            Employees = await EmployeeInfoClient.EmployeeInfoesAsync(ScomsConfig.OfficeId, 1).ConfigureAwait(false);

            Notification.StaffIds.Clear();

            Notification.StaffIds.AddRange(Employees.Select(x => x.StaffId));
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowGridSpinner = false;
        }
    }

    /// <summary>
    /// Header checkbox: ticking replaces the selection with a new list of every loaded parent id;
    /// unticking empties it.
    /// </summary>
    private void AllParentCheckedChanged(bool isChecked)
    {
        if (isChecked)
            Notification.ParentIds = ParentWithStudents.Select(x => x.ParentId).ToList();
        else
            Notification.ParentIds.Clear();
    }

    /// <summary>
    /// Row checkbox: adds or removes one parent id. The header box's ticked state is recomputed
    /// from the counts at the next render.
    /// </summary>
    private void ParentCheckedChanged(bool isChecked, DtoForParentWithStudent parent)
    {
        if (isChecked)
            Notification.ParentIds.Add(parent.ParentId);
        else
            Notification.ParentIds.Remove(parent.ParentId);
    }

    /// <summary>
    /// Header checkbox for staff, the same as for parents: tick selects every loaded employee and
    /// untick empties the list.
    /// </summary>
    private void AllStaffCheckedChanged(bool isChecked)
    {
        if (isChecked)
            Notification.StaffIds = Employees.Select(x => x.StaffId).ToList();
        else
            Notification.StaffIds.Clear();
    }

    /// <summary>
    /// Row checkbox for one employee's staff id.
    /// </summary>
    private void StaffCheckedChanged(bool isChecked, DtoForEmployeeDashboard staff)
    {
        if (isChecked)
            Notification.StaffIds.Add(staff.StaffId);
        else
            Notification.StaffIds.Remove(staff.StaffId);
    }

    /// <summary>
    /// Turning popup off also clears the expiry date, so no stale date is saved and
    /// DisableNoticePrimaryBtn stops requiring one.
    /// </summary>
    private void AllowPopUpCheckedChanged(bool isChecked)
    {
        Notice.AllowPopUp = isChecked;

        if (!isChecked)
            Notice.ExpiredOn = string.Empty;
    }

    private void OnExpiredDateChanged(string date)
    {
        Notice.ExpiredOn = date;
    }

    /// <summary>
    /// Applies the picker's range and reloads the list for it.
    /// </summary>
    private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
    {
        FromDate = dateRange.FromDate;

        ToDate = dateRange.ToDate;

        await LoadNoticesAsync().ConfigureAwait(false);
    }
    #endregion

    #region C# HELPERS
    /// <summary>
    /// The notice panel's primary button is disabled while a save runs, when the title is empty or
    /// whitespace, or when popup is on without an expiry date. Example: a title set, AllowPopUp
    /// true and ExpiredOn empty gives true; unticking popup then gives false.
    /// </summary>
    private bool DisableNoticePrimaryBtn()
    {
        return DisableNoticeDialogPrimaryBtn ||
            string.IsNullOrWhiteSpace(Notice?.Title) ||
            ((Notice?.AllowPopUp ?? false) && string.IsNullOrWhiteSpace(Notice?.ExpiredOn));
    }

    /// <summary>
    /// Audience options for the dropdown: all enum names for a school organisation, otherwise every
    /// name except Student, Parent and Teacher. Names are compared as strings because the dropdown
    /// items are strings that are parsed back into Audience.
    /// </summary>
    private IEnumerable<string> AudienceNames()
    {
        string[] names = System.Enum.GetNames(typeof(Audience));

        if (AuthResponse.TenantOfficesProfile.OrgnType == OrgnTypes.School)
            return names;

        return names.Where(x =>
            x != Audience.Student.ToString() &&
            x != Audience.Parent.ToString() &&
            x != Audience.Teacher.ToString()).ToArray();
    }
    #endregion

    #region RENDER
    /// <summary>
    /// Top-level render: a spinner, or else the toolbar, date picker, search box and notice grid;
    /// then the details component when it is open; then the three dialogs, which always stay in the
    /// tree and are shown or hidden by their ShowDialog flags. Sequence numbers are fixed literals
    /// that the renderer uses to match elements between renders, so they must stay constant and
    /// must not repeat within one builder.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Label", "Loading Notices");
            builder.AddComponentParameter(2, "Centered", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header d-flex gap-1 align-items-md-center p-1 flex-column flex-md-row");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-1");
            // One button per configured sub-menu action; with no sub-menu there are no buttons.
            // Clicks and the disabled state are delegated to ActionService with the action's
            // Function and Method values.
            foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(9);
                builder.AddComponentParameter(10, "Title", action.Title);
                builder.AddComponentParameter(11, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(12, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(15, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(16, "i");
                    iconBuilder.AddAttribute(17, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.OpenElement(19, "div");
            builder.OpenComponent<CYRODEXDateRangePicker>(20);
            builder.AddComponentParameter(21, "FromDate", FromDate);
            builder.AddComponentParameter(22, "ToDate", ToDate);
            builder.AddComponentParameter(23, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
            builder.CloseComponent();
            builder.CloseElement();
            // Empty spacer with auto margins that pushes the search box to the right of the flex
            // header.
            builder.AddMarkupContent(24, "<div class=\"mx-auto\"></div>");
            builder.OpenElement(25, "div");
            builder.OpenComponent<ScomsTextBox>(26);
            builder.AddComponentParameter(27, "Placeholder", "Search...");
            // Search is delegated to the grid captured below, so the grid must have rendered once
            // before typing has an effect.
            builder.AddComponentParameter(28, "OnInput", EventCallback.Factory.Create<string>(this, e => NoticeGridView.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForNotice>>(30);
            builder.AddComponentParameter(31, "DataSource", Notices);
            builder.AddComponentParameter(32, "PageSize", PageSize);
            builder.AddComponentParameter(33, "EnablePagination", true);
            builder.AddComponentParameter(34, "EnableSorting", true);
            builder.AddComponentParameter(35, "EnableHover", true);
            builder.AddAttribute(36, "ChildContent", (RenderFragment)BuildNoticeGridColumns);
            builder.AddComponentReferenceCapture(96, value => NoticeGridView = (ScomsGridView<DtoForNotice>)value);
            builder.CloseComponent();
        }

        if (ShowNoticeDetailsDialog)
        {
            builder.OpenComponent<NoticeDetailsComponent>(97);
            builder.AddComponentParameter(98, "NoticeId", NoticeIdForDetails);
            builder.AddComponentParameter(99, "IsNotice", true);
            // Closing the details component only clears the flag, which removes it from the tree
            // on the next render.
            builder.AddComponentParameter(100, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowNoticeDetailsDialog = false));
            builder.CloseComponent();
        }

        builder.OpenComponent<ScomsDialog>(101);
        builder.AddComponentParameter(102, "PrimaryButtonText", NoticeDialogPrimaryBtnText);
        // Recomputed on every render, so the button enables as soon as the title or expiry becomes
        // valid.
        builder.AddComponentParameter(103, "DisablePrimaryButton", DisableNoticePrimaryBtn());
        builder.AddComponentParameter(104, "ShowAsPanel", true);
        builder.AddComponentParameter(105, "OnClose", EventCallback.Factory.Create<bool>(this, HandleNoticeDialog));
        builder.AddComponentParameter(106, "Width", "500px");
        builder.AddComponentParameter(107, "ThemeColor", ThemeColor);
        builder.AddComponentParameter(108, "ShowDialog", ShowAddNoticeDialog);
        builder.AddAttribute(109, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(110, NoticeDialogTitle)));
        builder.AddAttribute(111, "ChildContent", (RenderFragment)BuildNoticeDialogContent);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDialog>(196);
        builder.AddComponentParameter(197, "PrimaryButtonText", NotificationPrimaryBtnText);
        builder.AddComponentParameter(198, "DisablePrimaryButton", DisableNotificationPrimaryBtn);
        // Publishing runs through this dialog's OnClose with true, and cancelling runs it with
        // false.
        builder.AddComponentParameter(199, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitNotificationAsync));
        builder.AddComponentParameter(200, "ShowAsPanel", true);
        builder.AddComponentParameter(201, "Width", "800px");
        builder.AddComponentParameter(202, "ThemeColor", ThemeColor);
        builder.AddComponentParameter(203, "ShowDialog", ShowNotificationDialog);
        builder.AddAttribute(204, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(205, "Publish Notice")));
        builder.AddAttribute(206, "ChildContent", (RenderFragment)BuildNotificationDialogContent);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDialog>(401);
        builder.AddComponentParameter(402, "DisablePrimaryButton", DisableDeleteConfirmationDialogPrimaryBtn);
        builder.AddComponentParameter(403, "PrimaryButtonText", DeleteConfirmationDialogPrimaryBtnText);
        builder.AddComponentParameter(404, "SecondaryButtonText", "No");
        builder.AddComponentParameter(405, "OnClose", EventCallback.Factory.Create<bool>(this, HandleDeleteConfirmationDialogAsync));
        builder.AddComponentParameter(406, "Width", "400px");
        builder.AddComponentParameter(407, "ShowDialog", ShowDeleteConfirmationDialog);
        builder.AddAttribute(408, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(409, "Confirmation")));
        builder.AddAttribute(410, "ChildContent", (RenderFragment)(contentBuilder =>
            contentBuilder.AddMarkupContent(411, "<h6 class=\"text-black\">Are you sure, you want to delete this notice?</h6>")));
        builder.CloseComponent();
    }

    /// <summary>
    /// Defines the notice grid's five columns: a shortened title, the audience, a Published/Draft
    /// badge, the date and the per-row actions.
    /// </summary>
    private void BuildNoticeGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(37);
        builder.AddAttribute(38, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridColumn>(39);
            columnsBuilder.AddComponentParameter(40, "Heading", "Title");
            columnsBuilder.AddComponentParameter(41, "Field", "Title");
            columnsBuilder.AddComponentParameter(42, "Sortable", true);
            columnsBuilder.AddAttribute(43, "Template", (RenderFragment<object>)(context => titleBuilder => BuildTitleTemplate(titleBuilder, context as DtoForNotice)));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(49);
            columnsBuilder.AddComponentParameter(50, "Heading", "Audience");
            columnsBuilder.AddComponentParameter(51, "Field", "Audience");
            columnsBuilder.AddComponentParameter(52, "Sortable", true);
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(54);
            columnsBuilder.AddComponentParameter(55, "Heading", "Status");
            columnsBuilder.AddComponentParameter(56, "Field", "IsPublished");
            columnsBuilder.AddComponentParameter(57, "Sortable", false);
            columnsBuilder.AddAttribute(58, "Template", (RenderFragment<object>)(context => statusBuilder =>
            {
                DtoForNotice notice = (context as DtoForNotice)!;
                statusBuilder.OpenElement(59, "span");
                // The badge colour and text both come from IsPublished.
                statusBuilder.AddAttribute(60, "class", "badge rounded-pill " + (notice.IsPublished ? "brand-background-color" : "bg-secondary"));
                statusBuilder.AddContent(61, notice.IsPublished ? "Published" : "Draft");
                statusBuilder.CloseElement();
            }));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(63);
            columnsBuilder.AddComponentParameter(64, "Heading", "Date");
            columnsBuilder.AddComponentParameter(65, "Field", "SaveDate");
            columnsBuilder.AddComponentParameter(66, "Sortable", true);
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(68);
            columnsBuilder.AddComponentParameter(69, "Heading", "Action");
            columnsBuilder.AddAttribute(70, "Template", (RenderFragment<object>)(context => actionBuilder => BuildActionTemplate(actionBuilder, (context as DtoForNotice)!)));
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Titles of 50 characters or fewer are shown whole; longer ones go through CustomTextLingth
    /// with a limit of 50. A null notice or title makes the lifted comparison false, so the else
    /// branch renders empty content.
    /// </summary>
    private static void BuildTitleTemplate(RenderTreeBuilder builder, DtoForNotice? notice)
    {
        if (notice?.Title?.Length <= 50)
        {
            builder.OpenElement(44, "span");
            builder.AddContent(45, notice?.Title);
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(46, "span");
            builder.AddContent(47, notice?.Title is string title ? CYRODEX.Shared.StringHelper.StringHelper.CustomTextLingth(title, 50) : null);
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Action buttons for each row, each gated by the sub-menu's permissions; a missing permission
    /// list counts as none.
    /// </summary>
    private void BuildActionTemplate(RenderTreeBuilder builder, DtoForNotice notice)
    {
        if (SubMenu.OperationPermissions?.Contains(PermissionType.View) ?? false)
        {
            builder.OpenComponent<ScomsButton>(71);
            builder.AddComponentParameter(72, "Title", "View");
            builder.AddComponentParameter(73, "ButtonClass", "p-0 m-0 text-black");
            builder.AddComponentParameter(74, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenNoticeDetailsDialog(notice.NoticeId)));
            builder.AddAttribute(75, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(76, "<i class=\"fa fa-eye\"></i>")));
            builder.CloseComponent();
        }

        // Edit, publish and delete are offered only while the notice is unpublished, and edit and
        // publish both require the Update permission.
        if (!notice.IsPublished)
        {
            if (SubMenu.OperationPermissions?.Contains(PermissionType.Update) ?? false)
            {
                builder.OpenComponent<ScomsButton>(77);
                builder.AddComponentParameter(78, "Title", "Edit");
                builder.AddComponentParameter(79, "ButtonClass", "p-0 m-0 text-black");
                builder.AddComponentParameter(80, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenNoticeDialogAsync(notice.NoticeId)));
                builder.AddAttribute(81, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(82, "<i class=\"fa fa-edit\"></i>")));
                builder.CloseComponent();

                builder.OpenComponent<ScomsButton>(84);
                builder.AddComponentParameter(85, "Title", "Publish");
                builder.AddComponentParameter(86, "ButtonClass", "p-0 m-0 brand-color");
                builder.AddComponentParameter(87, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenNotificationDialogAsync(notice)));
                builder.AddAttribute(88, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(89, "<i class=\"fa fa-upload\"></i>")));
                builder.CloseComponent();
            }

            if (SubMenu.OperationPermissions?.Contains(PermissionType.Delete) ?? false)
            {
                builder.OpenComponent<ScomsButton>(90);
                builder.AddComponentParameter(91, "Title", "Delete");
                builder.AddComponentParameter(92, "ButtonClass", "p-0 m-0 text-danger");
                builder.AddComponentParameter(93, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDeleteConfirmationDialog(notice)));
                builder.AddAttribute(94, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(95, "<i class=\"fa fa-trash\"></i>")));
                builder.CloseComponent();
            }
        }
    }

    /// <summary>
    /// Body of the create/edit panel. While the notice is loading only a spinner renders, so the
    /// form waits for OpenNoticeDialogAsync to finish.
    /// </summary>
    private void BuildNoticeDialogContent(RenderTreeBuilder builder)
    {
        if (NoticeDialogSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(112);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(113, "div");
        builder.AddAttribute(114, "class", "mb-2");
        builder.OpenComponent<ScomsDropdownList<Audience, string>>(115);
        builder.AddComponentParameter(116, "EnableFilter", true);
        builder.AddComponentParameter(117, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(118, "Label", "Audience");
        builder.AddComponentParameter(119, "DataSource", AudienceNames());
        // The dropdown items are enum names; the value parses a name back to Audience and the text
        // shows its description.
        builder.AddComponentParameter(120, "GetItemValue", (Func<string, Audience>)(item => System.Enum.Parse<Audience>(item)));
        builder.AddComponentParameter(121, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription(System.Enum.Parse<Audience>(item))));
        builder.AddComponentParameter(122, "Placeholder", "Audience");
        builder.AddComponentParameter(123, "SelectedValue", Notice.Audience);
        builder.AddComponentParameter(124, "SelectedValueChanged", EventCallback.Factory.Create<Audience>(this, value => Notice.Audience = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(125, "div");
        builder.AddAttribute(126, "class", "mb-2");
        builder.OpenComponent<ScomsTextBox>(127);
        builder.AddComponentParameter(128, "Label", "Title");
        builder.AddComponentParameter(129, "Placeholder", "Title");
        builder.AddComponentParameter(130, "Multiline", true);
        builder.AddComponentParameter(131, "MultilineRow", "2");
        builder.AddComponentParameter(132, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(133, "Value", Notice.Title);
        builder.AddComponentParameter(134, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Notice.Title = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(136, "div");
        builder.AddAttribute(137, "class", "mb-2 d-flex align-items-center gap-2");
        builder.OpenComponent<ScomsCheckbox>(138);
        builder.AddComponentParameter(139, "Checked", Notice.AllowPopUp);
        builder.AddComponentParameter(140, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllowPopUpCheckedChanged));
        builder.AddComponentParameter(141, "Label", "Allow Popup");
        builder.CloseComponent();
        if (Notice.AllowPopUp)
        {
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "flex-grow-1");
            builder.AddMarkupContent(144, "<label class=\"scoms-label\">Expires On<span class=\"text-danger\">*</span></label>");
            builder.OpenComponent<DatePickerComponent>(145);
            builder.AddComponentParameter(146, "SelectedDate", Notice.ExpiredOn);
            builder.AddComponentParameter(147, "OnSelect", EventCallback.Factory.Create<string>(this, OnExpiredDateChanged));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.OpenElement(149, "div");
        builder.AddAttribute(150, "class", "mb-2");
        builder.AddMarkupContent(151, "<label class=\"scoms-label\">Description<span class=\"text-danger\">*</span></label>");
        builder.OpenComponent<ScomsRichEditor>(152);
        builder.AddComponentParameter(153, "Placeholder", "Write description...");
        builder.AddAttribute(154, "ToolbarContent", (RenderFragment)BuildEditorToolbar);
        // An existing notice seeds the editor with its stored HTML, rendered as raw markup; a new
        // notice starts empty.
        builder.AddAttribute(179, "EditorContent", (RenderFragment)(editorBuilder =>
        {
            if (Notice.NoticeId > 0)
                editorBuilder.AddContent(180, (MarkupString)Notice.Notice);
        }));
        builder.AddComponentReferenceCapture(181, value => RichEditor = (ScomsRichEditor)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(183, "div");
        builder.OpenComponent<InputFile>(184);
        // Each pick goes to OnInputFileChangedAsync, which replaces the files in the pending
        // multipart body.
        builder.AddComponentParameter(185, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChangedAsync));
        builder.AddComponentParameter(186, "class", "form-control form-control-sm");
        builder.AddComponentParameter(187, "multiple", "true");
        builder.CloseComponent();
        builder.CloseElement();

        // Images already attached to a saved notice are shown below the file input.
        if (Notice?.NoticeId > 0)
        {
            builder.OpenElement(188, "div");
            builder.AddAttribute(189, "class", "mt-1");
            foreach (string imageUrl in Notice.ImageUrls)
            {
                builder.OpenElement(190, "img");
                builder.AddAttribute(191, "src", imageUrl);
                builder.AddAttribute(192, "alt", "Assignment Image");
                builder.AddAttribute(193, "class", "img-fluid");
                builder.AddAttribute(194, "style", "width: 100%;height: auto");
                builder.CloseElement();
            }
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Static toolbar markup for the rich editor using ql- class names: a header select whose blank
    /// first option is plain text, followed by heading levels 1 to 5, then buttons for text styles,
    /// colours, lists and links.
    /// </summary>
    private static void BuildEditorToolbar(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "select");
        builder.AddAttribute(1, "class", "ql-header");
        builder.OpenElement(2, "option");
        builder.AddAttribute(3, "selected");
        builder.CloseElement();
        for (int headerLevel = 1; headerLevel <= 5; headerLevel++)
        {
            builder.OpenElement(4, "option");
            builder.AddAttribute(5, "value", headerLevel.ToString());
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(6, "<span class=\"ql-formats\"><button class=\"ql-bold\"></button>\n<button class=\"ql-italic\"></button>\n<button class=\"ql-underline\"></button>\n<button class=\"ql-strike\"></button></span>\n");
        builder.AddMarkupContent(7, "<span class=\"ql-formats\"><select class=\"ql-color\"></select>\n<select class=\"ql-background\"></select></span>\n");
        builder.AddMarkupContent(8, "<span class=\"ql-formats\"><button class=\"ql-list\" value=\"ordered\"></button>\n<button class=\"ql-list\" value=\"bullet\"></button></span>\n");
        builder.AddMarkupContent(9, "<span class=\"ql-formats\"><button class=\"ql-link\"></button></span>");
    }

    /// <summary>
    /// Publish dialog body: the notice's title and HTML shown read-only, its images beside them,
    /// then recipient controls chosen by the notice's Audience.
    /// </summary>
    private void BuildNotificationDialogContent(RenderTreeBuilder builder)
    {
        if (NoticeDialogSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(207);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(208, "div");
        builder.AddAttribute(209, "class", "p-2");

        builder.OpenElement(210, "div");
        builder.AddAttribute(211, "class", "mb-1");
        builder.OpenComponent<ScomsTextBox>(212);
        builder.AddComponentParameter(213, "ReadOnly", true);
        builder.AddComponentParameter(214, "Label", "Title");
        builder.AddComponentParameter(215, "Placeholder", "Title");
        builder.AddComponentParameter(216, "Multiline", true);
        builder.AddComponentParameter(217, "MultilineRow", "2");
        builder.AddComponentParameter(218, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(219, "Value", NoticeDetailsForNotification.Title);
        builder.AddComponentParameter(220, "ValueChanged", EventCallback.Factory.Create<string>(this, value => NoticeDetailsForNotification.Title = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(222, "div");
        builder.AddAttribute(223, "class", "mb-2");
        builder.OpenElement(224, "div");
        builder.AddAttribute(225, "class", "row");
        builder.OpenElement(226, "div");
        // The description takes 8 of 12 columns when the notice has images, leaving 4 for them;
        // otherwise it spans the full width.
        builder.AddAttribute(227, "class", NoticeDetailsForNotification?.ImageUrls?.Any() == true ? "col-md-8" : "col-md-12");
        builder.OpenElement(228, "div");
        builder.AddMarkupContent(229, "<label class=\"scoms-label\">Description<span class=\"text-danger\">*</span></label>");
        builder.OpenComponent<ScomsRichEditor>(230);
        builder.AddComponentParameter(231, "Placeholder", "Write description...");
        builder.AddComponentParameter(232, "ReadOnly", true);
        builder.AddAttribute(233, "ToolbarContent", (RenderFragment)BuildEditorToolbar);
        builder.AddAttribute(258, "EditorContent", (RenderFragment)(editorBuilder =>
            editorBuilder.AddContent(259, (MarkupString)NoticeDetailsForNotification!.Notice)));
        builder.AddComponentReferenceCapture(260, value => RichEditor = (ScomsRichEditor)value);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(262, "div");
        builder.AddAttribute(263, "class", "col-md-4");
        foreach (string imageUrl in NoticeDetailsForNotification!.ImageUrls)
        {
            builder.OpenElement(264, "img");
            builder.AddAttribute(265, "src", imageUrl);
            builder.AddAttribute(266, "alt", "Assignment Image");
            builder.AddAttribute(267, "class", "img-fluid");
            builder.AddAttribute(268, "style", "width: 100%;height: 260px; object-fit: cover; object-position: center");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(269, "<hr>");

        // Teacher and Staff show the staff grid with select boxes; Student and Parent, below, show
        // the Global switch, the level, class and section filters and the parent grid.
        if (NoticeDetailsForNotification.Audience is Audience.Teacher or Audience.Staff)
        {
            if (ShowGridSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(270);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<DtoForEmployeeDashboard>>(271);
                builder.AddComponentParameter(272, "DataSource", Employees);
                builder.AddComponentParameter(273, "Height", "200px");
                builder.AddComponentParameter(274, "MaxHeight", "200px");
                builder.AddAttribute(275, "ChildContent", (RenderFragment)BuildStaffGridColumns);
                builder.CloseComponent();
            }
        }

        if (NoticeDetailsForNotification.Audience is Audience.Student or Audience.Parent)
        {
            builder.OpenElement(308, "div");
            builder.AddAttribute(309, "class", "d-flex gap-2 align-items-md-end");
            builder.OpenComponent<ScomsCheckbox>(310);
            builder.AddComponentParameter(311, "Checked", Notification.IsGlobalNotice);
            builder.AddComponentParameter(312, "CheckedChanged", EventCallback.Factory.Create<bool>(this, IsGlobalCheckedChangedAsync));
            builder.AddComponentParameter(313, "Label", "Global");
            builder.CloseComponent();
            // The filters render only for a non-global notice; IsGlobalCheckedChangedAsync clears
            // the matching fields when Global is ticked.
            if (!Notification.IsGlobalNotice)
            {
                builder.OpenElement(314, "div");
                builder.AddAttribute(315, "class", "flex-grow-1");
                builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(316);
                builder.AddComponentParameter(317, "EnableFilter", true);
                builder.AddComponentParameter(318, "FloatingLabel", true);
                builder.AddComponentParameter(319, "Label", "Level");
                builder.AddComponentParameter(320, "SelectedValue", LevelId);
                builder.AddComponentParameter(321, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                builder.AddComponentParameter(322, "DataSource", Levels);
                builder.AddComponentParameter(323, "GetItemValue", (Func<DtoForLevels, short>)(item => item.LevelId));
                builder.AddComponentParameter(324, "GetItemText", (Func<DtoForLevels, string>)(item => item.LevelName));
                builder.AddComponentParameter(325, "Placeholder", "Class");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(327, "div");
                builder.AddAttribute(328, "class", "flex-grow-1");
                builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(329);
                builder.AddComponentParameter(330, "EnableFilter", true);
                builder.AddComponentParameter(331, "FloatingLabel", true);
                builder.AddComponentParameter(332, "Label", "Class");
                builder.AddComponentParameter(333, "SelectedValue", (short)Notification.ClassId);
                builder.AddComponentParameter(334, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
                builder.AddComponentParameter(335, "DataSource", FilteredClasses);
                builder.AddComponentParameter(336, "GetItemValue", (Func<DtoForStudentClasses, short>)(item => item.ClassId));
                builder.AddComponentParameter(337, "GetItemText", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
                builder.AddComponentParameter(338, "Placeholder", "Class");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(339, "div");
                builder.AddAttribute(340, "class", "flex-grow-1");
                builder.OpenComponent<ScomsCheckbox>(341);
                builder.AddComponentParameter(342, "Checked", Notification.AllSections);
                builder.AddComponentParameter(343, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllSectionsChangedAsync));
                builder.AddComponentParameter(344, "Label", "All Sections");
                builder.CloseComponent();
                builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(346);
                builder.AddComponentParameter(347, "EnableFilter", true);
                // The section choice is locked while All Sections is ticked, since SectionId is
                // then 0.
                builder.AddComponentParameter(348, "ReadOnly", Notification.AllSections);
                builder.AddComponentParameter(349, "DataSource", SectionsByClass);
                builder.AddComponentParameter(350, "GetItemValue", (Func<DtoForStudentSection, short>)(item => item.SectionID));
                builder.AddComponentParameter(351, "GetItemText", (Func<DtoForStudentSection, string>)(item => item.SectionName));
                builder.AddComponentParameter(352, "Placeholder", "Section");
                builder.AddComponentParameter(353, "SelectedValue", (short)Notification.SectionId);
                builder.AddComponentParameter(354, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();

            // The parent grid is hidden for a global notice, matching the cleared ParentIds.
            if (!Notification.IsGlobalNotice)
            {
                builder.OpenElement(355, "div");
                builder.AddAttribute(356, "class", "mt-2");
                if (ShowGridSpinner)
                {
                    builder.OpenComponent<ScomsSpinner>(357);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<ScomsGridView<DtoForParentWithStudent>>(358);
                    builder.AddComponentParameter(359, "DataSource", ParentWithStudents);
                    builder.AddComponentParameter(360, "Height", "200px");
                    builder.AddComponentParameter(361, "MaxHeight", "200px");
                    builder.AddAttribute(362, "ChildContent", (RenderFragment)BuildParentGridColumns);
                    builder.CloseComponent();
                }
                builder.CloseElement();
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Staff grid: a select column whose header box is ticked when every loaded employee is
    /// selected, plus name, gender and position columns.
    /// </summary>
    private void BuildStaffGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(276);
        builder.AddAttribute(277, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridColumn>(278);
            columnsBuilder.AddComponentParameter(279, "Heading", "Select All");
            columnsBuilder.AddAttribute(280, "HeadingTemplate", (RenderFragment)(headingBuilder =>
            {
                headingBuilder.OpenElement(281, "div");
                headingBuilder.AddAttribute(282, "class", "d-flex align-items-center");
                headingBuilder.OpenComponent<ScomsCheckbox>(283);
                // Example: 12 employees with 12 selected ids shows the box ticked; unticking one
                // row leaves 11 and the header box unticked.
                headingBuilder.AddComponentParameter(284, "Checked", Notification.StaffIds.Count == Employees.Count);
                headingBuilder.AddComponentParameter(285, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllStaffCheckedChanged));
                headingBuilder.CloseComponent();
                headingBuilder.CloseElement();
            }));
            columnsBuilder.AddAttribute(286, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                DtoForEmployeeDashboard staff = (context as DtoForEmployeeDashboard)!;
                cellBuilder.OpenElement(287, "div");
                cellBuilder.AddAttribute(288, "class", "d-flex align-items-center");
                cellBuilder.OpenComponent<ScomsCheckbox>(289);
                cellBuilder.AddComponentParameter(290, "Checked", Notification.StaffIds.Contains(staff.StaffId));
                // The lambda captures this row's staff, so the handler knows which id to add or
                // remove.
                cellBuilder.AddComponentParameter(291, "CheckedChanged", EventCallback.Factory.Create<bool>(this, e => StaffCheckedChanged(e, staff)));
                cellBuilder.CloseComponent();
                cellBuilder.CloseElement();
            }));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(293);
            columnsBuilder.AddComponentParameter(294, "Field", "FirstName");
            columnsBuilder.AddComponentParameter(295, "Heading", "First Name");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(297);
            columnsBuilder.AddComponentParameter(298, "Field", "LastName");
            columnsBuilder.AddComponentParameter(299, "Heading", "Last Name");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(301);
            columnsBuilder.AddComponentParameter(302, "Field", "Gender");
            columnsBuilder.AddComponentParameter(303, "Heading", "Gender");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(305);
            columnsBuilder.AddComponentParameter(306, "Field", "PositionName");
            columnsBuilder.AddComponentParameter(307, "Heading", "Position");
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Parent grid with the same select-all pattern, followed by parent, student, contact and bus
    /// stop columns.
    /// </summary>
    private void BuildParentGridColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(363);
        builder.AddAttribute(364, "ChildContent", (RenderFragment)(columnsBuilder =>
        {
            columnsBuilder.OpenComponent<GridColumn>(365);
            columnsBuilder.AddComponentParameter(366, "Field", "FatherName");
            columnsBuilder.AddComponentParameter(367, "Heading", "Select All");
            columnsBuilder.AddAttribute(368, "HeadingTemplate", (RenderFragment)(headingBuilder =>
            {
                headingBuilder.OpenElement(369, "div");
                headingBuilder.AddAttribute(370, "class", "d-flex align-items-center");
                headingBuilder.OpenComponent<ScomsCheckbox>(371);
                // ParentWithStudents is an IEnumerable, so Count() is evaluated again on each
                // render.
                headingBuilder.AddComponentParameter(372, "Checked", Notification.ParentIds.Count == ParentWithStudents.Count());
                headingBuilder.AddComponentParameter(373, "CheckedChanged", EventCallback.Factory.Create<bool>(this, AllParentCheckedChanged));
                headingBuilder.CloseComponent();
                headingBuilder.CloseElement();
            }));
            columnsBuilder.AddAttribute(374, "Template", (RenderFragment<object>)(context => cellBuilder =>
            {
                DtoForParentWithStudent parent = (context as DtoForParentWithStudent)!;
                cellBuilder.OpenElement(375, "div");
                cellBuilder.AddAttribute(376, "class", "d-flex align-items-center");
                cellBuilder.OpenComponent<ScomsCheckbox>(377);
                cellBuilder.AddComponentParameter(378, "Checked", Notification.ParentIds.Contains(parent.ParentId));
                // The lambda captures this row's parent, so the handler knows which id to add or
                // remove.
                cellBuilder.AddComponentParameter(379, "CheckedChanged", EventCallback.Factory.Create<bool>(this, e => ParentCheckedChanged(e, parent)));
                cellBuilder.CloseComponent();
                cellBuilder.CloseElement();
            }));
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(381);
            columnsBuilder.AddComponentParameter(382, "Field", "FatherName");
            columnsBuilder.AddComponentParameter(383, "Heading", "Father's Name");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(385);
            columnsBuilder.AddComponentParameter(386, "Field", "MotherName");
            columnsBuilder.AddComponentParameter(387, "Heading", "Mother's Name");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(389);
            columnsBuilder.AddComponentParameter(390, "Field", "StudentName");
            columnsBuilder.AddComponentParameter(391, "Heading", "Student's Name");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(393);
            columnsBuilder.AddComponentParameter(394, "Field", "PrimaryContact");
            columnsBuilder.AddComponentParameter(395, "Heading", "Message Send To");
            columnsBuilder.CloseComponent();

            columnsBuilder.OpenComponent<GridColumn>(397);
            columnsBuilder.AddComponentParameter(398, "Field", "BusStopName");
            columnsBuilder.AddComponentParameter(399, "Heading", "Bus Stop");
            columnsBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
    #endregion
}
