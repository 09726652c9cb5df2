/*
 * Lets a school user browse homework for one class section within a date range, and add or edit
 * homework with rich text and photos. Initialization reads the roles and the stored office and
 * auth data, then loads levels. It then cascades from level to class to section to the assignment
 * fetch, and each step picks the first available choice. Users with the "School Admin" or "Orgn
 * Admin" role load every class, section and subject; other users get only what is assigned to
 * their staff id. The entry dialog collects photos into a shared multipart holder, and on save it
 * posts them with the serialized assignment and reloads the list. All markup is built by hand in
 * BuildRenderTree and its render helpers.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.RichEditor;
using Allevik.Scoms.Shared.Components.Schedule;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.Homework;

/// <summary>
/// Keeps all UI state in public properties that the render helpers read directly. Event handlers
/// change this state, and the page rerenders either automatically after an EventCallback or through
/// the explicit InvokeAsync(StateHasChanged) calls.
/// </summary>
public class HomeworkComponent : ComponentBase
    {
        #region Injections

        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public ILevelsClient LevelsClient { get; set; }
        [Inject] public IEmployeeInfoClient EmployeeInfoClient { get; set; }
        [Inject] public IClassSubjectService ClassSubjectService { get; set; }
        [Inject] public IStudentClassClient StudentClassClient { get; set; }
        [Inject] public IStudentSectionClient StudentSectionClient { get; set; }
        /// <summary>
        /// Returns the classes and sections assigned to a staff member for a year, and is used only
        /// for users without an admin role.
        /// </summary>
        [Inject] public CYRODEX.Client.Interface.HRM.IAssignmentClient HrmAssignmentClient { get; set; }
        /// <summary>
        /// Fetches, submits and updates the homework records themselves; the full namespace
        /// separates it from the HRM client, which has the same interface name.
        /// </summary>
        [Inject] public CYRODEX.Client.Interface.General.IAssignmentClient AssignmentClient { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        /// <summary>
        /// Read only during initialization, for the "officeDetails" and "orgnInfo" entries.
        /// </summary>
        [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }

        #endregion

        #region Parameters

        /// <summary>
        /// Used with ApplicationUrl and MenuUrl to look up the sub-menu whose actions become header
        /// buttons; a leading slash is prepended to both URLs before the lookup.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// Passed straight to the file upload component in the entry form and never invoked here,
        /// as is FileUploadFromMobile.
        /// </summary>
        [Parameter] public Func<Task<string>> StartCamera { get; set; }
        [Parameter] public Func<Task<string>> FileUploadFromMobile { get; set; }
        /// <summary>
        /// When the host supplies this callback, clicking the preview image passes the image URL to
        /// it; otherwise the URL opens in a new browser tab.
        /// </summary>
        [Parameter] public EventCallback<string> NavigateTo { get; set; }

        #endregion

        #region Collections
        
        /// <summary>
        /// Homework shown in the schedule for the selected class and section, newest SaveDate
        /// first, and replaced as a whole on each refresh.
        /// </summary>
        public List<DtoForAssignment> Assignments { get; set; }
        /// <summary>
        /// The record edited in the entry dialog: a new instance for an add, or the record fetched
        /// by id for an edit. Save fills in its office, year, staff, user, tenant and file fields
        /// before serializing it.
        /// </summary>
        public DtoForAssignment? Assignment { get; set; }
        /// <summary>
        /// The page's current filter; 0 means nothing is selected, and a ClassId or SectionId of 0
        /// stops the cascade before assignments are fetched.
        /// </summary>
        public short LevelId { get; set; } = 0;
        public short ClassId { get; set; } = 0;
        public short SectionId { get; set; } = 0;
        public List<DtoForLevels>? Levels { get; set; }
        /// <summary>
        /// For non-admin users this holds every class assigned to the teacher for the year, which
        /// can span several levels, so the default class is chosen by matching LevelId.
        /// </summary>
        public List<DtoForStudentClasses> Classes { get; set; }
        /// <summary>
        /// Starts as the same list instance as the header's Classes. A class change inside the form
        /// replaces only SectionsForEntryForm, so the header's Sections stay as they were.
        /// </summary>
        public List<DtoForStudentClasses> ClassesForEntryForm { get; set; }
        public List<DtoForStudentSection>? Sections { get; set; }
        public List<DtoForStudentSection> SectionsForEntryForm { get; set; }
        /// <summary>
        /// Subjects offered in the entry form for Assignment.ClassId; the list may repeat a
        /// SubjectId, and the dropdown collapses the repeats.
        /// </summary>
        public List<DtoForClassSubject>? Subjects { get; set; }

        #endregion

        #region Objects

        public DtoForOfficeDetail? OfficeDetail { get; set; }
        /// <summary>
        /// Supplies StaffId, UserId and OrgnId for requests and saves; its UserId is also compared
        /// with each card's UserId to decide who sees the edit button.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }

        #endregion

        #region Boolean

        /// <summary>
        /// Stays true for the whole initialization, and during that time BuildRenderTree draws only
        /// a spinner instead of the schedule.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public DtoForSubMenus? SubMenu { get; set; }
        public bool ShowEntryDialog { get; set; }
        /// <summary>
        /// The details panel reads this flag as well, so while the entry dialog is loading the
        /// details panel also shows a spinner.
        /// </summary>
        public bool ShowEntryDialogSpinner { get; set; } = false;
        /// <summary>
        /// Set while a save runs so the primary button cannot start a second save before the first
        /// ends; the save's finally block clears it.
        /// </summary>
        public bool DisableEntryDialogPrimaryBtn { get; set; }

        #endregion

        #region Strings

        public string? EntryDialogPrimaryBtnText { get; set; }
        public string EntryDialogTitle { get; set; }
        /// <summary>
        /// Collects the photo parts browsed or captured in the entry dialog. Each opening of the
        /// dialog replaces it with an empty instance, and a save copies its parts into a new form
        /// instead of sending it directly.
        /// </summary>
        public MultipartFormDataContent DataContext { get; set; }

        #endregion

        #region Components

        /// <summary>
        /// Captured from the editor in the entry form; a save reads the HTML from it, so the form
        /// must have rendered the editor first.
        /// </summary>
        public ScomsRichEditor? RichEditor { get; set; }

        #endregion

        #region Details

        /// <summary>
        /// The card that was clicked; the details panel reads its class, section, subject, HTML and
        /// image URLs.
        /// </summary>
        public DtoForAssignment? AssignmentDetails { get; set; }
        public bool ShowAssignmentDetailsPanel { get; set; }

        #endregion

        #region List

        public List<string>? Roles { get; set; }

        #endregion

        #region Pagination

        /// <summary>
        /// Filled from the browser's "calculatePageSize" function during initialization.
        /// </summary>
        public int PageSize { get; set; }

        #endregion

        #region ImageCapture

        /// <summary>
        /// Data URLs of camera captures in the current dialog. Only the first one is previewed, and
        /// the list is cleared each time assignments reload.
        /// </summary>
        public List<string>? ImagesForPreview { get; set; }

        #endregion

        /// <summary>
        /// Both ends of the date filter start as today's Nepali-calendar date in string form, so
        /// the first fetch covers a single day; the schedule's date range control replaces them
        /// later.
        /// </summary>
        public string? FromDate { get; set; } = NepDate.NepaliDate.Now.ToString();
        public string? ToDate { get; set; } = NepDate.NepaliDate.Now.ToString();
        public bool ShowImagePreviewDialog { get; set; }
        public string? PreviewImageUrl { get; set; }
        /// <summary>
        /// Stays null until the schedule renders and the reference capture fills it. The refresh
        /// uses ?. because the first refresh runs during initialization, when the spinner is shown
        /// instead of the schedule.
        /// </summary>
        public CYRODEXSchedule<DtoForAssignment> HomeworkSchedule { get; set; } = null!;

        #region Component Initialization and Lifecycle Methods

        protected override async Task OnInitializedAsync()
        {
            // Allows one retry: the first HttpRequestException reruns every step from the sub-menu
            // lookup onward, and a second one is reported through the shared handler.
            var isRetried = false;

            // The loop is left only through a return: on success, on a second HTTP failure, or on
            // any other exception. The finally block clears the spinner on every pass, and the
            // next pass sets it again.
            while (true)
            {
                try
                {
                    ShowSpinner = true;

                    // Fetching Subnenu
                    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                    // Roles are read before any list is fetched because every later load uses them
                    // to choose between the admin endpoints and the teacher-assigned endpoints.
                    Roles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider)
                        .ConfigureAwait(false);
                    
                    PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize")
                        .ConfigureAwait(false);

                    // Both local storage entries are needed: OfficeDetail.TypeId selects the
                    // levels, and AuthResponse supplies the staff id for teachers. A missing
                    // officeDetails entry makes the levels call throw a NullReferenceException,
                    // which the general catch shows as a toast.
                    OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails")
                        .ConfigureAwait(false);
                    
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                        .ConfigureAwait(false);

                    Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId)
                        .ConfigureAwait(false);

                    // Selects the first level, or 0 when the list is empty or null; the cascade
                    // then fills classes, sections and assignments for that choice.
                    LevelId = Levels?.FirstOrDefault()?.LevelId ?? 0;
                    
                    // This call is awaited inside the try, so an HTTP failure anywhere in the
                    // cascade also triggers the retry of the whole initialization.
                    await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
                    return;
                }
                catch (HttpRequestException httpEx)
                {
                    if (isRetried)
                    {
                        // Here to handle Http Request Exception idf-401 UnAuthorized Exception
                        HandleException.HttpRequestException(httpEx, ToastService, null);
                        return;
                    }

                    // Retrying the whole initialization once before reporting the failure
                    isRetried = true;
                }
                catch (Exception e)
                {
                    // Non-HTTP failures are not retried; the message appears as a toast and the
                    // page keeps whatever lists were filled before the failure.
                    ToastService.ShowError(e.Message);
                    return;
                }
                finally
                {
                    ShowSpinner = false;
                }
            }
        }
        
        /// <summary>
        /// Fetches assignments for ClassId and SectionId between FromDate and ToDate. Every failure
        /// is caught and shown as a toast, so callers need no handling of their own.
        /// </summary>
        private async Task RefreshAssignmentsAsync()
        {
            try
            {
                // This null-conditional assignment is skipped while the schedule has not rendered
                // yet.
                HomeworkSchedule?.ShowSpinner = true;

                Assignments = await AssignmentClient.GetAssignmentBySectionAsync(classId: ClassId, sectionId: SectionId, fromDate: FromDate, toDate: ToDate)
                    .ConfigureAwait(false);

                // Sorted newest first; for example, SaveDates on the 1st, 5th and 3rd come out as
                // the 5th, the 3rd, then the 1st.
                Assignments = Assignments.OrderByDescending(x => x.SaveDate).ToList();
                
                // A successful save ends with this refresh, so clearing the captures here means
                // the next dialog opens without the previous preview.
                ImagesForPreview?.Clear();
            }
            catch (Exception ex) when (ex is HttpRequestException httpEx)
            {
                // Here to handle Http Request Exception idf-401 UnAuthorized Exception
                HandleException.HttpRequestException(httpEx, ToastService, null);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                HomeworkSchedule?.ShowSpinner = false;
                // Goes through InvokeAsync so the rerender is dispatched on the component's
                // renderer, even though the awaits above may have resumed elsewhere because of
                // ConfigureAwait(false).
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Level step of the cascade: loads the classes, picks the first class of this level and
        /// continues into the class step. Exceptions are not caught here and go back to the caller.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;

            // Admins get every class of the level; other users get the classes assigned to their
            // staff id for ScomsConfig.UserYear. On that path, casting a null staff id to short
            // throws InvalidOperationException.
            if (Roles.Contains("School Admin") || Roles.Contains("Orgn Admin"))
            {
                Classes = await StudentClassClient.GetClassesAsync(LevelId)
                    .ConfigureAwait(false);
            }
            else
            {
                // Fetching Classes By TeacherId and YearId
                Classes = await HrmAssignmentClient.GetTeacherAssignedClassAsync(
                        (short)AuthResponse?.EmployeeInfo?.StaffId!,
                        ScomsConfig.UserYear)
                    .ConfigureAwait(false);   
            }

            // For example, a teacher with classes in levels 1 and 2 who picks level 2 gets the
            // first class whose LevelId is 2. When nothing matches, ClassId stays 0 and the later
            // steps are skipped, so Sections and Assignments keep their earlier contents.
            ClassId = Classes.FirstOrDefault(x => x.LevelId == LevelId)?.ClassId ?? 0;

            if (ClassId > 0)
            {
                await OnClassChangedAsync(ClassId).ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Class step of the cascade: loads the sections for classId, selects the first one and
        /// refreshes the assignments.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            ClassId = classId;

            // A class id of 0 only records the choice; nothing is fetched.
            if (classId > 0)
            {
                // Fetching Sections By TeacherId, YearId, sectionId
                if (Roles.Contains("School Admin") || Roles.Contains("Orgn Admin"))
                {
                    Sections = await StudentSectionClient.StudentSectionsAsync(classId)
                        .ConfigureAwait(false);
                }
                else
                {
                    // Fetching Sections By TeacherId and YearId
                    Sections = await HrmAssignmentClient.GetTeacherAssignedSectionAsync(
                            (short)AuthResponse?.EmployeeInfo?.StaffId!,
                            ScomsConfig.UserYear, ClassId)
                        .ConfigureAwait(false);
                }

                // The first section becomes the selection; an empty list gives 0 and takes the
                // error branch below.
                SectionId = Sections.FirstOrDefault()?.SectionID ?? 0;

                if (SectionId > 0)
                {
                    await RefreshAssignmentsAsync().ConfigureAwait(false);
                }
                else
                {
                    // With no section, the schedule list is emptied in place instead of still
                    // showing the previous class's homework.
                    ToastService.ShowError("No section found for the selected class");
                    Assignments?.Clear();
                }
            }
        }
        
        /// <summary>
        /// Section step, the last link of the cascade; it refreshes only when a real section is
        /// chosen.
        /// </summary>
        private async Task OnSectionChangedAsync(short sectionId)
        {
            SectionId = sectionId;

            // A value of 0 records the choice but keeps the current list on screen.
            if (sectionId <= 0)
            {
                return;
            }
            
            await RefreshAssignmentsAsync().ConfigureAwait(false);
        }
        
        /// <summary>
        /// Fills Subjects for Assignment.ClassId, so callers must set that id first. A failure ends
        /// in a toast and leaves Subjects unchanged.
        /// </summary>
        private async Task LoadSubjectsAsync()
        {
            try
            {
                // Admins get every subject of the class for the year and office. Other users get
                // all subjects assigned to their staff id, mapped into DtoForClassSubject and then
                // narrowed to those whose ClassId equals Assignment.ClassId.
                if (Roles.Contains("School Admin") || Roles.Contains("Orgn Admin"))
                {
                    // Fetching Subjects By ClassId Async
                    Subjects = await ClassSubjectService.ClassWiseSubjectAsync((short)Assignment?.ClassId!, 
                        ScomsConfig.UserYear, ScomsConfig.OfficeId)
                        .ConfigureAwait(false);
                }
                else
                {
                    // Fetching Subjects By TeacherId and YearId
                    var teachersSubjects = await EmployeeInfoClient.GetTeacherSubjectsAsync((short)AuthResponse?.EmployeeInfo?.StaffId!, ScomsConfig.OfficeId, ScomsConfig.UserYear)
                        .ConfigureAwait(false);
                    
                    // Selecting Class.SubjectName as subject.SubjectName
                    Subjects = teachersSubjects
                        .Select(x => new DtoForClassSubject
                        {
                            SubjectId = x.SubjectId,
                            SubjectName = x.SubjectName,
                            ClassId = x.ClassId
                        })
                        .Where(x => x.ClassId == Assignment?.ClassId).ToList();
                }
            }
            catch (Exception ex) when (ex is HttpRequestException httpEx)
            {
                // Here to handle Http Request Exception idf-401 UnAuthorized Exception
                HandleException.HttpRequestException(httpEx, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        #endregion

        #region Entry Dialog Methods
        
        /// <summary>
        /// Opens the entry dialog for assignmentId. An id of 0 starts a new assignment, and any id
        /// above 0 loads that record for editing.
        /// </summary>
        private async Task OpenEntryDialogAsync(int assignmentId)
        {
            try
            {
                // The dialog is shown first with its spinner, so it is visible while the record
                // and subjects load; the finally block hides the spinner and rerenders.
                ShowEntryDialog = true;
                ShowEntryDialogSpinner = true;

                DisableEntryDialogPrimaryBtn = false;
                // For example, id 42 gives "Update" and "Update Assignment", while id 0 gives
                // "Save" and "Add Assignment".
                EntryDialogPrimaryBtnText = assignmentId > 0 ? "Update" : "Save";
                EntryDialogTitle = assignmentId > 0 ? "Update Assignment" : "Add Assignment";

                Assignment = assignmentId > 0
                    ? await AssignmentClient.GetAssignmentAsync(assignmentId)
                        .ConfigureAwait(false)
                    : new();
                
                // The class is set before LoadSubjectsAsync because that method reads it. For an
                // edit, this replaces the stored class with the page's selected class, and the
                // section below is replaced the same way.
                Assignment.ClassId = ClassId;
                
                await LoadSubjectsAsync().ConfigureAwait(false);

                // The form's lists start as the header's lists, so the form's class and section
                // choices match the page filter until they are changed in the form.
                ClassesForEntryForm = Classes;
                SectionsForEntryForm = Sections;
                Assignment.SectionId = SectionId;
                
                // This collection expression creates an empty MultipartFormDataContent, which
                // drops any photos picked during a previous opening of the dialog.
                DataContext = [];
            }
            catch (Exception ex) when (ex is HttpRequestException httpEx)
            {
                // Here to handle Http Request Exception idf-401 UnAuthorized Exception
                HandleException.HttpRequestException(httpEx, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowEntryDialogSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }
        
        /// <summary>
        /// Handles the dialog's bool callback: false closes without saving, and true saves. A
        /// failed save leaves the dialog open with its data, so the user can press save again.
        /// </summary>
        private async Task HandleEntryDialogAsync(bool status)
        {
            if (!status)
            {
                ShowEntryDialog = false;
                return;
            }

            try
            {
                DisableEntryDialogPrimaryBtn = true;
                // Shows the in-progress text while the request runs; the finally block puts back
                // "Update" or "Save" whatever the outcome.
                EntryDialogPrimaryBtnText = Assignment.AssignmentId > 0 ? "Updating" : "Saving";
                
                Assignment.OfficeId = ScomsConfig.OfficeId;
                Assignment.YearId = ScomsConfig.UserYear;
                
                // Getting HTML from Rich Editor
                string htmlContent = await RichEditor.GetHTML().ConfigureAwait(false);

                // Setting html content to dto
                Assignment.Assignment = htmlContent;

                // Seting Staff ID
                Assignment.StaffId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                
                // Seting UserId
                Assignment.UserId = AuthResponse?.UserId;

                // Seting OrgnId
                Assignment.TenantId = AuthResponse?.OrgnId.ToString();

                // Seting Request for File
                Assignment.RequestFor = FileRequestFor.Homework;
                Assignment.SubRequestType = FileSubRequestType.Photo;
                
                // Seting UTC Time
                Assignment.USd = DateTime.UtcNow;
                

                // Uses JsonSerializer's default options, so property names keep their C# casing.
                // The editor HTML travels inside this JSON next to the photo parts.
                var jsonString = JsonSerializer.Serialize(Assignment);
                // Each save sends a new form of the picked photos and this assignment, so a save
                // pressed again after an error sends the assignment once.
                var content = new MultipartFormDataContent();
                // Photo parts are copied into the new form in the order they were added.
                foreach (var part in DataContext) content.Add(part);
                content.Add(new StringContent(jsonString), "assignment"); //named part
                
                // AssignmentId selects the endpoint: an id above 0 updates the record, and any
                // other id submits a new one.
                var response = Assignment.AssignmentId > 0
                    ? await AssignmentClient.UpdateAssignmentAsync(content).ConfigureAwait(false)
                    : await AssignmentClient.SubmitAssignmentAsync(content).ConfigureAwait(false);

                // A non-success response shows its message and returns; the finally block still
                // runs and re-enables the button.
                if (!response.IsSuccess)
                {
                    // If some error occured
                    ToastService.ShowError(response?.Message);
                    return;
                }

                // If successful
                ToastService.ShowSuccess("Assignment saved successfully");
                // The dialog is closed before the refresh, so it hides while the list reloads.
                // DataContext is not emptied here; it is replaced when the dialog next opens.
                ShowEntryDialog = false;

                await RefreshAssignmentsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException httpEx)
            {
                // Here to handle Http Request Exception idf-401 UnAuthorized Exception
                HandleException.HttpRequestException(httpEx, ToastService, null);
            }
            catch (Exception ex)
            {
                // If some error occured
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after every outcome, including the early return on a failed response.
                DisableEntryDialogPrimaryBtn = false;
                EntryDialogPrimaryBtnText = Assignment.AssignmentId > 0 ? "Update" : "Save";
            }
        }
        
        /// <summary>
        /// Adds each browsed file to DataContext as a "files" part, keeping the file's name and
        /// content type.
        /// </summary>
        private async Task OnInputFileChanged(InputFileChangeEventArgs e)
        {
            var maxAllowedFiles = 10;
            // Limit of 5,120,000 bytes per file. Reading a larger file fails inside
            // LoadIntoBufferAsync, the exception leaves this handler, and files added before it
            // stay in DataContext.
            var maxFileSize = 5120000;

            // GetMultipleFiles throws when more than maxAllowedFiles (here 10) files are selected.
            foreach (var file in e.GetMultipleFiles(maxAllowedFiles))
            {
                var content = new StreamContent(file.OpenReadStream(maxFileSize));
                content.Headers.ContentType = new MediaTypeHeaderValue(file.ContentType);
                // Read in once, so the file is sent again by a save pressed again after an error.
                await content.LoadIntoBufferAsync().ConfigureAwait(false);
                DataContext.Add(content, "\"files\"", file.Name);
            }
        }

        /// <summary>
        /// Handles a camera capture delivered as a data URL. It decodes the base64 payload into a
        /// JPEG part under "files" and keeps the full URL for the preview.
        /// </summary>
        private void OnCaptureAsync(string fileUrl)
        {
            // For an input such as "data:image/jpeg;base64,AAAA", Split(',')[1] yields "AAAA". A
            // string with no comma throws IndexOutOfRangeException, and a payload that is not
            // valid base64 throws FormatException.
            var buffers = Convert.FromBase64String(fileUrl.Split(',')[1]);
            
            var content = new StreamContent(new MemoryStream(buffers, 0, buffers.Length, writable: true, publiclyVisible: true));
            content.Headers.ContentType = MediaTypeHeaderValue.Parse("image/jpeg");

            DataContext.Add(content, "\"files\"", "image.png");
            
            // The list starts out null, so it is created on the first capture.
            ImagesForPreview ??= [];
            ImagesForPreview.Add(fileUrl);
        }

        #endregion
        
        #region Details Panel Methods

        private async Task OnAddHomeworkBtnClickedAsync()
        {
            await OpenEntryDialogAsync(0).ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the clicked card and shows the details panel, which renders from
        /// AssignmentDetails.
        /// </summary>
        private void OpenAssignmentDetailsPanel(DtoForAssignment assignment)
        {
            AssignmentDetails = assignment;
            ShowAssignmentDetailsPanel = true;
        }

        #endregion
        
        #region Entry Mehtods
        
        /// <summary>
        /// Class change inside the entry form: reloads sections for the new class, selects the
        /// first one (or 0 when there is none) and reloads subjects. The page's header Sections are
        /// left untouched.
        /// </summary>
        private async Task OnClassChangedForEntryFormAsync(short classId)
        {
            try
            {
                Assignment.ClassId = classId;

                // Same role split as the header cascade: admins get every section of the class,
                // and other users get the sections assigned to their staff id for the year.
                if (Roles.Contains("School Admin") || Roles.Contains("Orgn Admin"))
                {
                    // Fetching Sections By ClassId Async
                    SectionsForEntryForm = await StudentSectionClient.StudentSectionsAsync((short)Assignment.ClassId)
                        .ConfigureAwait(false);
                }
                else
                {
                    // Fetching Sections By TeacherId and YearId
                    SectionsForEntryForm = await HrmAssignmentClient.GetTeacherAssignedSectionAsync((short)AuthResponse?.EmployeeInfo?.StaffId!,
                            ScomsConfig.UserYear, (short)Assignment.ClassId)
                        .ConfigureAwait(false);
                }

                // The section from the previous class would no longer fit, so it is reset to the
                // first entry of the new list.
                Assignment.SectionId = SectionsForEntryForm.FirstOrDefault()?.SectionID ?? 0;

                // Must run after Assignment.ClassId is set above, because the subjects are
                // filtered by it. Assignment.SubjectId itself is not reset.
                await LoadSubjectsAsync().ConfigureAwait(false);
            }
            catch (Exception ex) when (ex is HttpRequestException httpEx)
            {
                // Here to handle Http Request Exception idf-401 UnAuthorized Exception
                HandleException.HttpRequestException(httpEx, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        #endregion

        #region Capture Related

        /// <summary>
        /// Called by the schedule's date range control with string dates; both ends are stored
        /// before the refresh reads them.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;

            await RefreshAssignmentsAsync().ConfigureAwait(false);
        }

        private void OpenImagePreviewDialog(string imageUrl)
        {
            PreviewImageUrl = imageUrl;
            ShowImagePreviewDialog = true;
        }
        
        /// <summary>
        /// Receives the previewed image URL from RenderImagePreview and hands it to the host
        /// callback, or opens it in a new tab when no callback is set.
        /// </summary>
        private async Task NavigateToHomeworkAsync(string homework)
        {
            if (NavigateTo.HasDelegate)
            {
                await NavigateTo.InvokeAsync(homework).ConfigureAwait(false);
            }
            else
            {
                await JsInteropService.RedirectToNewTab(homework).ConfigureAwait(false);
            }
        }

        #endregion

        #region Rendering

        /// <summary>
        /// While initialization runs, only a spinner is drawn; otherwise the schedule with its
        /// header filters and cards. The three dialogs are always added, and their ShowDialog flags
        /// decide whether they are visible.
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
                // Homework schedule
                builder.OpenComponent<CYRODEXSchedule<DtoForAssignment>>(1);
                builder.AddComponentParameter(2, "DataSource", (IEnumerable<DtoForAssignment>)Assignments);
                builder.AddComponentParameter(3, "Height", "75vh");
                builder.AddComponentParameter(4, "NepaliDateDataSource", true);
                builder.AddComponentParameter(5, "TopBorderColor", ScomsConfig.ColorPalette?.Primary);
                builder.AddComponentParameter(6, "ShowTopBorder", true);
                builder.AddComponentParameter(7, "EnableDateRange", true);
                builder.AddComponentParameter(8, "EmptyMessage", "No homework available!");
                builder.AddComponentParameter(9, "FromDate", FromDate);
                builder.AddComponentParameter(10, "ToDate", ToDate);
                builder.AddComponentParameter(11, "ColumnsPerRow", 4);
                builder.AddComponentParameter(12, "EnableSearch", true);
                builder.AddComponentParameter(13, "DateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(14, "Date", "SaveDate");
                // The schedule draws each of its dates through RenderScheduleDate, as a Nepali day
                // number above the month name.
                builder.AddAttribute(15, "DateTemplate", (RenderFragment<DateTime>)(date => dateBuilder => RenderScheduleDate(dateBuilder, date)));
                builder.AddAttribute(16, "HeaderItemsTemplate", (RenderFragment)RenderHeaderItems);
                // The schedule draws each assignment card through RenderHomeworkCard.
                builder.AddAttribute(17, "Template", (RenderFragment<DtoForAssignment>)(homework => cardBuilder => RenderHomeworkCard(cardBuilder, homework)));
                // Keeps the schedule instance so that RefreshAssignmentsAsync can switch the
                // schedule's own spinner on and off.
                builder.AddComponentReferenceCapture(18, value => HomeworkSchedule = (CYRODEXSchedule<DtoForAssignment>)value);
                builder.CloseComponent();
            }

            // Image preview dialog
            builder.OpenComponent<ScomsDialog>(19);
            builder.AddComponentParameter(20, "ShowDialog", ShowImagePreviewDialog);
            builder.AddComponentParameter(21, "Width", "600px");
            // Closing only resets the flag; the bool the dialog passes is ignored.
            builder.AddComponentParameter(22, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowImagePreviewDialog = false));
            builder.AddComponentParameter(23, "ShowFooter", false);
            builder.AddAttribute(24, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, "Image Preview")));
            builder.AddAttribute(25, "ChildContent", (RenderFragment)RenderImagePreview);
            builder.CloseComponent();

            // Entry dialog
            builder.OpenComponent<ScomsDialog>(26);
            builder.AddComponentParameter(27, "ShowDialog", ShowEntryDialog);
            builder.AddComponentParameter(28, "Width", "400px");
            builder.AddComponentParameter(29, "PrimaryButtonText", EntryDialogPrimaryBtnText);
            builder.AddComponentParameter(30, "DisablePrimaryButton", DisableEntryDialogPrimaryBtn);
            builder.AddComponentParameter(31, "CssClass", "responsive_panel");
            // The dialog's bool callback goes to HandleEntryDialogAsync, where true saves and
            // false closes.
            builder.AddComponentParameter(32, "OnClose", EventCallback.Factory.Create<bool>(this, HandleEntryDialogAsync));
            builder.AddComponentParameter(33, "ShowAsPanel", true);
            builder.AddAttribute(34, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, EntryDialogTitle)));
            builder.AddAttribute(35, "ChildContent", (RenderFragment)RenderEntryForm);
            builder.CloseComponent();

            // Details panel
            builder.OpenComponent<ScomsDialog>(36);
            builder.AddComponentParameter(37, "ShowDialog", ShowAssignmentDetailsPanel);
            builder.AddComponentParameter(38, "Width", "400px");
            builder.AddComponentParameter(39, "ShowFooter", false);
            builder.AddComponentParameter(40, "CssClass", "responsive_panel");
            // Like the image dialog, the details panel closes by resetting its flag and ignores
            // the bool it receives.
            builder.AddComponentParameter(41, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowAssignmentDetailsPanel = false));
            builder.AddComponentParameter(42, "ShowAsPanel", true);
            builder.AddAttribute(43, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(0, "Assignment Details")));
            builder.AddAttribute(44, "ChildContent", (RenderFragment)RenderAssignmentDetails);
            builder.CloseComponent();
        }

        /// <summary>
        /// Converts the date with NepDate's ToNepaliDate and shows the Nepali day above the month
        /// name; for example, a date that converts to day 15 shows "15" over that month's name.
        /// </summary>
        private static void RenderScheduleDate(RenderTreeBuilder builder, DateTime date)
        {
            var nepaliDate = date.ToNepaliDate();

            builder.OpenElement(0, "h5");
            builder.AddAttribute(1, "class", "mb-1");
            builder.AddContent(2, nepaliDate.Day);
            builder.CloseElement();

            builder.OpenElement(3, "p");
            builder.AddContent(4, nepaliDate.MonthName);
            builder.CloseElement();
        }

        /// <summary>
        /// Header row: one button per sub-menu action, then the Level, Class and Section dropdowns.
        /// Each dropdown is wired to its cascade step, so changing one reloads the ones after it.
        /// </summary>
        private void RenderHeaderItems(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex gap-1 flex-column flex-md-row");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex-grow-1 flex-md-grow-0 d-flex gap-1 align-items-end");

            // Menu action buttons
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                // The loop reuses the same sequence numbers for every button, which is how Blazor
                // expects repeated content to be numbered.
                builder.OpenComponent<ScomsButton>(4);
                builder.AddComponentParameter(5, "Title", action.Title);
                builder.AddComponentParameter(6, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(7, "ButtonClass", action.ButtonClass);
                // Each foreach iteration has its own action variable, so every button passes its
                // own Function and Method to ActionService.
                builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(9, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.OpenElement(0, "i");
                    iconBuilder.AddAttribute(1, "class", action?.Icon);
                    iconBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }

            // Level
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(11);
            builder.AddComponentParameter(12, "Label", "Level");
            builder.AddComponentParameter(13, "EnableFilter", true);
            builder.AddComponentParameter(14, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            builder.AddComponentParameter(15, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
            // SelectedValue follows the values the cascade picked, so the dropdowns show the
            // defaults chosen during initialization.
            builder.AddComponentParameter(16, "SelectedValue", LevelId);
            builder.AddComponentParameter(17, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(18, "Placeholder", "Level");
            builder.AddComponentParameter(19, "DataSource", (IEnumerable<DtoForLevels>?)Levels);
            builder.CloseComponent();

            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "flex-grow-1 flex-md-grow-0 d-flex gap-1");

            // Class
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(22);
            builder.AddComponentParameter(23, "Label", "Class");
            builder.AddComponentParameter(24, "EnableFilter", true);
            builder.AddComponentParameter(25, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(26, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(27, "SelectedValue", ClassId);
            builder.AddComponentParameter(28, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(29, "Placeholder", "Class");
            builder.AddComponentParameter(30, "DataSource", (IEnumerable<DtoForStudentClasses>)Classes);
            builder.CloseComponent();

            // Section
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(31);
            builder.AddComponentParameter(32, "Label", "Section");
            builder.AddComponentParameter(33, "EnableFilter", true);
            builder.AddComponentParameter(34, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
            builder.AddComponentParameter(35, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
            builder.AddComponentParameter(36, "SelectedValue", SectionId);
            builder.AddComponentParameter(37, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
            builder.AddComponentParameter(38, "Placeholder", "Section");
            builder.AddComponentParameter(39, "DataSource", (IEnumerable<DtoForStudentSection>?)Sections);
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Card layout: the subject badge, an edit button for permitted users, the assignment HTML
        /// and its images.
        /// </summary>
        private void RenderHomeworkCard(RenderTreeBuilder builder, DtoForAssignment homework)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "flex-grow-1");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex gap-2 align-content-center justify-content-between");

            builder.OpenElement(4, "p");
            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "badge bg-success");
            builder.AddContent(7, homework?.SubjectName);
            builder.CloseElement();
            builder.CloseElement();

            // Admins and the author of the homework may edit it
            if (Roles.Contains("Orgn Admin") || Roles.Contains("School Admin") || AuthResponse?.UserId == homework?.UserId)
            {
                builder.OpenComponent<ScomsButton>(8);
                builder.AddComponentParameter(9, "ButtonClass", "p-0 m-0 text-primary");
                builder.AddComponentParameter(10, "Title", "Edit Assignment");
                // Opens the dialog in edit mode for this card's AssignmentId.
                builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenEntryDialogAsync(homework.AssignmentId)));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(0, "<i class=\"fa fa-edit\"></i>")));
                builder.CloseComponent();
            }

            builder.CloseElement();

            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "class", "mt-1");
            // The cast to MarkupString renders the stored editor HTML as markup instead of encoded
            // text.
            builder.AddContent(15, (MarkupString)homework?.Assignment);
            builder.CloseElement();

            // A null ImageUrls list draws no images.
            foreach (var imageUrl in homework?.ImageUrls ?? new List<string>())
            {
                builder.OpenElement(16, "img");
                builder.AddAttribute(17, "src", imageUrl);
                builder.AddAttribute(18, "style", "width: 100%;height: auto");
                builder.AddAttribute(19, "alt", "Assignment");
                // Clicking an image opens the preview dialog for that image's URL.
                builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenImagePreviewDialog(imageUrl)));
                builder.CloseElement();
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Preview body: the image fills the dialog's width, and clicking it passes the URL to
        /// NavigateToHomeworkAsync.
        /// </summary>
        private void RenderImagePreview(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => NavigateToHomeworkAsync(PreviewImageUrl)));

            builder.OpenElement(2, "img");
            builder.AddAttribute(3, "src", PreviewImageUrl);
            builder.AddAttribute(4, "style", "width: 100%;height: auto");
            builder.AddAttribute(5, "alt", "Assignment");
            builder.CloseElement();

            builder.CloseElement();
        }

        /// <summary>
        /// Entry form bound to Assignment: class, section, subject, the rich-text editor, photo
        /// upload and photo previews. While loading, only the spinner is drawn, so the editor and
        /// its captured reference do not exist yet.
        /// </summary>
        private void RenderEntryForm(RenderTreeBuilder builder)
        {
            if (ShowEntryDialogSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            // Class
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(3);
            builder.AddComponentParameter(4, "Label", "Class");
            builder.AddComponentParameter(5, "EnableFilter", true);
            builder.AddComponentParameter(6, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(7, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            builder.AddComponentParameter(8, "SelectedValue", Assignment.ClassId);
            // Choosing a class runs OnClassChangedForEntryFormAsync, which resets the section and
            // reloads the subjects.
            builder.AddComponentParameter(9, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedForEntryFormAsync));
            builder.AddComponentParameter(10, "Placeholder", "Class");
            builder.AddComponentParameter(11, "DataSource", (IEnumerable<DtoForStudentClasses>)ClassesForEntryForm);
            builder.CloseComponent();
            builder.CloseElement();

            // Section
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(14);
            builder.AddComponentParameter(15, "Label", "Section");
            builder.AddComponentParameter(16, "EnableFilter", true);
            builder.AddComponentParameter(17, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
            builder.AddComponentParameter(18, "GetItemText", new Func<DtoForStudentSection, string>(item => item.SectionName));
            builder.AddComponentParameter(19, "Placeholder", "Section");
            builder.AddComponentParameter(20, "DataSource", (IEnumerable<DtoForStudentSection>)SectionsForEntryForm);
            builder.AddComponentParameter(21, "SelectedValue", Assignment.SectionId);
            // Section and subject changes only write to Assignment; nothing is fetched.
            builder.AddComponentParameter(22, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Assignment.SectionId = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Subject
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForClassSubject>>(25);
            builder.AddComponentParameter(26, "Label", "Subject");
            builder.AddComponentParameter(27, "EnableFilter", true);
            // SubjectId is cast to short to match the dropdown's value type.
            builder.AddComponentParameter(28, "GetItemValue", new Func<DtoForClassSubject, short>(item => (short)item.SubjectId));
            builder.AddComponentParameter(29, "GetItemText", new Func<DtoForClassSubject, string>(item => item.SubjectName));
            builder.AddComponentParameter(30, "Placeholder", "Subject");
            // DistinctBy keeps the first entry for each SubjectId, so a subject listed twice
            // appears once.
            builder.AddComponentParameter(31, "DataSource", Subjects?.DistinctBy(x => x.SubjectId));
            builder.AddComponentParameter(32, "SelectedValue", Assignment.SubjectId);
            builder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => Assignment.SubjectId = value));
            builder.CloseComponent();
            builder.CloseElement();

            // Assignment text
            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "mb-2");
            builder.AddMarkupContent(36, "<label class=\"scoms-label\">Assignment<span class=\"text-danger\">*</span></label>");
            builder.OpenComponent<ScomsRichEditor>(37);
            builder.AddComponentParameter(38, "Placeholder", "Write assignment...");
            builder.AddAttribute(39, "ToolbarContent", (RenderFragment)RenderEditorToolbar);
            builder.AddAttribute(40, "EditorContent", (RenderFragment)(editorBuilder =>
            {
                // Existing HTML is loaded into the editor only when editing; a new assignment
                // starts with an empty editor.
                if (Assignment?.AssignmentId > 0)
                {
                    editorBuilder.AddContent(0, (MarkupString)Assignment?.Assignment);
                }
            }));
            builder.AddComponentReferenceCapture(41, value => RichEditor = (ScomsRichEditor)value);
            builder.CloseComponent();
            builder.CloseElement();

            // Photo upload
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "mt-1");
            builder.OpenComponent<ScomsFileUpload<IReadOnlyList<IBrowserFile>>>(44);
            builder.AddComponentParameter(45, "Capture", true);
            builder.AddComponentParameter(46, "Accept", ".jpg,.jpeg,.png");
            builder.AddComponentParameter(47, "AppendMultipleFiles", true);
            builder.AddComponentParameter(48, "FreeCrop", true);
            builder.AddComponentParameter(49, "EnableCroppingForCapture", true);
            builder.AddComponentParameter(50, "EnableCropping", true);
            // Camera captures go to OnCaptureAsync and browsed files go to OnInputFileChanged
            // below; both add parts to DataContext.
            builder.AddComponentParameter(51, "OnPhotoUpload", EventCallback.Factory.Create<string>(this, OnCaptureAsync));
            builder.AddComponentParameter(52, "CaptureWidth", 300);
            builder.AddComponentParameter(53, "CaptureHeight", 500);
            builder.AddComponentParameter(54, "UploadButtonText", "Browse Photo");
            builder.AddComponentParameter(55, "StartCamera", StartCamera);
            builder.AddComponentParameter(56, "FileUploadFromMobile", FileUploadFromMobile);
            builder.AddComponentParameter(57, "OnFilesChanged", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnInputFileChanged));
            builder.AddAttribute(58, "SelectedTemplate", (RenderFragment<IReadOnlyList<IBrowserFile>>)(files => filesBuilder =>
            {
                foreach (var file in files)
                {
                    filesBuilder.OpenElement(0, "p");
                    filesBuilder.AddContent(1, file?.Name);
                    filesBuilder.CloseElement();
                }
            }));
            builder.CloseComponent();
            builder.CloseElement();

            // Captured photo preview
            if (ImagesForPreview?.Any() ?? false)
            {
                // Only the first captured photo is previewed, even when several were taken.
                builder.OpenElement(59, "img");
                builder.AddAttribute(60, "src", ImagesForPreview?.FirstOrDefault());
                builder.AddAttribute(61, "alt", "Assignment");
                builder.AddAttribute(62, "class", "img-fluid mt-1");
                builder.AddAttribute(63, "style", "width: 100%;height: auto");
                builder.CloseElement();
            }

            // Already uploaded photos
            builder.OpenElement(64, "div");
            builder.AddAttribute(65, "class", "mt-1");
            // Photos already stored with the assignment are shown as links that open in a new tab;
            // they are not added to DataContext.
            if (Assignment?.AssignmentId > 0)
            {
                foreach (var imageUrl in Assignment.ImageUrls)
                {
                    builder.OpenElement(66, "a");
                    builder.AddAttribute(67, "href", imageUrl);
                    builder.AddAttribute(68, "target", "_blank");
                    builder.AddAttribute(69, "class", "mb-1");
                    builder.OpenElement(70, "img");
                    builder.AddAttribute(71, "src", imageUrl);
                    builder.AddAttribute(72, "alt", "Assignment Image");
                    builder.AddAttribute(73, "class", "img-fluid");
                    builder.AddAttribute(74, "style", "width: 100%;height: auto");
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Toolbar markup for the editor using Quill's ql- class names. It provides a header picker
        /// with a blank default option and levels 1 to 5, then bold, italic, underline, strike,
        /// text and background colour, ordered and bullet lists, and link.
        /// </summary>
        private static void RenderEditorToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "select");
            builder.AddAttribute(1, "class", "ql-header");

            builder.OpenElement(2, "option");
            // AddAttribute with only a name adds a boolean attribute, so this blank option starts
            // out selected.
            builder.AddAttribute(3, "selected");
            builder.CloseElement();

            // The loop adds options with values "1" through "5", one per header level.
            for (var headerLevel = 1; headerLevel <= 5; headerLevel++)
            {
                builder.OpenElement(4, "option");
                builder.AddAttribute(5, "value", headerLevel.ToString());
                builder.CloseElement();
            }

            builder.CloseElement();

            builder.AddMarkupContent(6,
                "<span class=\"ql-formats\"><button class=\"ql-bold\"></button>" +
                "<button class=\"ql-italic\"></button>" +
                "<button class=\"ql-underline\"></button>" +
                "<button class=\"ql-strike\"></button></span>" +
                "<span class=\"ql-formats\"><select class=\"ql-color\"></select>" +
                "<select class=\"ql-background\"></select></span>" +
                "<span class=\"ql-formats\"><button class=\"ql-list\" value=\"ordered\"></button>" +
                "<button class=\"ql-list\" value=\"bullet\"></button></span>" +
                "<span class=\"ql-formats\"><button class=\"ql-link\"></button></span>");
        }

        /// <summary>
        /// Details panel body: read-only class, section and subject boxes, the assignment HTML in a
        /// box that scrolls beyond 200px, and the images as links that open in a new tab.
        /// </summary>
        private void RenderAssignmentDetails(RenderTreeBuilder builder)
        {
            if (ShowEntryDialogSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            // Each AddReadOnlyTextBox call uses nine sequence numbers from its start, so starts of
            // 1, 10 and 19 cover 1 through 27, and the markup below continues at 28.
            AddReadOnlyTextBox(builder, 1, "Class", AssignmentDetails.ClassName, value => AssignmentDetails.ClassName = value);
            AddReadOnlyTextBox(builder, 10, "Section", AssignmentDetails.SectionName, value => AssignmentDetails.SectionName = value);
            AddReadOnlyTextBox(builder, 19, "Subject", AssignmentDetails.SubjectName, value => AssignmentDetails.SubjectName = value);

            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "mb-2");
            builder.AddMarkupContent(30, "<label class=\"scoms-label\">Assignment</label>");
            builder.OpenElement(31, "div");
            builder.AddAttribute(32, "style", "max-height: 200px; overflow-y: auto");
            builder.AddContent(33, (MarkupString)AssignmentDetails?.Assignment);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "mt-1");
            foreach (var imageUrl in AssignmentDetails.ImageUrls)
            {
                builder.OpenElement(36, "a");
                builder.AddAttribute(37, "href", imageUrl);
                builder.AddAttribute(38, "target", "_blank");
                builder.OpenElement(39, "img");
                builder.AddAttribute(40, "src", imageUrl);
                builder.AddAttribute(41, "alt", "Assignment Image");
                builder.AddAttribute(42, "style", "width: 100%;height: auto");
                builder.AddAttribute(43, "class", "img-fluid");
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        /// <summary>
        /// Draws a labelled, read-only ScomsTextBox using sequence through sequence + 8. Any value
        /// the box reports is written back into AssignmentDetails through valueChanged.
        /// </summary>
        private void AddReadOnlyTextBox(RenderTreeBuilder builder, int sequence, string label, string value, Action<string> valueChanged)
        {
            builder.OpenElement(sequence, "div");
            builder.AddAttribute(sequence + 1, "class", "mb-2");
            builder.OpenComponent<ScomsTextBox>(sequence + 2);
            builder.AddComponentParameter(sequence + 3, "FloatingLabel", true);
            builder.AddComponentParameter(sequence + 4, "Label", label);
            builder.AddComponentParameter(sequence + 5, "Placeholder", label);
            builder.AddComponentParameter(sequence + 6, "ReadOnly", true);
            builder.AddComponentParameter(sequence + 7, "Value", value);
            builder.AddComponentParameter(sequence + 8, "ValueChanged", EventCallback.Factory.Create<string>(this, valueChanged));
            builder.CloseComponent();
            builder.CloseElement();
        }

        #endregion
    }
