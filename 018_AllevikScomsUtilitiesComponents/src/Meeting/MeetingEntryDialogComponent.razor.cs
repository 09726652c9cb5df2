/*
 * Shows a Blazor dialog that creates or edits a meeting. It pre-fills a Nepali-calendar date and a
 * local time, and offers class, section and subject choices filtered by the current user's role.
 * OnInitializedAsync reads organisation and office data from local storage and roles from the auth
 * claims, then builds the class list; for an existing meeting it also loads the matching sections
 * and subjects. Picking a class calls SelectedClassIdChangedAsync, which clears the earlier
 * section and subject and reloads both lists. The dialog's OnClose callback runs
 * SubmitMeetingAsync, which either just closes or saves and then closes on success.
 */
#pragma warning disable 1591

namespace Allevik.Scoms.Utilities.Components.Meeting
{
    using System.Globalization;
    using Blazored.LocalStorage;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Authorization;
    using Microsoft.AspNetCore.Components.Rendering;
    using NepDate.Extensions;
    using CYRODEX.Client.Interface.Auth;
    using CYRODEX.Client.Interface.Examination;
    using CYRODEX.Client.Interface.General;
    using CYRODEX.Client.Interface.HRM;
    using CYRODEX.Shared.Dtos.Auth;
    using CYRODEX.Shared.Meeting;
    using CYRODEX.Shared.Scoms;
    using CYRODEX.UI.Components.Interface;
    using Allevik.Scoms.Shared;
    using Allevik.Scoms.Shared.Components.Calendar;
    using Allevik.Scoms.Shared.Components.Dialog;
    using Allevik.Scoms.Shared.Components.DropdDownList;
    using Allevik.Scoms.Shared.Components.Skeleton;
    using Allevik.Scoms.Shared.Components.Spinner;
    using Allevik.Scoms.Shared.Components.TextBox;
    using Allevik.Scoms.Shared.Interface;
    using Allevik.Scoms.Shared.Interface.Meeting;
    using IToastService = CYRODEX.UI.Components.Interface.IToastService;
    using IAssignmentClient = CYRODEX.Client.Interface.HRM.IAssignmentClient;

    /// <summary>
    /// The render tree is written by hand in BuildRenderTree. Form state lives in the Meeting DTO,
    /// except the date and time, which stay in MeetingDate and MeetingStartTime until submit
    /// combines them.
    /// </summary>
    public class MeetingEntryDialogComponent : ComponentBase
    {
        [Inject]
        public IAuthService AuthService { get; set; }

        [Inject]
        public AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        [Inject]
        public IMasterDataService MasterDataService { get; set; }

        [Inject]
        public IAssignmentClient AssignmentClient { get; set; }

        [Inject]
        private IToastService ToastService { get; set; }

        [Inject]
        private IMeetingService MeetingService { get; set; }

        [Inject]
        private IStudentClassClient StudentClassClient { get; set; }

        [Inject]
        private IStudentSectionClient StudentSectionClient { get; set; }

        [Inject]
        private ISubjectService SubjectService { get; set; }

        [Inject]
        private ILocalStorageService LocalStorageService { get; set; }

        /// <summary>
        /// A value of zero or less means a new meeting is created. Any positive value loads that
        /// meeting and changes the title to "Update Meeting".
        /// </summary>
        [Parameter]
        public long MeetingId { get; set; }

        /// <summary>
        /// Invoked with false when the dialog is closed without saving, and with true after a
        /// successful save.
        /// </summary>
        [Parameter]
        public EventCallback<bool> OnClose { get; set; }

        private DtosForOrgnAuthResponse AuthResponse { get; set; }

        /// <summary>
        /// Falls back to 0 when the stored auth response or its employee info is missing.
        /// </summary>
        private int StaffId { get; set; }

        private DtoForMeeting Meeting { get; set; }

        private DtoForResponse Response { get; set; }

        private DtoForStudentClasses SelectedClass { get; set; }

        /// <summary>
        /// Holds the Nepali date as the string produced by ToString on load or supplied by the date
        /// picker. SubmitMeetingAsync parses it back with NepaliDate.Parse, so the picker's output
        /// must be in a form that Parse accepts.
        /// </summary>
        private string MeetingDate { get; set; }

