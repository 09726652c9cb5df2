/*
 * Shows one sub menu of a student's profile. It loads the student's record, picks the sub menu,
 * and renders each component listed in that sub menu, followed by a PDF preview dialog.
 * OnInitializedAsync fills the shared state (menu URLs, SubMenu, StudentDetail, PdfStudentInfo)
 * and clears ShowSpinner in its finally, and BuildRenderTree renders nothing until that flag is
 * false. Known component names are opened with fixed parameter sets taken mostly from the first
 * student detail row, while any other name is resolved by reflection and rendered through
 * DynamicComponent. Children receive PdfExportAsync as a callback that stores a PDF URL and opens
 * the dialog, and the dialog's close handler either saves the file to the device or schedules its
 * removal from storage.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Client.Services;
using CYRODEX.Client.Services.General;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Mobile.Components.Component.Generic;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.State;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.BusMap;
using Allevik.Scoms.Students.Components.StudentProfile;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Allevik.Scoms.Mobile.Components.Component
{
    /// <summary>
    /// Renders through a hand-written BuildRenderTree instead of Razor markup, so every child and
    /// parameter is added by sequence number and by parameter name strings; a misspelled or
    /// mistyped parameter only shows up when Blazor sets parameters at run time.
    /// </summary>
    public class SubMenuSelectorComponent : ComponentBase
    {
        /// <summary>
        /// Replaced in OnPdfExportSubmitAsync by a client built for the Document API each time the
        /// preview dialog is dismissed.
        /// </summary>
        [Inject]
        public IStorageClient StorageClient { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public NavigationManager NavigationManager { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }
        /// <summary>
        /// Replaced on every pass of OnInitializedAsync: by a client for the Info API on the first
        /// pass, or by the token-bearing client built in the HttpRequestException handler for the
        /// retry.
        /// </summary>
        [Inject]
        public IStudentInfoesClient StudentInfoesClient { get; set; }
        [Inject]
        public IJSRuntime JsRuntime { get; set; }
        /// <summary>
        /// When null or empty, the first sub menu of the student profile menu is shown; otherwise
        /// it must parse as a Guid, and a malformed value throws inside the init try, where the
        /// general catch turns it into an error toast.
        /// </summary>
        [Parameter]
        public string SubMenuid { get; set; }
        /// <summary>
        /// Parsed with int.Parse during init, for StudentProfileTransactionComponent and in the
        /// default case, so it must hold a decimal integer; the StudentCalendar case passes the raw
        /// string instead.
        /// </summary>
        [Parameter]
        public string StudentId { get; set; }
        [Inject]
        public SetTitleState TitleState { get; set; }
        [Inject]
        public IHttpClientHelper HttpClientHelper { get; set; }
        /// <summary>
        /// Only passed on to children; loading the student does not use it.
        /// </summary>
        [Parameter]
        public short OfficeId { get; set; }

        /// <summary>
        /// Set at the start of each init pass and cleared in that pass's finally; while it is true
        /// BuildRenderTree emits nothing, not even the PDF dialog.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        /// <summary>
        /// Only the first row is ever read. It ends up null when the loaded record is null, and an
        /// empty list also leaves no first row.
        /// </summary>
        public List<DtoForStudentDetail> StudentDetail { get; set; } = new();
        public DtoForStudentMain StudentInfoes { get; set; } = new();
        /// <summary>
        /// Keeps its previous value, at first the empty default, when building the new one throws,
        /// because the assignment never completes; children then receive that object.
        /// </summary>
        public StudentInfoDto PdfStudentInfo { get; set; } = new();
        /// <summary>
        /// Null when no sub menu matches; BuildRenderTree then iterates an empty sequence and
        /// renders only the dialog.
        /// </summary>
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// Read from the local storage key "orgnInfo" on each init pass. Its Token becomes the
        /// Bearer header of the retry client, and a missing entry leaves that header with only the
        /// scheme.
        /// </summary>
        public DtosForOrgnAuthResponse?AuthResponse { get; set; }
        public string? ApplicationUrl { get; set; }
        public string? MainMenuUrl { get; set; }
        /// <summary>
        /// Set by PdfExportAsync and cleared by the dialog's close handler; BuildRenderTree passes
        /// it as the dialog's ShowDialog.
        /// </summary>
        public bool ShowPdfPreviewerDialog { get; set; } = false;
        /// <summary>
        /// Stays set after the dialog closes. The removal scheduled on dismissal copies the value
        /// at that moment, so a later export does not change which file is removed.
        /// </summary>
        public string PdfUrl { get; set; }

        /// <summary>
        /// on initialization
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Set once the first HttpRequestException has been handled, so the load runs at most
            // twice: once with the helper's client and once with the token client.
            bool hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                // Reset on each pass so that only the HttpRequestException handler can ask for
                // another pass.
                retry = false;
                try
                {
                    // Set again on the retry pass because the previous pass's finally cleared it.
                    ShowSpinner = true;

                    // ConfigureAwait(false) lets the rest of the method continue off Blazor's
                    // synchronization context. The fields are only drawn when the framework
                    // renders after initialization completes.
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                    // Both URLs come from the static MenuService for the students application and
                    // its studentProfile menu; children receive them with the first character
                    // removed.
                    ApplicationUrl = MenuService.GetApplicationUrl("students");
                    MainMenuUrl = MenuService.GetMainMenuUrl("students", "studentProfile");
                    // With no SubMenuid, the first sub menu of that menu is taken, and
                    // FirstOrDefault gives null when the menu has none; otherwise the sub menu
                    // with the parsed Guid is looked up.
                    SubMenu = string.IsNullOrEmpty(this.SubMenuid) ? MenuService.GetSubMenus(ApplicationUrl, MainMenuUrl).FirstOrDefault() : MenuService.GetSubMenu(ApplicationUrl, MainMenuUrl, Guid.Parse(this.SubMenuid));


                    // The retry pass keeps the client the retry handler built.
                    if (!hasUnauthorizedRetry)
                    {
                        // Skipped on the retry pass so that the client built in the
                        // HttpRequestException handler is the one used.
                        var httpClient = await HttpClientHelper.GetHttpClient(Shared.Enums.Apis.Info).ConfigureAwait(false);
                        StudentInfoesClient = new StudentInfoesClient(httpClient);
                    }
                    // An HttpRequestException here on the first pass leads to one retry. Any other
                    // exception, including a FormatException from int.Parse, ends the loop with a
                    // toast.
                    StudentInfoes = await StudentInfoesClient.GetStudentInfoAsync(int.Parse(StudentId)).ConfigureAwait(false);
                    // Null when the service returns no record, and the casts below then fail.
                    StudentDetail = StudentInfoes?.StudentDetails;
                    // The (int) casts throw InvalidOperationException when the list is null or
                    // empty, because the lifted value is null. The general catch shows that error
                    // and PdfStudentInfo keeps its previous value. StudentName treats null names
                    // as empty, so FirstName "X" with a null LastName gives "X ".
                    PdfStudentInfo = new StudentInfoDto
                    {
                        Id=(int)StudentDetail?.FirstOrDefault()?.StudentId,
                        SectionName= StudentDetail?.FirstOrDefault()?.SectionName,
                        StudentName = StudentInfoes?.FirstName+" "+StudentInfoes?.LastName,
                        RollNo= (int)StudentDetail?.FirstOrDefault()?.RollNo,
                        ClassName = StudentDetail?.FirstOrDefault()?.ClassName,
                    };
                }
                catch (HttpRequestException ex)
                {
                    // A second HttpRequestException is reported through the shared handler and the
                    // loop stops; break still runs the finally, which clears the spinner.
                    if (hasUnauthorizedRetry)
                    {
                        Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
                        break;
                    }
                    // The first HttpRequestException schedules a retry whatever status code caused
                    // it.
                    retry = true;
                    hasUnauthorizedRetry = true;

                    // This client is built from config plus the stored token, and the next pass
                    // uses it.
                    var httpClient = new HttpClient();
                    httpClient.BaseAddress = new Uri(ScomsMobileConfig.ApiUrls.StudentInfoApi);
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthResponse?.Token);
                    // This constructor also takes the local storage service, unlike the
                    // helper-based client made on the first pass.
                    StudentInfoesClient = new StudentInfoesClient(httpClient, LocalStorageService);
                }
                catch (Exception ex)
                {
                    // Any other exception shows its message and leaves retry false, so the loop
                    // ends after this pass.
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    // Runs after every pass, including the pass that ends in break and the pass
                    // just before a retry.
                    ShowSpinner = false;
                }
            } while (retry);
        }
        /// <summary>
        /// get dynamic component
        /// </summary>
        private static Type? GetType(string type, string componentName)
        {
            // Joins the namespace and the component name, so a Type of "A.B" and a name "Comp"
            // give "A.B.Comp". ResolveType then tries to load the assembly "A.B.Comp" and then
            // "A.B", stopping at the first one that loads, before it searches. Both calls in each
            // dynamic case of BuildRenderTree repeat this lookup for the same component on every
            // render.
            return ResolveType(type + "." + componentName);
        }

        /// <summary>
        /// check component from library
        /// </summary>
        private static Type? ResolveType(string typeName)
        {
            // Loads the module assembly named by the longest namespace prefix of the name, then
            // searches every assembly loaded in the current AppDomain and returns the first one
            // that defines the name. The result is null when no loaded assembly has it.
            for (var name = typeName; name.Contains('.'); name = name[..name.LastIndexOf('.')])
                try { Assembly.Load(name); break; } catch (IOException) { }
            // The loading loop only swallows IOException, which includes FileNotFoundException. A
            // single-segment prefix such as "A" is never tried, because the loop stops once the
            // name has no dot. This search runs whether or not a load succeeded, so a type in an
            // assembly that is already loaded is found either way.
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(typeName))
                .FirstOrDefault(type => type != null);
        }

        /// <summary>
        /// keep the parameters that the component declares
        /// </summary>
        private static Dictionary<string, object> DeclaredParameters(Type type, Dictionary<string, object> parameters)
            => parameters.Where(p => type.GetProperties().Any(x => x.Name == p.Key && x.IsDefined(typeof(ParameterAttribute)))).ToDictionary(p => p.Key, p => p.Value);

        /// <summary>
        /// Exports a PDF asynchronously.
        /// </summary>
        /// <param name="pdfUrl">The URL of the PDF to export.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task PdfExportAsync(string pdfUrl)
        {
            try
            {
                // Children hold this method as a Func<string, Task>. It only stores the URL and
                // shows the dialog, and the previewer reads PdfUrl on the next render.
                PdfUrl = pdfUrl;
                ShowPdfPreviewerDialog = true;
                // A child's delegate call does not re-render this component by itself. InvokeAsync
                // runs StateHasChanged on the component's dispatcher, because after
                // ConfigureAwait(false) continuations the caller may be off it.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // The error is shown as a toast and not returned to the child that called.
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Handles the submission of the PDF export asynchronously.
        /// </summary>
        /// <param name="status">The status of the export.</param>
        /// <returns>A task representing the asynchronous operation.</returns>
        private async Task OnPdfExportSubmitAsync(bool status)
        {
            // A false status discards the PDF: the dialog closes and the stored file is removed
            // later. True downloads it to the device.
            if (!status)
            {
                ShowPdfPreviewerDialog = false;
                // A fresh Document API client replaces StorageClient. The delayed task reads that
                // property through this component when it runs, so it uses whichever client is
                // assigned at that moment.
                var httpClient = await HttpClientHelper.GetHttpClient(Shared.Enums.Apis.Document).ConfigureAwait(false);
                StorageClient = new StorageClient(httpClient);
                // The delete is fire-and-forget and runs about 5 seconds later, so closing is not
                // held up. Any exception it throws is never observed. PdfUrl is read when the
                // dialog closes, so a new export opened within those 5 seconds is not removed.
                var discardedPdfUrl = PdfUrl;
                _ = Task.Run(async () =>
                {
                    await Task.Delay(5000);
                    // RemoveFileAsync is given the URL that was shown in the previewer.
                    await StorageClient.RemoveFileAsync(discardedPdfUrl).ConfigureAwait(false);
                });
                // Re-renders so the dialog disappears without waiting for the scheduled removal.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
                return;
            }

            try
            {
                // The plain HttpClient has no base address or auth header, so PdfUrl has to be an
                // absolute URL that can be fetched without the app's token; a relative URL throws
                // and ends up in the catch below.
                var client = new HttpClient();
                var response = await client.GetAsync(PdfUrl).ConfigureAwait(false);
                // A non-success status shows no toast, and the finally still closes the dialog.
                // This path does not schedule removal of the stored file.
                if (response.IsSuccessStatusCode)
                {
                    var content = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var fileStream = new MemoryStream(content);
                    // The whole file is buffered in memory before FileSaver.Default asks where to
                    // save it under the suggested name "export.pdf"; a cancelled or failed save
                    // gives an unsuccessful result and the error toast below.
                    var saveResult = await CommunityToolkit.Maui.Storage.FileSaver.Default.SaveAsync("export.pdf", fileStream).ConfigureAwait(false);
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
            catch (Exception ex)
            {
                // Network, read and save errors all end here with their message, and the dialog
                // still closes.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Closing here covers the success, failure and exception cases alike.
                ShowPdfPreviewerDialog = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// renders the component of each sub menu entry and the pdf previewer dialog
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Skips all output while init is running, so no child is built from half-filled state.
            if (!ShowSpinner)
            {
                // Every student-specific parameter comes from this first detail row. When it is
                // null, the children that need it are skipped, and the ones that take a nullable
                // type only pass null.
                var firstStudentDetail = StudentDetail?.FirstOrDefault();
                // One delegate instance per render is shared by every child that takes
                // OnPdfExport.
                Func<string, Task> onPdfExport = PdfExportAsync;

                // SubMenu is never null inside the loop, because a null SubMenu gives an empty
                // sequence; the (Guid) casts on SubMenu?.SubMenuId rely on that.
                foreach (var component in SubMenu?.Components ?? Enumerable.Empty<DtoForComponents>())
                {
                    // A null entry or a null name matches no constant case and falls through to
                    // default.
                    switch (component?.ComponentName)
                    {
                        // Cases are tested in order, so while the row is null every listed name is
                        // caught here first, and each named case below only runs with a non-null
                        // row. StudentCalendar and default are not listed and render even without
                        // the row.
                        case "StudentExamRoutineComponent" or "StudentProfileTransactionComponent" or "StudentAcademicDetailsComponent"
                            or "StudentResultComponent" or "StudentActivityComponent" or "TransportationHistoryComponent"
                            or "DsbrHistoryComponent" or "PreviousAcademicDetailsComponent" or "StudentDocumentsComponent"
                            or "StudentHomeworkComponent" or "StudentLibraryComponent" or "StudentTeacherSubjectComponent"
                            or "BusRouteMapComponent" or "StudentLearningComponent" or "StudentInventoryComponent"
                            when firstStudentDetail == null:
                            // These children need the first detail row, so they are not rendered without it.
                            break;
                        // Sequence numbers are fixed per source position and unique within this
                        // method, running from 0 to 180, so the diff can match each child across
                        // renders; a new case needs numbers outside that range.
                        case "StudentExamRoutineComponent":
                            builder.OpenComponent<StudentExamRoutineComponent>(0);
                            // Substring(1) drops the first character, so "/students" would become
                            // "students"; an empty URL throws here.
                            builder.AddComponentParameter(1, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(2, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(3, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(4, "OnPdfExport", onPdfExport);
                            // The casts give each value the exact type the child's parameter
                            // property declares, because Blazor assigns the boxed value to the
                            // property by reflection and a mismatched type fails at run time.
                            builder.AddComponentParameter(5, "OfficeIdFromParameter", (short?)OfficeId);
                            builder.AddComponentParameter(6, "ClassName", firstStudentDetail?.ClassName);
                            builder.AddComponentParameter(7, "ShowStaticActionsOnly", true);
                            // A (short) cast on a null lifted value would throw, but the guard
                            // case above keeps the row non-null here.
                            builder.AddComponentParameter(8, "LevelId", (short)firstStudentDetail?.LevelId);
                            builder.AddComponentParameter(9, "ClassId", (short)firstStudentDetail?.ClassId);
                            builder.CloseComponent();
                            break;
                        // StudentId for this child comes from parsing the StudentId parameter, not
                        // from the detail row as in the cases below; this child also receives all
                        // four placement ids from the row.
                        case "StudentProfileTransactionComponent":
                            builder.OpenComponent<StudentProfileTransactionComponent>(10);
                            builder.AddComponentParameter(11, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(12, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(13, "GridRefNoDisplayName", "RN");
                            builder.AddComponentParameter(14, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(15, "OfficeIdFromParameter", (short?)OfficeId);
                            builder.AddComponentParameter(16, "ShowActionButtons", false);
                            builder.AddComponentParameter(17, "GridDrAmountDisplayName", "Bill Amount");
                            builder.AddComponentParameter(18, "GridCrAmountDisplayName", "Paid Amount");
                            builder.AddComponentParameter(19, "ShowGridAction", true);
                            builder.AddComponentParameter(20, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(21, "ShowGridRemarks", false);
                            // ThemeColor is passed as null when AppColors is null.
                            builder.AddComponentParameter(22, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(23, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(24, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(25, "StudentId", int.Parse(StudentId));
                            builder.AddComponentParameter(26, "ClassId", (short)firstStudentDetail?.ClassId);
                            builder.AddComponentParameter(27, "LevelId", (short)firstStudentDetail?.LevelId);
                            builder.AddComponentParameter(28, "GroupId", (short)firstStudentDetail?.GroupId);
                            builder.AddComponentParameter(29, "ShiftId", (short)firstStudentDetail?.ShiftId);
                            builder.CloseComponent();
                            break;
                        // The parameter order differs from case to case, but the child only
                        // matches parameters by name; only the sequence numbers have to stay
                        // fixed.
                        case "StudentAcademicDetailsComponent":
                            builder.OpenComponent<StudentAcademicDetailsComponent>(30);
                            builder.AddComponentParameter(31, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(32, "ShowGridSymbolNo", false);
                            builder.AddComponentParameter(33, "ShowGridBusStop", false);
                            builder.AddComponentParameter(34, "ShowGridRegNo", false);
                            builder.AddComponentParameter(35, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(36, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(37, "ShowGridAction", false);
                            builder.AddComponentParameter(38, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(39, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(40, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(41, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(42, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        // StudentCalendar has its own case but no compile-time type, so it is
                        // resolved by reflection like the default case. Because the guard does not
                        // list it, ClassId is passed as null when the row is missing.
                        case "StudentCalendar":
                            builder.OpenComponent<DynamicComponent>(43);
                            // GetType returns null when no loaded assembly defines the name.
                            // DeclaredParameters reads properties from the type it is given, so
                            // the name has to resolve.
                            builder.AddComponentParameter(44, "Type", GetType(component?.Type, component?.ComponentName));
                            // DeclaredParameters keeps only the entries whose key matches a public
                            // property marked [Parameter] on the resolved type, because
                            // DynamicComponent passes every entry on and an unknown name fails. If
                            // the type declares only StudentId and ThemeColor, just those two of
                            // the nine entries reach it.
                            builder.AddComponentParameter(45, "Parameters", (IDictionary<string, object>)DeclaredParameters(GetType(component?.Type, component?.ComponentName), new Dictionary<string, object>
                            {
                                { "ApplicationUrl", ApplicationUrl?.Substring(1) },
                                { "OnPdfExport", onPdfExport },
                                { "ShowStaticActionsOnly", true },
                                { "MenuUrl", MainMenuUrl?.Substring(1) },
                                { "SubMenuId", SubMenu?.SubMenuId },
                                { "StudentId", StudentId },
                                { "ClassId", firstStudentDetail?.ClassId },
                                { "PdfStudentInfo", PdfStudentInfo },
                                { "ThemeColor", ScomsMobileConfig.AppColors?.Primary },
                            }));
                            builder.CloseComponent();
                            break;
                        case "StudentResultComponent":
                            builder.OpenComponent<StudentResultComponent>(46);
                            builder.AddComponentParameter(47, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(48, "ShowGridPresentDays", false);
                            builder.AddComponentParameter(49, "ShowGridClass", false);
                            builder.AddComponentParameter(50, "OfficeIdFromParameter", (short?)OfficeId);
                            builder.AddComponentParameter(51, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(52, "ShowGridRankClass", false);
                            builder.AddComponentParameter(53, "ShowGridRankSection", false);
                            builder.AddComponentParameter(54, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(55, "ShowGridSchoolDays", false);
                            builder.AddComponentParameter(56, "ShowGridResult", false);
                            builder.AddComponentParameter(57, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(58, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(59, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(60, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(61, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        case "StudentActivityComponent":
                            builder.OpenComponent<StudentActivityComponent>(62);
                            builder.AddComponentParameter(63, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(64, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(65, "ShowGridCreatedDate", false);
                            builder.AddComponentParameter(66, "ShowGridAction", false);
                            builder.AddComponentParameter(67, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(68, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(69, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(70, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(71, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(72, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        case "TransportationHistoryComponent":
                            builder.OpenComponent<TransportationHistoryComponent>(73);
                            builder.AddComponentParameter(74, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(75, "ShowGridTotalDays", false);
                            builder.AddComponentParameter(76, "ShowGridUpdatedBy", false);
                            builder.AddComponentParameter(77, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(78, "GridFromBusStopDisplayName", "From Bus Stop");
                            builder.AddComponentParameter(79, "GridToBusStopDisplayName", "To Bus Stop");
                            builder.AddComponentParameter(80, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(81, "ShowGridUpdatedDateTime", false);
                            builder.AddComponentParameter(82, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(83, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(84, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(85, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.AddComponentParameter(86, "PdfStudentInfo", PdfStudentInfo);
                            builder.CloseComponent();
                            break;
                        case "DsbrHistoryComponent":
                            builder.OpenComponent<DsbrHistoryComponent>(87);
                            builder.AddComponentParameter(88, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(89, "ShowGridTotalDays", false);
                            builder.AddComponentParameter(90, "ShowGridUpdatedBy", false);
                            builder.AddComponentParameter(91, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(92, "ShowGridUpdatedDateTime", false);
                            builder.AddComponentParameter(93, "GridDsbrDisplayName", "Type");
                            builder.AddComponentParameter(94, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(95, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(96, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(97, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(98, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(99, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        case "PreviousAcademicDetailsComponent":
                            builder.OpenComponent<PreviousAcademicDetailsComponent>(100);
                            builder.AddComponentParameter(101, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(102, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(103, "ShowGridAction", false);
                            builder.AddComponentParameter(104, "ShowGridDivision", false);
                            builder.AddComponentParameter(105, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(106, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(107, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(108, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(109, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(110, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        case "StudentDocumentsComponent":
                            builder.OpenComponent<StudentDocumentsComponent>(111);
                            builder.AddComponentParameter(112, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(113, "ShowGridUpdatedBy", false);
                            builder.AddComponentParameter(114, "ShowGridUpdatedDateTime", false);
                            builder.AddComponentParameter(115, "ShowGridAction", false);
                            builder.AddComponentParameter(116, "OnPdfExport", onPdfExport);
                            builder.AddComponentParameter(117, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(118, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(119, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(120, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(121, "PdfStudentInfo", PdfStudentInfo);
                            builder.AddComponentParameter(122, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        // This child gets no StudentId; it receives ClassId and SectionId from the
                        // row instead.
                        case "StudentHomeworkComponent":
                            builder.OpenComponent<StudentHomeworkComponent>(123);
                            builder.AddComponentParameter(124, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(125, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(126, "ShowGridTeacher", false);
                            builder.AddComponentParameter(127, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(128, "ThemeColor", ScomsMobileConfig.AppColors?.Primary);
                            builder.AddComponentParameter(129, "ShowAssignmentAsPanel", false);
                            builder.AddComponentParameter(130, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(131, "ClassId", (short)firstStudentDetail?.ClassId);
                            builder.AddComponentParameter(132, "SectionId", (short)firstStudentDetail?.SectionId);
                            builder.CloseComponent();
                            break;
                        case "StudentLibraryComponent":
                            builder.OpenComponent<StudentLibraryComponent>(133);
                            builder.AddComponentParameter(134, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(135, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(136, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(137, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(138, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.CloseComponent();
                            break;
                        case "StudentTeacherSubjectComponent":
                            builder.OpenComponent<StudentTeacherSubjectComponent>(139);
                            builder.AddComponentParameter(140, "ClassId", (short)firstStudentDetail?.ClassId);
                            builder.AddComponentParameter(141, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(142, "PageSize", (int?)8);
                            builder.AddComponentParameter(143, "ForStudentProfile", true);
                            builder.AddComponentParameter(144, "EnableMobileCardView", true);
                            // OfficeId goes in as a plain short here, while the other children
                            // receive it as short?.
                            builder.AddComponentParameter(145, "OfficeId", OfficeId);
                            builder.AddComponentParameter(146, "ShowActions", false);
                            builder.AddComponentParameter(147, "SectionId", (short)firstStudentDetail?.SectionId);
                            builder.AddComponentParameter(148, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(149, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.CloseComponent();
                            break;
                        case "BusRouteMapComponent":
                            builder.OpenComponent<BusRouteMapComponent>(150);
                            builder.AddComponentParameter(151, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.AddComponentParameter(152, "MenuUrl", MainMenuUrl?.Substring(1));
                            // Unlike the other parameters, this one dereferences
                            // firstStudentDetail without ?., which relies on the detail row
                            // check at the top of the switch.
                            builder.AddComponentParameter(153, "StudentBusRouteId", (int)firstStudentDetail.BusRouteId);
                            builder.AddComponentParameter(154, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.AddComponentParameter(155, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.CloseComponent();
                            break;
                        // Only ClassId comes from the row, cast to int here while several other
                        // children take it as short.
                        case "StudentLearningComponent":
                            builder.OpenComponent<StudentLearningComponent>(156);
                            builder.AddComponentParameter(157, "ChapterMaxWidth", "300px");
                            builder.AddComponentParameter(158, "ContentMaxHeight", "auto");
                            builder.AddComponentParameter(159, "ClassId", (int)firstStudentDetail?.ClassId);
                            builder.CloseComponent();
                            break;
                        case "StudentInventoryComponent":
                            builder.OpenComponent<StudentInventoryComponent>(160);
                            builder.AddComponentParameter(161, "StudentId", (int)firstStudentDetail?.StudentId);
                            builder.AddComponentParameter(162, "MenuUrl", MainMenuUrl?.Substring(1));
                            builder.AddComponentParameter(163, "ShowStaticActionsOnly", true);
                            builder.AddComponentParameter(164, "ClassId", (int)firstStudentDetail?.ClassId);
                            builder.AddComponentParameter(165, "ApplicationUrl", ApplicationUrl?.Substring(1));
                            builder.AddComponentParameter(166, "SubMenuId", (Guid)SubMenu?.SubMenuId);
                            builder.CloseComponent();
                            break;
                        default:
                            // Any name not matched above, including a null entry, ends up here,
                            // and the entry's Type string supplies the namespace used for
                            // reflection.
                            builder.OpenComponent<DynamicComponent>(167);
                            builder.AddComponentParameter(168, "Type", GetType(component?.Type, component?.ComponentName));
                            // This is the fallback parameter set; the resolved type gets those of
                            // it that it declares. StudentId is parsed to int here, which differs
                            // from the StudentCalendar case.
                            builder.AddComponentParameter(169, "Parameters", (IDictionary<string, object>)DeclaredParameters(GetType(component?.Type, component?.ComponentName), new Dictionary<string, object>
                            {
                                { "ApplicationUrl", ApplicationUrl?.Substring(1) },
                                { "MenuUrl", MainMenuUrl?.Substring(1) },
                                { "SubMenuId", SubMenu?.SubMenuId },
                                { "StudentId", int.Parse(StudentId) },
                                { "PdfStudentInfo", PdfStudentInfo },
                            }));
                            builder.CloseComponent();
                            break;
                    }
                }

                // The dialog is added on every render after the children, whether or not it is
                // shown; ShowPdfPreviewerDialog sets its ShowDialog parameter.
                builder.OpenComponent<ScomsDialog>(170);
                builder.AddComponentParameter(171, "ShowDialog", ShowPdfPreviewerDialog);
                builder.AddComponentParameter(172, "Width", "500px");
                builder.AddComponentParameter(173, "PrimaryButtonText", "Download");
                builder.AddComponentParameter(174, "ShowFooter", false);
                // The callback is bound to this component, so Blazor also re-renders it after
                // OnPdfExportSubmitAsync completes, in addition to the explicit StateHasChanged
                // calls inside that method.
                builder.AddComponentParameter(175, "OnClose", EventCallback.Factory.Create<bool>(this, OnPdfExportSubmitAsync));
                // Title and ChildContent are added as RenderFragment delegates through
                // AddAttribute, which Blazor treats as ordinary component parameters.
                builder.AddAttribute(176, "Title", (RenderFragment)(titleBuilder =>
                {
                    titleBuilder.AddContent(177, "Pdf Previewer");
                }));
                builder.AddAttribute(178, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenComponent<ScomsPdfPreviewer>(179);
                    // PdfUrl is read when the fragment runs during rendering, so the previewer
                    // shows the URL from the latest PdfExportAsync call.
                    contentBuilder.AddComponentParameter(180, "PdfUrl", PdfUrl);
                    contentBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }
}
