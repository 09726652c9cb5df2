/*
 * A Blazor dialog that lets a user choose a target office, level, class, group type, shift/section
 * and year for one student or a list of students, then submits an upgrade. OnInitializedAsync
 * loads the master data lists in parallel, reads the current office from local storage and starts
 * every target selection empty. The office, level and class handlers each narrow the next
 * dropdown's list and reset later selections, so choices flow office, then level, then class.
 * HandleUpgradeToDialogAsync combines the From* parameters with the To* selections into upgrade
 * records and calls the bulk or single endpoint. BuildRenderTree draws the form by hand and keeps
 * the primary button disabled until a full target is chosen.
 */
using Blazored.LocalStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;

using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Utilities.Components.StudentUpgrade;

/// <summary>
/// State lives in public properties that BuildRenderTree reads on each render; the From* values
/// describe where the student is now and the To* values hold the chosen target.
/// </summary>
public class StudentUpgradeFormComponent : ComponentBase
{
    #region Variables/Properties
    [Inject]
    public IMasterDataService MasterDataService { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;

    [Inject]
    public IStudentSectionClient StudentSectionClient { get; set; } = default!;

    /// <summary>
    /// Raised with false when the dialog is dismissed and with true only after a successful
    /// upgrade, so a failed request leaves the dialog open.
    /// </summary>
    [Parameter]
    public EventCallback<bool> OnDialogClose { get; set; }

    [Parameter]
    public short FromLevelId { get; set; }

    [Parameter]
    public short FromClassId { get; set; }

    [Parameter]
    public short FromSectionId { get; set; }

    [Parameter]
    public short FromYearId { get; set; }

    /// <summary>
    /// Chooses between StudentIds (true) and StudentId (false); when true the Class Status dropdown
    /// is hidden and left out of the button rule.
    /// </summary>
    [Parameter]
    public bool UpgradeBulk { get; set; }

    [Parameter]
    public List<int> StudentIds { get; set; } = default!;

    [Parameter]
    public int StudentId { get; set; } = default!;

    /// <summary>
    /// Not a parameter: it is filled from the local storage key "officeId" during initialization
    /// and also seeds ToOfficeId.
    /// </summary>
    public short FromOfficeId { get; set; }

    public short ToOfficeId { get; set; }

    public short ToLevelId { get; set; }

    public short ToClassId { get; set; }

    public short ToYearId { get; set; }

    public short ToGroupTypeId { get; set; }

    /// <summary>
    /// Holds the whole selected item rather than an id, so both SectionId and ShiftId can be read
    /// from it; resets assign a new instance rather than null because BuildRenderTree reads
    /// ToShiftSection.SectionId without a null check.
    /// </summary>
    public DtoForShiftSection ToShiftSection { get; set; } = default!;

    public bool DisableUpgradeDialogPrimaryBtn { get; set; }

    public string UpgradeDialogPrimaryBtnText { get; set; } = default!;

    public List<DtoForOfficeDetail> Offices { get; set; } = default!;

    public List<DtoForLevels> Levels { get; set; } = default!;

    /// <summary>
    /// Levels narrowed to those whose TypeId matches the TypeId of the chosen office.
    /// </summary>
    public List<DtoForLevels> FilteredLevels { get; set; } = default!;

    public List<DtoForStudentClasses> Classes { get; set; } = default!;

    /// <summary>
    /// Classes narrowed to the chosen level; it stays null until a level is first picked.
    /// </summary>
    public List<DtoForStudentClasses> FilteredClasses { get; set; } = default!;

    public List<DtoForGroupType> GroupTypes { get; set; } = default!;

    /// <summary>
    /// Group types narrowed to the chosen class by ClassID.
    /// </summary>
    public List<DtoForGroupType> FilteredGroupTypes { get; set; } = default!;

    public List<DtoForYear> Years { get; set; } = default!;

    /// <summary>
    /// Loaded from the server for each chosen class instead of being filtered locally.
    /// </summary>
    public List<DtoForShiftSection> ShiftSections { get; set; } = default!;

    public bool ShowSpinner { get; set; }

    /// <summary>
    /// Chosen by the user only in single mode; bulk records always send
    /// StudentClassChangeStatus.Upgraded instead.
    /// </summary>
    public StudentClassChangeStatus ClassChangeStatus { get; set; }
    #endregion

    #region Life Cycle Methods
    /// <summary>
    /// Runs once on first render; the spinner covers the form until every list is loaded or a
    /// failure has been reported.
    /// </summary>
    protected async override Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            DisableUpgradeDialogPrimaryBtn = false;

            UpgradeDialogPrimaryBtnText = "Upgrade";

            // Each call is wrapped in Task.Run so all six start at once; if any of them throws,
            // WhenAll rethrows, none of the assignments below run, and the lists stay unset.
            var fromOfficeIdTask = Task.Run(async () => await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false));