        /// <summary>
        /// Only the TimeOfDay part is used when saving. The date part of this value is ignored.
        /// </summary>
        private DateTime MeetingStartTime { get; set; }

        private string DialogTitle { get; set; }

        private string PrimaryButtonText { get; set; }

        /// <summary>
        /// Set while a save is in progress so the primary button cannot start a second submit.
        /// BuildRenderTree combines it with validation and DialogSpinner.
        /// </summary>
        private bool DisablePrimaryBtn { get; set; }

        /// <summary>
        /// True during the initial load. While it is set, ChildContent renders a spinner instead of
        /// the form.
        /// </summary>
        private bool DialogSpinner { get; set; }

        /// <summary>
        /// Classes holds the full master list. StudentClasses holds the subset offered in the class
        /// dropdown.
        /// </summary>
        private List<DtoForStudentClasses> Classes { get; set; } = [];

        private List<string> UserRoles { get; set; }

        private List<DtoForStudentClasses> StudentClasses { get; set; } = [];

        /// <summary>
        /// Sections holds every master section. StudentSections holds only those for the chosen
        /// class that the user may pick.
        /// </summary>
        private List<DtoForStudentSection> Sections { get; set; } = [];

        private List<DtoForStudentSection> StudentSections { get; set; } = [];

        private List<DtoForSubject> Subjects { get; set; } = [];

        /// <summary>
        /// True while sections and subjects reload after a class change. During that time, skeleton
        /// placeholders replace the section and subject dropdowns.
        /// </summary>
        public bool ShowSubjectSpinner { get; set; }

        /// <summary>
        /// Its TypeId selects which master classes an "Orgn Admin" user sees.
        /// </summary>
        private DtoForOfficeDetail OfficeDetail { get; set; }

        /// <summary>
        /// Loads everything the form needs before the first full render. The order matters: roles,
        /// master lists and auth data must be in place before the role checks and the edit path use
        /// them.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                this.DialogTitle = this.MeetingId <= 0 ? "Create Meeting" : "Update Meeting";
                this.DisablePrimaryBtn = false;
                this.PrimaryButtonText = "Save";
                this.DialogSpinner = true;
                // Both objects are read from browser local storage under these keys and are
                // expected to have been stored elsewhere in the app.
                this.AuthResponse = await this.LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                this.OfficeDetail = await this.LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                this.UserRoles = await this.AuthService.GetRolesFromClaimAsync(this.AuthenticationStateProvider).ConfigureAwait(false);
                this.Classes = await this.MasterDataService.GetClassesAsync().ConfigureAwait(false);
                this.Sections = await this.MasterDataService.GetSectionsAsync().ConfigureAwait(false);
                this.StaffId = this.AuthResponse?.EmployeeInfo?.StaffId ?? 0;

                // "Orgn Admin" users get every master class whose TypeId matches the office type.
                // Other users get only the classes assigned to their staff id for
                // ScomsConfig.UserYear.
                if (this.UserRoles.Contains("Orgn Admin"))
                {
                    this.StudentClasses = this.Classes.Where(x => x.TypeId == (short)this.OfficeDetail.TypeId).ToList();
                }
                else
                {
                    this.StudentClasses = await this.AssignmentClient.GetTeacherAssignedClassAsync((short)this.AuthResponse?.EmployeeInfo?.StaffId, ScomsConfig.UserYear).ConfigureAwait(false);
                }

                // Keeps the first entry for each ClassId so each class appears once in the
                // dropdown. For example, entries with ClassId 5, 5 and 7 become 5 and 7.
                this.StudentClasses = this.StudentClasses.DistinctBy(x => x.ClassId).ToList();

