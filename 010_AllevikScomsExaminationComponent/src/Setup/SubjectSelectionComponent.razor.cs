/*
 * Drives a page for assigning one optional subject to the students of a class. The user picks
 * level, then class, then section, group type and subject; the page loads that selection's
 * students into a grid and submits the checked ones back. Startup reads office, year and user data
 * from local storage, then takes the first level. That level's first class triggers loading of
 * sections, group types, subjects and finally students. StudentInfos holds the user's edits and
 * StudentIdsForSubjectRemove records unchecked students; together they decide whether an update
 * goes straight through or needs a confirmation dialog. A rejected confirmed update leads to an
 * issue-report dialog, and the grid can be exported to PDF or Excel.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Dtos.ExportDtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components;
using CYRODEX.UI.Components.Interface;
using System.Net;
using System.Text.Json;
using CYRODEX.Client.Interface.General;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Notification;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Dtos.Response;


namespace Allevik.Scoms.Examination.Components.Setup
{
    public partial class SubjectSelectionComponent
    {
        #region Declaration

        [Inject]
        public IExportService ExportService { get; set; } = null!;

        [Inject]
        public ILevelsClient LevelsClient { get; set; } = null!;

        [Inject]
        public IStudentClassClient ClassClient { get; set; } = null!;

        [Inject]
        public IGroupTypeClient GroupTypeClient { get; set; } = null!;

        [Inject]
        public IStudentSectionClient SectionClient { get; set; } = null!;

        [Inject]
        public JsInteropService JsInteropService { get; set; } = null!;

        [Inject]
        public ISubjectSelectionClient SubjectSelectionClient { get; set; } = null!;

        [Inject]
        public IClassSubjectService ClassSubjectService { get; set; } = null!;

        [Inject]
        public IToastService ToastService { get; set; } = null!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = null!;

        [Inject]
        public IIssueReportClient IssueReportClient { get; set; } = null!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        /// <summary>
        /// Together with SubMenuId, identifies the submenu looked up at initialization; both URLs
        /// get a leading slash prepended before the lookup.
        /// </summary>
        [Parameter]
        public string ApplicationUrl { get; set; } = null!;

        [Parameter]
        public string MenuUrl { get; set; } = null!;

        [Parameter]
        public string TenantId { get; set; } = null!;

        [Parameter]
        public string MaxHeight { get; set; } = "65vh";

        [Parameter]
        public bool ShowStaticActions { get; set; }


        /// <summary>
        /// Server response for the current selection. Its StudentsInfo keeps the flags as loaded,
        /// while StudentInfos holds the user's edits. The same object is reused as the request body
        /// when submitting.
        /// </summary>
        public DtoForStudentSubject StudentSubject { get; set; } = null!;
        /// <summary>
        /// Independent copy of StudentSubject.StudentsInfo made by a JSON round trip. Checkbox
        /// edits change only this list, so the loaded flags stay available for comparison before
        /// submitting.
        /// </summary>
        public List<StudentInfoForOptionalSubject> StudentInfos { get; set; } = null!;

        public List<DtoForLevels> Levels { get; set; } = null!;
        public List<DtoForStudentClasses> Classes { get; set; } = null!;
        public List<DtoForStudentSection> Sections { get; set; } = null!;
        public List<DtoForGroupType> GroupTypes { get; set; } = null!;
        public List<DtoForOptionalSubjects> Subjects { get; set; } = null!;
        public DtoForOfficeDetail OfficeDetail { get; set; } = null!;
        public DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;
        public ScomsGridView<StudentInfoForOptionalSubject> ClassSubjectGrid { get; set; } = null!;

        /// <summary>
        /// ShowSpinner covers the cascading selection loads; GridSpinner covers only the reload of
        /// the student list.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public bool GridSpinner { get; set; } = false;

        public bool DisableSubmitBtn { get; set; } = false;
        public string DisableSubmitBtnText { get; set; } = "Update";

        /// <summary>
        /// Current filter selections. Each is set to the first entry of its list when the parent
        /// selection changes, or to 0 when that list is empty. A SectionId of 0 requests students
        /// of all sections.
        /// </summary>
        public short GroupTypeId { get; set; } = 0;
        public short LevelId { get; set; } = 0;
        public short OfficeId { get; set; } = 0;
        public short YearId { get; set; } = 0;
        public short SubjectId { get; set; } = 0;
        public short ClassId { get; set; } = 0;
        public short SectionId { get; set; } = 0;
        public bool IsAllSection { get; set; } = false;

        /// <summary>
        /// Two dialogs shown in sequence. The first asks for confirmation when previously optional
        /// students are being unchecked; the second offers an issue ticket when that confirmed
        /// update is rejected.
        /// </summary>
        public bool ShowUpdateDialogConfirmation { get; set; } = false;
        public bool ShowTicketConfirmationDialog { get; set; } = false;

        /// <summary>
        /// Ids of students unchecked since the last successful confirmed update or created ticket;
        /// re-checking a box removes its id again.
        /// </summary>
        public List<int> StudentIdsForSubjectRemove { get; set; } = [];

        public bool DisableConfirmationPrimaryBtn { get; set; } = false;
        public string ConfirmationPrimaryBtnText { get; set; } = "Update";

        public bool DisableTicketConfirmationDialogPrimaryBtn { get; set; } = false;
        public string TicketConfirmationDialogPrimaryBtnText { get; set; } = "Create";

        public DtoForSubMenus SubMenu { get; set; } = null!;

        /// <summary>
        /// Mirrors the state of the select-all control last applied through
        /// CheckedAllOptionalChanged.
        /// </summary>
        public bool CheckedAllOptional { get; set; } = false;

        #endregion

        #region  Init

        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu(applicationUrl: $"/{ApplicationUrl}",
                                                 mainMenuUrl: $"/{MenuUrl}",
                                                 subMenuId: SubMenuId);


                // Organization login data, office id, year and office details all come from local
                // storage, so they must have been stored before this component loads.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                // Levels are filtered by the office's type. The first level, or 0 when there is
                // none, starts the cascade that fills classes, sections, subjects and students.
                Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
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
                // The awaits use ConfigureAwait(false), so the re-render is dispatched through
                // InvokeAsync rather than by calling StateHasChanged directly.
                ShowSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        private async Task LoadSubjectsAsync()
        {
            try
            {
                // Lists only the subjects offered as optional for this class, year and office. On
                // failure a toast is shown and Subjects keeps whatever it held before.
                Subjects = await ClassSubjectService.OptionalClassSubjectsAsync(ClassId, YearId, OfficeId).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
        }

        private async Task LoadStudentSubjectsAsync()
        {
            try
            {
                GridSpinner = true;
                // Fetches students for year, office, class, subject and section. A SectionId of 0
                // is what the all-sections toggle sends.
                StudentSubject = await SubjectSelectionClient.GetStudentSubjectAsync(YearId, OfficeId, ClassId, SubjectId, SectionId).ConfigureAwait(false);
                // Serializing and deserializing creates new objects, so edits to StudentInfos
                // never touch StudentSubject.StudentsInfo.
                StudentInfos = JsonSerializer.Deserialize<List<StudentInfoForOptionalSubject>>(JsonSerializer.Serialize(StudentSubject.StudentsInfo));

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
                GridSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// Stores the level, reloads its classes and hands the first class to OnClassChangedAsync.
        /// When the level has no classes, it only reports an error and leaves the previous
        /// sections, subjects and students in place.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            try
            {
                ShowSpinner = true;
                LevelId = levelId;
                Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;
                if (ClassId > 0)
                {
                    await OnClassChangedAsync(ClassId).ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError("No class found for the selected level", true);
                }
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
            }
        }

        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                ShowSpinner = true;
                ClassId = classId;
                // A class id of 0 stores the selection but loads nothing.
                if (classId > 0)
                {
                    Sections = await SectionClient.StudentSectionsAsync(ClassId).ConfigureAwait(false);

                    GroupTypes = await GroupTypeClient.GetGroupsByClassAsync(ClassId).ConfigureAwait(false);

                    // Group type and section default to the first entry of their freshly loaded
                    // lists, or to 0 when a list is empty.
                    GroupTypeId = GroupTypes.FirstOrDefault()?.GroupID ?? 0;
                    SectionId = Sections.FirstOrDefault()?.SectionID ?? 0;

                    await LoadSubjectsAsync().ConfigureAwait(false);

                    // When the class has no optional subject, the grid is emptied so the previous
                    // class's students are not shown under the new class.
                    SubjectId = (short)(Subjects.FirstOrDefault()?.SubjectId ?? 0);
                    if (SubjectId <= 0)
                    {
                        ToastService.ShowError("No subject found for the selected class", true);
                        ClearGrid();
                        return;// No subjects found for the selected class
                    }

                    await LoadStudentSubjectsAsync().ConfigureAwait(false);
                }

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
            }
        }

        private async Task SubmitStudentSubjectAsync()
        {
            {

                try
                {
                    // Compares the loaded flags with the pending-removal list. Example: student 7
                    // loaded as optional and then unchecked makes this true, so the dialog opens
                    // and HandleUpdateConfirmationDialogAsync performs the request instead. A
                    // student who was loaded as not optional never triggers it.
                    if (StudentSubject?.StudentsInfo?.Where(x => StudentIdsForSubjectRemove.Contains(x.StudentId) && x.IsOptional)?.Any() == true)
                    {
                        ShowUpdateDialogConfirmation = true;
                        return;

                    }

                    DisableSubmitBtn = true;
                    DisableSubmitBtnText = "Updating...";

                    // Subject, staff id and the filtered student list are written into the loaded
                    // DTO before sending. The staff id is 0 when the login carries no staff
                    // record.
                    StudentSubject.SubjectId = SubjectId;
                    StudentSubject.StaffId = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
                    // Sends checked students plus any unchecked row that has a positive RecNo.
                    // Example: A (checked, RecNo 0), B (unchecked, RecNo 12) and C (unchecked,
                    // RecNo 0) send A and B only.
                    StudentSubject.StudentsInfo = StudentInfos?.Where(x => x.IsOptional || x.RecNo > 0)?.ToList();

                    // if there are no students, show error
                    if (StudentInfos?.Any() != true)
                    {
                        ToastService.ShowError("Please select at least one student", true);
                        return;
                    }


                    var response = await SubjectSelectionClient.SubmitSubjectSelectionAsync(StudentSubject).ConfigureAwait(false);

                    // On success the list is reloaded, so StudentSubject and StudentInfos again
                    // match the server state.
                    if (response.IsSuccess)
                    {
                        ToastService.ShowSuccess("Subject selection updated successfully");
                        await LoadStudentSubjectsAsync().ConfigureAwait(false);
                    }
                    else
                    {
                        ToastService.ShowError(response.Message, true);
                    }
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
                    // Runs on every exit, including the early returns above, so the button is
                    // always re-enabled.
                    DisableSubmitBtn = false;
                    DisableSubmitBtnText = "Update";
                    InvokeAsync(StateHasChanged);
                }
            }
        }

        private async Task OnAllSectionCheckedAsync()
        {
            // Each call flips the toggle. Turning it on sets SectionId to 0 to load all sections;
            // turning it off falls back to the first section, or 0 if none exist.
            IsAllSection = !IsAllSection;
            if (IsAllSection)
                SectionId = 0;
            else
                SectionId = Sections.FirstOrDefault()?.SectionID ?? 0;

            await LoadStudentSubjectsAsync().ConfigureAwait(false);
        }

        private async Task OnGroupTypeChangedAsync(short groupTypeId)
        {
            // Stores the group type and reloads the list with the current year, office, class,
            // subject and section.
            GroupTypeId = groupTypeId;
            await LoadStudentSubjectsAsync().ConfigureAwait(false);
        }

        private async Task OnSubjectChangedAsync(short subjectId)
        {
            SubjectId = subjectId;
            await LoadStudentSubjectsAsync().ConfigureAwait(false);
        }

        private async Task OnSectionChangedAsync(short sectionId)
        {
            SectionId = sectionId;
            await LoadStudentSubjectsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Replaces the DTO with an empty one and empties the edit list, which also disables the
        /// update button.
        /// </summary>
        private void ClearGrid()
        {
            StudentSubject = new DtoForStudentSubject();
            StudentInfos?.Clear();
        }


        /// <summary>
        /// Runs the update that SubmitStudentSubjectAsync deferred; a false status only closes the
        /// dialog. The request is built the same way but without the empty-list check. On rejection
        /// the confirmation dialog stays open and the ticket dialog opens on top of it.
        /// </summary>
        private async Task HandleUpdateConfirmationDialogAsync(bool status)
        {
            if (!status)
            {
                ShowUpdateDialogConfirmation = false;
                return;
            }

            try
            {
                DisableConfirmationPrimaryBtn = true;
                ConfirmationPrimaryBtnText = "Updating...";

                StudentSubject.SubjectId = SubjectId;
                StudentSubject.StaffId = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
                StudentSubject.StudentsInfo = StudentInfos?.Where(x => x.IsOptional || x.RecNo > 0)?.ToList();

                var response = await SubjectSelectionClient.SubmitSubjectSelectionAsync(StudentSubject).ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Subject selection updated successfully");
                    StudentIdsForSubjectRemove.Clear();
                    ShowUpdateDialogConfirmation = false;
                    await LoadStudentSubjectsAsync().ConfigureAwait(false);
                }
                else
                {
                    ToastService.ShowError(response.Message, true);

                    ShowTicketConfirmationDialog = true;
                }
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
                DisableConfirmationPrimaryBtn = false;
                ConfirmationPrimaryBtnText = "Update";
            }
        }

        private void OnSubjectCheckboxChanged(Microsoft.AspNetCore.Components.ChangeEventArgs args, StudentInfoForOptionalSubject studentInfo)
        {
            // The event value is cast to bool, so the bound input must deliver a boolean. The row
            // is found by StudentId in StudentInfos and its flag updated, and the id is added to
            // or dropped from the pending-removal list.
            var isChecked = (bool)args.Value;
            var student = StudentInfos.FirstOrDefault(x => x.StudentId == studentInfo.StudentId);
            student.IsOptional = isChecked;

            if (!isChecked)
            {
                StudentIdsForSubjectRemove.Add(studentInfo.StudentId);
            }
            else
            {
                StudentIdsForSubjectRemove.Remove(studentInfo.StudentId);
            }
        }

        /// <summary>
        /// The update button stays disabled while a submit is running or when the loaded DTO has no
        /// students.
        /// </summary>
        private bool DisableUpdateBtn()
        {
            return DisableSubmitBtn || StudentSubject?.StudentsInfo?.Any() != true;
        }

        /// <summary>
        /// Refresh needs a selected subject; SubjectId is 0 after a class without optional
        /// subjects.
        /// </summary>
        private bool DisableRefreshBtn()
        {
            return SubjectId <= 0;
        }

        /// <summary>
        /// Applies one flag to every row and rebuilds the pending-removal list. Example: unchecking
        /// with students 5, 7 and 9 leaves the list as [5, 7, 9]; checking leaves it empty.
        /// </summary>
        private void CheckedAllOptionalChanged(bool isChecked)
        {
            CheckedAllOptional = isChecked;
            StudentInfos.ForEach(x => x.IsOptional = isChecked);
            StudentIdsForSubjectRemove.Clear();

            if (!isChecked)
            {
                StudentIdsForSubjectRemove.AddRange(StudentInfos.Select(x => x.StudentId));
            }
        }

        /// <summary>
        /// When every row is checked, all rows are unchecked; otherwise all are checked. For an
        /// empty list All returns true, so nothing changes. Unlike CheckedAllOptionalChanged, this
        /// leaves StudentIdsForSubjectRemove and CheckedAllOptional as they are.
        /// </summary>
        private void OnOptionalHeaderClicked()
        {

            if (StudentInfos?.All(x => x.IsOptional) == true)
            {
                StudentInfos?.ForEach(x => x.IsOptional = false);

            }
            else
            {
                StudentInfos?.ForEach(x => x.IsOptional = true);

            }
        }

        #endregion

        #region IssueReports

        /// <summary>
        /// A false status closes the dialog. Otherwise an issue report describing the failed
        /// removal is sent to the system administrator role.
        /// </summary>
        private async Task HandleSupportTicketConfirmationDialogAsync(bool status)
        {
            if (!status)
            {
                ShowTicketConfirmationDialog = false;
                return;
            }
            try
            {
                DisableTicketConfirmationDialogPrimaryBtn = true;
                TicketConfirmationDialogPrimaryBtnText = "Creating...";


                // The table lists every student currently in StudentInfos, not only the unchecked
                // ones. Names are HTML-encoded before insertion into the markup.
                var studentTable = string.Empty;

                studentTable += "<table class='table'><thead><tr><th>Student Id</th><th>Student Name</th></tr></thead><tbody>";
                foreach (var studentInfo in StudentInfos)
                {
                    studentTable += $"<tr><td>{studentInfo.StudentId}</td><td>{WebUtility.HtmlEncode(studentInfo.StudentName)}</td></tr>";
                }
                studentTable += "</tbody></table>";

                // Class, section and subject names are looked up from the current ids and
                // HTML-encoded. With SectionId 0 no section matches, so the section name is blank.
                var issueReport = new DtoForIssueReport()
                {
                    IssueTitle = "Issue on subject selection",
                    IssueDescription = "Trying to remove following students of class: " +
                    $"{WebUtility.HtmlEncode(Classes?.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName)} " +
                    $"and Section:{WebUtility.HtmlEncode(Sections?.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName)} " +
                    $"from optional subject selection " +
                    $"({WebUtility.HtmlEncode(Subjects?.FirstOrDefault(x => x.SubjectId == SubjectId)?.SubjectName)}) " +
                    $"but failed! <br><br>" + studentTable,
                    IssuePriority = IssuePriority.Medium,
                    IssueReporter = new DtoForIssueReporter()
                    {
                        Id = AuthResponse?.UserId,
                        Name = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}",
                        Email = AuthResponse?.EmailAddress
                    },

                    IssueCreatedDate = DateTime.UtcNow,
                    LastUpdateBy = $"{AuthResponse?.FirstName} {AuthResponse?.LastName}",
                    ReportTo = IssueReportTo.SysAdmin,
                };

                // On failure the dialog stays open for another attempt; on success it closes and
                // the pending-removal list is cleared.
                var response = await IssueReportClient.CreateIssueAsync(issueReport).ConfigureAwait(false);

                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message, true);
                    return;
                }

                ToastService.ShowSuccess("Ticket has been created successfully");
                ShowTicketConfirmationDialog = false;

                StudentIdsForSubjectRemove.Clear();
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
                DisableTicketConfirmationDialogPrimaryBtn = false;
                TicketConfirmationDialogPrimaryBtnText = "Create";
            }
        }


        #endregion



        #region Export


        /// <summary>
        /// Builds the shared export payload: the current selection names as header details, one row
        /// per student in StudentInfos, and display names for each row property.
        /// </summary>
        private Shared.Interface.ExportDto<SubjectSelectionExportDto> PrepareExportGridData()
        {
            var className = Classes?.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName;
            // SectionId 0 means all sections, so the header and every row show "All".
            var sectionName = SectionId > 0 ? Sections?.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName : "All";
            var groupType = GroupTypes?.FirstOrDefault(x => x.GroupID == GroupTypeId)?.GroupType;
            var subject = Subjects?.FirstOrDefault(x => x.SubjectId == SubjectId)?.SubjectName;
            var headers = new Dictionary<string, string>
            {
                { "Class", className ?? "" },
                { "Section", sectionName ?? "" },
                { "Group", groupType ?? "" },
                { "Subject", subject ?? "" },
            };

            // RollNo is cast to int. Each student's existing optional subjects are joined with ",
            // ", e.g. Music and Art become "Music, Art".
            var data = StudentInfos.Select(x => new SubjectSelectionExportDto
            {
                StudentId = x.StudentId,
                StudentName = x.StudentName,
                SectionName = sectionName,
                RollNo = (int)x.RollNo,
                OptionalStatus = x.IsOptional ? "Yes" : "No",
                ExistingSubjects = string.Join(", ", x.ExistingOptionalSubjects.Select(y => y.SubjectName))
            }).ToList();

            var columns = new Dictionary<string, string>
            {
                { "StudentId", "Student Id" },
                { "StudentName", "Student Name" },
                { "SectionName", "Section" },
                { "RollNo", "Roll No" },
                { "OptionalStatus", "Optional" },
                { "ExistingSubjects", "Existing Subjects" }
            };

            // Missing names leave empty segments in the file name, e.g. class "Ten", all sections,
            // no group and subject "Art" give "Subject_Selections_Ten_All__Art".
            var exportData = new Shared.Interface.ExportDto<SubjectSelectionExportDto>
            {
                HeaderDetails = headers,
                Data = [.. data],
                Columns = columns,
                Note = "Student Subject Selections",
                FileName = $"Subject_Selections_{className}_{sectionName}_{groupType}_{subject}"
            };

            return exportData;
        }

        /// <summary>
        /// Both exports rebuild the payload from the current state, so they reflect unsaved
        /// checkbox edits.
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
        /// Export is disabled when the grid has no sorted rows to show.
        /// </summary>
        private bool DisableExportBtn()
        {
            return ClassSubjectGrid?.SortedDataSource?.Any() != true;
        }
        #endregion
    }
}
