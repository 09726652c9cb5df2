/*
 * Shows admit cards for the chosen level, class, section, group and exam type in a grid, and turns
 * all of them or one of them into a PDF that opens in a previewer. On start the component reads
 * office and login data from local storage and master lists from the master data service. It picks
 * the first level and cascades that choice through OnLevelChangedAsync, which fills the dependent
 * lists and the active exam types. Every dropdown handler stores its id, resets the selections
 * below it to the first match, and reloads the cards through RefreshAdmitCardsAsync. Export
 * fetches the default template and the exam routine, stamps each card with print data, QR code and
 * barcode, and passes everything to a JavaScript PDF function.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Examination;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.Setup;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using NepDate.Extensions;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Print
{
    /// <summary>
    /// The UI is built by hand in BuildRenderTree, so the handlers below are reached through
    /// dropdown and button callbacks rather than through markup.
    /// </summary>
    public class AdmitCardGenerationComponent : ComponentBase
    {
        /// <summary>
        /// Injected services supply master data, templates, routines, barcodes, local storage and
        /// JS interop; none of them is null-checked before use.
        /// </summary>
        [Inject] public BarCodeService BarCodeService { get; set; }
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ITemplateDesignClient TemplateClient { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IStudentClassClient StudentClassClient { get; set; }
        [Inject] public ILevelsClient LevelsClient { get; set; }
        [Inject] public IStudentSectionClient StudentSectionClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IExamRoutineService ExamRoutineService { get; set; }
        [Inject] public IExamTypeService ExamTypeService { get; set; }
        /// <summary>
        /// ApplicationUrl and MenuUrl are given without a leading slash; OnInitializedAsync adds
        /// one to each when it looks up SubMenu.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// Supplies the header action buttons and the Print permission that decides whether each
        /// grid row gets its own export button.
        /// </summary>
        public DtoForSubMenus SubMenu { get; set; }

        public StudentBulkModificationComponent StudentBulkModificationComponent { get; set; }
        /// <summary>
        /// Null until the first successful load and replaced by each fetch; the PDF export then
        /// writes print fields into these same objects.
        /// </summary>
        public List<DtoForAdmitCard> AdmitCards { get; set; }
        /// <summary>
        /// Assigned by the reference capture at the end of BuildRenderTree and used by the Choose
        /// Columns button.
        /// </summary>
        public ScomsGridView<DtoForAdmitCard> AdmitCardsGridView { get; set; } = default!;
        /// <summary>
        /// While true, the grid is replaced by a spinner, so every refresh briefly removes the
        /// grid.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        /// <summary>
        /// Rows that fit the window, from the calculatePageSize script; the grid is given four
        /// fewer rows, so 20 becomes 16.
        /// </summary>
        public int PageSize { get; set; }
        /// <summary>
        /// Read from the "orgnInfo" local storage entry; it is used only to build the user name
        /// printed on each card.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        /// <summary>
        /// Zero means the current level has no class; the same zero convention applies to LevelId,
        /// SectionId, GroupId and ExamTypeId.
        /// </summary>
        public short ClassId { get; set; }
        /// <summary>
        /// Read from the "officeDetails" local storage entry; its TypeId limits both the levels and
        /// the classes that are offered.
        /// </summary>
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public List<DtoForStudentClasses> Classes { get; set; }
        /// <summary>
        /// Classes of the office type, and after OnLevelChangedAsync also of the selected level;
        /// this is the Class dropdown's data source.
        /// </summary>
        public List<DtoForStudentClasses> FilteredClasses { get; set; }
        public List<DtoForLevels> Levels { get; set; }
        public short LevelId { get; set; }
        public List<DtoForStudentSection> Sections { get; set; }
        /// <summary>
        /// FilteredSections and FilteredGroups below hold only the entries whose ClassID matches
        /// the selected ClassId.
        /// </summary>
        public List<DtoForStudentSection> FilteredSections { get; set; }
        public List<DtoForGroupType> Groups { get; set; }
        public List<DtoForGroupType> FilteredGroups { get; set; }
        public short SectionId { get; set; }
        public short GroupId { get; set; }
        /// <summary>
        /// Shows an overlay spinner during PDF export without hiding the grid, separately from
        /// ShowSpinner.
        /// </summary>
        public bool ShowPdfSpinner { get; set; } = false;
        /// <summary>
        /// A value of zero or less makes RefreshAdmitCardsAsync show an error and empty the grid
        /// instead of calling the server.
        /// </summary>
        public short ExamTypeId { get; set; }
        /// <summary>
        /// After a level change this holds only the active exam types for that level.
        /// </summary>
        public List<DtoForExamType> ExamTypes { get; set; }

        /// <summary>
        /// The loading order matters: OfficeDetail must be read before levels and classes are
        /// filtered by its TypeId, and all master lists must be loaded before OnLevelChangedAsync
        /// filters them.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;

                // Finds the menu entry for this page by its slash-prefixed application and menu
                // paths and SubMenuId.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                Groups = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
                var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
                // For example, with an office TypeId of 2, only levels whose TypeId is 2 remain.
                Levels = levels.Where(x => x.TypeId == OfficeDetail?.TypeId).ToList();
                Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
                // The first level becomes the default; an empty list leaves LevelId at 0.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
                // This first filter is by office type only; OnLevelChangedAsync narrows it again
                // to the selected level.
                FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
                ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;

                // Cascades the default level into class, section, group and exam type selections
                // and loads the matching cards.
                await OnLevelChangedAsync(LevelId).ConfigureAwait(false);
                await RefreshAdmitCardsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler, other failures show their message as a
                // toast, and the finally block clears the spinner either way.
                HandleException.HttpRequestException(ex, ToastService);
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
        /// Handles a level change by resetting every dependent selection to the first entry that
        /// matches. For example, if the new level has classes 5 and 6, ClassId becomes 5, and
        /// sections and groups are then narrowed to class 5. The exam types are fetched again
        /// because they depend on the level. If the level has no active exam type, ExamTypeId
        /// becomes 0, and the refresh then shows "Exam type not found" and empties the grid.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            try
            {
                ShowSpinner = true;
                LevelId = levelId;
                // Classes must match both the office type and the new level.
                FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == LevelId).ToList();
                ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
                FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
                SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;
                FilteredGroups = Groups.Where(x => x.ClassID == ClassId).ToList();
                GroupId = FilteredGroups.FirstOrDefault()?.GroupID ?? 0;

                // Exam types come from the server for this level; inactive ones are dropped before
                // the first one is chosen as the default.
                ExamTypes = await ExamTypeService.GetAllExamTypesAsync(levelId).ConfigureAwait(false);
                ExamTypes = ExamTypes.Where(x => x.IsActive).ToList();
                // ExamTypeId on the DTO is converted to short here, matching the short values used
                // by the dropdown and the services.
                ExamTypeId = (short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? 0);

                await RefreshAdmitCardsAsync().ConfigureAwait(false);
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
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Sections and groups depend on the class, so both are reset to the first entry of the new
        /// class. The exam type is kept because it depends only on the level. This method has no
        /// try block; RefreshAdmitCardsAsync catches its own errors.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            ClassId = classId;
            FilteredSections = Sections.Where(x => x.ClassID == ClassId).ToList();
            SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;
            FilteredGroups = Groups.Where(x => x.ClassID == ClassId).ToList();
            GroupId = FilteredGroups.FirstOrDefault()?.GroupID ?? 0;
            await RefreshAdmitCardsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Changing the section affects only the card query; no other selection depends on the
        /// section.
        /// </summary>
        private async Task OnSectionChangedAsync(short sectionId)
        {
            SectionId = sectionId;
            await RefreshAdmitCardsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Loads the cards for the current office, user year, exam type, class, section and group,
        /// then adjusts each card for display. Each call fetches fresh objects, so the symbol
        /// suffix below is appended once per fetch and never added twice.
        /// </summary>
        private async Task RefreshAdmitCardsAsync()
        {
            try
            {
                ShowSpinner = true;

                if (ExamTypeId <= 0)
                {
                    // Without an exam type the query is skipped; Clear empties an existing list
                    // but leaves a null list as null.
                    ToastService.ShowError("Exam type not found on selected level.");
                    AdmitCards?.Clear();
                    return;
                }
                AdmitCards = await ExamRoutineService.AdmitCardsAsync(ScomsConfig.OfficeId, ScomsConfig.UserYear, ExamTypeId, ClassId, SectionId, GroupId).ConfigureAwait(false);
                AdmitCards.ForEach(x =>
                {
                    // A stored picture name is prefixed with the student picture base URL. A blank
                    // name becomes an empty string so the grid shows initials instead.
                    x.ProfilePicture = !string.IsNullOrWhiteSpace(x.ProfilePicture)
                        ? ScomsConfig.StudentProfilePictureBaseUrl + x.ProfilePicture
                        : string.Empty;

                    // A non-blank Ch is appended to the symbol number, so "1025" with Ch "A" shows
                    // as "1025A".
                    x.ExamSymbolNo = string.IsNullOrWhiteSpace(x.Ch)
                       ? x.ExamSymbolNo
                       : x.ExamSymbolNo + x.Ch;
                });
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
                ShowSpinner = false;
                // The awaits above use ConfigureAwait(false), so the re-render is dispatched
                // through InvokeAsync rather than called directly.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Returns true only when the list exists and is empty; while AdmitCards is still null,
        /// null == false is false, so the result is false.
        /// </summary>
        private bool DisableExportButton()
        {
            return AdmitCards?.Any() == false;
        }

        /// <summary>
        /// Exports every card currently loaded, in list order.
        /// </summary>
        private async Task GenerateAdmitCardsAsync()
        {
            await ExportAdmitCardsToPdfAsync(AdmitCards).ConfigureAwait(false);
        }

        /// <summary>
        /// Wraps the single row in a list so it goes through the same export path as the bulk
        /// export.
        /// </summary>
        private async Task GenerateAdmitCardAsync(DtoForAdmitCard admitCard)
        {
            var admitCards = new List<DtoForAdmitCard>() { admitCard };
            await ExportAdmitCardsToPdfAsync(admitCards).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the PDF in this order: check the office's default admit card template, load the
        /// routine for the selected exam type, class and group, fill the print-only fields on every
        /// card, and then call the JavaScript generator. A missing template stops the export with
        /// an error before any card is changed.
        /// </summary>
        private async Task ExportAdmitCardsToPdfAsync(List<DtoForAdmitCard> admitCards)
        {
            try
            {
                ShowPdfSpinner = true;

                TransactionTemplate getDefaultTemplate = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, TemplateType.AdmitCardDesign).ConfigureAwait(false);

                if (getDefaultTemplate?.TemplateMaster == null || getDefaultTemplate?.ReceiptTemplate?.Count <= 0)
                {
                    ToastService.ShowError("Admit card template is missing, please design the admit card template first, or contact with service provider.");
                    return;
                }

                // The routine is queried without the section, so every section of the class shares
                // the same exam timetable.
                var examRoutines = await ExamRoutineService.ExamRoutineListAsync(ScomsConfig.OfficeId, ScomsConfig.UserYear, ExamTypeId, ClassId, GroupId).ConfigureAwait(false);

                // Keeps routine rows with a positive Id that are applicable, sorts them by BsDate,
                // and converts the UTC start and end times to local "h:mm tt" text. For example, a
                // 9:30 to 12:30 sitting gives Time "9:30 AM - 12:30 PM". A null routine result
                // leaves this list null.
                List<ExamRoutineForPdfDto> examRoutineForPdf = examRoutines?
                        .Where(x => x.Id > 0).OrderBy(x => x.BsDate)
                        .Where(x => x.IsApplicable)
                        .Select(x => new ExamRoutineForPdfDto
                        {
                            SubjectName = x?.SubjectName,
                            BsDate = x?.BsDate,
                            StartTime = TimeZoneHelper.GetLocalTimeFromUtc(x!.StartTime).ToString("h:mm tt"),
                            ETime = TimeZoneHelper.GetLocalTimeFromUtc(x!.eTime).ToString("h:mm tt"),
                            Time = $"{TimeZoneHelper.GetLocalTimeFromUtc(x!.StartTime).ToString("h:mm tt")} - {TimeZoneHelper.GetLocalTimeFromUtc(x!.eTime).ToString("h:mm tt")}"
                        })
                        .ToList();

                // The cards are changed in place, so the objects shown in the grid also keep these
                // values. Barcodes are awaited one card at a time.
                foreach (var studentInfo in admitCards)
                {
                    // The print date is the current local date converted to a Nepali date with the
                    // NepDate default format and separator.
                    studentInfo.PrintDate = DateTime.Now.ToNepaliDate().ToString(default(DateFormats), default(Separators), true);
                    // Looks up the name of the selected exam type; it stays null if the id is not
                    // in ExamTypes.
                    studentInfo.ExamType = ExamTypes?.FirstOrDefault(x => x.ExamTypeId == ExamTypeId)?.ExamType;
                    // Joins the first and last name of the logged-in employee with a space; if
                    // employee info is missing, the result is a single space.
                    studentInfo.UserName = $"{AuthResponse?.EmployeeInfo?.FirstName} {AuthResponse?.EmployeeInfo?.LastName}";
                    // The QR code encodes five newline-separated lines: name, roll number, class,
                    // section and date of birth.
                    studentInfo.QrCode = QrCodeService.GenerateQrCode($"Name: {studentInfo?.StudentName}\n" +
                                                                    $"Roll No: {studentInfo?.RollNo}\n" +
                                                                    $"Class: {studentInfo?.ClassName}\n" +
                                                                    $"Section: {studentInfo?.SectionName}\n" +
                                                                    $"DOB: {studentInfo?.Dob}");
                    // The barcode encodes the card's UniqueIdentity, with DisplayValue set to
                    // false.
                    studentInfo.BarCode = await BarCodeService.GenerateBarCodeAsync(new BarCode { Value = studentInfo?.UniqueIdentity, DisplayValue = false });
                }

                // The script receives the cards, the selected exam type object, the routine rows,
                // both template parts and the A4 flag. The string it returns is handed straight to
                // the previewer.
                var pdfData = await JsRuntime.InvokeAsync<string>("generateAdmitCardPdf", admitCards, ExamTypes?.FirstOrDefault(x => x.ExamTypeId == ExamTypeId), examRoutineForPdf, getDefaultTemplate?.TemplateMaster, getDefaultTemplate?.ReceiptTemplate, IsA4Print);
                Previewer.OpenPreviewer(pdfData, "Admit Cards");
            }
            catch (HttpRequestException ex)
            {
                // Unlike the other handlers, this one shows the raw HTTP message instead of using
                // HandleException.
                ToastService.ShowError(ex.Message);
            }
            catch (JSException)
            {
                // Script failures show a generic retry message instead of the JavaScript error
                // text.
                ToastService.ShowError("Error while generating admit cards, please try again.");
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPdfSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Only the card list is reloaded here; the routine for the new exam type is fetched at
        /// export time.
        /// </summary>
        private async Task OnExamTypeChangedAsync(short examTypeId)
        {
            ExamTypeId = examTypeId;
            await RefreshAdmitCardsAsync().ConfigureAwait(false);
        }

        private async Task OnGroupChangedAsync(short groupId)
        {
            GroupId = groupId;
            await RefreshAdmitCardsAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Forwarded to the PDF script to choose the A4 layout; it stays false unless something
        /// else sets it.
        /// </summary>
        public bool IsA4Print { get; set; }

        /// <summary>
        /// Builds the page by hand. The sequence numbers are fixed literals that Blazor uses to
        /// match elements between renders, so each must stay unique and unchanged when code is
        /// moved. The page is a card holding the optional PDF spinner, a header with action
        /// buttons, five dropdowns and a column chooser, and then either the spinner or the grid.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mt-1");
            builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");

            // Rendered in addition to the header and grid, so the page stays visible behind the
            // export spinner.
            if (ShowPdfSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.AddComponentParameter(4, "Centered", true);
                builder.AddComponentParameter(5, "Label", "Exporting PDF...");
                builder.CloseComponent();
            }

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header py-1 px-2");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-2 flex-column align-items-md-center flex-md-row");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "d-flex gap-1 align-items-end mt-auto");
            // A null SubMenu or action list renders no buttons.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(12);
                builder.AddComponentParameter(13, "Title", action?.Title);
                builder.AddComponentParameter(14, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
                // Each click passes the action's Function to ActionService together with this
                // component. The foreach variable is captured per iteration, so every button keeps
                // its own action.
                builder.AddComponentParameter(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                // The disabled state comes from ActionService, based on the action's Method and
                // this component.
                builder.AddComponentParameter(17, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(18, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(19, "i");
                    content.AddAttribute(20, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            builder.OpenElement(21, "div");
            builder.AddAttribute(22, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "d-flex align-items-center gap-1");

            // Level dropdown: choosing a value runs the full cascade in OnLevelChangedAsync.
            builder.OpenElement(25, "div");
            builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(26);
            builder.AddComponentParameter(27, "Label", "Level");
            builder.AddComponentParameter(28, "EnableFilter", true);
            builder.AddComponentParameter(29, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
            builder.AddComponentParameter(30, "GetItemText", new Func<DtoForLevels, string>(item => item?.LevelName));
            builder.AddComponentParameter(31, "SelectedValue", LevelId);
            builder.AddComponentParameter(32, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(33, "Placeholder", "Level");
            builder.AddComponentParameter(34, "DataSource", (IEnumerable<DtoForLevels>)Levels);
            builder.CloseComponent();
            builder.CloseElement();

            // Class dropdown: it lists only FilteredClasses, so it changes whenever the level
            // changes.
            builder.OpenElement(35, "div");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(36);
            builder.AddComponentParameter(37, "Label", "Class");
            builder.AddComponentParameter(38, "EnableFilter", true);
            builder.AddComponentParameter(39, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
            builder.AddComponentParameter(40, "GetItemText", new Func<DtoForStudentClasses, string>(item => item?.ClassName));
            builder.AddComponentParameter(41, "SelectedValue", ClassId);
            builder.AddComponentParameter(42, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
            builder.AddComponentParameter(43, "Placeholder", "Class");
            builder.AddComponentParameter(44, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();

            // Section is the only dropdown that can be cleared.
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "class", "d-flex gap-1");
            builder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(47);
            builder.AddComponentParameter(48, "EnableFilter", true);
            builder.AddComponentParameter(49, "Label", "Section");
            builder.AddComponentParameter(50, "Clearable", true);
            builder.AddComponentParameter(51, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
            builder.AddComponentParameter(52, "GetItemText", new Func<DtoForStudentSection, string>(item => item?.SectionName));
            builder.AddComponentParameter(53, "SelectedValue", SectionId);
            builder.AddComponentParameter(54, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
            builder.AddComponentParameter(55, "Placeholder", "Section");
            builder.AddComponentParameter(56, "DataSource", (IEnumerable<DtoForStudentSection>)FilteredSections);
            builder.CloseComponent();
            builder.CloseElement();

            // Group dropdown: it lists only the groups of the selected class.
            builder.OpenElement(57, "div");
            builder.AddAttribute(58, "class", "d-flex gap-1");
            builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(59);
            builder.AddComponentParameter(60, "Label", "Group Type");
            builder.AddComponentParameter(61, "EnableFilter", true);
            builder.AddComponentParameter(62, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
            builder.AddComponentParameter(63, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
            builder.AddComponentParameter(64, "SelectedValue", GroupId);
            builder.AddComponentParameter(65, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnGroupChangedAsync));
            builder.AddComponentParameter(66, "Placeholder", "Group Type");
            builder.AddComponentParameter(67, "DataSource", (IEnumerable<DtoForGroupType>)FilteredGroups);
            builder.CloseComponent();
            builder.CloseElement();

            // Exam type dropdown: it shows only active entries, and changing it reloads the cards.
            builder.OpenElement(68, "div");
            builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(69);
            builder.AddComponentParameter(70, "Label", "Exam Type");
            builder.AddComponentParameter(71, "EnableFilter", true);
            builder.AddComponentParameter(72, "GetItemValue", new Func<DtoForExamType, short>(item => (short)item.ExamTypeId));
            builder.AddComponentParameter(73, "GetItemText", new Func<DtoForExamType, string>(item => item.ExamType));
            builder.AddComponentParameter(74, "SelectedValue", ExamTypeId);
            builder.AddComponentParameter(75, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnExamTypeChangedAsync));
            builder.AddComponentParameter(76, "Placeholder", "Exam Type");
            builder.AddComponentParameter(77, "DataSource", ExamTypes?.Where(x => x.IsActive));
            builder.CloseComponent();
            builder.CloseElement();

            // Empty flexible spacer that pushes the column chooser to the far end of the header.
            builder.AddMarkupContent(78, "<div class=\"mx-auto\"></div>");

            builder.OpenElement(79, "div");
            builder.AddAttribute(80, "class", "mt-md-auto");
            builder.OpenComponent<ScomsButton>(81);
            builder.AddComponentParameter(82, "Title", "Choose Columns");
            // Uses the grid reference captured at the end of this method to open the grid's column
            // selector.
            builder.AddComponentParameter(83, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AdmitCardsGridView.ShowColumnSelector()));
            builder.AddAttribute(84, "ChildContent", (RenderFragment)(content =>
            {
                content.AddMarkupContent(85, "<i class=\"fa fa-table-columns\"></i>");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // While ShowSpinner is true the grid is not rendered at all.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(86);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<DtoForAdmitCard>>(87);
                builder.AddComponentParameter(88, "DataSource", (IEnumerable<DtoForAdmitCard>)AdmitCards);
                builder.AddComponentParameter(89, "AllowColumnsSelection", true);
                builder.AddComponentParameter(90, "EnableSorting", true);
                // Four rows are subtracted from the measured page size; a measured 10 gives 6
                // rows.
                builder.AddComponentParameter(91, "PageSize", PageSize - 4);
                builder.AddComponentParameter(92, "EnablePagination", true);
                builder.AddComponentParameter(93, "EnableHover", true);
                builder.AddAttribute(94, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(95);
                    grid.AddAttribute(96, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(97);
                        columns.AddComponentParameter(98, "Exportable", false);
                        columns.AddComponentParameter(99, "Heading", "Image");
                        columns.AddComponentParameter(100, "Field", "ProfilePicture");
                        // Image cell: a student without a picture gets a persona showing the first
                        // letter of the name, so "Sita" shows "S". Otherwise the prefixed picture
                        // URL opens in an image popup. This column is excluded from export.
                        columns.AddAttribute(101, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var admitCard = context as DtoForAdmitCard;
                            if (string.IsNullOrWhiteSpace(admitCard?.ProfilePicture))
                            {
                                cell.OpenComponent<ScomsPersona>(102);
                                cell.AddComponentParameter(103, "Size", "30px");
                                cell.AddComponentParameter(104, "BackgroundColor", ScomsConfig.ColorPalette.Secondary);
                                cell.AddComponentParameter(105, "Color", "black");
                                cell.AddComponentParameter(106, "Initials", admitCard?.StudentName.Substring(0, 1));
                                cell.CloseComponent();
                            }
                            else
                            {
                                cell.OpenComponent<Allevik.Scoms.Shared.Components.ImagePopup.ImagePopup>(107);
                                cell.AddComponentParameter(108, "ImageHeight", "30px");
                                cell.AddComponentParameter(109, "ImageWidth", "30px");
                                cell.AddComponentParameter(110, "ImageUrl", admitCard?.ProfilePicture);
                                cell.AddComponentParameter(111, "ImageRadius", "50%");
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();

                        // The remaining text columns bind by property name strings, so renaming a
                        // DTO property needs the matching Field string changed too.
                        columns.OpenComponent<GridColumn>(112);
                        columns.AddComponentParameter(113, "Filterable", true);
                        columns.AddComponentParameter(114, "Heading", "Student ID");
                        columns.AddComponentParameter(115, "Field", "StudentId");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(116);
                        columns.AddComponentParameter(117, "Filterable", true);
                        columns.AddComponentParameter(118, "Heading", "Name");
                        columns.AddComponentParameter(119, "Field", "StudentName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(120);
                        columns.AddComponentParameter(121, "Filterable", true);
                        columns.AddComponentParameter(122, "Heading", "Exam Symbol No.");
                        columns.AddComponentParameter(123, "Field", "ExamSymbolNo");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(124);
                        columns.AddComponentParameter(125, "Filterable", true);
                        columns.AddComponentParameter(126, "Heading", "Roll No.");
                        columns.AddComponentParameter(127, "Field", "RollNo");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(128);
                        columns.AddComponentParameter(129, "Filterable", true);
                        columns.AddComponentParameter(130, "Heading", "Class");
                        columns.AddComponentParameter(131, "Field", "ClassName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(132);
                        columns.AddComponentParameter(133, "Filterable", true);
                        columns.AddComponentParameter(134, "Heading", "Section");
                        columns.AddComponentParameter(135, "Field", "SectionName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(136);
                        columns.AddComponentParameter(137, "Filterable", true);
                        columns.AddComponentParameter(138, "Heading", "Parent Name");
                        columns.AddComponentParameter(139, "Field", "ParentName");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(140);
                        columns.AddComponentParameter(141, "Filterable", true);
                        columns.AddComponentParameter(142, "Heading", "Mobile No");
                        columns.AddComponentParameter(143, "Field", "MobileNo");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(144);
                        columns.AddComponentParameter(145, "Filterable", true);
                        columns.AddComponentParameter(146, "Heading", "Room No");
                        columns.AddComponentParameter(147, "Field", "RoomNo");
                        columns.CloseComponent();

                        // Action cell: the per-row export button appears only when SubMenu's
                        // permissions include Print, and it exports just that row's card.
                        columns.OpenComponent<GridColumn>(148);
                        columns.AddComponentParameter(149, "Exportable", false);
                        columns.AddComponentParameter(150, "Heading", "Action");
                        columns.AddAttribute(151, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var studentInfo = context as DtoForAdmitCard;
                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.Print) == true)
                            {
                                cell.OpenComponent<ScomsButton>(152);
                                cell.AddComponentParameter(153, "Title", "Generate Admit Card");
                                cell.AddComponentParameter(154, "ButtonClass", "border-0 p-0 m-0 brand-color");
                                cell.AddComponentParameter(155, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GenerateAdmitCardAsync(studentInfo)));
                                cell.AddAttribute(156, "ChildContent", (RenderFragment)(icon =>
                                {
                                    icon.AddMarkupContent(157, "<i class=\"fa fa-id-card\"></i>");
                                }));
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Stores the grid instance after render so the Choose Columns button can call it.
                builder.AddComponentReferenceCapture(158, value => AdmitCardsGridView = (ScomsGridView<DtoForAdmitCard>)value);
                builder.CloseComponent();
            }
        }
    }
}