                if (this.MeetingId <= 0)
                {
                    this.Meeting = new DtoForMeeting();
                    // A new meeting defaults to the Nepali date and the time of the current local
                    // instant.
                    this.MeetingDate = (DateTime.UtcNow).ToLocalTime().ToNepaliDate().ToString();
                    this.MeetingStartTime = DateTime.UtcNow.ToLocalTime();
                }
                else
                {
                    // Edit path. SelectedClass is looked up in the filtered StudentClasses, so if
                    // the meeting's class is not among them, SelectedClass stays null.
                    this.Meeting = await this.MeetingService.GetMeetingAsync(this.MeetingId).ConfigureAwait(false);
                    this.SelectedClass = this.StudentClasses?.FirstOrDefault(x => x.ClassId == this.Meeting.ClassId);
                    this.MeetingDate = this.Meeting.StartTime.ToLocalTime().ToNepaliDate().ToString();
                    // StartTime is saved in UTC by SubmitMeetingAsync, so it is converted back to
                    // local time for the time input. The date on the line above is derived from
                    // the same local value.
                    this.MeetingStartTime = this.Meeting.StartTime.ToLocalTime();
                    if (this.UserRoles.Contains("Orgn Admin"))
                    {
                        // Uses the same role split as the class list: admins filter master
                        // sections by class, while other users ask for the sections assigned to
                        // them in that class and year.
                        this.StudentSections = this.Sections.Where(x => x.ClassID == this.Meeting.ClassId).ToList();
                    }
                    else
                    {
                        this.StudentSections = await this.AssignmentClient.GetTeacherAssignedSectionAsync((short)this.AuthResponse?.EmployeeInfo?.StaffId, ScomsConfig.UserYear, (this.SelectedClass?.ClassId).Value).ConfigureAwait(false);
                    }

                    // Subjects are loaded only for a positive level id. Otherwise the subject list
                    // stays empty.
                    if (this.SelectedClass.LevelId > 0)
                    {
                        this.Subjects = await this.SubjectService.SubjectsAsync(this.SelectedClass.LevelId).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure during loading is reported as an error toast. The finally block
                // clears DialogSpinner, but the form still shows the spinner if Meeting was never
                // set.
                this.ToastService.ShowError(e.Message);
            }
            finally
            {
                this.DialogSpinner = false;
            }
        }

        /// <summary>
        /// Handles both dialog buttons through the same callback. A false status closes the dialog
        /// without saving and passes false on to the parent.
        /// </summary>
        private async Task SubmitMeetingAsync(bool status)
        {
            if (status == false)
            {
                await this.InvokeAsync(async () => await this.OnClose.InvokeAsync(status)).ConfigureAwait(false);
                return;
            }

            try
            {
                this.DisablePrimaryBtn = true;
                this.PrimaryButtonText = "Saving";

                // Builds the UTC start time. The Nepali date string is parsed and converted to its
                // Gregorian date, the picked time of day is added, and the result is converted
                // from local time to UTC. For example, 10:30 picked with a local offset of +05:45
                // is stored as 04:45 UTC on the same day.
                this.Meeting.StartTime = NepDate.NepaliDate.Parse(this.MeetingDate).EnglishDate.Add(this.MeetingStartTime.TimeOfDay).ToUniversalTime();
                this.Meeting.RefreshToken = await this.LocalStorageService.GetItemAsStringAsync("RefreshToken");
                this.Meeting.StaffId = this.StaffId;
                // The update stamp is taken in UTC, like StartTime.
                this.Meeting.UpdatedAt = DateTime.UtcNow;
                this.Meeting.IsSubscribedZoomAcc = false;
                // Every save sets these fixed values. The duration is the Value of the last entry
                // in ScomsConfig.MeetingDurationList.
                this.Meeting.Type = MeetingType.PreRecordedVideo;
                this.Meeting.RefreshToken = string.Empty;
                this.Meeting.Duration = ScomsConfig.MeetingDurationList.LastOrDefault().Value;

                // On failure, the service's Message is shown and the dialog stays open, so the
                // user can correct the input and try again.
                this.Response = await this.MeetingService.SubmitMeetingAsync(this.Meeting).ConfigureAwait(false);

                if (this.Response.IsSuccess)
                {
                    this.ToastService.ShowSuccess("Meeting submitted");
                    // A successful save closes the dialog with true.
                    await this.InvokeAsync(async () => await this.OnClose.InvokeAsync(true)).ConfigureAwait(false);
                }
                else
                {
                    this.ToastService.ShowError(this.Response.Message, false);
                }
            }
            catch (Exception e)
            {
                this.ToastService.ShowError(e.Message);
            }
            finally
            {
                // Runs after both success and failure, so after an error the button returns to
                // "Save" and can be pressed again.
                this.DialogSpinner = false;
                this.DisablePrimaryBtn = false;
                this.PrimaryButtonText = "Save";
            }
        }

