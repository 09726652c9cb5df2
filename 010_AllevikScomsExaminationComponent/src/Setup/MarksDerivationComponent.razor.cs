/*
 * Shows a setup screen that lists, adds, edits, deletes, saves and copies forward marks derivation
 * rows for a chosen level, class and exam type. Initialization reads the user's organisation,
 * years, office, year and office details from local storage, then runs a chain of selections: the
 * first level leads to its classes, the first class leads to the level's active exam types, and
 * the first exam type leads to the derivation rows. The MarkDerivations list is the shared state:
 * grid cells edit its rows in place, the add button appends to it, and save, delete and the year
 * move send it or one of its rows to the server and then reload it. BuildRenderTree reads the
 * flags these handlers set to choose between spinners, the filter bar, the grid and a confirmation
 * dialog.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup;

/// <summary>
/// Rendered entirely by the hand-written BuildRenderTree. Each value it reads is state set by the
/// async handlers above it.
/// </summary>
public class MarksDerivationComponent : ComponentBase
{
    /// <summary>
    /// Passed straight to the grid as its MaxHeight.
    /// </summary>
    [Parameter]
    public string MaxHeight { get; set; } = "65vh";
    /// <summary>
    /// Callers wrap every call on these clients in try/catch. HttpRequestException goes to
    /// HandleException, and any other exception's message is shown as an error toast.
    /// </summary>
    [Inject] public ILevelsClient LevelsClient { get; set; } = default!;
    [Inject] public IStudentClassClient ClassClient { get; set; } = default!;
    [Inject] public IMarkDerivationClient MarkDerivationClient { get; set; } = default!;
    [Inject] public IExamTypeService ExamTypeService { get; set; } = default!;
    /// <summary>
    /// Read at initialization under the keys orgnInfo, years, officeId, userYear and officeDetails.
    /// </summary>
    [Inject] public ILocalStorageService LocalStorageService { get; set; } = default!;
    [Inject] public IToastService ToastService { get; set; } = default!;
    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl only feed the SubMenu lookup, with each URL prefixed
    /// by a slash.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string? ApplicationUrl { get; set; }
    [Parameter] public string? MenuUrl { get; set; }
    [Parameter] public string? TenantId { get; set; }
    /// <summary>
    /// When true, fixed save and import buttons are shown and delete is offered without a
    /// permission check. When false, buttons come from SubMenu.Actions and delete needs the Delete
    /// permission.
    /// </summary>
    [Parameter] public bool ShowStaticActions { get; set; }


    /// <summary>
    /// Changed only by UpdateMarksDerivationAsync while a save is in flight and restored in its
    /// finally block.
    /// </summary>
    public string SubmitButtonText { get; set; } = "Update";
    public bool IsSubmitButtonDisabled { get; set; } = false;
    /// <summary>
    /// ShowDetails turns on at the start of every derivation load and off in ClearGrid, and it
    /// gates the derived-exam controls and the grid. ShowSpinner replaces the whole card, while
    /// ShowDetailsSpinner replaces only the grid.
    /// </summary>
    public bool ShowDetails { get; set; } = false;
    public bool ShowSpinner { get; set; } = false;
    public bool ShowDetailsSpinner { get; set; } = false;
    public List<DtoForStudentClasses>? Classes { get; set; }
    public List<DtoForExamType>? ExamTypes { get; set; }
    /// <summary>
    /// These row objects are bound directly to the grid, so unsaved edits and added rows live only
    /// here until a save or a reload replaces the list.
    /// </summary>
    private List<DtoForMarkDerivation> MarkDerivations { get; set; } = [];
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public DtoForOfficeDetail? OfficeDetail { get; set; }
    public List<DtoForLevels>? Levels { get; set; }


    /// <summary>
    /// Bound to the All Classes checkbox, and read only when building each row's class list at save
    /// time.
    /// </summary>
    public bool IsAllClass { get; set; }
    /// <summary>
    /// OfficeId and YearId come from local storage and are sent with every load, save, delete and
    /// year move.
    /// </summary>
    public short OfficeId { get; set; }
    public short YearId { get; set; }
    /// <summary>
    /// The current selections, where 0 means nothing could be selected.
    /// </summary>
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    /// <summary>
    /// DExamTypeId, ThPercentage and PrPercentage hold the add-row inputs. They are read by
    /// AddDerivationToGrid and by the add button's disabled check.
    /// </summary>
    public short DExamTypeId { get; set; }
    public short LevelId { get; set; }
    public int ThPercentage { get; set; }
    public int PrPercentage { get; set; }
    /// <summary>
    /// Found at initialization and used for the dynamic action buttons and the delete permission
    /// check.
    /// </summary>
    public DtoForSubMenus? SubMenu { get; set; }
    /// <summary>
    /// Drives the confirmation dialog. The primary button is disabled and relabelled while the move
    /// request runs.
    /// </summary>
    public bool ShowMoveToNextYearConfirmation { get; set; }
    public bool DisableMoveToNextYearConfirmationPrimaryBtn { get; set; }
    public string? MoveToNextYearConfirmationPrimaryText { get; set; }
    /// <summary>
    /// Used only to show year names in the dialog, matched on AyearId against YearId and YearId -
    /// 1.
    /// </summary>
    public List<DtoForYear>? Years { get; set; }


    /// <summary>
    /// The order matters here. OfficeDetail must be read before levels because levels are fetched
    /// by its TypeId, and LevelId must be set before classes are requested.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            // OnLevelChangedAsync sets and clears this same flag in its own finally block, so the
            // spinner can drop before this method's finally block runs.
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
            // With no levels, LevelId stays 0 and classes are still requested for 0.
            LevelId = Levels?.FirstOrDefault()?.LevelId ?? 0;

            // OnLevelChangedAsync fetches classes for the same LevelId again and overwrites this
            // list.
            Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);

            // Starts the selection chain: level, then class, then exam type, then derivations.
            await OnLevelChangedAsync(LevelId).ConfigureAwait(false);

        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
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

    /// <summary>
    /// Handles both the initial load and the Level dropdown. It reloads classes and selects the
    /// first one. For example, classes 5 and 7 set ClassId to 5 and continue to
    /// OnClassChangedAsync. An empty list leaves ClassId at 0, shows an error toast and clears the
    /// grid.
    /// </summary>
    private async Task OnLevelChangedAsync(short levelId)
    {
        try
        {
            ShowSpinner = true;
            LevelId = levelId;

            Classes = await ClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
            // If the client returns null, the null dereference lands in the general catch and its
            // message is shown as a toast.
            ClassId = Classes!.FirstOrDefault()?.ClassId ?? 0;
            if (ClassId > 0)
                await OnClassChangedAsync(ClassId).ConfigureAwait(false);
            else
            {
                ToastService.ShowError("No class found for the selected level");
                ClearGrid();
            }
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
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

    /// <summary>
    /// Handles the Class dropdown and the level chain. Exam types are requested by LevelId, not by
    /// the class, so every class of a level offers the same exam types.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        try
        {
            ShowSpinner = true;

            ClassId = classId;
            // LoadExamTypesAsync catches its own errors, so control always comes back here. If the
            // fetch fails, ExamTypeId keeps the value it had before.
            await LoadExamTypesAsync().ConfigureAwait(false);

            if (ExamTypeId > 0)
                await LoadMarkDerivationsAsync().ConfigureAwait(false);
            else
            {
                ToastService.ShowError("No exam type found for the selected class");
                ClearGrid();
            }
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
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

    /// <summary>
    /// Handles the Exam Type dropdown. It has no try/catch of its own because
    /// LoadMarkDerivationsAsync handles its own errors.
    /// </summary>
    private async Task ExamTypeChangedAsync(short examTypeId)
    {
        ExamTypeId = examTypeId;
        await LoadMarkDerivationsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Also serves as the refresh button's handler and runs after each successful save, delete and
    /// year move. It fetches rows for the current class, exam type, year and office.
    /// </summary>
    private async Task LoadMarkDerivationsAsync()
    {
        try
        {
            ShowDetails = true;
            ShowDetailsSpinner = true;
            // Emptying the list first means a failed fetch leaves an empty grid instead of rows
            // from the previous selection.
            MarkDerivations = [];

            MarkDerivations = await MarkDerivationClient.GetMarkDerivationAsync(ClassId, ExamTypeId, YearId, OfficeId).ConfigureAwait(false);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowDetailsSpinner = false;
            // Re-renders through the renderer's dispatcher, because the continuation after
            // ConfigureAwait(false) may run outside it. The returned task is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Keeps only active exam types and selects the first one, or 0 when none remain. For example,
    /// types 1 (inactive) and 3 (active) leave a list of one and set ExamTypeId to 3.
    /// </summary>
    private async Task LoadExamTypesAsync()
    {
        try
        {
            ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
            ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
            ExamTypeId = (short)(ExamTypes?.FirstOrDefault()?.ExamTypeId ?? default);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Appends an unsaved row (default Id) that derives the current exam type from DExamTypeId with
    /// the entered percentages. It then resets both inputs to 0, which disables the add button
    /// again. The row reaches the server only through UpdateMarksDerivationAsync.
    /// </summary>
    private void AddDerivationToGrid()
    {
        // Duplicates are checked against all rows in the list, both loaded and newly added, by
        // derived exam type only.
        if (MarkDerivations.Any(x => x.DExamTypeId == DExamTypeId))
        {
            // If the exam type name isn't found, the message is just " already selected".
            ToastService.ShowError(ExamTypes?.FirstOrDefault(x => x.ExamTypeId == DExamTypeId)?.ExamType + " already selected");
            return;
        }

        // The row's ExamType text is the derived exam's name, which is what the grid's Exam Type
        // column shows.
        var markDerivation = new DtoForMarkDerivation
        {
            ExamTypeId = ExamTypeId,
            ExamType = ExamTypes?.FirstOrDefault(x => x.ExamTypeId == DExamTypeId)?.ExamType ?? string.Empty,
            DExamTypeId = DExamTypeId,
            ThPc = ThPercentage,
            PrPc = PrPercentage
        };
        MarkDerivations.Add(markDerivation);
        ThPercentage = 0;
        PrPercentage = 0;
    }

    /// <summary>
    /// Stamps every row with staff, office, year and class ids, then submits the whole list in one
    /// call, including loaded rows that were not changed. On success, the reload replaces the local
    /// rows with the server's rows.
    /// </summary>
    private async Task UpdateMarksDerivationAsync()
    {
        try
        {
            SubmitButtonText = "Updating...";
            IsSubmitButtonDisabled = true;

            foreach (var markDerivation in MarkDerivations)
            {
                // An Id of 0 or less marks a row added in the grid, and only such rows get
                // CreatedBy. StaffId falls back to 0 when the stored auth data lacks it.
                if (markDerivation.Id <= 0)
                    markDerivation.CreatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;

                markDerivation.LastUpdatedBy = AuthResponse?.EmployeeInfo?.StaffId ?? 0;
                markDerivation.OfficeId = OfficeId;
                markDerivation.YearId = YearId;

                // With All Classes ticked, each row is sent with every loaded class of the current
                // level. Otherwise it is sent with only the selected class. A row added in the grid
                // comes without a class list.
                markDerivation.ClassIds ??= [];
                // Any class list that came back with a loaded row is discarded, so the checkbox
                // alone decides which classes are sent.
                markDerivation.ClassIds.Clear();
                if (!IsAllClass)
                    markDerivation.ClassIds.Add(ClassId);
                else
                    foreach (var studentClass in Classes!.Where(x => x.LevelId == LevelId))
                        markDerivation.ClassIds.Add(studentClass.ClassId);
            }

            var response = await MarkDerivationClient.SubmitMarkDerivationAsync(MarkDerivations).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                ToastService.ShowSuccess("Marks derivation updated successfully");
                // Reloading gives the newly added rows their server Ids, so a later delete goes
                // through the server.
                await LoadMarkDerivationsAsync().ConfigureAwait(false);
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Runs on success, failure and exceptions alike, so the button always returns to its
            // idle state.
            SubmitButtonText = "Update";
            IsSubmitButtonDisabled = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Used when the chain finds no class or no exam type. It hides the derived-exam controls and
    /// the grid along with emptying the list.
    /// </summary>
    private void ClearGrid()
    {
        MarkDerivations = [];
        ShowDetails = false;
    }

    /// <summary>
    /// A saved row is deleted on the server by Id, along with office, year, staff and IsDeleted =
    /// true, and then the list is reloaded. No spinner is shown during the call.
    /// </summary>
    private async Task DeleteMarkDerivationAsync(DtoForMarkDerivation markDerivation)
    {
        try
        {
            // Deletes by the row's Id. A row added in the grid but never saved has no server Id
            // yet, so it is only removed from the list.
            if (markDerivation.Id <= 0)
            {
                // The grid refreshes because the click's EventCallback re-renders this component
                // once the handler returns.
                MarkDerivations.Remove(markDerivation);
                return;
            }

            DtoForDeleteObject deleteObject = new()
            {
                ObjectId = markDerivation.Id,
                OfficeId = OfficeId,
                YearId = YearId,
                StaffId = AuthResponse?.EmployeeInfo?.StaffId ?? default,
                IsDeleted = true
            };

            var response = await MarkDerivationClient.DeleteMarkDerivationAsync(deleteObject).ConfigureAwait(false);
            if (response.IsSuccess)
            {
                // The success message uses the row's exam type name.
                ToastService.ShowSuccess(markDerivation?.ExamType + " deleted successfully");
                await LoadMarkDerivationsAsync().ConfigureAwait(false);
            }
            else
                ToastService.ShowError(response.Message);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// True while a save is running or when there are no rows to send.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return IsSubmitButtonDisabled || !MarkDerivations.Any();
    }

    /// <summary>
    /// Only opens the dialog. The actual copy happens in SubmitMoveToNextYearConfirmationAsync when
    /// the dialog closes with true.
    /// </summary>
    private void OnToNextYearBtnClicked()
    {
        ShowMoveToNextYearConfirmation = true;
        DisableMoveToNextYearConfirmationPrimaryBtn = false;
        MoveToNextYearConfirmationPrimaryText = "Yes";
    }

    /// <summary>
    /// True only for a list that exists and is empty. For example, an empty list gives true, one
    /// row gives false, and null gives false.
    /// </summary>
    private bool DisableMoveToNextYearBtn() => !(MarkDerivations?.Any() ?? true);

    /// <summary>
    /// Handles the dialog's OnClose. False closes the dialog without a request. True asks the
    /// server to copy derivations from the previous year into the current one. The dialog stays
    /// open on failure and closes only on success.
    /// </summary>
    private async Task SubmitMoveToNextYearConfirmationAsync(bool status)
    {
        if (!status)
        {
            ShowMoveToNextYearConfirmation = false;
            return;
        }

        try
        {
            DisableMoveToNextYearConfirmationPrimaryBtn = true;
            MoveToNextYearConfirmationPrimaryText = "Processing...";

            // The source year is taken as YearId - 1, the same pair the dialog names. For example,
            // YearId 12 copies from 11 to 12. TenantId comes from the stored organisation id.
            var record = new DtoForMoveRecords
            {
                TenantId = AuthResponse?.OrgnId.ToString(),
                FromYear = (short)(YearId - 1),
                ToYear = YearId,
                OfficeId = OfficeId,
            };

            var response = await MarkDerivationClient.MoveMarkDerivationToNextYearAsync(record).ConfigureAwait(false);
            if (!response.IsSuccess)
                ToastService.ShowError(response.Message);
            else
            {
                ToastService.ShowSuccess("Marks derivation moved to next year successfully");
                ShowMoveToNextYearConfirmation = false;
                await LoadMarkDerivationsAsync().ConfigureAwait(false);
            }
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Restores the primary button whatever the outcome, so the dialog can be confirmed
            // again after a failure.
            DisableMoveToNextYearConfirmationPrimaryBtn = false;
            MoveToNextYearConfirmationPrimaryText = "Yes";
        }
    }

    /// <summary>
    /// While ShowSpinner is true, only the spinner and the dialog render. Otherwise the filter card
    /// renders, and the grid follows once ShowDetails is set. Sequence numbers are fixed literals
    /// that the renderer uses to match frames between renders, so each call site must keep its own
    /// constant number.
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
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-header py-1 px-2");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "d-flex flex-column flex-md-row gap-2");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex flex-column flex-md-row gap-2 flex-grow-1");
            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex gap-1");
            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "d-flex gap-2 ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(16);
            builder.AddComponentParameter(17, "Label", "Level");
            builder.AddComponentParameter(18, "EnableFilter", true);
            builder.AddComponentParameter(19, "GetItemValue", (Func<DtoForLevels, short>)(item => item.LevelId));
            builder.AddComponentParameter(20, "GetItemText", (Func<DtoForLevels, string>)(item => item.LevelName));
            builder.AddComponentParameter(21, "SelectedValue", LevelId);
            // EventCallback re-renders this component after OnLevelChangedAsync completes, so the
            // whole chain's results appear together.
            builder.AddComponentParameter(22, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(23, "Placeholder", "Level");
            builder.AddComponentParameter(24, "DataSource", (IEnumerable<DtoForLevels>?)Levels);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenElement(27, "div");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(28);
            builder.AddComponentParameter(29, "Label", "Class");
            builder.AddComponentParameter(30, "EnableFilter", true);
            builder.AddComponentParameter(31, "DataSource", (IEnumerable<DtoForStudentClasses>?)Classes);
            builder.AddComponentParameter(32, "SelectedValue", ClassId);
            builder.AddComponentParameter(33, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(34, "GetItemText", (Func<DtoForStudentClasses, string>)(item => item.ClassName));
            builder.AddComponentParameter(35, "GetItemValue", (Func<DtoForStudentClasses, short>)(item => item.ClassId));
            builder.AddComponentParameter(36, "Placeholder", "Class");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(37, "div");
            builder.AddAttribute(38, "class", "d-flex gap-2 align-items-end");
            builder.OpenElement(39, "div");
            builder.AddAttribute(40, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(41);
            builder.AddComponentParameter(42, "EnableFilter", true);
            builder.AddComponentParameter(43, "Label", "Exam Type");
            // The active filter is applied again here, on top of the one in LoadExamTypesAsync.
            builder.AddComponentParameter(44, "DataSource", ExamTypes?.Where(x => x.IsActive));
            builder.AddComponentParameter(45, "SelectedValue", ExamTypeId);
            builder.AddComponentParameter(46, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, ExamTypeChangedAsync));
            builder.AddComponentParameter(47, "GetItemText", (Func<DtoForExamType, string>)(item => item.ExamType));
            builder.AddComponentParameter(48, "GetItemValue", (Func<DtoForExamType, short>)(item => (short)item.ExamTypeId));
            builder.AddComponentParameter(49, "Placeholder", "Exam Type");
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(50, "div");
            builder.OpenComponent<ScomsButton>(51);
            builder.AddComponentParameter(52, "TooltipPosition", TooltipPosition.Bottom);
            // Reloads the rows for the current selections and drops any unsaved local edits.
            builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadMarkDerivationsAsync));
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(55, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(56, "div");
            builder.AddAttribute(57, "class", "d-flex gap-1 flex-grow-1");
            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "d-flex flex-column flex-md-row gap-2 align-items-end flex-grow-1");
            // The add-row controls and the action buttons appear only after a derivation load has
            // started, that is, when an exam type exists.
            if (ShowDetails)
            {
                builder.OpenElement(60, "div");
                builder.AddAttribute(61, "class", "d-flex gap-2 align-items-end");
                builder.OpenElement(62, "div");
                builder.AddAttribute(63, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(64);
                builder.AddComponentParameter(65, "EnableFilter", true);
                builder.AddComponentParameter(66, "Label", "Derived Exam Type");
                builder.AddComponentParameter(67, "DataSource", ExamTypes?.Where(x => x.IsActive));
                builder.AddComponentParameter(68, "GetItemText", (Func<DtoForExamType, string>)(item => item.ExamType));
                builder.AddComponentParameter(69, "GetItemValue", (Func<DtoForExamType, short>)(item => (short)item.ExamTypeId));
                builder.AddComponentParameter(70, "Placeholder", "Derived Exam Type");
                builder.AddComponentParameter(71, "SelectedValue", DExamTypeId);
                // This only stores the choice. Nothing is loaded until the add button is clicked.
                builder.AddComponentParameter(72, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => DExamTypeId = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(73, "div");
                builder.OpenComponent<ScomsNumericTextBox<int>>(74);
                builder.AddComponentParameter(75, "Label", "Derived %");
                builder.AddComponentParameter(76, "Placeholder", "Th");
                builder.AddComponentParameter(77, "OnInput", EventCallback.Factory.Create<int>(this, e => PrPercentage = e));
                builder.AddComponentParameter(78, "Value", ThPercentage);
                builder.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ThPercentage = value));
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(80, "div");
                builder.OpenComponent<ScomsButton>(81);
                builder.AddComponentParameter(82, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddDerivationToGrid));
                // The add button is enabled only when both percentage fields hold values above
                // zero.
                builder.AddComponentParameter(84, "IsDisabled", ThPercentage <= 0 || PrPercentage <= 0);
                builder.AddAttribute(85, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(86, "<i class=\"fa fa-plus\"></i>")));
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();

                builder.AddMarkupContent(87, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(88, "div");
                builder.AddAttribute(89, "class", "d-flex flex-column ");
                builder.OpenElement(90, "div");
                builder.AddAttribute(91, "class", "flex-grow-1");
                builder.OpenElement(92, "input");
                builder.AddAttribute(93, "type", "checkbox");
                // A hand-written two-way binding. FormatValue renders the bool, CreateBinder
                // parses the change event back into IsAllClass, and SetUpdatesAttributeName tells
                // the renderer the browser changes the checked attribute.
                builder.AddAttribute(94, "checked", BindConverter.FormatValue(IsAllClass));
                builder.AddAttribute(95, "onchange", EventCallback.Factory.CreateBinder(this, value => IsAllClass = value, IsAllClass));
                builder.SetUpdatesAttributeName("checked");
                builder.CloseElement();
                builder.AddMarkupContent(96, "<label class=\"scoms-label\">All Classes</label>");
                builder.CloseElement();

                builder.OpenElement(97, "div");
                builder.AddAttribute(98, "class", "d-flex gap-1");
                // Static mode always shows save and import. Otherwise the buttons are generated
                // from the sub-menu's configured actions.
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(99);
                    builder.AddComponentParameter(100, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(101, "Title", "Submit Marks Derivation");
                    builder.AddComponentParameter(102, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, UpdateMarksDerivationAsync));
                    builder.AddAttribute(103, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(104, "<i class=\"fa fa-floppy-disk\"></i>")));
                    builder.CloseComponent();

                    builder.OpenComponent<ScomsButton>(105);
                    builder.AddComponentParameter(106, "TooltipPosition", TooltipPosition.Left);
                    builder.AddComponentParameter(107, "Title", "Import from Previous Year");
                    builder.AddComponentParameter(108, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnToNextYearBtnClicked));
                    builder.AddAttribute(109, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(110, "<i class=\"fa fa-money-bill-transfer\"></i>")));
                    builder.CloseComponent();
                }
                else
                {
                    // The loop variable is scoped to each iteration, so each button's lambdas
                    // capture their own action. A click passes this component and action.Function
                    // to ActionService, and the disabled state is decided from action.Method.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        builder.OpenComponent<ScomsButton>(111);
                        builder.AddComponentParameter(112, "Title", action.Title);
                        builder.AddComponentParameter(113, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(114, "ButtonClass", action.ButtonClass);
                        builder.AddComponentParameter(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { ActionService.HandleActionClick(this, action?.Function); }));
                        builder.AddComponentParameter(116, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddAttribute(117, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(118, "i");
                            content.AddAttribute(119, "class", action?.Icon);
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();
                builder.CloseElement();
            }
            // Closes the containers down to the outer card. The number of closes here must match
            // the opens above in both ShowDetails branches.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            if (ShowDetails)
            {
                if (ShowDetailsSpinner)
                {
                    builder.OpenComponent<ScomsSpinner>(120);
                    builder.CloseComponent();
                }
                else
                {
                    // The grid receives the same row objects as MarkDerivations, so edits in a
                    // cell change the rows that a later save sends.
                    builder.OpenComponent<ScomsGridView<DtoForMarkDerivation>>(121);
                    builder.AddComponentParameter(122, "DataSource", (IEnumerable<DtoForMarkDerivation>)MarkDerivations);
                    builder.AddComponentParameter(123, "MaxHeight", MaxHeight);
                    builder.AddComponentParameter(124, "EnableSorting", true);
                    builder.AddAttribute(125, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<GridColumns>(126);
                        grid.AddAttribute(127, "ChildContent", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<GridColumn>(128);
                            columns.AddComponentParameter(129, "Field", "ExamType");
                            columns.AddComponentParameter(130, "Heading", "Exam Type");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(131);
                            columns.AddComponentParameter(132, "ShowAggregate", true);
                            columns.AddComponentParameter(133, "Filterable", false);
                            columns.AddComponentParameter(134, "Field", "ThPc");
                            columns.AddComponentParameter(135, "Heading", "Derived %");
                            // The template casts the row context back to DtoForMarkDerivation, and
                            // a committed value is written to that row's ThPc.
                            columns.AddAttribute(136, "Template", (RenderFragment<object>)(context => cell =>
                            {
                                var derivation = context as DtoForMarkDerivation;
                                cell.OpenComponent<ScomsNumericTextBox<float>>(137);
                                cell.AddComponentParameter(138, "OnInput", EventCallback.Factory.Create<float>(this, e => derivation!.PrPc = e));
                                cell.AddComponentParameter(139, "Width", "200px");
                                cell.AddComponentParameter(140, "Value", derivation!.ThPc);
                                cell.AddComponentParameter(141, "ValueChanged", EventCallback.Factory.Create<float>(this, value => derivation.ThPc = value));
                                cell.CloseComponent();
                            }));
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(142);
                            columns.AddComponentParameter(143, "Heading", "Action");
                            columns.AddAttribute(144, "Template", (RenderFragment<object>)(context => cell =>
                            {
                                var derivation = context as DtoForMarkDerivation;
                                // The delete button appears when the sub-menu grants Delete
                                // permission or when static actions are on.
                                var canDelete = SubMenu?.OperationPermissions?.Contains(PermissionType.Delete) == true;
                                if (canDelete || ShowStaticActions)
                                {
                                    cell.OpenElement(145, "button");
                                    cell.AddAttribute(146, "title", "Delete");
                                    cell.AddAttribute(147, "class", "border-0 text-danger");
                                    // Each button's lambda captures its own row, so a click
                                    // deletes that row.
                                    cell.AddAttribute(148, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteMarkDerivationAsync(derivation!)));
                                    cell.AddMarkupContent(149, "<i class=\"fa fa-trash\"></i>");
                                    cell.CloseElement();
                                }
                            }));
                            columns.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    builder.CloseComponent();
                }
            }
        }

        // Rendered outside the spinner branch, so the dialog exists on every render and ShowDialog
        // alone decides whether it is visible.
        builder.OpenComponent<ScomsDialog>(150);
        builder.AddComponentParameter(151, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitMoveToNextYearConfirmationAsync));
        builder.AddComponentParameter(152, "DisablePrimaryButton", DisableMoveToNextYearConfirmationPrimaryBtn);
        builder.AddComponentParameter(153, "PrimaryButtonText", MoveToNextYearConfirmationPrimaryText);
        builder.AddComponentParameter(154, "ShowDialog", ShowMoveToNextYearConfirmation);
        builder.AddAttribute(155, "Title", (RenderFragment)(title => title.AddContent(156, "Confirmation")));
        builder.AddAttribute(157, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(158, "p");
            content.AddAttribute(159, "class", "text-black");
            content.AddContent(160, "Do you want to import mark derivations from year ");
            content.OpenElement(161, "strong");
            // Year names for YearId - 1 and YearId. If a year isn't found, the value is null and
            // nothing is written inside the strong tag.
            content.AddContent(162, Years?.FirstOrDefault(x => x.AyearId == YearId - 1)?.SYear);
            content.CloseElement();
            content.AddContent(163, " to ");
            content.OpenElement(164, "strong");
            content.AddContent(165, Years?.FirstOrDefault(x => x.AyearId == YearId)?.SYear);
            content.CloseElement();
            content.AddContent(166, "?");
            content.CloseElement();
        }));
        builder.CloseComponent();
    }
}