            var officesTask = Task.Run(async () => await MasterDataService.GetOfficesListAsync().ConfigureAwait(false));

            var levelsTask = Task.Run(async () => await MasterDataService.GetLevelsAsync().ConfigureAwait(false));

            var classesTask = Task.Run(async () => await MasterDataService.GetClassesAsync().ConfigureAwait(false));

            var yearsTask = Task.Run(async () => await MasterDataService.GetYearsAsync().ConfigureAwait(false));

            var groupTypesTask = Task.Run(async () => await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false));

            await Task.WhenAll(fromOfficeIdTask, officesTask, levelsTask, classesTask, yearsTask, groupTypesTask).ConfigureAwait(false);

            // Reading Result does not block here, because WhenAll has already completed every
            // task.
            FromOfficeId = fromOfficeIdTask.Result;

            Offices = officesTask.Result;

            Levels = levelsTask.Result;

            // Only classes at or above the student's current class are offered, e.g. FromClassId 5
            // keeps classes 5, 6 and up; years are limited the same way by FromYearId.
            Classes = [.. classesTask.Result.Where(x => x.ClassId >= FromClassId)];

            Years = [.. yearsTask.Result.Where(x => x.AyearId >= FromYearId)];

            GroupTypes = groupTypesTask.Result;

            ToOfficeId = FromOfficeId;

            // Finds the office matching FromOfficeId and keeps the levels of its TypeId; e.g. an
            // office of type 2 offers only type 2 levels.
            FilteredLevels = [.. Levels.Where(x => x.TypeId == Offices?.FirstOrDefault(y => y.OfficeId == FromOfficeId)?.TypeId)];

            ToOfficeId = FromOfficeId;

            // Zero means nothing chosen, and any zero keeps the primary button disabled.
            ToLevelId = 0;

            ToClassId = 0;

            ToGroupTypeId = 0;

            ToShiftSection = new DtoForShiftSection();

            ToYearId = 0;

            FilteredLevels = [.. Levels.Where(x => x.TypeId == Offices?.FirstOrDefault(y => y.OfficeId == FromOfficeId)?.TypeId)];

            // The null-conditional Clear is needed because these lists are still null before the
            // first level or class change.
            FilteredClasses?.Clear();

            FilteredGroupTypes?.Clear();

            ShiftSections?.Clear();
        }
        catch (HttpRequestException ex)
        {
            // Extension on the exception that reports the HTTP failure through the toast service.
            ex.HttpRequestException(ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // Runs on success and failure alike, so the form replaces the spinner even when the
            // lists failed to load.
            ShowSpinner = false;
        }
    }
    #endregion

    #region UI Event Methods
    /// <summary>
    /// Narrows levels to the new office's type and clears level, class, group type and
    /// shift/section, so each must be chosen again before the button enables.
    /// </summary>
    private void OnToOfficeChanged(short officeId)
    {
        ToOfficeId = officeId;

        FilteredLevels = [.. Levels.Where(x => x.TypeId == Offices?.FirstOrDefault(y => y.OfficeId == officeId)?.TypeId)];

        ToLevelId = 0;

        ToClassId = 0;

        ToGroupTypeId = 0;

        ToShiftSection = new DtoForShiftSection();
    }

    /// <summary>
    /// Narrows classes to the chosen level; only the class selection is reset here.
    /// </summary>
    private void OnToLevelChanged(short levelId)
    {
        ToLevelId = levelId;

        FilteredClasses = [.. Classes.Where(x => x.LevelId == levelId)];

        ToClassId = 0;
    }

    /// <summary>
    /// Group types are narrowed locally, and shift/sections are then fetched for the class. The
    /// selections are reset before the await, so no earlier choice remains while the fetch runs. If
    /// the fetch fails, a toast is shown.
    /// </summary>
    private async Task OnToClassChanged(short classId)
    {
        try
        {
            ToClassId = classId;

            FilteredGroupTypes = [.. GroupTypes.Where(x => x.ClassID == classId)];

            ToGroupTypeId = 0;

            ToShiftSection = new DtoForShiftSection();

            ShiftSections = await StudentSectionClient.ShiftSectionAsync(classId).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// A false status is treated as dismissal: the parent is told and nothing is sent.
    /// </summary>
    private async Task HandleUpgradeToDialogAsync(bool status)
    {
        if (!status)
        {
            await OnDialogClose.InvokeAsync(false).ConfigureAwait(false);

            return;
        }

        try
        {
            // Blocks a second click and shows progress while the request runs; the finally block
            // restores both values on every path.
            DisableUpgradeDialogPrimaryBtn = true;

            UpgradeDialogPrimaryBtnText = "Upgrading...";

            Response response;

            if (UpgradeBulk)
            {
                // One record per id, all sharing the same From and To placement; e.g. three ids
                // produce three records sent in a single call.
                var upgradeStudents = new List<DtoForStudentUpgrade>();

                foreach (var studentId in StudentIds)
                {
                    // SectionId and ShiftId fall back to 0 when no shift/section is set. AYearId
                    // comes from ScomsConfig.UserYear, while YearId carries the chosen target
                    // year.
                    upgradeStudents.Add(new DtoForStudentUpgrade()
                    {
                        StudentId = studentId,
                        FromStudentClass = new FromStudentClass()
                        {
                            ClassId = FromClassId,
                            YearId = FromYearId,
                            OfficeId = FromOfficeId
                        },
                        ToStudentClass = new DtoForStudentDetail()
                        {
                            OfficeId = ToOfficeId,
                            LevelId = ToLevelId,
                            ClassId = ToClassId,
                            SectionId = ToShiftSection?.SectionId ?? 0,
                            ShiftId = ToShiftSection?.ShiftId ?? 0,
                            YearId = ToYearId,
                            GroupId = ToGroupTypeId,
                            AYearId = ScomsConfig.UserYear,
                            StudentId = studentId,
                            ClassChangeStatus = StudentClassChangeStatus.Upgraded
                        }
                    });
                }

                response = await StudentInfoesClient.UpgradeStudentsAsyncAsync(upgradeStudents).ConfigureAwait(false);
            }
            else
            {
                // Same shape as a bulk record, but the class change status is the one picked in
                // the Class Status dropdown.
                var data = new DtoForStudentUpgrade()
                {
                    StudentId = StudentId,
                    FromStudentClass = new FromStudentClass()
                    {
                        ClassId = FromClassId,
                        YearId = FromYearId,
                        OfficeId = FromOfficeId
                    },
                    ToStudentClass = new DtoForStudentDetail()
                    {
                        OfficeId = ToOfficeId,
                        LevelId = ToLevelId,
                        ClassId = ToClassId,
                        SectionId = ToShiftSection?.SectionId ?? 0,
                        ShiftId = ToShiftSection?.ShiftId ?? 0,
                        YearId = ToYearId,
                        GroupId = ToGroupTypeId,
                        AYearId = ScomsConfig.UserYear,
                        StudentId = StudentId,
                        ClassChangeStatus = ClassChangeStatus
                    }
                };

                response = await StudentInfoesClient.UpgradeStudentAsyncAsync(data).ConfigureAwait(false);
            }

            // On a failed response the message is shown and the dialog stays open; the finally
            // block still re-enables the button.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);

                return;
            }

            // InvokeAsync runs the callback on the component's dispatcher, because
            // ConfigureAwait(false) above may have resumed elsewhere.
            await InvokeAsync(() => OnDialogClose.InvokeAsync(true)).ConfigureAwait(false);

            ToastService.ShowSuccess("Student(s) upgraded successfully.");
        }
        catch (HttpRequestException ex)
        {
            ex.HttpRequestException(ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisableUpgradeDialogPrimaryBtn = false;

            UpgradeDialogPrimaryBtnText = "Upgrade";
        }
    }
    #endregion

    #region Render Methods
    /// <summary>
    /// The tree is built by hand with fixed sequence numbers, so the renderer can match frames
    /// between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowDialog", true);
        builder.AddComponentParameter(2, "PrimaryButtonText", UpgradeDialogPrimaryBtnText);
        builder.AddComponentParameter(3, "ShowAsPanel", true);
        builder.AddComponentParameter(4, "Width", "300px");
        // Disabled unless no request is running and all six target values are above zero; in
        // single mode it is also disabled while ClassChangeStatus is zero or below. E.g. in bulk
        // mode with every target chosen, the button is enabled whatever the status is.
        builder.AddComponentParameter(5, "DisablePrimaryButton",
            !(!DisableUpgradeDialogPrimaryBtn && ToOfficeId > 0 && ToLevelId > 0 && ToClassId > 0 && ToGroupTypeId > 0 && ToShiftSection.SectionId > 0 && ToYearId > 0)
            || (ClassChangeStatus <= 0 && !UpgradeBulk));
        // The dialog's close event carries a bool, which HandleUpgradeToDialogAsync treats as
        // confirm (true) or dismiss (false).
        builder.AddComponentParameter(6, "OnClose", EventCallback.Factory.Create<bool>(this, HandleUpgradeToDialogAsync));
        builder.AddComponentParameter(7, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(8, "Upgrade To")));
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            // While loading, only the spinner is drawn, and the return skips every dropdown.
            if (ShowSpinner)
            {
                contentBuilder.OpenComponent<ScomsSpinner>(10);
                contentBuilder.CloseComponent();

                return;
            }

            contentBuilder.OpenElement(11, "div");
            contentBuilder.AddAttribute(12, "class", "mb-1");
            // The office dropdown lists all offices; a change goes to OnToOfficeChanged, which
            // filters the levels.
            contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForOfficeDetail>>(13);
            contentBuilder.AddComponentParameter(14, "Label", "Office");
            contentBuilder.AddComponentParameter(15, "EnableFilter", true);
            contentBuilder.AddComponentParameter(16, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(17, "GetItemValue", new Func<DtoForOfficeDetail, short>(item => item.OfficeId));
            contentBuilder.AddComponentParameter(18, "GetItemText", new Func<DtoForOfficeDetail, string>(item => item.Name));
            contentBuilder.AddComponentParameter(19, "Placeholder", "Office");
            contentBuilder.AddComponentParameter(20, "SelectedValue", ToOfficeId);
            contentBuilder.AddComponentParameter(21, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnToOfficeChanged));
            contentBuilder.AddComponentParameter(22, "DataSource", Offices);
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(23, "div");
            contentBuilder.AddAttribute(24, "class", "mb-1");
            contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(25);
            contentBuilder.AddComponentParameter(26, "Label", "Level");
            contentBuilder.AddComponentParameter(27, "EnableFilter", true);
            contentBuilder.AddComponentParameter(28, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(29, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            contentBuilder.AddComponentParameter(30, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
            contentBuilder.AddComponentParameter(31, "Placeholder", "Level");
            contentBuilder.AddComponentParameter(32, "SelectedValue", ToLevelId);
            contentBuilder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnToLevelChanged));
            // Uses FilteredLevels rather than Levels, so only levels of the chosen office's type
            // appear.
            contentBuilder.AddComponentParameter(34, "DataSource", FilteredLevels);
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(35, "div");
            contentBuilder.AddAttribute(36, "class", "mb-1");
            contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(37);
            contentBuilder.AddComponentParameter(38, "Label", "Class");
            contentBuilder.AddComponentParameter(39, "EnableFilter", true);
            contentBuilder.AddComponentParameter(40, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(41, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            contentBuilder.AddComponentParameter(42, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
            contentBuilder.AddComponentParameter(43, "Placeholder", "Class");
            contentBuilder.AddComponentParameter(44, "SelectedValue", ToClassId);
            contentBuilder.AddComponentParameter(45, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnToClassChanged));
            // FilteredClasses is filled by OnToLevelChanged, and a class change goes to
            // OnToClassChanged.
            contentBuilder.AddComponentParameter(46, "DataSource", FilteredClasses);
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(47, "div");
            contentBuilder.AddAttribute(48, "class", "mb-1");
            contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(49);
            contentBuilder.AddComponentParameter(50, "Label", "Group Type");
            contentBuilder.AddComponentParameter(51, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(52, "EnableFilter", true);
            contentBuilder.AddComponentParameter(53, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
            contentBuilder.AddComponentParameter(54, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
            contentBuilder.AddComponentParameter(55, "Placeholder", "Group Type");
            contentBuilder.AddComponentParameter(56, "DataSource", FilteredGroupTypes);
            contentBuilder.AddComponentParameter(57, "SelectedValue", ToGroupTypeId);
            // Picking a group type only stores it and does not reset any other choice; the year
            // and shift/section dropdowns work the same way.
            contentBuilder.AddComponentParameter(58, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => ToGroupTypeId = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(59, "div");
            contentBuilder.AddAttribute(60, "class", "mb-1");
            contentBuilder.OpenComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>(61);
            contentBuilder.AddComponentParameter(62, "EnableFilter", true);
            contentBuilder.AddComponentParameter(63, "Label", "Shift/Section");
            contentBuilder.AddComponentParameter(64, "FloatingLabel", true);
            // The item itself is the value, so the selection is a DtoForShiftSection, not an id.
            contentBuilder.AddComponentParameter(65, "GetItemValue", new Func<DtoForShiftSection, DtoForShiftSection>(item => item));
            contentBuilder.AddComponentParameter(66, "GetItemText", new Func<DtoForShiftSection, string>(item => item.ShiftSection));
            contentBuilder.AddComponentParameter(67, "Placeholder", "Shift/Section");
            contentBuilder.AddComponentParameter(68, "DataSource", ShiftSections);
            contentBuilder.AddComponentParameter(69, "SelectedValue", ToShiftSection);
            contentBuilder.AddComponentParameter(70, "SelectedValueChanged", EventCallback.Factory.Create<DtoForShiftSection>(this, value => ToShiftSection = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(71, "div");
            contentBuilder.AddAttribute(72, "class", "mb-1");
            contentBuilder.OpenComponent<ScomsDropdownList<short, DtoForYear>>(73);
            contentBuilder.AddComponentParameter(74, "Label", "Year");
            contentBuilder.AddComponentParameter(75, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(76, "EnableFilter", true);
            contentBuilder.AddComponentParameter(77, "GetItemValue", new Func<DtoForYear, short>(item => item.AyearId));
            contentBuilder.AddComponentParameter(78, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
            contentBuilder.AddComponentParameter(79, "Placeholder", "Year");
            contentBuilder.AddComponentParameter(80, "DataSource", Years);
            contentBuilder.AddComponentParameter(81, "SelectedValue", ToYearId);
            contentBuilder.AddComponentParameter(82, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => ToYearId = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            // Shown only in single mode, because bulk mode always sends Upgraded.
            if (!UpgradeBulk)
            {
                contentBuilder.OpenElement(83, "div");
                contentBuilder.AddAttribute(84, "class", "mb-1");
                contentBuilder.OpenComponent<ScomsDropdownList<StudentClassChangeStatus, string>>(85);
                contentBuilder.AddComponentParameter(86, "EnableFilter", true);
                contentBuilder.AddComponentParameter(87, "EnableRequiredSymbol", true);
                contentBuilder.AddComponentParameter(88, "FloatingLabel", true);
                contentBuilder.AddComponentParameter(89, "Label", "Class Status");
                // The source is the enum's member names as strings: GetItemValue parses a name
                // back to the enum, and GetItemText shows the description that EnumHelper gives
                // for that value.
                contentBuilder.AddComponentParameter(90, "DataSource", Enum.GetNames(typeof(StudentClassChangeStatus)));
                contentBuilder.AddComponentParameter(91, "GetItemValue", new Func<string, StudentClassChangeStatus>(item => (StudentClassChangeStatus)Enum.Parse(typeof(StudentClassChangeStatus), item)));
                contentBuilder.AddComponentParameter(92, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription((StudentClassChangeStatus)Enum.Parse(typeof(StudentClassChangeStatus), item))));
                contentBuilder.AddComponentParameter(93, "Placeholder", "Class Status");
                contentBuilder.AddComponentParameter(94, "SelectedValue", ClassChangeStatus);
                contentBuilder.AddComponentParameter(95, "SelectedValueChanged", EventCallback.Factory.Create<StudentClassChangeStatus>(this, value => ClassChangeStatus = value));
                contentBuilder.CloseComponent();
                contentBuilder.CloseElement();
            }
        }));
        builder.CloseComponent();
    }
    #endregion
}
