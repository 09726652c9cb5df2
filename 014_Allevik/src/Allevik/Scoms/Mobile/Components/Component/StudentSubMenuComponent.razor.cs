/*
 * Renders one student-profile sub-menu in a mobile Blazor app by choosing a child section for each
 * component name the menu lists and passing it student, class and menu values. On initialization
 * it reads stored organization info, resolves the students application URL and the studentProfile
 * menu URL, and picks the sub-menu. It also loads the student record unless the parent already
 * supplied one. The first detail row of that record supplies most IDs given to children and a
 * PdfStudentInfo summary. Sections that export PDFs call PdfExportAsync, which opens a preview
 * dialog; closing it either saves the file to the device or schedules its removal from storage.
 */
using Blazored.LocalStorage;
using CommunityToolkit.Maui.Storage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using Microsoft.Maui.Devices;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Documentation.Components.LessonPlans;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.BusMap;
using Allevik.Scoms.Students.Components.StudentProfile;
using Allevik.Scoms.Utilities.Components.Conversation;
using Allevik.Scoms.Utilities.Components.GPS;
using Allevik.Scoms.Utilities.Components.Meeting;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Mobile.Components.Component;

/// <summary>
/// All of its output comes from BuildRenderTree, which reads the private state filled by
/// OnInitializedAsync. The two PDF handlers only switch the dialog state and ask for a new render.
/// </summary>
public class StudentSubMenuComponent : ComponentBase
{
    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;

    /// <summary>
    /// Used only to remove a previewed PDF after the user closes the dialog without saving.
    /// </summary>
    [Inject]
    public IStorageClient StorageClient { get; set; } = default!;

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = default!;

    [Inject]
    public NavigationManager NavigationManager { get; set; } = default!;

    [Inject]
    public IToastService ToastService { get; set; } = default!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = default!;

    /// <summary>
    /// Guid.Empty selects the first sub-menu of the studentProfile menu; any other value is looked
    /// up by its ID in OnInitializedAsync.
    /// </summary>
    [Parameter]
    public Guid SubMenuId { get; set; }

    /// <summary>
    /// Used to fetch the record when StudentInfoes is absent, and passed directly to the
    /// transaction, calendar and deposit sections; most other sections take the student ID from the
    /// first detail row instead.
    /// </summary>
    [Parameter]
    public int StudentId { get; set; }

    /// <summary>
    /// Most sections receive it narrowed to short, so it is expected to lie between -32768 and
    /// 32767.
    /// </summary>
    [Parameter]
    public int OfficeId { get; set; }

    /// <summary>
    /// Like OfficeId, it is narrowed to short before it reaches the transaction, teacher-subject
    /// and lesson-plan sections; the conversation section takes its year from the detail row
    /// instead.
    /// </summary>
    [Parameter]
    public int YearId { get; set; }

    /// <summary>
    /// Optional input. When a parent passes an already loaded record, initialization reuses it and
    /// skips the fetch; otherwise the property is overwritten with the fetched record.
    /// </summary>
    [Parameter]
    public DtoForStudentMain StudentInfoes { get; set; }

    private bool ShowSpinner { get; set; } = false;
    /// <summary>
    /// Null when the menu lookup finds nothing; the render pass then draws no sections, only the
    /// PDF dialog.
    /// </summary>
    private DtoForSubMenus? SubMenu { get; set; }
    private DtosForOrgnAuthResponse AuthResponse { get; set; }

    /// <summary>
    /// Reassigned from the record during initialization, so it can become null even though it
    /// starts as an empty list. The render code reads only its first row.
    /// </summary>
    private List<DtoForStudentDetail> StudentDetail { get; set; } = new();

    /// <summary>
    /// Name, roll number, class and section of the student, built once from the first detail row
    /// and handed unchanged to several sections.
    /// </summary>
    private StudentInfoDto PdfStudentInfo { get; set; } = new StudentInfoDto();

