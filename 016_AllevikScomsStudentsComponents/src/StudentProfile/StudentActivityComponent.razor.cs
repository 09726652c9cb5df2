/*
 * Shows a student's activity records in a schedule view and lets the user switch between two
 * remark groups, open an entry dialog and export the loaded list. On initialisation it reads the
 * submenu and several stored organisation values, then loads activities through ActivityClient.
 * LoadActivitiesAsync sorts the list and, for parents, trims it, and FilterActivities then derives
 * FilteredActivities, which is the only list the schedule displays. BuildRenderTree shows a
 * spinner until initialisation ends, then the schedule with header buttons and a radio toggle,
 * plus the entry dialog while ShowActivityFormDialog is set. Closing the dialog with a true status
 * reloads everything.
 */
using System.Net.Http.Json;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Client.Interface.Students;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Schedule;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Button;
using Ganss.Xss;
using NepDate.Extensions;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public class StudentActivityComponent : ComponentBase
{
    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;
    [Inject]
    public IExportService ExportService { get; set; } = default!;
    [Inject]
    public IActivityClient ActivityClient { get; set; } = default!;
    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;

    /// <summary>
    /// Not read anywhere in this component; PDF export goes straight to ExportService instead.
    /// </summary>
    [Parameter]
    public Func<string, Task>? OnPdfExport { get; set; }
    [Parameter]
    public string ThemeColor { get; set; } = ScomsConfig.ColorPalette.Primary;

    [Parameter]
    public int StudentId { get; set; }
    [Parameter]
    public StudentInfoDto? PdfStudentInfo { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; } = default!;
    [Parameter]
    public string MenuUrl { get; set; } = default!;
    [Parameter]
    public bool ShowGridHeading { get; set; } = true;
    [Parameter]
    public bool ShowGridSubmittedBy { get; set; } = true;
    [Parameter]
    public bool ShowGridCreatedDate { get; set; } = true;
    [Parameter]
    public bool ShowGridAction { get; set; } = true;
    /// <summary>
    /// When true, the header buttons and radio toggle are not rendered, and clicking an item or
    /// pressing add opens no dialog.
    /// </summary>
    [Parameter]
    public bool ShowStaticActionsOnly { get; set; } = false;
    /// <summary>
    /// Besides hiding parent-disabled activities, this seeds ShowTeacherRemarks during
    /// initialisation, so parents start on the Teacher Remarks view.
    /// </summary>
    [Parameter]
    public bool IsParent { get; set; } = false;
    public DtosForOrgnAuthResponse? AuthResponse { get; set; }
    public List<DtoForActivities>? Activities { get; set; }
    public List<DtoForActivities>? FilteredActivities { get; set; }
    public bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Starts as a plain instance that is never rendered, and is replaced by the rendered schedule
    /// once the reference capture in BuildRenderTree runs. During the first load the spinner flag
    /// is therefore set on that unrendered instance, while the page-level spinner covers the wait.
    /// </summary>
    public CYRODEXSchedule<DtoForActivities> ActivitySchedule { get; set; } = new();
    public bool ShowActivityFormDialog { get; set; } = false;
    public short OfficeId { get; set; }
    public short YearId { get; set; }
    public DtoForOfficeDetail? OfficeDetail { get; set; }
    public DtoForSubMenus? SubMenu { get; set; }
    public int ActivityId { get; set; }
    /// <summary>
    /// Selects which half of Activities is shown: true keeps activities whose DisableParentView is
    /// false, false keeps those where it is true. The value is bound to the radio group.
    /// </summary>
    public bool ShowTeacherRemarks { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // The leading slashes are added here, so ApplicationUrl and MenuUrl are expected
            // without them. SubMenu supplies the header action buttons, and a null result simply
            // renders no buttons.
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            // Office and year ids are stored as shorts under separate keys and are only read here,
            // not used elsewhere in this component.
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
            ShowTeacherRemarks = IsParent;
            // Errors inside the load are caught there, so these catch blocks mostly see failures
            // from the menu lookup or local storage reads.
            await LoadActivitiesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);            
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // Clearing the flag after the load is what swaps the spinner for the schedule on the
            // render that follows initialisation.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Any failure, including a null list from the client, which makes OrderByDescending throw,
    /// ends in an error toast and leaves Activities unchanged or null.
    /// </summary>
    private async Task LoadActivitiesAsync()
    {
        try
        {
            ActivitySchedule.ShowSpinner = true;
            Activities = await ActivityClient.ActivitiesAsync(StudentId).ConfigureAwait(false);
            // Sorting is newest first by CreatedDateTime. For a parent, activities with
            // DisableParentView set are dropped entirely, so the Account Remarks view stays empty
            // for parents.
            Activities = IsParent ? Activities.OrderByDescending(x => x.CreatedDateTime).Where(x => !x.DisableParentView).ToList() : Activities.OrderByDescending(x => x.CreatedDateTime).ToList();
            FilterActivities();
            // The awaits use ConfigureAwait(false), so the re-render is requested through
            // InvokeAsync to get back onto the renderer's dispatcher.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);            
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ActivitySchedule.ShowSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }
    
    /// <summary>
    /// Example: three activities with DisableParentView values true, false and false give one item
    /// under Account Remarks (false) and two under Teacher Remarks (true). A null Activities gives
    /// a null FilteredActivities.
    /// </summary>
    private void FilterActivities()
    {
        FilteredActivities = ShowTeacherRemarks 
            ? (Activities?.Where(x => !x.DisableParentView).ToList()) 
            : (Activities?.Where(x => x.DisableParentView).ToList()); 
    }

    /// <summary>
    /// The add button passes 0 and an item click passes that item's ActivityID. The id is stored
    /// before the dialog renders, because the dialog reads it as a parameter.
    /// </summary>
    private void OpenActivityDialogForm(int activityId)
    {
        if (ShowStaticActionsOnly) return;
        ShowActivityFormDialog = true;
        ActivityId = activityId;
    }

    /// <summary>
    /// Only a true status triggers a reload, so cancelling leaves the current list and filter
    /// untouched.
    /// </summary>
    private async Task HandleActivityFormDialogAsync(bool status)
    {
        if (!status)
        {
            ShowActivityFormDialog = false;
            return;
        }

        ShowActivityFormDialog = false;
        await LoadActivitiesAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Exports the whole loaded Activities list, not the filtered view, so both radio groups appear
    /// in the file. Every student header value becomes an empty string when PdfStudentInfo is null.
    /// </summary>
    private (string[][] headerDetails, List<string> columns, List<object> data) PrepareExportData()
    {
        var headerDetails = new[]
        {
            new[] { "Student ID", $"{PdfStudentInfo?.Id}" },
            new[] { "Section", $"{PdfStudentInfo?.SectionName}"},
            new[] { "Name", $"{PdfStudentInfo?.StudentName}"},
            new[] { "Roll No.", $"{PdfStudentInfo?.RollNo}"},
            new[] { "Class", $"{PdfStudentInfo?.ClassName}"}
        };

        // Throws if Activities is null. DisableExportBtn reports true in that case and also for an
        // empty list.
        var data = Activities!.Select(x => (object) new
        {
            x.Heading,
            x.SubmittedBy,
            x.CreatedDateTime
        }).ToList();

        var columns = new List<string>
        {
            "Heading",
            "Submitted By",
            "Created Date Time"
        };
        // Each column name lines up by position with a property of the anonymous row objects
        // above, so reordering one side means reordering the other.
        return (headerDetails, columns, data)!;
    }
    private async Task ExportToPdfAsync()
    {
        var (headerDetails, columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns, data, null, null, headerDetails, true).ConfigureAwait(false);
    }

    private async Task ExportToExcelAsync()
    {
        var (headerDetails, columns, data) = PrepareExportData();
        // The file name carries the Nepali-calendar form of the current local date.
        await ExportService.ExportToExcelAsync(columns, data, $"Student_Activities_{DateTime.Now.ToNepaliDate()}", null, null, headerDetails).ConfigureAwait(false);
    }

    private void OnAddBtnClickedAsync()
    {
        OpenActivityDialogForm(0);
    }

    /// <summary>
    /// Null or empty Activities both count as nothing to export.
    /// </summary>
    private bool DisableExportBtn()
    {
        return Activities?.Any() != true;
    }

    /// <summary>
    /// Only re-filters the already loaded list, with no new request to ActivityClient.
    /// </summary>
    private void OnViewTypeChanged(bool showTeacherRemarks)
    {
        ShowTeacherRemarks = showTeacherRemarks;
        FilterActivities();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<CYRODEXSchedule<DtoForActivities>>(1);
            // Bound to FilteredActivities, so the radio toggle changes what the schedule shows
            // without a reload.
            builder.AddComponentParameter(2, "DataSource", (IEnumerable<DtoForActivities>?)FilteredActivities);
            builder.AddComponentParameter(3, "EnableSearch", true);
            builder.AddComponentParameter(4, "Description", "Descriptions");
            builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<DtoForActivities>(this, (DtoForActivities item) => OpenActivityDialogForm(item.ActivityID)));
            builder.AddComponentParameter(6, "Height", ScomsConfig.IsMobileDevice ? "100%" : "517px");
            builder.AddComponentParameter(7, "Date", "CreatedDateTime");
            builder.AddAttribute(8, "DateTemplate", (RenderFragment<DateTime>)(context => dateBuilder =>
            {
                dateBuilder.OpenElement(9, "h5");
                dateBuilder.AddAttribute(10, "class", "mb-1");
                // The Day shown, and the MonthName below it, come from the Nepali conversion of
                // the English CreatedDateTime.
                dateBuilder.AddContent(11, context.ToNepaliDate().Day);
                dateBuilder.CloseElement();
                dateBuilder.OpenElement(13, "p");
                dateBuilder.AddContent(14, context.ToNepaliDate().MonthName);
                dateBuilder.CloseElement();
            }));
            // CreatedDateTime is an English DateTime, not a Nepali date string.
            builder.AddComponentParameter(12, "NepaliDateDataSource", false);
            builder.AddAttribute(15, "HeaderItemsTemplate", (RenderFragment)(headerBuilder =>
            {
                headerBuilder.OpenElement(16, "div");
                headerBuilder.AddAttribute(17, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
                if (!ShowStaticActionsOnly)
                {
                    headerBuilder.OpenElement(18, "div");
                    headerBuilder.AddAttribute(19, "class", "d-flex gap-1");
                    // A null submenu or action list renders an empty button row instead of
                    // throwing.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        headerBuilder.OpenComponent<ScomsButton>(20);
                        headerBuilder.AddComponentParameter(21, "Title", action?.Title);
                        headerBuilder.AddComponentParameter(22, "ButtonClass", action?.ButtonClass);
                        headerBuilder.AddComponentParameter(23, "TooltipPosition", TooltipPosition.Bottom);
                        // The foreach variable is fresh on each iteration, so each button's lambda
                        // keeps its own action and Function.
                        headerBuilder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                        // The disabled state is computed once per render, so it changes only when
                        // this component re-renders.
                        headerBuilder.AddComponentParameter(25, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        headerBuilder.AddAttribute(26, "ChildContent", (RenderFragment)(buttonBuilder =>
                        {
                            buttonBuilder.OpenElement(27, "i");
                            buttonBuilder.AddAttribute(28, "class", action?.Icon);
                            buttonBuilder.CloseElement();
                        }));
                        headerBuilder.CloseComponent();
                    }
                    headerBuilder.CloseElement();
                    headerBuilder.OpenElement(29, "div");
                    headerBuilder.OpenComponent<ScomsRadioGroup<bool>>(30);
                    // The two radios below carry the values false for Account Remarks and true for
                    // Teacher Remarks, matching the meaning FilterActivities gives
                    // ShowTeacherRemarks.
                    headerBuilder.AddComponentParameter(31, "SelectedOption", ShowTeacherRemarks);
                    headerBuilder.AddComponentParameter(32, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, OnViewTypeChanged));
                    headerBuilder.AddAttribute(33, "ChildContent", (RenderFragment)(radioBuilder =>
                    {
                        radioBuilder.OpenComponent<ScomsRadio<bool>>(34);
                        radioBuilder.AddComponentParameter(35, "Value", false);
                        radioBuilder.AddAttribute(36, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(37, "Account Remarks")));
                        radioBuilder.CloseComponent();
                        radioBuilder.OpenComponent<ScomsRadio<bool>>(39);
                        radioBuilder.AddComponentParameter(40, "Value", true);
                        radioBuilder.AddAttribute(41, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(42, "Teacher Remarks")));
                        radioBuilder.CloseComponent();
                    }));
                    headerBuilder.CloseComponent();
                    headerBuilder.CloseElement();
                }
                headerBuilder.CloseElement();
            }));
            builder.AddAttribute(43, "Template", (RenderFragment<DtoForActivities>)(context => itemBuilder =>
            {
                itemBuilder.OpenElement(44, "div");
                itemBuilder.OpenElement(45, "div");
                itemBuilder.AddAttribute(46, "class", "mb-1");
                itemBuilder.OpenElement(47, "span");
                itemBuilder.AddAttribute(48, "class", "badge bg-primary");
                itemBuilder.AddMarkupContent(49, "<i class=\"fa fa-user\"></i> ");
                itemBuilder.AddContent(50, context?.SubmittedBy);
                itemBuilder.CloseElement();
                itemBuilder.CloseElement();
                // The description is the rich editor's HTML. It is shown as markup, with script and
                // event-handler content removed first.
                itemBuilder.AddContent(52, (MarkupString)new HtmlSanitizer().Sanitize(context?.Descriptions ?? string.Empty));
                itemBuilder.CloseElement();
            }));
            // Keeps ActivitySchedule pointing at the live schedule instance, so later loads toggle
            // the spinner that is actually on screen.
            builder.AddComponentReferenceCapture(53, value => ActivitySchedule = (CYRODEXSchedule<DtoForActivities>)value);
            builder.CloseComponent();
        }
        // Rendered outside the spinner branch, so the dialog can appear whichever branch is
        // active.
        if (ShowActivityFormDialog)
        {
            builder.OpenComponent<StudentActivityEntryComponent>(54);
            builder.AddComponentParameter(55, "StudentId", StudentId);
            builder.AddComponentParameter(56, "ActivityId", ActivityId);
            // The dialog reports its result through this callback; HandleActivityFormDialogAsync
            // hides it and reloads only when the result is true.
            builder.AddComponentParameter(57, "OnClose", EventCallback.Factory.Create<bool>(this, HandleActivityFormDialogAsync));
            builder.CloseComponent();
        }
    }
}
