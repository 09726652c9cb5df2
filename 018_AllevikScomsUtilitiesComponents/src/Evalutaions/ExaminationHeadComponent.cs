/*
 * Renders a filter bar of Level, Class, Group Type, Section, Year and Exam Type dropdowns and
 * reports the current selection to the host through OnRefresh. On start it reads saved ids from
 * browser local storage and loads lookup lists from the master-data, assignment and exam-type
 * services. It replaces any saved id that is missing from its list, working down the chain level,
 * class, group type, section, exam type. Each change handler updates the ids below it, saves the
 * changed ids, and ends in HandleRefreshButtonAsync. Users who are not school or organisation
 * admins see only their assigned classes and sections when ClassSectionByTeacher is on.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Utilities.Components.Evalutaions;
public class ExaminationHeadComponent : ComponentBase {
    [Inject] public IMasterDataService MasterDataService { get; set; }
    [Inject] public IAssignmentClient AssignmentClient { get; set; }
    [Inject] public IAuthService AuthService { get; set; }
    [Inject] public IExamTypeService ExamTypeService { get; set; }
    [Inject]
    public AuthenticationStateProvider AuthenticationStateProvider { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    [Inject] public NavigationManager NavigationManager { get; set; }
    /// <summary>
    /// When true, an "All Sections" checkbox is drawn above the section dropdown. Checking it sets
    /// SectionId to 0 and makes the dropdown read-only.
    /// </summary>
    [Parameter] public bool ShowAllSection { get; set; } = true;
    [Parameter] public bool ShowExamType { get; set; } = true;
    /// <summary>
    /// Turns on the teacher-only path. Users who have neither the "School Admin" nor the "Orgn
    /// Admin" role then get classes and sections from the assignment client, keyed by staff id and
    /// year.
    /// </summary>
    [Parameter] public bool ClassSectionByTeacher { get; set; } = true;
    [Parameter] public bool EnableSectionSelection { get; set; } = true;
    [Parameter] public EventCallback OnSelectionChanged { get; set; }
    /// <summary>
    /// Receives, in this order: level, class, section, exam type, year and group type ids; then the
    /// class, section, exam type, year and group type names; then the visible classes, the exam
    /// types and the selected exam type. Names are null when an id has no match.
    /// </summary>
    [Parameter] public Func<short, short, short, short, short, short, string, string, string, string, string, List<DtoForStudentClasses>, List<DtoForExamType>, DtoForExamType?, Task> OnRefresh { get; set; }
    [Parameter] public bool ShowYear { get; set; }
    [Parameter] public bool ClearableGroupType { get; set; }
    /// <summary>
    /// Classes holds the full list from the service. FilteredClasses is what the Class dropdown
    /// shows: the level's classes for admins, or the whole assigned list for teachers.
    /// </summary>
    public List<DtoForStudentClasses> Classes { get; set; }
    public List<DtoForStudentClasses> FilteredClasses { get; set; }
    /// <summary>
    /// Sections and GroupTypes are loaded once at start. Their filtered lists are rebuilt for each
    /// chosen class.
    /// </summary>
    public List<DtoForStudentSection> Sections { get; set; }
    public List<DtoForStudentSection> FilteredSections { get; set; }
    public List<DtoForExamType> ExamTypes { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }
    public List<DtoForLevels> Levels { get; set; }
    public List<DtoForGroupType> GroupTypes { get; set; }
    public List<DtoForGroupType> FilteredGroupTypes { get; set; }
    public List<DtoForYear> Years { get; set; }
    public short OfficeId { get; set; }
    public short LevelId { get; set; }
    public short YearId { get; set; }
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public short ExamTypeId { get; set; }
    public short GroupTypeId { get; set; }
    public bool ShowSpinner { get; set; }
    /// <summary>
    /// When set, SectionId is forced to 0 by OnClassChangedAsync and OnSectionCheckBoxChangedAsync.
    /// </summary>
    public bool IsAllSections { get; set; }
    public List<string>? UserRoles { get; set; }
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }

    /// <summary>
    /// Steps run in dependency order. LevelId must be settled before classes are filtered and exam
    /// types loaded. ClassId must be settled before group types and sections are filtered. Any
    /// exception stops the remaining steps and is shown as a toast.
    /// </summary>
    protected override async Task OnInitializedAsync() {
        try {
            // The spinner is set before the first await, so the first render shows skeleton
            // columns instead of the dropdowns.
            ShowSpinner = true;
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            UserRoles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);
            Years = await MasterDataService.GetYearsAsync().ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
            // Only levels whose TypeId matches the office's TypeId are offered.
            Levels = [.. levels.Where(x => x.TypeId == OfficeDetail.TypeId)];
            LevelId = await LocalStorageService.GetItemAsync<short>("levelId").ConfigureAwait(false);
            //update LevelId value according to the available  Level list suppose school change  at runtime this increase the data accuracy
            if (LevelId <= 0 || !Levels?.Any(x => x.LevelId == LevelId) == true) {
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
                await LocalStorageService.SetItemAsync<short>("levelId", LevelId).ConfigureAwait(false);
            }
            if (ClassSectionByTeacher && !(UserRoles.Contains("School Admin") || UserRoles.Contains("Orgn Admin"))) {
                // The teacher's assigned classes are not filtered by level, so FilteredClasses is
                // the whole assigned list.
                Classes = await AssignmentClient.GetTeacherAssignedClassAsync((short)AuthResponse?.EmployeeInfo?.StaffId, YearId).ConfigureAwait(false);
                FilteredClasses = Classes;
            } else {
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                FilteredClasses = [.. Classes.Where(x => x.LevelId == LevelId)];
            }
            ClassId = await LocalStorageService.GetItemAsync<short>("classId").ConfigureAwait(false);
            //update ClassId value according to the available  class list suppose school change  at runtime this increase the data accuracy
            if (ClassId <= 0 || !FilteredClasses?.Any(x => x.ClassId == ClassId) == true) {
                ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
                await LocalStorageService.SetItemAsync<short>("classId", ClassId).ConfigureAwait(false);
            }
            GroupTypes = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
            // Group types are matched to the class just settled. An empty match gives GroupTypeId
            // 0 below.
            FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == ClassId).ToList();
            GroupTypeId = await LocalStorageService.GetItemAsync<short>("groupTypeId").ConfigureAwait(false);
            if (GroupTypeId <= 0 || !FilteredGroupTypes?.Any(x => x.GroupID == GroupTypeId) == true) {
                GroupTypeId = FilteredGroupTypes.FirstOrDefault()?.GroupID ?? 0;
                await LocalStorageService.SetItemAsync<short>("groupTypeId", GroupTypeId).ConfigureAwait(false);
            }
            if (ClassSectionByTeacher && !(UserRoles.Contains("School Admin") || UserRoles.Contains("Orgn Admin"))) {
                // The teacher's sections come already scoped to ClassId. The class filter on the
                // next statement then applies to both branches alike.
                Sections = await AssignmentClient.GetTeacherAssignedSectionAsync((short)AuthResponse?.EmployeeInfo?.StaffId, YearId, ClassId).ConfigureAwait(false);
            } else {
                Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
            }
            FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
            SectionId = await LocalStorageService.GetItemAsync<short>("sectionId").ConfigureAwait(false);
            //update sectionId value according to the available  Section list eg. suppose the School change sections at runtime this increase the data accuracy
            if (SectionId <= 0 || !FilteredSections?.Any(x => x.SectionID == SectionId) == true) {
                SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;
                await LocalStorageService.SetItemAsync<short>("sectionId", SectionId).ConfigureAwait(false);
            }
            // Exam types depend on LevelId, so they load only after the level fallback.
            // LoadExamTypeAsync catches its own errors, so ExamTypes may still be null. The
            // null-conditional checks below allow for that.
            await LoadExamTypeAsync().ConfigureAwait(false);
            ExamTypeId = await LocalStorageService.GetItemAsync<short>("examTypeId").ConfigureAwait(false);
            //update ExamTypeId value according to the available  ExamType list suppose the School change  at runtime this increase the data accuracy
            if (ExamTypeId <= 0 || !ExamTypes?.Any(x => x.ExamTypeId == ExamTypeId) == true) {
                // ExamTypeId is an int on the DTO and is narrowed to short here.
                ExamTypeId = (short)(ExamTypes?.FirstOrDefault()?.ExamTypeId ?? 0);
                await LocalStorageService.SetItemAsync<short>("examTypeId", ExamTypeId).ConfigureAwait(false);
            }
            // Reports the settled selection to the host once at the end of start-up.
            await HandleRefreshButtonAsync().ConfigureAwait(false);
        } catch (HttpRequestException httpRequestEx) {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }finally {
            ShowSpinner = false;
        }
    }
    /// <summary>
    /// Fetches the exam types for the current LevelId and keeps only active ones. Errors become
    /// toasts rather than propagating, so callers carry on with the previous or null list.
    /// </summary>
    private async Task LoadExamTypeAsync() {
        try {
           ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
           ExamTypes = [.. ExamTypes.Where(x => x.IsActive)];
        } catch (HttpRequestException httpRequestEx) {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }
    }
    /// <summary>
    /// Rebuilds the class list for the new level, picks its first class (or 0), and reloads exam
    /// types. It then hands off to OnClassChangedAsync, which saves the ids and triggers the
    /// refresh. LevelId itself is not written to local storage here.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId) {
        try {
            LevelId = levelId;
            if (ClassSectionByTeacher && !(UserRoles.Contains("School Admin")||UserRoles.Contains("Orgn Admin"))) {
                Classes = await AssignmentClient.GetTeacherAssignedClassAsync((short)AuthResponse?.EmployeeInfo?.StaffId, YearId).ConfigureAwait(false);
                FilteredClasses = Classes;
            } else {
                // Admins filter the already loaded Classes; no new request is made.
                FilteredClasses = [.. Classes.Where(x => x.LevelId == LevelId)];

            }
            ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
            // The exam types of the new level are loaded, and its exam type settled, before the
            // class cascade refreshes the host.
            await LoadExamTypeAsync().ConfigureAwait(false);
            // Keeps the current exam type if the new level still offers it; otherwise takes the
            // first one, or 0 if there are none. For example, with current 4: types {2, 4} keep 4,
            // while types {2, 6} give 2.
            ExamTypeId = (short)((ExamTypes?.FirstOrDefault(x => x.ExamTypeId == ExamTypeId) ?? ExamTypes?.FirstOrDefault())?.ExamTypeId ?? 0);
            await OnClassChangedAsync(ClassId).ConfigureAwait(false);
        } catch (HttpRequestException httpRequestEx) {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }
        
    }
    /// <summary>
    /// Also runs as the last step of a level change. It resets the group type and section to the
    /// first entries for the class, saves the class, section and group type ids, and refreshes.
    /// </summary>
    private async Task OnClassChangedAsync(short classId) {
        try {
            ClassId = classId;
            FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == ClassId).ToList();
            GroupTypeId = FilteredGroupTypes.FirstOrDefault()?.GroupID ?? 0;
            if (ClassSectionByTeacher && !(UserRoles.Contains("School Admin") || UserRoles.Contains("Orgn Admin"))) {
                // Teacher sections are fetched again for the new class. The admin branch filters
                // the Sections list loaded at start.
                Sections = await AssignmentClient.GetTeacherAssignedSectionAsync((short)AuthResponse?.EmployeeInfo?.StaffId, YearId, ClassId).ConfigureAwait(false);
                FilteredSections = Sections;
            } else {
                FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
            }
            // The conditional applies to the whole expression. With "All Sections" checked,
            // SectionId is 0. Otherwise it is the first section's id, or 0 if the class has none.
            SectionId = IsAllSections ? (short)0 : FilteredSections.FirstOrDefault()?.SectionID ?? 0;
            await LocalStorageService.SetItemAsync<short>("classId", ClassId).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync<short>("sectionId", SectionId).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync<short>("groupTypeId", GroupTypeId).ConfigureAwait(false);
            await HandleRefreshButtonAsync().ConfigureAwait(false);
        } catch (HttpRequestException httpRequestEx) {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }
    }
    /// <summary>
    /// Saves the picked section and refreshes. The group type and exam type are left as they were.
    /// </summary>
    private async Task OnSectionChangedAsync(short sectionId) {
        try {
            SectionId = sectionId;
            await LocalStorageService.SetItemAsync<short>("sectionId", SectionId).ConfigureAwait(false);
            await HandleRefreshButtonAsync().ConfigureAwait(false);
        } catch (HttpRequestException httpRequestEx) {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }
    }
    /// <summary>
    /// Saves the picked exam type and refreshes. The class, section and group type are left
    /// unchanged.
    /// </summary>
    private async Task OnExamTypeChangedAsync(short examTypeId) {
        try {
            ExamTypeId = examTypeId;
            await LocalStorageService.SetItemAsync<short>("examTypeId", ExamTypeId).ConfigureAwait(false);
            await HandleRefreshButtonAsync().ConfigureAwait(false);
        } catch (HttpRequestException httpRequestEx) {
            HandleException.HttpRequestException(httpRequestEx, ToastService);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }
    }
    /// <summary>
    /// Only general exceptions are caught here. An HttpRequestException also ends up as a plain
    /// error toast.
    /// </summary>
    private async Task OnGroupTypeChangedAsync(short groupTypeId) {
        try {
            GroupTypeId = groupTypeId;
            await LocalStorageService.SetItemAsync<short>("groupTypeId", GroupTypeId).ConfigureAwait(false);
            await HandleRefreshButtonAsync().ConfigureAwait(false);
        } catch (Exception ex) {
            ToastService.ShowError(ex.Message,true);
        }
    }
    /// <summary>
    /// Changes only YearId and refreshes. The class and section lists are not reloaded for the new
    /// year, and the year is not saved.
    /// </summary>
    private async Task OnYearChangedAsync(short yearId) {
        YearId = yearId;
        await HandleRefreshButtonAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Flips IsAllSections on each checkbox change. It sets SectionId to 0 when checked, or to the
    /// first section of the class when unchecked, then refreshes.
    /// </summary>
    private async Task OnSectionCheckBoxChangedAsync() {
       IsAllSections = !IsAllSections;
       SectionId = IsAllSections ? (short)0 : FilteredSections.FirstOrDefault()?.SectionID ?? 0;
       await HandleRefreshButtonAsync().ConfigureAwait(false);
    }
    /// <summary>
    /// Looks up display names for the current ids and passes everything to the host callback. This
    /// runs after each change handler, at the end of start-up, and on the Refresh button. An id
    /// with no match, such as section 0 under "All Sections", gives a null name.
    /// </summary>
    private async Task HandleRefreshButtonAsync() {
        var className = FilteredClasses?.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName;
        var sectionName = FilteredSections?.FirstOrDefault(x => x.SectionID == SectionId)?.SectionName;
        var examTypeName = ExamTypes?.FirstOrDefault(x => x.ExamTypeId == ExamTypeId)?.ExamType;
        var year = Years?.FirstOrDefault(x => x.AyearId == YearId)?.SYear;
        var groupTypeName = FilteredGroupTypes?.FirstOrDefault(x => x.GroupID == GroupTypeId)?.GroupType;
        await OnRefresh.Invoke(LevelId, ClassId, SectionId, ExamTypeId, YearId, GroupTypeId, className, sectionName, examTypeName, year, groupTypeName, FilteredClasses, ExamTypes, ExamTypes?.FirstOrDefault(x => x.ExamTypeId == ExamTypeId)).ConfigureAwait(false);
    }
    /// <summary>
    /// Sequence numbers are fixed per source position, as the render tree diff requires. Looped or
    /// helper-built content is wrapped in regions so that their inner numbering starts again at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder) {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card mb-1");
        builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "card-header py-1 px-2");
        // While loading, five placeholder columns stand in for the dropdowns.
        if (ShowSpinner) {
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-2 flex-row");
            for (var i = 0; i < 5; i++) {
                // Each call opens its own region, so reusing sequence 7 in the loop keeps the
                // inner sequences from clashing.
                AddSkeletonColumn(builder, 7);
            }
            builder.CloseElement();
        } else {
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex gap-2 flex-column flex-md-row");

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex gap-2");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "flex-grow-1 flex-md-grow-0");
            AddDropdownList<DtoForLevels>(builder, 16, "Level", item => item.LevelId, item => item.LevelName, LevelId, OnLevelChangedAsync, "Level", Levels);
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "flex-grow-1 flex-md-grow-0");
            AddDropdownList<DtoForStudentClasses>(builder, 19, "Class", item => item.ClassId, item => item.ClassName, ClassId, OnClassChangedAsync, "Class", FilteredClasses);
            builder.CloseElement();

            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "flex-grow-1 flex-md-grow-0");
            // Only the group type dropdown passes the clearable setting through, taken from
            // ClearableGroupType.
            AddDropdownList<DtoForGroupType>(builder, 22, "Group Type", item => item.GroupID, item => item.GroupType, GroupTypeId, OnGroupTypeChangedAsync, "Group Type", FilteredGroupTypes, clearable: ClearableGroupType);
            builder.CloseElement();

            builder.CloseElement();

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "d-flex gap-2");
            if (EnableSectionSelection) {
                builder.OpenElement(32, "div");
                builder.AddAttribute(33, "class", "flex-grow-1 flex-md-grow-0");
                if (ShowAllSection) {
                    builder.OpenElement(34, "div");
                    builder.OpenElement(35, "input");
                    builder.AddAttribute(36, "type", "checkbox");
                    builder.AddAttribute(37, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnSectionCheckBoxChangedAsync));
                    builder.CloseElement();
                    builder.AddMarkupContent(38, " ");
                    builder.AddMarkupContent(39, "<label class=\"scoms-label\">All Sections</label>");
                    builder.CloseElement();
                }
                // When the checkbox is shown, its "All Sections" label sits above, so the dropdown
                // gets an empty label. The dropdown is read-only while all sections are selected.
                AddDropdownList<DtoForStudentSection>(builder, 40, !ShowAllSection ? "Section" : "", item => item.SectionID, item => item.SectionName, SectionId, OnSectionChangedAsync, "Section", FilteredSections, readOnly: IsAllSections);
                builder.CloseElement();
            }
            if (ShowYear) {
                builder.OpenElement(41, "div");
                builder.AddAttribute(42, "class", "flex-grow-1 flex-md-grow-0");
                AddDropdownList<DtoForYear>(builder, 43, "Year", item => item.AyearId, item => item.SYear, YearId, OnYearChangedAsync, "Year", Years);
                builder.CloseElement();
            }
            if (ShowExamType) {
                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "flex-grow-1 flex-md-grow-0");
                // The exam type's int id is narrowed to short to fit the dropdown's value type.
                // Only active exam types are listed.
                AddDropdownList<DtoForExamType>(builder, 46, "Exam Type", item => (short)item.ExamTypeId, item => item.ExamType, ExamTypeId, OnExamTypeChangedAsync, "Exam Type", ExamTypes?.Where(x => x.IsActive));
                builder.CloseElement();
            }
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "d-flex align-items-end");
            builder.OpenComponent<ScomsButton>(49);
            builder.AddComponentParameter(50, "TooltipPosition", TooltipPosition.Bottom);
            // On mobile devices the button gets an empty title and so shows only the icon.
            builder.AddComponentParameter(51, "Title", ScomsConfig.IsMobileDevice ? "" : "Refresh");
            // Refresh reports the current selection again, without reloading any lists.
            builder.AddComponentParameter(52, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleRefreshButtonAsync));
            builder.AddComponentParameter(53, "IsDisabled", ShowSpinner);
            builder.AddComponentParameter(54, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(0, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
    }
    /// <summary>
    /// Draws one placeholder column: a short bar for a label above a wider bar for a dropdown. The
    /// region keeps the inner sequence numbers local.
    /// </summary>
    private static void AddSkeletonColumn(RenderTreeBuilder builder, int sequence) {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex gap-1 flex-column");
        builder.OpenComponent<ScomsSkeleton>(2);
        builder.AddComponentParameter(3, "Width", "100px");
        builder.AddComponentParameter(4, "Height", "20px");
        builder.CloseComponent();
        builder.OpenComponent<ScomsSkeleton>(5);
        builder.AddComponentParameter(6, "Width", "235px");
        builder.AddComponentParameter(7, "Height", "30px");
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseRegion();
    }
    /// <summary>
    /// Wraps a ScomsDropdownList with filtering on and the given value and text selectors. The
    /// region lets each call reuse sequences 0 to 10. Selecting a value calls the matching change
    /// handler with the short id.
    /// </summary>
    private void AddDropdownList<TItem>(RenderTreeBuilder builder, int sequence, string label, Func<TItem, short> getItemValue, Func<TItem, string> getItemText, short selectedValue, Func<short, Task> onSelectedValueChanged, string placeholder, IEnumerable<TItem>? dataSource, bool? clearable = null, bool? readOnly = null) {
        builder.OpenRegion(sequence);
        builder.OpenComponent<ScomsDropdownList<short, TItem>>(0);
        builder.AddComponentParameter(1, "Label", label);
        builder.AddComponentParameter(2, "EnableFilter", true);
        // Clearable and ReadOnly are only set when a value is passed, so otherwise the dropdown
        // keeps its own defaults.
        if (clearable.HasValue) {
            builder.AddComponentParameter(3, "Clearable", clearable.Value);
        }
        if (readOnly.HasValue) {
            builder.AddComponentParameter(4, "ReadOnly", readOnly.Value);
        }
        builder.AddComponentParameter(5, "GetItemValue", getItemValue);
        builder.AddComponentParameter(6, "GetItemText", getItemText);
        builder.AddComponentParameter(7, "SelectedValue", selectedValue);
        builder.AddComponentParameter(8, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, onSelectedValueChanged));
        builder.AddComponentParameter(9, "Placeholder", placeholder);
        builder.AddComponentParameter(10, "DataSource", dataSource);
        builder.CloseComponent();
        builder.CloseRegion();
    }
}
