/*
 * Shows one parent's profile with the parent's students and lets the user add a student, edit the
 * parent, or move a student to another parent. OnInitializedAsync reads organisation info from
 * local storage and resolves the parent id, either from the Id parameter or from the state
 * container. LoadParentData then fetches the profile and rebuilds the filtered Students list.
 * BuildRenderTree draws a skeleton while ShowSpinner is set, otherwise a card with the student
 * grid, a contact panel, and an embedded student profile after a row click. Dialogs are shown by
 * boolean flags, and every dialog that closes with true reloads the parent data.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;
using CYRODEX.Shared.StringHelper;
using CYRODEX.UI.Components.Interface;
using Allevik.OnBoarding.Components.Students;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.ImagePopup;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using System.Net;
using static System.Convert;
using static System.Guid;

namespace Allevik.Scoms.Students.Components.ParentProfile;

/// <summary>
/// Renders through an overridden BuildRenderTree instead of Razor markup. All visible state lives
/// in the public properties below, and each handler changes those properties so that the next
/// render reflects them.
/// </summary>
public class ParentProfileComponent : ComponentBase
{
    #region Parameters

    /// <summary>
    /// The parent id as a string. It is converted with Convert.ToInt32 whenever the parent is
    /// fetched, so a non-numeric value fails there and is reported by the generic catch as a toast.
    /// </summary>
    [Parameter] public string? Id { get; set; }

    /// <summary>
    /// Prefixed with "/" and paired with MenuUrl to look up the sub menus in OnInitializedAsync.
    /// </summary>
    [Parameter] public string? ApplicationUrl { get; set; }

    [Parameter] public string? MenuUrl { get; set; }

    /// <summary>
    /// When true, OnInitializedAsync overwrites Id with the value stored under "parentId" in the
    /// state container, so any Id passed as a parameter is ignored.
    /// </summary>
    [Parameter] public bool IdFromLocalStorage { get; set; } = false;

    #endregion Parameters

    #region Inject Property

    [Inject] public StateContainerService? ContainerService { get; set; }

    [Inject] public ILocalStorageService? LocalStorageService { get; set; }

    [Inject] public NavigationManager? NavigationManager { get; set; }

    /// <summary>
    /// Supplies both calls this component makes: the parent-with-students profile used for the page
    /// and the plain parent profile handed to the student form.
    /// </summary>
    [Inject] public IParentClient? ParentClient { get; set; }

    [Inject] public IToastService? ToastService { get; set; }

    [Inject] public IJSRuntime? JsRuntime { get; set; }

    #endregion Inject Property

    #region Properties
    /// <summary>
    /// Controls both the Due Amount column and the footer total. Nothing in this class changes it
    /// from its initial true.
    /// </summary>
    public bool ShowBalanceFieldInGrid { get; set; } = true;

    /// <summary>
    /// The loaded profile. Its StudentsProfile list is the source for Students, and the footer
    /// total is summed from it.
    /// </summary>
    public DtoForParentProfile? ParentProfile { get; set; }

    /// <summary>
    /// The list actually bound to the grid. ShowAllStudentsChecked recomputes it from
    /// ParentProfile, either filtered to current-year active students or unfiltered.
    /// </summary>
    public List<DtoForStudentsProfile>? Students { get; set; }

    /// <summary>
    /// Captured by AddComponentReferenceCapture after the grid renders. It is null until the first
    /// non-spinner render, and the search box calls Search on it.
    /// </summary>
    public ScomsGridView<DtoForStudentsProfile>? StudentsGridView { get; set; }

    /// <summary>
    /// Fetched again on every Add Student flow and passed to StudentFormComponent as the parent the
    /// new student belongs to.
    /// </summary>
    public DtoForParent? Parent { get; set; }

    /// <summary>
    /// Holds the clicked student's histories. The first entry's StudentID becomes the Id of the
    /// embedded StudentProfileComponent.
    /// </summary>
    public List<DtoForStudentAcademicHistory>? AcademicHistories { get; set; }

    public bool ShowStudentProfile { get; set; } = false;

    /// <summary>
    /// Set to a fresh Guid on each row click and used as the render key of the embedded profile.
    /// Blazor therefore discards and rebuilds that component instead of reusing it, even when the
    /// same row is clicked twice.
    /// </summary>
    public string? StudentProfileRefreshKey { get; set; }

    public bool ShowSpinner { get; set; } = false;

    public bool ShowAcademicDetails { get; set; } = false;

    public bool ShowEditDialog { get; set; } = false;

    public bool ShowStudentEntryFormDialog { get; set; } = false;

    public List<DtoForSubMenus>? SubMenus { get; set; }

    public bool ShowAllStudents { get; set; } = false;

    public bool ShowOnboardingOrRegularOptionDialog { get; set; } = false;

    /// <summary>
    /// Bound to the student-type radio group, where false means Regular and true means Onboarding.
    /// It keeps its value between openings of the dialog and decides which dialog
    /// OpenStudentEntryFormDialogAsync opens.
    /// </summary>
    public bool IsOnboardingOption { get; set; } = false;

    public bool ShowOnboardingStudentsDialog { get; set; } = false;

    /// <summary>
    /// The approved entrance form picked from the onboarding list, passed to the student form. The
    /// regular path clears it to null so that an earlier pick does not carry over.
    /// </summary>
    public DtoForStudentEntranceForm? OnboardingStudent { get; set; }

    /// <summary>
    /// Organisation info read from the "orgnInfo" local storage key. Only its address formatting is
    /// used here, when building the parent's address.
    /// </summary>
    public CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;

    #endregion Properties

    #region Component Build Lifecycle

    /// <summary>
    /// Also bound to the Refresh button, so a refresh re-reads local storage, resolves the id
    /// again, rebuilds the sub menus and reloads the profile. LoadParentData sets and clears
    /// ShowSpinner itself, and this method's finally clears it again afterwards.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            AuthResponse = await LocalStorageService!.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo")!;
            if (IdFromLocalStorage)
            {
                Id = await ContainerService!.GetValueAsync("parentId");
            }
            // A blank or whitespace id sends the browser back one history entry through JavaScript
            // interop.
            if (string.IsNullOrWhiteSpace(Id))
            {
                await GoBackAsync();
            }

            SubMenus = MenuService.GetSubMenus("/" + ApplicationUrl, "/" + MenuUrl);

            // LoadParentData catches its own exceptions, so the handlers below mostly see failures
            // from local storage, the state container or the menu lookup.
            await LoadParentData();
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
            // The shared handler runs first. A 404 then adds its own toast and navigates back in
            // the browser history.
            if (ex.StatusCode == HttpStatusCode.NotFound)
            {
                ToastService!.ShowError("Staff not found!");
                await JsRuntime!.InvokeVoidAsync("history.back");
            }
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// Fetches the parent with all students by integer id and then resets the student filter. It is
    /// called on init, after the edit dialog or the student form closes with true, and after a
    /// parent change is submitted.
    /// </summary>
    private async Task LoadParentData()
    {
        try
        {
            ShowSpinner = true;

            ParentProfile = await ParentClient!.ParentWithStudentsProfileAsync(ToInt32(Id));
            // Passing false both unchecks the All Students box and refilters, so every reload
            // returns to the current-year view.
            ShowAllStudentsChecked(false);
        }
        catch (HttpRequestException ex)
        {
            // A 404 shows a toast and goes back in history. Other HTTP status codes are left to
            // the shared handler.
            if (ex.StatusCode == HttpStatusCode.NotFound)
            {
                ToastService!.ShowError("Staff not found!");
                await JsRuntime!.InvokeVoidAsync("history.back");
            }
            else
            {
                HandleException.HttpRequestException(ex, ToastService!);
            }
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    #endregion Component Build Lifecycle

    #region Render

    /// <summary>
    /// Sequence numbers are fixed literals so that Blazor's diff can match frames across renders.
    /// Any frame added here needs its own number that is not already used in this method. The
    /// dialogs and the change-parent component at the end are rendered whatever the spinner state
    /// is.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Skeleton placeholder laid out roughly like the loaded page: a header bar, a wide block
        // beside a narrow column, and two bars at the bottom.
        if (ShowSpinner)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex gap-2 flex-column");
            builder.OpenComponent<ScomsSkeleton>(2);
            builder.AddComponentParameter(3, "Height", "40px");
            builder.CloseComponent();
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-2");
            builder.OpenComponent<ScomsSkeleton>(7);
            builder.AddComponentParameter(8, "Width", "80%");
            builder.AddComponentParameter(9, "Height", "auto");
            builder.CloseComponent();
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "d-flex gap-2 flex-column");
            builder.AddAttribute(13, "style", "width: 20%");
            builder.OpenComponent<ScomsSkeleton>(14);
            builder.AddComponentParameter(15, "Height", "400px");
            builder.CloseComponent();
            builder.OpenComponent<ScomsSkeleton>(17);
            builder.AddComponentParameter(18, "Height", "40px");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "d-flex gap-2");
            builder.OpenComponent<ScomsSkeleton>(22);
            builder.AddComponentParameter(23, "Height", "40px");
            builder.CloseComponent();
            builder.OpenComponent<ScomsSkeleton>(25);
            builder.AddComponentParameter(26, "Height", "40px");
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "card");
            // The top border colour comes from the configured primary colour. If no palette is
            // configured, the style ends without a colour value.
            builder.AddAttribute(29, "style", "border-top: 3px solid " + ScomsConfig.ColorPalette?.Primary);

            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "card-header p-1");
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "d-flex justify-content-between gap-1 align-items-center");
            builder.OpenComponent<ScomsGoBackButton>(34);
            builder.CloseComponent();
            builder.OpenComponent<ScomsButton>(36);
            builder.AddComponentParameter(37, "Title", "Refresh Parent's Profile");
            builder.AddComponentParameter(38, "TooltipPosition", TooltipPosition.Bottom);
            // The refresh button runs the full initialisation again, not only LoadParentData.
            builder.AddComponentParameter(39, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnInitializedAsync));
            builder.AddComponentParameter(40, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(41, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();
            builder.OpenElement(43, "div");
            builder.OpenElement(44, "h4");
            builder.AddAttribute(45, "class", "mb-0");
            builder.AddContent(46, "ID: ");
            builder.AddContent(47, ParentProfile?.ParentId);
            builder.AddContent(48, " | Father: ");
            builder.AddContent(49, ParentProfile?.PFirstName);
            builder.AddContent(50, " ");
            builder.AddContent(51, ParentProfile?.PLastName);
            builder.AddContent(52, " | Mother: ");
            builder.AddContent(53, ParentProfile?.MFirstName);
            builder.AddContent(54, " ");
            builder.AddContent(55, ParentProfile?.MLastName);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(56, "<div class=\"mx-auto\"></div>");
            builder.OpenComponent<ScomsButton>(57);
            builder.AddComponentParameter(58, "Title", "Edit");
            // Only raises the flag. ParentFormComponent is rendered further down while
            // ShowEditDialog is true.
            builder.AddComponentParameter(59, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowEditDialog = true));
            builder.AddComponentParameter(60, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(61, "<i class=\"fa fa-edit\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "card-body shadow-sm p-1");
            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "row g-2");

            builder.OpenElement(67, "div");
            builder.AddAttribute(68, "class", "col-md-9 col-sm-12");
            builder.OpenElement(69, "div");
            builder.OpenElement(70, "div");
            builder.AddAttribute(71, "class", "card");
            builder.OpenElement(72, "div");
            builder.AddAttribute(73, "class", "card-header p-1");
            builder.OpenElement(74, "div");
            builder.AddAttribute(75, "class", "d-flex gap-1 align-items-center");
            builder.OpenComponent<ScomsButton>(76);
            builder.AddComponentParameter(77, "TooltipPosition", TooltipPosition.Right);
            builder.AddComponentParameter(78, "Title", "Add Student");
            // Opens the Regular or Onboarding choice dialog. The actual form opens only after that
            // dialog is closed with Proceed.
            builder.AddComponentParameter(79, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowOnboardingOrRegularOptionDialog = true));
            builder.AddComponentParameter(80, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(81, "<i class=\"fa fa-plus\"></i>")));
            builder.CloseComponent();
            builder.OpenElement(83, "div");
            builder.OpenComponent<ScomsCheckbox>(84);
            builder.AddComponentParameter(85, "Label", "All Students");
            builder.AddComponentParameter(86, "Checked", ShowAllStudents);
            // Toggling the checkbox recomputes Students from the already loaded profile, without a
            // server call.
            builder.AddComponentParameter(87, "CheckedChanged", EventCallback.Factory.Create<bool>(this, ShowAllStudentsChecked));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(88, "<div class=\"mx-auto\"></div>");
            builder.AddMarkupContent(89, "<h6><span class=\"badge bg-primary\">Siblings</span></h6>\n<div class=\"mx-auto\"></div>");
            builder.OpenElement(90, "div");
            builder.OpenComponent<ScomsTextBox>(91);
            builder.AddComponentParameter(92, "Placeholder", "Search...");
            // Search text goes straight to the grid through the captured reference.
            builder.AddComponentParameter(93, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => StudentsGridView!.Search(e)));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForStudentsProfile>>(95);
            // Row colour depends on the first academic history only; see
            // SetColorForStudentGridRow.
            builder.AddComponentParameter(96, "SetGridRowColor", (Func<DtoForStudentsProfile, string>)SetColorForStudentGridRow);
            builder.AddComponentParameter(97, "OnRowClicked", EventCallback.Factory.Create<DtoForStudentsProfile>(this, HandleStudentDetailsRowSelect));
            builder.AddComponentParameter(98, "Height", "200px");
            builder.AddComponentParameter(99, "DataSource", (IEnumerable<DtoForStudentsProfile>?)Students);
            builder.AddComponentParameter(100, "ChildContent", (RenderFragment)RenderStudentColumns);
            builder.AddComponentParameter(148, "FooterItemTemplate", (RenderFragment)RenderStudentsFooter);
            // The grid reference is stored here, after the grid is created, for the search box to
            // use.
            builder.AddComponentReferenceCapture(155, grid => StudentsGridView = (ScomsGridView<DtoForStudentsProfile>)grid);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(157, "div");
            builder.AddAttribute(158, "class", "col-sm-12 col-md-3");
            builder.OpenElement(159, "div");
            builder.AddAttribute(160, "class", "card shadow-sm");
            builder.AddAttribute(161, "style", "background-color:#F0F8FF;");
            builder.OpenElement(162, "div");
            builder.AddAttribute(163, "class", "card-body");

            builder.OpenElement(164, "p");
            builder.AddAttribute(165, "class", "mb-2");
            builder.AddMarkupContent(166, "<strong>Email: </strong>");
            // Blank or missing values are shown as "N/A". The same pattern repeats for each
            // contact field below.
            builder.AddContent(167, string.IsNullOrWhiteSpace(ParentProfile?.Email) ? "N/A" : ParentProfile?.Email);
            builder.CloseElement();

            builder.OpenElement(169, "p");
            builder.AddAttribute(170, "class", "mb-2");
            builder.AddMarkupContent(171, "<strong>Father's Mobile No.: </strong>");
            builder.AddContent(172, string.IsNullOrWhiteSpace(ParentProfile?.MobileNo) ? "N/A" : ParentProfile?.MobileNo);
            builder.CloseElement();

            builder.OpenElement(174, "p");
            builder.AddAttribute(175, "class", "mb-2");
            builder.AddMarkupContent(176, "<strong>Father's Occupation: </strong>");
            builder.AddContent(177, string.IsNullOrWhiteSpace(ParentProfile?.FOccupation) ? "N/A" : ParentProfile?.FOccupation);
            builder.CloseElement();

            builder.OpenElement(179, "p");
            builder.AddAttribute(180, "class", "mb-2");
            builder.AddMarkupContent(181, "<strong>Mother's Mobile No.: </strong>");
            builder.AddContent(182, string.IsNullOrWhiteSpace(ParentProfile?.MMobileNo) ? "N/A" : ParentProfile?.MMobileNo);
            builder.CloseElement();

            builder.OpenElement(184, "p");
            builder.AddAttribute(185, "class", "mb-2");
            builder.AddMarkupContent(186, "<strong>Mother's Occupation: </strong>");
            builder.AddContent(187, string.IsNullOrWhiteSpace(ParentProfile?.MOccupation) ? "N/A" : ParentProfile?.MOccupation);
            builder.CloseElement();

            builder.OpenElement(189, "p");
            builder.AddMarkupContent(190, "<strong>Address: </strong>");
            // The address parts and the organisation's formatting option go to AddressHelper. If
            // AuthResponse or its office profile is missing, the default enum value is used as the
            // formatting.
            builder.AddContent(191, AddressHelper.GenerateAddress(
                ParentProfile?.ZoneName,
                ParentProfile?.DistrictName,
                ParentProfile?.VdcName,
                ParentProfile?.WardNo.ToString(),
                ParentProfile?.Tole,
                AuthResponse?.TenantOfficesProfile?.AddressFormatting ?? default));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // Shown only after a row click. The embedded profile is told it is hosted in a parent
            // profile and is given fixed application and menu URLs.
            if (ShowStudentProfile)
            {
                builder.OpenElement(192, "div");
                builder.AddAttribute(193, "class", "mt-1");
                builder.OpenComponent<StudentProfileComponent>(194);
                builder.AddComponentParameter(195, "ForParentProfile", true);
                builder.AddComponentParameter(196, "Id", AcademicHistories!.FirstOrDefault()!.StudentID);
                builder.AddComponentParameter(197, "ApplicationUrl", "students");
                builder.AddComponentParameter(198, "MenuUrl", "studentprofile");
                // The Guid key set on each row click forces this component to be recreated; see
                // StudentProfileRefreshKey.
                builder.SetKey(StudentProfileRefreshKey);
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        if (ShowEditDialog)
        {
            builder.OpenComponent<ParentFormComponent>(199);
            // Dereferences ParentProfile. The Edit button that raises this flag is only rendered
            // once loading has finished.
            builder.AddComponentParameter(200, "ParentId", ParentProfile!.ParentId);
            builder.AddComponentParameter(201, "DialogClose", EventCallback.Factory.Create<bool>(this, OnDialogCloseAsync));
            builder.CloseComponent();
        }

        if (ShowStudentEntryFormDialog)
        {
            builder.OpenComponent<StudentFormComponent>(202);
            builder.AddComponentParameter(203, "Parent", Parent);
            builder.AddComponentParameter(204, "DialogTitle", "Add Student");
            builder.AddComponentParameter(205, "OnboardingStudent", OnboardingStudent);
            // The form reports with a bool when it closes. True makes
            // OnStudentEntryFormDialogCloseAsync reload the parent.
            builder.AddComponentParameter(206, "DialogClose", EventCallback.Factory.Create<bool>(this, OnStudentEntryFormDialogCloseAsync));
            builder.CloseComponent();
        }

        // The choice dialog is always in the tree, and ShowDialog controls its visibility. Its
        // OnClose bool is true for Proceed, which leads to the student form.
        builder.OpenComponent<ScomsDialog>(207);
        builder.AddComponentParameter(208, "ShowDialog", ShowOnboardingOrRegularOptionDialog);
        builder.AddComponentParameter(209, "OnClose", EventCallback.Factory.Create<bool>(this, SubmitRegularOrOnboardingOptionDialogAsync));
        builder.AddComponentParameter(210, "PrimaryButtonText", "Proceed");
        builder.AddComponentParameter(211, "Width", "400px");
        builder.AddComponentParameter(212, "Title", (RenderFragment)(title => title.AddContent(213, "Choose Student Type")));
        builder.AddComponentParameter(214, "ChildContent", (RenderFragment)RenderStudentTypeOptions);
        builder.CloseComponent();

        builder.OpenComponent<ScomsDialog>(231);
        builder.AddComponentParameter(232, "ShowDialog", ShowOnboardingStudentsDialog);
        // Closing this dialog without picking a row only hides it, and OnboardingStudent keeps
        // whatever value it had.
        builder.AddComponentParameter(233, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowOnboardingStudentsDialog = false));
        builder.AddComponentParameter(234, "Width", "1200px");
        builder.AddComponentParameter(235, "ShowFooter", false);
        builder.AddComponentParameter(236, "Title", (RenderFragment)(title => title.AddContent(237, "Onboarding Students")));
        // Lists only approved entrance forms, without a status filter or row actions. Clicking a
        // row hands that form to OnOnboardingStudentClicked.
        builder.AddComponentParameter(238, "ChildContent", (RenderFragment)(list =>
        {
            list.OpenComponent<OnBoardingList>(239);
            list.AddComponentParameter(240, "EnableStatusFilter", false);
            list.AddComponentParameter(241, "EntranceFormFilterBy", EntranceFormFilterBy.Approved);
            list.AddComponentParameter(242, "HideDynamicActions", true);
            list.AddComponentParameter(243, "ShowGridAction", false);
            list.AddComponentParameter(244, "OnGridRowClicked", EventCallback.Factory.Create<DtoForStudentEntranceForm>(this, OnOnboardingStudentClicked));
            list.CloseComponent();
        }));
        builder.CloseComponent();

        // Always rendered and never shown directly. The Change Parent action opens its search
        // panel through the captured reference, and a submit reloads this parent because the
        // student may have left the list.
        builder.OpenComponent<ChangeParentComponent>(246);
        builder.AddComponentParameter(247, "OnSubmit", EventCallback.Factory.Create(this, OnChangeParentSubmitAsync));
        builder.AddComponentReferenceCapture(248, component => ChangeParentComponentRef = (ChangeParentComponent)component);
        builder.CloseComponent();
    }

    /// <summary>
    /// Column definitions for the student grid, in display order. The Due Amount column is added
    /// only while ShowBalanceFieldInGrid is true.
    /// </summary>
    private void RenderStudentColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<GridColumns>(101);
        builder.AddComponentParameter(102, "ChildContent", (RenderFragment)(columns =>
        {
            columns.OpenComponent<GridColumn>(103);
            columns.AddComponentParameter(104, "MinWidth", "60px");
            columns.AddComponentParameter(105, "Heading", "Image");
            columns.AddComponentParameter(106, "Sortable", false);
            columns.AddComponentParameter(107, "Field", "ProfilePicture");
            columns.AddComponentParameter(108, "Template", (RenderFragment<object>)RenderStudentPhoto);
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(120);
            columns.AddComponentParameter(121, "Heading", "Student ID");
            columns.AddComponentParameter(122, "Field", "StudentID");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(124);
            columns.AddComponentParameter(125, "Heading", "First Name");
            columns.AddComponentParameter(126, "Field", "FirstName");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(128);
            columns.AddComponentParameter(129, "Heading", "Last Name");
            columns.AddComponentParameter(130, "Field", "LastName");
            columns.CloseComponent();

            columns.OpenComponent<GridColumn>(132);
            columns.AddComponentParameter(133, "Heading", "Gender");
            columns.AddComponentParameter(134, "Field", "Gender");
            columns.CloseComponent();

            if (ShowBalanceFieldInGrid)
            {
                columns.OpenComponent<GridColumn>(135);
                columns.AddComponentParameter(136, "Heading", "Due Amount");
                columns.AddComponentParameter(137, "Field", "DuesAmount");
                columns.CloseComponent();
            }

            columns.OpenComponent<GridColumn>(138);
            // The Action column holds only a button, so it is left out of exports.
            columns.AddComponentParameter(139, "Exportable", false);
            columns.AddComponentParameter(140, "Heading", "Action");
            columns.AddComponentParameter(141, "Template", (RenderFragment<object>)RenderStudentAction);
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows the photo when one is set, otherwise an initials badge. The initials are the first
    /// letters of first and last name, so names starting with A and R give "AR". A missing name
    /// contributes nothing because of the null-conditional calls.
    /// </summary>
    private static RenderFragment RenderStudentPhoto(object context) => builder =>
    {
        var student = context as DtoForStudentsProfile;
        if (string.IsNullOrWhiteSpace(student?.Photo))
        {
            builder.OpenComponent<ScomsPersona>(109);
            builder.AddComponentParameter(110, "Size", "30px");
            builder.AddComponentParameter(111, "BackgroundColor", ScomsConfig.ColorPalette.Secondary);
            builder.AddComponentParameter(112, "Color", "black");
            builder.AddComponentParameter(113, "Initials", string.Concat(student?.FirstName?.Substring(0, 1), student?.LastName?.Substring(0, 1)));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ImagePopup>(114);
            builder.AddComponentParameter(115, "ImageHeight", "30px");
            builder.AddComponentParameter(116, "ImageWidth", "30px");
            // The image URL is the configured base URL with the stored photo value appended
            // directly.
            builder.AddComponentParameter(117, "ImageUrl", ScomsConfig.StudentProfilePictureBaseUrl + student?.Photo);
            builder.AddComponentParameter(118, "ImageRadius", "50%");
            builder.CloseComponent();
        }
    };

    /// <summary>
    /// Each row's button captures that row's student and opens the change-parent search panel for
    /// its StudentID.
    /// </summary>
    private RenderFragment RenderStudentAction(object context) => builder =>
    {
        var student = context as DtoForStudentsProfile;
        builder.OpenComponent<ScomsButton>(142);
        builder.AddComponentParameter(143, "Title", "Change Parent");
        builder.AddComponentParameter(144, "ButtonClass", "brand-color p-0 m-0 border-0");
        builder.AddComponentParameter(145, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenChangeParentDialog(student!.StudentID)));
        builder.AddComponentParameter(146, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(147, "<i class=\"fa fa-people-roof\"></i>")));
        builder.CloseComponent();
    };

    /// <summary>
    /// Sums DuesAmount over every student in the profile, not just the filtered rows, so hidden
    /// students still count. For example, 500 and -700 give -200, which is labelled "Advance
    /// Amount" because the sum is below zero.
    /// </summary>
    private void RenderStudentsFooter(RenderTreeBuilder builder)
    {
        if (ShowBalanceFieldInGrid)
        {
            var totalDues = ParentProfile?.StudentsProfile?.Sum(x => (decimal)(x?.DuesAmount));

            builder.OpenElement(149, "h6");
            builder.AddAttribute(150, "class", "mt-2");
            if (totalDues >= 0)
            {
                builder.AddMarkupContent(151, "<span>Due Amount: </span>");
            }
            else
            {
                builder.AddMarkupContent(152, "<span>Advance Amount: </span>");
            }
            builder.OpenElement(153, "b");
            builder.AddContent(154, totalDues);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Two radios bound to IsOnboardingOption, with Regular as false and Onboarding as true. The
    /// choice is read only when the dialog is closed with Proceed.
    /// </summary>
    private void RenderStudentTypeOptions(RenderTreeBuilder builder)
    {
        builder.OpenElement(215, "div");
        builder.AddAttribute(216, "class", "p-2");
        builder.OpenComponent<ScomsRadioGroup<bool>>(217);
        builder.AddComponentParameter(218, "SelectedOption", IsOnboardingOption);
        builder.AddComponentParameter(219, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, (bool value) => IsOnboardingOption = value));
        builder.AddComponentParameter(220, "ChildContent", (RenderFragment)(radios =>
        {
            radios.OpenComponent<ScomsRadio<bool>>(221);
            radios.AddComponentParameter(222, "Value", false);
            radios.AddComponentParameter(223, "ChildContent", (RenderFragment)(label => label.AddContent(224, "Regular")));
            radios.CloseComponent();
            radios.OpenComponent<ScomsRadio<bool>>(226);
            radios.AddComponentParameter(227, "Value", true);
            radios.AddComponentParameter(228, "ChildContent", (RenderFragment)(label => label.AddContent(229, "Onboarding")));
            radios.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();
    }

    #endregion Render

    #region Methods
    private async Task GoBackAsync()
    {
        await JsRuntime!.InvokeVoidAsync("history.back");
    }

    /// <summary>
    /// Raises the flags for the embedded profile, issues a new render key, and keeps only the
    /// clicked student's own histories. The first of those supplies the Id passed to
    /// StudentProfileComponent.
    /// </summary>
    private void HandleStudentDetailsRowSelect(DtoForStudentsProfile student)
    {
        ShowAcademicDetails = true;
        StudentProfileRefreshKey = NewGuid().ToString();

        AcademicHistories = student.AcademicHistories.Where(x => x.StudentID == student.StudentID).ToList();

        ShowStudentProfile = true;
    }

    /// <summary>
    /// Both outcomes hide the dialog. Only true, a saved edit, triggers a reload of the parent
    /// data.
    /// </summary>
    private async Task OnDialogCloseAsync(bool status)
    {
        if (status is false)
        {
            ShowEditDialog = false;
        }
        else
        {
            ShowEditDialog = false;

            await LoadParentData();
        }
    }

    /// <summary>
    /// Fetches the parent first, so a failed call shows a toast and opens neither dialog. After
    /// that, Onboarding opens the approved-forms list, while Regular clears OnboardingStudent and
    /// opens a blank student form.
    /// </summary>
    private async Task OpenStudentEntryFormDialogAsync()
    {
        try
        {
            Parent = await ParentClient!.ParentProfileAsync(ToInt32(Id));
            if (IsOnboardingOption)
            {
                ShowOnboardingStudentsDialog = true;
            }
            else
            {
                OnboardingStudent = null;
                ShowStudentEntryFormDialog = true;
            }
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService!);
        }
        catch (Exception ex)
        {
            ToastService!.ShowError(ex.Message);
        }
    }

    /// <summary>
    /// Same close pattern as the edit dialog: always hide, and reload only when the form reports
    /// true.
    /// </summary>
    private async Task OnStudentEntryFormDialogCloseAsync(bool status)
    {
        if (status is false)
        {
            ShowStudentEntryFormDialog = false;
        }
        else
        {
            ShowStudentEntryFormDialog = false;

            await LoadParentData();
        }
    }

    /// <summary>
    /// Unchecked keeps only students that have a history entry with IsActive "C" for
    /// ScomsConfig.UserYear. A student marked "C" only in an earlier year is dropped. Checked shows
    /// every student in the profile.
    /// </summary>
    private void ShowAllStudentsChecked(bool isChecked)
    {
        ShowAllStudents = isChecked;

        if (isChecked == false)
        {
            // FirstOrDefault finds a matching entry, and comparing its IsActive to "C" turns a
            // missing entry (null) into false, excluding that student.
            Students = ParentProfile?.StudentsProfile?.Where(x => x.AcademicHistories.FirstOrDefault(e => e.IsActive == "C" && e.AYearId == ScomsConfig.UserYear)?.IsActive == "C").ToList();
        }
        else
        {
            Students = ParentProfile?.StudentsProfile;
        }
    }

    /// <summary>
    /// Light blue when the first history in the list is marked "C", otherwise light red. The year
    /// is not checked, and a student without histories is shown in red.
    /// </summary>
    private static string SetColorForStudentGridRow(DtoForStudentsProfile student)
    {
        return student.AcademicHistories?.FirstOrDefault()?.IsActive == "C" ? "#c5e2ee" : "#FFEBEB";
    }

    /// <summary>
    /// Always closes the choice dialog. Only Proceed, reported as true, continues into
    /// OpenStudentEntryFormDialogAsync.
    /// </summary>
    private async Task SubmitRegularOrOnboardingOptionDialogAsync(bool status)
    {
        if (status is false)
        {
            ShowOnboardingOrRegularOptionDialog = false;
        }
        else
        {
            ShowOnboardingOrRegularOptionDialog = false;

            await OpenStudentEntryFormDialogAsync();
        }
    }

    /// <summary>
    /// Closes the onboarding list and opens the student form prefilled from the chosen entrance
    /// form. Parent was already fetched before the list opened.
    /// </summary>
    private void OnOnboardingStudentClicked(DtoForStudentEntranceForm onboardingStudent)
    {
        OnboardingStudent = onboardingStudent;
        ShowOnboardingStudentsDialog = false;
        ShowStudentEntryFormDialog = true;
    }

    #endregion Methods

    /// <summary>
    /// Set by the render tree's reference capture. It is available once the first render has
    /// completed.
    /// </summary>
    public ChangeParentComponent? ChangeParentComponentRef { get; set; }

    private void OpenChangeParentDialog(int studentId)
    {
        // Opens the search panel for the given student. The submit comes back through
        // OnChangeParentSubmitAsync.
        ChangeParentComponentRef!.OpenSearchParentPanel(studentId);
    }

    private async Task OnChangeParentSubmitAsync()
    {
        // Shows the skeleton around the reload. LoadParentData also sets and clears the same flag
        // itself.
        ShowSpinner = true;
        await LoadParentData();
        ShowSpinner = false;
    }
}