        /// <summary>
        /// Runs when the class dropdown changes. Section and subject are reset to 0 because they
        /// belong to the old class. This also keeps DisablePrimaryButton true until both are picked
        /// again.
        /// </summary>
        private async Task SelectedClassIdChangedAsync(short classId)
        {
            try
            {
                this.Meeting.ClassId = classId;
                this.Meeting.SectionId = 0;
                this.Meeting.SubjectId = 0;
                this.ShowSubjectSpinner = true;
                // SelectedClass supplies the LevelId that the subject lookup below needs.
                this.SelectedClass = this.StudentClasses.FirstOrDefault(x => x.ClassId == classId);

                if (this.UserRoles.Contains("Orgn Admin"))
                {
                    this.StudentSections = this.Sections.Where(x => x.ClassID == classId).ToList();
                }
                else
                {
                    // Non-admin users only see sections assigned to them for this class in
                    // ScomsConfig.UserYear.
                    this.StudentSections = await this.AssignmentClient.GetTeacherAssignedSectionAsync((short)this.AuthResponse?.EmployeeInfo?.StaffId, ScomsConfig.UserYear, classId).ConfigureAwait(false);
                }

                // Subjects are fetched by the selected class's level id, not by the class id.
                this.Subjects = await this.SubjectService.SubjectsAsync((this.SelectedClass?.LevelId).Value).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                this.ToastService.ShowError(e.Message);
            }
            finally
            {
                // Hides the skeletons whether or not the reload succeeded.
                this.ShowSubjectSpinner = false;
            }
        }

        /// <summary>
        /// Stores the picker's string as-is. It is parsed only when the meeting is saved.
        /// </summary>
        private void MeetingDateSelected(string startDate)
        {
            this.MeetingDate = startDate;
        }

        /// <summary>
        /// Returns true when the topic is blank or any of class, section or subject is not
        /// positive. If Meeting is null, Meeting?.Topic is null, so the first test already returns
        /// true.
        /// </summary>
        private bool DisablePrimaryButton()
        {
            return string.IsNullOrWhiteSpace(this.Meeting?.Topic)
            || this.Meeting?.ClassId <= 0
            || this.Meeting?.SectionId <= 0
            || this.Meeting?.SubjectId <= 0;
        }