    private string? ApplicationUrl { get; set; }
    private string? MainMenuUrl { get; set; }
    /// <summary>
    /// Evaluated once when the component is created: true on every platform except iOS and Mac
    /// Catalyst. Its value goes to the transaction section.
    /// </summary>
    public bool EnableOnlinePayment { get; set; } = DeviceInfo.Current.Platform != DevicePlatform.iOS && DeviceInfo.Current.Platform != DevicePlatform.MacCatalyst ? true : false;


    protected override async Task OnInitializedAsync()
    {
        // An HttpRequestException gets one more attempt. This flag records that the extra attempt
        // was used, so a second failure is reported and not retried.
        var hasUnauthorizedRetry = false;
        bool retry;

        // Trace: if the first pass throws HttpRequestException, retry and the flag become true and
        // the loop repeats. If the second pass throws again, the error is shown and break leaves
        // the loop. A success or any other exception leaves retry false, so the while test ends
        // the loop.
        do
        {
            // Reset at the start of every pass so that only the HttpRequestException branch can
            // ask for another pass.
            retry = false;

            try
            {
                ShowSpinner = true;

                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                // Both URLs are later passed to the children with their first character removed by
                // TrimUrl.
                ApplicationUrl = MenuService.GetApplicationUrl("students");
                MainMenuUrl = MenuService.GetMainMenuUrl("students", "studentProfile");

                // An empty SubMenuId takes the first sub-menu listed, or null when that list is
                // null or empty. A non-empty ID is resolved directly.
                SubMenu = SubMenuId == Guid.Empty ?
                    MenuService.GetSubMenus(ApplicationUrl, MainMenuUrl)?.FirstOrDefault() :
                    MenuService.GetSubMenu(ApplicationUrl, MainMenuUrl, SubMenuId);

                // On a retry pass, a record that was already supplied or fetched is kept, so only
                // a failed fetch is repeated.
                StudentInfoes = StudentInfoes ?? await StudentInfoesClient.GetStudentInfoAsync(StudentId).ConfigureAwait(false);

                // If the record is null, this is null too. The casts below then throw, the general
                // catch turns that into an error toast, and PdfStudentInfo keeps its empty
                // default.
                StudentDetail = StudentInfoes?.StudentDetails;

                // Every field comes from the first detail row, the same row the render pass uses.
                // Example: first name X and last name Y give StudentName "X Y"; a null record
                // would give a single space.
                PdfStudentInfo = new StudentInfoDto
                {
                    Id = (int)StudentDetail?.FirstOrDefault()?.StudentId,
                    SectionName = StudentDetail?.FirstOrDefault()?.SectionName,
                    StudentName = StudentInfoes?.FirstName + " " + StudentInfoes?.LastName,
                    RollNo = (int)StudentDetail?.FirstOrDefault()?.RollNo,
                    ClassName = StudentDetail?.FirstOrDefault()?.ClassName,
                };

                // continue jumps to the while test. retry is still false at this point, so the
                // loop ends after a successful pass.
                continue;
            }
            catch (HttpRequestException httpRequestException)
            {
                // Second failure: report it through HandleException and stop without another
                // attempt.
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(httpRequestException, ToastService);

                    break;
                }

                // First failure: ask for one more pass. The finally block still runs before that
                // pass begins.
                retry = true;
                hasUnauthorizedRetry = true;

                continue;
            }
            catch (Exception exception)
            {
                // Non-HTTP errors, including a failed cast on a missing detail row, are shown once
                // as a toast and not retried.
                ToastService.ShowError(exception.Message);

                continue;
            }
            finally
            {
                ShowSpinner = false;
            }
        }
        while (retry);
    }

    private static Type GetType(string type, string componentName)
    {
        return ResolveType(type + "." + componentName);
    }

    private static Type ResolveType(string typeName)
    {
        return AppDomain.CurrentDomain.GetAssemblies()
            .Select(assembly => assembly.GetType(typeName))
            .FirstOrDefault(type => type != null);
    }


    /// <summary>
    /// Bound to the dialog's ShowDialog parameter. Only the two PDF handlers change it.
    /// </summary>
    private bool ShowPdfPreviewerDialog { get; set; } = false;
    /// <summary>
    /// Set by PdfExportAsync. The previewer reads it at render time, and the close handler reads it
    /// to download or discard the file.
    /// </summary>
    private string PdfUrl { get; set; } = null;
    /// <summary>
    /// Handed as OnPdfExport to the transaction, result and documents sections. It records the URL
    /// and opens the preview dialog.
    /// </summary>
    private async Task PdfExportAsync(string pdfUrl)
    {
        try
        {
            PdfUrl = pdfUrl;
            ShowPdfPreviewerDialog = true;
            // The render request goes through InvokeAsync because this method may run off the
            // renderer's synchronization context, for example after an await with
            // ConfigureAwait(false).
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            // Any failure while opening the preview appears as an error toast. PdfUrl may already
            // hold the new URL by then.
            ToastService.ShowError(e.Message);
        }
    }

    /// <summary>
    /// Receives the dialog's OnClose value. false discards the previewed file, and true downloads
    /// and saves it. In both cases the dialog ends up hidden.
    /// </summary>
    private async Task OnPdfExportSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowPdfPreviewerDialog = false;

            // The discard is fire-and-forget. The file is removed five seconds after the dialog
            // closes. Nothing awaits it, so a failure in the removal is never shown to the user.
            // The URL is taken when the dialog closes, so a later export does not change it.
            var discardedPdfUrl = PdfUrl;
            _ = Task.Run(async () =>
            {
                await Task.Delay(5000);
                await StorageClient.RemoveFileAsync(discardedPdfUrl).ConfigureAwait(false);
            });

            // Re-renders after the dialog is hidden. The delayed removal runs on its own and does
            // not hold up this return.
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            return;
        }

        try
        {
            // A new HttpClient is created for each download, and the using disposes the response.
            // A non-success status code falls through with no toast, so the finally block only
            // closes the dialog.
            using var httpResponse = await new HttpClient().GetAsync(PdfUrl).ConfigureAwait(false);

            if (httpResponse.IsSuccessStatusCode)
            {
                var content = await httpResponse.Content.ReadAsByteArrayAsync().ConfigureAwait(false);

                // The whole file is read into memory first and then wrapped in a stream for the
                // save call.
                using var memoryStream = new MemoryStream(content);

                // FileSaver asks the user where to store the file, suggesting the name export.pdf.
                // IsSuccessful is false when the save does not complete, for example when the user
                // cancels.
                var saveResult = await FileSaver.Default.SaveAsync("export.pdf", memoryStream).ConfigureAwait(false);

                if (saveResult.IsSuccessful)
                {
                    ToastService.ShowSuccess("PDF downloaded successfully.");
                }
                else
                {
                    ToastService.ShowError("Failed to download.");
                }
            }
        }
        catch (Exception exception)
        {
            ToastService.ShowError(exception.Message);
        }
        finally
        {
            // Runs after success, a failed save and an exception alike, so the dialog is closed
            // after every confirmed download attempt.
            ShowPdfPreviewerDialog = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Opens the URL outside the app through the MAUI launcher. The homework and meeting sections
    /// receive it wrapped in an EventCallback.
    /// </summary>
    private static async Task NavigateToAsync(string url)
    {
        await global::Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(url).ConfigureAwait(false);
    }

    /// <summary>
    /// Sequence numbers are fixed literals from 0 to 243, one for each call site. The diff matches
    /// frames by these numbers, so a new parameter needs an unused number, and existing numbers
    /// must not move to a different call site.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Drops the first character: "/students" becomes "students". A null value stays null, and
        // an empty string throws ArgumentOutOfRangeException.
        string? TrimUrl(string? url) => url?.Substring(1, url.Length - 1);

        // All sections use the first detail row. When that row is missing, every section except
        // the deposit one is skipped, since its `(short)`, `(int)` and `(Guid)` casts would throw.
        var studentDetail = StudentDetail?.FirstOrDefault();

        // A null SubMenu or a null Components list gives no sections. Inside the loop SubMenu is
        // non-null, so each SubMenu?.SubMenuId below never short-circuits.
        foreach (var component in SubMenu?.Components ?? new List<DtoForComponents>())
        {
            if (studentDetail == null && component?.ComponentName != "StudentDepositComponent") continue;

            // Sections appear in the order the menu lists them. A null entry, or a name with no
            // case, renders nothing.
            switch (component?.ComponentName)
            {
                case "StudentExamRoutineComponent":
                    builder.OpenComponent<StudentExamRoutineComponent>(0);
                    builder.AddComponentParameter(1, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(2, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(3, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    // (short?)(short) first narrows the int parameter and then makes it nullable.
                    // Example: OfficeId 7 is passed on as the short value 7.
                    builder.AddComponentParameter(4, "OfficeIdFromParameter", (short?)(short)OfficeId);
                    builder.AddComponentParameter(5, "ListViewPageSize", 10);
                    builder.AddComponentParameter(6, "ClassName", studentDetail?.ClassName);
                    builder.AddComponentParameter(7, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(8, "LevelId", (short)studentDetail?.LevelId);
                    builder.AddComponentParameter(9, "ClassId", (short)studentDetail?.ClassId);
                    builder.CloseComponent();
                    break;

                case "StudentProfileTransactionComponent":
                    builder.OpenComponent<StudentProfileTransactionComponent>(10);
                    builder.AddComponentParameter(11, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(12, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(13, "GridRefNoDisplayName", "RN");
                    builder.AddComponentParameter(14, "EnableOnlinePaymentForMobile", EnableOnlinePayment);
                    // Passed as a plain Func rather than an EventCallback, so calling it does not
                    // re-render this component by itself; PdfExportAsync requests the render
                    // itself.
                    builder.AddComponentParameter(15, "OnPdfExport", new Func<string, Task>(PdfExportAsync));
                    builder.AddComponentParameter(16, "OfficeIdFromParameter", (short?)(short)OfficeId);
                    builder.AddComponentParameter(17, "YearIdFromParameter", (short?)(short)YearId);
                    builder.AddComponentParameter(18, "ShowActionButtons", false);
                    builder.AddComponentParameter(19, "GridDrAmountDisplayName", "Bill Amount");
                    builder.AddComponentParameter(20, "GridCrAmountDisplayName", "Paid Amount");
                    builder.AddComponentParameter(21, "ShowGridAction", true);
                    builder.AddComponentParameter(22, "ListViewPageSize", 10);
                    builder.AddComponentParameter(23, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(24, "ShowGridRemarks", false);
                    builder.AddComponentParameter(25, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(26, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(27, "PdfStudentInfo", PdfStudentInfo);
                    // The two parts are joined with a space, and null parts become empty. A record
                    // without a parent therefore gives ParentName " ".
                    builder.AddComponentParameter(28, "StudentName", StudentInfoes?.FirstName + " " + StudentInfoes?.LastName);
                    builder.AddComponentParameter(29, "ParentName", StudentInfoes?.Parent?.PFirstName + " " + StudentInfoes?.Parent?.PLastName);
                    builder.AddComponentParameter(30, "MobileNo", StudentInfoes?.Parent?.MobileNo);
                    builder.AddComponentParameter(31, "StudentId", StudentId);
                    // The record must carry a parent ID, because casting a null value to int
                    // throws during rendering. The conversation section uses the same cast.
                    builder.AddComponentParameter(32, "ParentId", (int)StudentInfoes?.ParentId);
                    builder.AddComponentParameter(33, "ClassId", (short)studentDetail?.ClassId);
                    builder.AddComponentParameter(34, "LevelId", (short)studentDetail?.LevelId);
                    builder.AddComponentParameter(35, "GroupId", (short)studentDetail?.GroupId);
                    builder.AddComponentParameter(36, "ShiftId", (short)studentDetail?.ShiftId);
                    builder.CloseComponent();
                    break;

                case "StudentAcademicDetailsComponent":
                    builder.OpenComponent<StudentAcademicDetailsComponent>(37);
                    builder.AddComponentParameter(38, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(39, "ShowGridSymbolNo", false);
                    builder.AddComponentParameter(40, "ShowGridBusStop", false);
                    builder.AddComponentParameter(41, "ShowGridRegNo", false);
                    builder.AddComponentParameter(42, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(43, "ListViewPageSize", 10);
                    builder.AddComponentParameter(44, "ShowGridAction", false);
                    builder.AddComponentParameter(45, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(46, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(47, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(48, "PdfStudentInfo", PdfStudentInfo);
                    // This section and most later ones take StudentId from the first detail row
                    // rather than from the StudentId parameter.
                    builder.AddComponentParameter(49, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "StudentCalendar":
                    builder.OpenComponent<StudentCalendar>(50);
                    builder.AddComponentParameter(51, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(52, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(53, "ListViewPageSize", 10);
                    builder.AddComponentParameter(54, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(55, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(56, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(57, "PdfStudentInfo", PdfStudentInfo);
                    builder.AddComponentParameter(58, "ClassId", (short)studentDetail?.ClassId);
                    // The calendar gets the StudentId parameter as text: 42 becomes "42".
                    builder.AddComponentParameter(59, "StudentId", StudentId.ToString());
                    builder.CloseComponent();
                    break;

                case "StudentResultComponent":
                    builder.OpenComponent<StudentResultComponent>(60);
                    builder.AddComponentParameter(61, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(62, "ShowGridPresentDays", false);
                    builder.AddComponentParameter(63, "ShowGridClass", false);
                    builder.AddComponentParameter(64, "OfficeIdFromParameter", (short?)(short)OfficeId);
                    builder.AddComponentParameter(65, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(66, "ListViewPageSize", 10);
                    builder.AddComponentParameter(67, "ShowGridRankClass", false);
                    builder.AddComponentParameter(68, "ShowGridRankSection", false);
                    builder.AddComponentParameter(69, "OnPdfExport", new Func<string, Task>(PdfExportAsync));
                    builder.AddComponentParameter(70, "ShowGridSchoolDays", false);
                    builder.AddComponentParameter(71, "ShowGridResult", false);
                    builder.AddComponentParameter(72, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(73, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(74, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(75, "PdfStudentInfo", PdfStudentInfo);
                    builder.AddComponentParameter(76, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "StudentActivityComponent":
                    builder.OpenComponent<StudentActivityComponent>(77);
                    builder.AddComponentParameter(78, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(79, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(80, "ShowGridCreatedDate", false);
                    builder.AddComponentParameter(81, "IsParent", true);
                    builder.AddComponentParameter(82, "ShowGridAction", false);
                    builder.AddComponentParameter(83, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(84, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(85, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(86, "PdfStudentInfo", PdfStudentInfo);
                    builder.AddComponentParameter(87, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "TransportationHistoryComponent":
                    builder.OpenComponent<TransportationHistoryComponent>(88);
                    builder.AddComponentParameter(89, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(90, "ShowGridTotalDays", false);
                    builder.AddComponentParameter(91, "ShowGridUpdatedBy", false);
                    builder.AddComponentParameter(92, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(93, "GridFromBusStopDisplayName", "From Bus Stop");
                    builder.AddComponentParameter(94, "GridToBusStopDisplayName", "To Bus Stop");
                    builder.AddComponentParameter(95, "ListViewPageSize", 10);
                    builder.AddComponentParameter(96, "ShowGridUpdatedDateTime", false);
                    builder.AddComponentParameter(97, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(98, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(99, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(100, "StudentId", (int)studentDetail?.StudentId);
                    builder.AddComponentParameter(101, "PdfStudentInfo", PdfStudentInfo);
                    builder.CloseComponent();
                    break;

                case "DsbrHistoryComponent":
                    builder.OpenComponent<DsbrHistoryComponent>(102);
                    builder.AddComponentParameter(103, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(104, "ShowGridTotalDays", false);
                    builder.AddComponentParameter(105, "ShowGridUpdatedBy", false);
                    builder.AddComponentParameter(106, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(107, "ShowGridUpdatedDateTime", false);
                    builder.AddComponentParameter(108, "GridDsbrDisplayName", "Type");
                    builder.AddComponentParameter(109, "ListViewPageSize", 10);
                    builder.AddComponentParameter(110, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(111, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(112, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(113, "PdfStudentInfo", PdfStudentInfo);
                    builder.AddComponentParameter(114, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "PreviousAcademicDetailsComponent":
                    builder.OpenComponent<PreviousAcademicDetailsComponent>(115);
                    builder.AddComponentParameter(116, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(117, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(118, "ShowGridAction", false);
                    builder.AddComponentParameter(119, "ShowGridDivision", false);
                    builder.AddComponentParameter(120, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(121, "ListViewPageSize", 10);
                    builder.AddComponentParameter(122, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(123, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(124, "PdfStudentInfo", PdfStudentInfo);
                    builder.AddComponentParameter(125, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "StudentDocumentsComponent":
                    builder.OpenComponent<StudentDocumentsComponent>(126);
                    builder.AddComponentParameter(127, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(128, "ShowGridUpdatedBy", false);
                    builder.AddComponentParameter(129, "ShowGridUpdatedDateTime", false);
                    builder.AddComponentParameter(130, "ShowGridAction", false);
                    builder.AddComponentParameter(131, "ListViewPageSize", 10);
                    builder.AddComponentParameter(132, "OnPdfExport", new Func<string, Task>(PdfExportAsync));
                    builder.AddComponentParameter(133, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(134, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(135, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(136, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(137, "PdfStudentInfo", PdfStudentInfo);
                    builder.AddComponentParameter(138, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "StudentHomeworkComponent":
                    builder.OpenComponent<StudentHomeworkComponent>(139);
                    builder.AddComponentParameter(140, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(141, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(142, "ShowGridTeacher", false);
                    // The callback is created with this component as its receiver, so this
                    // component also re-renders once NavigateToAsync finishes.
                    builder.AddComponentParameter(143, "NavigateTo", EventCallback.Factory.Create<string>(this, (Func<string, Task>)NavigateToAsync));
                    builder.AddComponentParameter(144, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(145, "ThemeColor", ScomsConfig.ColorPalette?.Primary);
                    builder.AddComponentParameter(146, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(147, "ClassId", (short)studentDetail?.ClassId);
                    builder.AddComponentParameter(148, "SectionId", (short)studentDetail?.SectionId);
                    builder.CloseComponent();
                    break;

                case "StudentLibraryComponent":
                    builder.OpenComponent<StudentLibraryComponent>(149);
                    builder.AddComponentParameter(150, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(151, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(152, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(153, "ListViewPageSize", 10);
                    builder.AddComponentParameter(154, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(155, "EnableBookRequestTab", true);
                    builder.AddComponentParameter(156, "StudentId", (int)studentDetail?.StudentId);
                    builder.CloseComponent();
                    break;

                case "StudentTeacherSubjectComponent":
                    builder.OpenComponent<StudentTeacherSubjectComponent>(157);
                    builder.AddComponentParameter(158, "ClassId", (short)studentDetail?.ClassId);
                    builder.AddComponentParameter(159, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(160, "ForStudentProfile", true);
                    builder.AddComponentParameter(161, "OfficeId", (short)OfficeId);
                    builder.AddComponentParameter(162, "YearId", (short)YearId);
                    builder.AddComponentParameter(163, "ShowActions", false);
                    builder.AddComponentParameter(164, "SectionId", (short)studentDetail?.SectionId);
                    builder.AddComponentParameter(165, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(166, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;

                case "BusRouteMapComponent":
                    builder.OpenComponent<BusRouteMapComponent>(167);
                    builder.AddComponentParameter(168, "StudentId", (int)studentDetail?.StudentId);
                    builder.AddComponentParameter(169, "MenuUrl", TrimUrl(MainMenuUrl));
                    // Reads the same first row as studentDetail, which the skip check guarantees
                    // is present. The row's BusRouteId must be non-null for the int cast.
                    builder.AddComponentParameter(170, "StudentBusRouteId", (int)StudentDetail.FirstOrDefault().BusRouteId);
                    builder.AddComponentParameter(171, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(172, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.CloseComponent();
                    break;

                case "GpsTrackerComponent":
                    builder.OpenComponent<GpsTrackerComponent>(173);
                    builder.AddComponentParameter(174, "ForStudentProfile", true);
                    // Uses the same route value as the bus map section, cast to int, so a null
                    // route ID throws here as well.
                    builder.AddComponentParameter(175, "RouteId", (int)studentDetail?.BusRouteId);
                    builder.AddComponentParameter(176, "MenuUrl", TrimUrl(MainMenuUrl));
                    // (int)(short) keeps the value within the short range and then widens it back
                    // to int: 12 stays 12.
                    builder.AddComponentParameter(177, "OfficeId", (int)(short)OfficeId);
                    builder.AddComponentParameter(178, "MapHeight", "83vh");
                    builder.AddComponentParameter(179, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(180, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;

                case "StudentLearningComponent":
                    builder.OpenComponent<StudentLearningComponent>(181);
                    builder.AddComponentParameter(182, "ChapterMaxWidth", "300px");
                    builder.AddComponentParameter(183, "ContentMaxHeight", "auto");
                    // Here ClassId goes out as int, unlike the (short) casts in most other
                    // sections.
                    builder.AddComponentParameter(184, "ClassId", (int)studentDetail?.ClassId);
                    builder.CloseComponent();
                    break;

                case "StudentInventoryComponent":
                    builder.OpenComponent<StudentInventoryComponent>(185);
                    builder.AddComponentParameter(186, "StudentId", (int)studentDetail?.StudentId);
                    builder.AddComponentParameter(187, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(188, "ShowStaticActionsOnly", true);
                    builder.AddComponentParameter(189, "ListViewPageSize", 10);
                    builder.AddComponentParameter(190, "ClassId", (int)studentDetail?.ClassId);
                    builder.AddComponentParameter(191, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(192, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;

                case "MeetingComponent":
                    builder.OpenComponent<MeetingComponent>(193);
                    builder.AddComponentParameter(194, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(195, "ClassId", (short)studentDetail?.ClassId);
                    builder.AddComponentParameter(196, "SectionId", (short)studentDetail?.SectionId);
                    builder.AddComponentParameter(197, "StudentId", (int)studentDetail?.StudentId);
                    builder.AddComponentParameter(198, "NavigateTo", EventCallback.Factory.Create<string>(this, (Func<string, Task>)NavigateToAsync));
                    builder.AddComponentParameter(199, "ShowActions", false);
                    builder.AddComponentParameter(200, "ShowMeetingActions", false);
                    builder.AddComponentParameter(201, "MaxHeight", "100%");
                    builder.AddComponentParameter(202, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(203, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;

                case "ConversationComponent":
                    builder.OpenComponent<ConversationComponent>(204);
                    builder.AddComponentParameter(205, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(206, "ClassId", (short)studentDetail?.ClassId);
                    builder.AddComponentParameter(207, "SectionId", (short)studentDetail?.SectionId);
                    builder.AddComponentParameter(208, "ParentId", (int)StudentInfoes?.ParentId);
                    builder.AddComponentParameter(209, "StudentId", (int)studentDetail?.StudentId);
                    // The year comes from the detail row's AYearId, not from the YearId parameter.
                    builder.AddComponentParameter(210, "YearId", (short)studentDetail?.AYearId);
                    builder.AddComponentParameter(211, "Height", "78vh");
                    builder.AddComponentParameter(212, "LimitMessageValue", 25);
                    builder.AddComponentParameter(213, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(214, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.CloseComponent();
                    break;

                case "DailyLessonPlansComponent":
                    builder.OpenComponent<DailyLessonPlansComponent>(215);
                    builder.AddComponentParameter(216, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(217, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(218, "ListViewPageSize", 10);
                    builder.AddComponentParameter(219, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    // Every ID in this section goes out as int, including OfficeId and YearId,
                    // which are narrowed through short first.
                    builder.AddComponentParameter(220, "ClassId", (int)studentDetail?.ClassId);
                    builder.AddComponentParameter(221, "ForStudentProfile", true);
                    builder.AddComponentParameter(222, "OfficeId", (int)(short)OfficeId);
                    builder.AddComponentParameter(223, "YearId", (int)(short)YearId);
                    builder.AddComponentParameter(224, "ShowActions", false);
                    builder.AddComponentParameter(225, "SectionId", (int)studentDetail?.SectionId);
                    builder.AddComponentParameter(226, "GroupId", (int)studentDetail?.GroupId);
                    builder.CloseComponent();
                    break;

                // The only section drawn without a detail row. It uses the StudentId parameter and
                // reads no fields of the row.
                case "StudentDepositComponent":
                    builder.OpenComponent<StudentDepositComponent>(227);
                    builder.AddComponentParameter(228, "MenuUrl", TrimUrl(MainMenuUrl));
                    builder.AddComponentParameter(229, "ApplicationUrl", TrimUrl(ApplicationUrl));
                    builder.AddComponentParameter(230, "ListViewPageSize", 10);
                    builder.AddComponentParameter(231, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                    builder.AddComponentParameter(232, "ForMobile", true);
                    builder.AddComponentParameter(233, "StudentId", StudentId);
                    builder.CloseComponent();
                    break;
            }
        }

        // The preview dialog always follows the sections in the tree, and ShowDialog decides
        // whether it is visible. Opening it therefore only needs a state change and a re-render.
        builder.OpenComponent<ScomsDialog>(234);
        builder.AddComponentParameter(235, "ShowDialog", ShowPdfPreviewerDialog);
        builder.AddComponentParameter(236, "Width", "500px");
        builder.AddComponentParameter(237, "ShowFooter", false);
        // Created with this component as receiver, so this component re-renders when the handler's
        // task completes, in addition to the StateHasChanged calls inside it.
        builder.AddComponentParameter(238, "OnClose", EventCallback.Factory.Create<bool>(this, (Func<bool, Task>)OnPdfExportSubmitAsync));
        // Title and ChildContent are RenderFragments, so they are added with AddAttribute. Their
        // lambdas run when the dialog renders them, each using its own builder.
        builder.AddAttribute(239, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(240, "Pdf Previewer")));
        builder.AddAttribute(241, "ChildContent", (RenderFragment)(contentBuilder =>
        {
            contentBuilder.OpenComponent<ScomsPdfPreviewer>(242);
            // PdfUrl is read when the fragment runs, so each render shows the URL most recently
            // set by PdfExportAsync.
            contentBuilder.AddComponentParameter(243, "PdfUrl", PdfUrl);
            contentBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