        /// <summary>
        /// The sequence numbers are constant literals tied to source position, which Blazor uses to
        /// diff renders. New frames need new numbers, and existing ones should not be reused for
        /// different content.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "PrimaryButtonText", this.PrimaryButtonText);
            builder.AddComponentParameter(2, "SecondaryButtonText", "Cancel");
            // The primary button is disabled by missing fields, by the initial load, or by a save
            // in progress.
            builder.AddComponentParameter(3, "DisablePrimaryButton", this.DisablePrimaryButton() || this.DialogSpinner || this.DisablePrimaryBtn);
            builder.AddComponentParameter(4, "ShowAsPanel", true);
            builder.AddComponentParameter(5, "Width", "400px");
            builder.AddComponentParameter(6, "ShowDialog", true);
            // Both the primary and secondary buttons reach SubmitMeetingAsync through this
            // callback.
            builder.AddComponentParameter(7, "OnClose", EventCallback.Factory.Create<bool>(this, this.SubmitMeetingAsync));
            builder.AddAttribute(8, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(9, this.DialogTitle);
            }));
            builder.AddAttribute(10, "ChildContent", (RenderFragment)(contentBuilder =>
            {
                // The form reads Meeting directly, so it is rendered only after loading finishes
                // and Meeting is available.
                if (this.DialogSpinner || this.Meeting == null)
                {
                    contentBuilder.OpenComponent<ScomsSpinner>(11);
                    contentBuilder.CloseComponent();
                }
                else
                {
                    contentBuilder.OpenElement(12, "div");
                    contentBuilder.AddAttribute(13, "class", "mb-2");
                    contentBuilder.OpenComponent<ScomsTextBox>(14);
                    contentBuilder.AddComponentParameter(15, "FloatingLabel", true);
                    contentBuilder.AddComponentParameter(16, "Label", "Topic");
                    contentBuilder.AddComponentParameter(17, "Placeholder", "Enter your topic");
                    contentBuilder.AddComponentParameter(18, "EnableRequiredSymbol", true);
                    contentBuilder.AddComponentParameter(19, "Value", this.Meeting.Topic);
                    // Each edit of the topic is written straight into Meeting, and
                    // DisablePrimaryButton re-evaluates it on the next render.
                    contentBuilder.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => { this.Meeting.Topic = value; }));
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(21, "div");
                    contentBuilder.AddAttribute(22, "class", "mb-2");
                    contentBuilder.AddMarkupContent(23, "<label>Meeting Start Date and Time:</label><br>");
                    contentBuilder.OpenElement(24, "div");
                    contentBuilder.AddAttribute(25, "class", "d-flex flex-row justify-content-between gap-1");
                    contentBuilder.OpenComponent<DatePickerComponent>(26);
                    contentBuilder.AddComponentParameter(27, "Width", "300px");
                    contentBuilder.AddComponentParameter(28, "MobileWidth", "100%");
                    contentBuilder.AddComponentParameter(29, "SelectedDate", this.MeetingDate);
                    // The date picker reports its choice as a string, which MeetingDateSelected
                    // stores.
                    contentBuilder.AddComponentParameter(30, "OnSelect", EventCallback.Factory.Create<string>(this, this.MeetingDateSelected));
                    contentBuilder.CloseComponent();
                    contentBuilder.OpenElement(32, "input");
                    contentBuilder.AddAttribute(33, "type", "time");
                    contentBuilder.AddAttribute(34, "class", "form-control-sm");
                    // The time input exchanges values as "HH:mm:ss" in invariant culture.
                    contentBuilder.AddAttribute(35, "value", BindConverter.FormatValue(this.MeetingStartTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                    // CreateBinder parses the browser's string back into a DateTime with the same
                    // format and culture. SetUpdatesAttributeName lets Blazor know the browser
                    // itself changes the value attribute.
                    contentBuilder.AddAttribute(36, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => { this.MeetingStartTime = value; }, this.MeetingStartTime, "HH:mm:ss", CultureInfo.InvariantCulture));
                    contentBuilder.SetUpdatesAttributeName("value");
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();
                    contentBuilder.CloseElement();

                    contentBuilder.OpenElement(37, "div");
                    contentBuilder.AddAttribute(38, "class", "mb-2");
                    contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(39);
                    contentBuilder.AddComponentParameter(40, "EnableFilter", true);
                    contentBuilder.AddComponentParameter(41, "FloatingLabel", true);
                    // The class dropdown is fed from StudentClasses, which is already filtered by
                    // role and deduplicated by ClassId.
                    contentBuilder.AddComponentParameter(42, "DataSource", (IEnumerable<DtoForStudentClasses>)this.StudentClasses);
                    contentBuilder.AddComponentParameter(43, "SelectedValue", this.Meeting.ClassId);
                    // A class change goes to SelectedClassIdChangedAsync, not straight into
                    // Meeting, so that the dependent lists reload.
                    contentBuilder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, this.SelectedClassIdChangedAsync));
                    contentBuilder.AddComponentParameter(45, "GetItemText", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
                    contentBuilder.AddComponentParameter(46, "GetItemValue", (Func<DtoForStudentClasses, short>)(item => item.ClassId));
                    contentBuilder.AddComponentParameter(47, "Placeholder", "Select Class");
                    contentBuilder.AddComponentParameter(48, "Label", "Class");
                    contentBuilder.AddComponentParameter(49, "EnableRequiredSymbol", true);
                    contentBuilder.CloseComponent();
                    contentBuilder.CloseElement();

                    // While sections and subjects reload, two skeletons of the same height take
                    // the place of the two dropdowns.
                    if (this.ShowSubjectSpinner)
                    {
                        contentBuilder.OpenElement(50, "div");
                        contentBuilder.AddAttribute(51, "class", "mb-2");
                        contentBuilder.OpenComponent<ScomsSkeleton>(52);
                        contentBuilder.AddComponentParameter(53, "Width", "100%");
                        contentBuilder.AddComponentParameter(54, "Height", "40px");
                        contentBuilder.CloseComponent();
                        contentBuilder.CloseElement();

                        contentBuilder.OpenElement(56, "div");
                        contentBuilder.AddAttribute(57, "class", "mb-2");
                        contentBuilder.OpenComponent<ScomsSkeleton>(58);
                        contentBuilder.AddComponentParameter(59, "Width", "100%");
                        contentBuilder.AddComponentParameter(60, "Height", "40px");
                        contentBuilder.CloseComponent();
                        contentBuilder.CloseElement();
                    }
                    else
                    {
                        contentBuilder.OpenElement(61, "div");
                        contentBuilder.AddAttribute(62, "class", "mb-2");
                        contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(63);
                        contentBuilder.AddComponentParameter(64, "EnableFilter", true);
                        contentBuilder.AddComponentParameter(65, "FloatingLabel", true);
                        // StudentSections is replaced on each class change. The SectionId of 0 set
                        // there shows no selection.
                        contentBuilder.AddComponentParameter(66, "DataSource", (IEnumerable<DtoForStudentSection>)this.StudentSections);
                        contentBuilder.AddComponentParameter(67, "GetItemText", (Func<DtoForStudentSection, string>)(item => item.SectionName));
                        contentBuilder.AddComponentParameter(68, "GetItemValue", (Func<DtoForStudentSection, short>)(item => item.SectionID));
                        contentBuilder.AddComponentParameter(69, "Placeholder", "Select Section");
                        contentBuilder.AddComponentParameter(70, "Label", "Section");
                        contentBuilder.AddComponentParameter(71, "EnableRequiredSymbol", true);
                        contentBuilder.AddComponentParameter(72, "SelectedValue", this.Meeting.SectionId);
                        contentBuilder.AddComponentParameter(73, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => { this.Meeting.SectionId = value; }));
                        contentBuilder.CloseComponent();
                        contentBuilder.CloseElement();

                        contentBuilder.OpenElement(75, "div");
                        contentBuilder.AddAttribute(76, "class", "mb-2");
                        contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForSubject>>(77);
                        contentBuilder.AddComponentParameter(78, "EnableFilter", true);
                        contentBuilder.AddComponentParameter(79, "FloatingLabel", true);
                        contentBuilder.AddComponentParameter(80, "DataSource", (IEnumerable<DtoForSubject>)this.Subjects);
                        contentBuilder.AddComponentParameter(81, "GetItemText", (Func<DtoForSubject, string>)(item => item.SubjectName));
                        // SubjectId is cast to short to match the dropdown's short value type used
                        // for Meeting.SubjectId.
                        contentBuilder.AddComponentParameter(82, "GetItemValue", (Func<DtoForSubject, short>)(item => (short)item.SubjectId));
                        contentBuilder.AddComponentParameter(83, "Placeholder", "Select Subject");
                        contentBuilder.AddComponentParameter(84, "Label", "Subject");
                        contentBuilder.AddComponentParameter(85, "EnableRequiredSymbol", true);
                        // The selected subject is written directly into Meeting, which
                        // DisablePrimaryButton checks before saving is allowed.
                        contentBuilder.AddComponentParameter(86, "SelectedValue", this.Meeting.SubjectId);
                        contentBuilder.AddComponentParameter(87, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => { this.Meeting.SubjectId = value; }));
                        contentBuilder.CloseComponent();
                        contentBuilder.CloseElement();
                    }
                }
            }));
            builder.CloseComponent();
        }
    }
}
