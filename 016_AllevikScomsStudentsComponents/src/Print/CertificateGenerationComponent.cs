/*
 * A Blazor page, with its markup built by hand in BuildRenderTree, lists the generated
 * certificates for an office and lets the user filter, edit and print them. On start it reads
 * organisation and office details from local storage, loads the office's templates of type 2,
 * fills CertificateFilter with fiscal-year dates, office, year and type, and runs the first fetch.
 * Every filter handler (date range, template type, page, column search) changes the shared
 * CertificateFilter and then calls RefreshCertificatesAsync. That method fetches again and narrows
 * the rows by type into FilteredGeneratedCertificates, which feeds the grid. The Edit button opens
 * CertificateGenerationEntryForm. The Print button builds a CertificateDto, fetches the matching
 * template and layout, has a JavaScript function render a base64 PDF, and shows it in the
 * previewer. A student search dialog loads classes, sections and years, then lists students, and
 * picking one opens the entry form for a new certificate.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Print
{
    /// <summary>
    /// Holds all page state in public properties that BuildRenderTree reads on each render, so a
    /// handler changes what is shown only by setting these properties before the next render.
    /// </summary>
    public class CertificateGenerationComponent : ComponentBase
    {
        /// <summary>
        /// Services filled by dependency injection: master data for the student dialog,
        /// parent/student lookup, debouncing for column search, JavaScript interop for the PDF,
        /// template designs, the PDF previewer, browser local storage, certificate data and toast
        /// messages.
        /// </summary>
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IParentClient ParentClient { get; set; }
        [Inject] public DebounceService DebounceService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public ITemplateDesignClient TemplateDesignClient { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public ICertificateClient CertificateClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }

        /// <summary>
        /// SubMenuId, ApplicationUrl and MenuUrl together select the SubMenu whose actions and
        /// permissions drive the header buttons and the row buttons.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        /// <summary>
        /// Given without a leading slash, because OnInitializedAsync puts "/" in front before the
        /// lookup; for example "students" is looked up as "/students".
        /// </summary>
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// When true, a page change fetches that page from the server, and the Student ID, name and
        /// Ref No columns send their search text to the server. When false, OnPageChangedAsync
        /// fetches nothing and those columns are built without search callbacks.
        /// </summary>
        [Parameter] public bool EnableServerSidePagination { get; set; }

        public DtoForOfficeDetail OfficeDetails { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        /// <summary>
        /// The single request object shared by every fetch: dates, office, year, template type,
        /// page and column filters. Its PageSize and PageNumber are also handed to the grid, so
        /// grid and request stay on the same page.
        /// </summary>
        public DtoForCertificateFilter CertificateFilter { get; set; } = new DtoForCertificateFilter();
        /// <summary>
        /// The latest server response. Its RowCount becomes the grid's TotalRows, and its
        /// Certificates are sorted newest first by Id after each fetch.
        /// </summary>
        public GeneratedCertificates GeneratedCertificates { get; set; }
        /// <summary>
        /// The rows the grid shows. They are rebuilt from GeneratedCertificates.Certificates by
        /// OnCertificateTypeChanged after each successful fetch.
        /// </summary>
        public List<DtoForCertificateDash> FilteredGeneratedCertificates { get; set; }
        /// <summary>
        /// Set by the reference capture on the certificates grid each time it is rendered.
        /// </summary>
        public ScomsGridView<DtoForCertificateDash> CertificatesGridView { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// While true, BuildRenderTree draws the loading spinner in place of the header and the
        /// grid. The entry form and the student dialog sit outside that branch and can still be
        /// drawn.
        /// </summary>
        public bool ShowSpinner { get; set; }
        /// <summary>
        /// StudentIdColumn, FirstNameColumn and RefNoColumn are captured only when
        /// EnableServerSidePagination is true, and are used to give focus back to a column after a
        /// search refresh.
        /// </summary>
        public GridColumn StudentIdColumn { get; set; }
        public GridColumn FirstNameColumn { get; set; }
        public GridColumn LastNameColumn { get; set; }
        public GridColumn RefNoColumn { get; set; }
        /// <summary>
        /// Shown above the card while a certificate PDF is built. The card and the grid stay
        /// rendered beneath it.
        /// </summary>
        public bool ShowPdfSpinner { get; set; }

        /// <summary>
        /// ShowCertificateUpdateForm decides whether the entry form is in the tree, and
        /// CertificateId is passed to it as Id. The Id is the row's Id when editing and 0 after a
        /// student is picked.
        /// </summary>
        public bool ShowCertificateUpdateForm { get; set; }
        public int CertificateId { get; set; }
        /// <summary>
        /// Only templates with TemplateType 2; they feed the certificate type dropdown and give the
        /// default filter type.
        /// </summary>
        public List<TemplateMasterDto> Templates { get; set; }
        /// <summary>
        /// Classes and Sections hold every loaded entry. FilteredClasses keeps only classes of the
        /// office's type, and FilteredSections keeps only sections of the chosen class; the dialog
        /// dropdowns use these filtered lists.
        /// </summary>
        public List<DtoForStudentClasses> Classes { get; set; }
        public List<DtoForStudentClasses> FilteredClasses { get; set; }
        public List<DtoForStudentSection> Sections { get; set; }
        public List<DtoForStudentSection> FilteredSections { get; set; }
        /// <summary>
        /// The Class, Section and Year chosen in the student dialog, passed to the student lookup;
        /// ClassId and SectionId become 0 when no match exists.
        /// </summary>
        public short ClassId { get; set; }
        public short SectionId { get; set; }
        public short YearId { get; set; }
        /// <summary>
        /// While true, the student dialog shows a spinner in place of its student grid.
        /// </summary>
        public bool StudentSearchSpinner { get; set; }
        /// <summary>
        /// The students returned for the dialog's current year, class and section.
        /// </summary>
        public IEnumerable<DtoForParentWithStudent> StudentInfos { get; set; }
        /// <summary>
        /// Passed to the entry form as StudentId; set only by OnStudentSelect, so opening Edit
        /// keeps whatever student was picked last.
        /// </summary>
        public int StudentIdForCertificate { get; set; }
        /// <summary>
        /// Bound to the dialog's ShowDialog, so setting it opens or closes the student search
        /// dialog.
        /// </summary>
        public bool ShowStudentSearchDialog { get; set; }
        /// <summary>
        /// Captured each time the student grid is rendered. The dialog's search box forwards its
        /// text to this grid.
        /// </summary>
        public ScomsGridView<DtoForParentWithStudent> StudentsGrid { get; set; }
        /// <summary>
        /// Years listed in the dialog's Year dropdown, loaded together with classes and sections.
        /// </summary>
        public List<DtoForYear> Years { get; set; }
        #region Override Methods
        /// <summary>
        /// Runs once when the component starts. It sets up menu, stored details, templates and
        /// filter in that order, then loads the first page of certificates with that filter.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // The menu lookup is needed before the first render, because BuildRenderTree loops
                // over SubMenu.Actions and checks SubMenu.OperationPermissions.
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // Both values are read from local storage under fixed keys. OfficeDetails.TypeId
                // later picks which classes the student dialog offers.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                OfficeDetails = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                // The template list is fetched for the configured office, and only type 2 entries
                // are kept for the type dropdown.
                var templates = await TemplateDesignClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId).ConfigureAwait(false);
                Templates = templates.Where(x => x.TemplateType == 2).ToList();
                // Defaults the type filter to the first template of type 2, or to 0 when there is
                // none. It is set again from the same templates once the filter is built.
                CertificateFilter.Type = Templates?.FirstOrDefault()?.MasterId ?? 0;
                // The date range is the Nepali fiscal year that holds the current UTC date, stored
                // as strings. The same strings are handed to the date range picker so it opens on
                // that range.
                CertificateFilter.FromDate = DateTime.UtcNow.ToNepaliDate().FiscalYearStartDate().ToString();
                CertificateFilter.ToDate = DateTime.UtcNow.ToNepaliDate().FiscalYearEndDate().ToString();
                CertificateFilter.OfficeId = ScomsConfig.OfficeId;
                // The year and office come from ScomsConfig and are sent with every certificate
                // request.
                CertificateFilter.YearId = ScomsConfig.UserYear;
                CertificateFilter.Type = Templates?.FirstOrDefault()?.MasterId ?? 0;
                // This first fetch uses all the defaults set above. RefreshCertificatesAsync
                // manages the spinner and the re-render by itself.
                await RefreshCertificatesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                // HTTP failures go to the shared handler together with the toast service; any
                // other exception shows its message as an error toast.
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // Clearing the spinner here lets the page render its content even when loading
                // failed. In that case GeneratedCertificates may still be null, and the grid is
                // given no rows.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Builds the page from fixed sequence numbers. Each call site must keep its own unique,
        /// stable number, because Blazor compares frames by these numbers between renders. The
        /// numbers in RenderProfilePicture (58 to 67) fill the gap between 57 and 68 in the column
        /// code. The page is either the loading spinner, or the optional PDF spinner plus the
        /// header card and the grid. After that come the entry form, when flagged, and the student
        /// dialog, which is always in the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // During the initial load and each refresh, only this spinner takes the place of the
            // header and the grid.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Label", "Loading Certificates");
                builder.AddComponentParameter(2, "Centered", true);
                builder.CloseComponent();
            }
            else
            {
                // The PDF spinner is added before the card, not in its place, so the grid keeps
                // its page and sort while a certificate is printed.
                if (ShowPdfSpinner)
                {
                    builder.OpenComponent<ScomsSpinner>(3);
                    builder.AddComponentParameter(4, "Centered", true);
                    builder.AddComponentParameter(5, "Label", "Exporting PDF...");
                    builder.CloseComponent();
                }
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "card mt-1");
                builder.AddAttribute(8, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "card-header py-1 px-2");
                builder.OpenElement(11, "div");
                builder.AddAttribute(12, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
                // Draws one button per submenu action. Both the click handler and the disabled
                // state are resolved by ActionService from this component and the action's
                // Function or Method name.
                foreach (var action in SubMenu?.Actions)
                {
                    builder.OpenComponent<ScomsButton>(13);
                    builder.AddComponentParameter(14, "Title", action?.Title);
                    builder.AddComponentParameter(15, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(16, "ButtonClass", action?.ButtonClass);
                    // The lambda captures this iteration's action variable, so each button calls
                    // its own action's Function.
                    builder.AddComponentParameter(17, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(18, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(19, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.OpenElement(20, "i");
                        iconBuilder.AddAttribute(21, "class", action?.Icon);
                        iconBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }
                builder.OpenElement(22, "div");
                builder.AddAttribute(23, "class", "d-flex gap-1 flex-column flex-md-row");
                // The date range picker is seeded from the filter's strings. A change sets both
                // dates together and then fetches once.
                builder.OpenComponent<CYRODEXDateRangePicker>(24);
                builder.AddComponentParameter(25, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(26, "Width", "400px");
                builder.AddComponentParameter(27, "MobileWidth", "100%");
                builder.AddComponentParameter(28, "FromDate", CertificateFilter.FromDate);
                builder.AddComponentParameter(29, "ToDate", CertificateFilter.ToDate);
                builder.CloseComponent();
                builder.CloseElement();
                builder.OpenElement(31, "div");
                // The template type dropdown selects by MasterId and shows TemplateName. Its value
                // goes through CertificateTypeChangedAsync, which fetches again for that type.
                builder.OpenComponent<ScomsDropdownList<int, TemplateMasterDto>>(32);
                builder.AddComponentParameter(33, "EnableFilter", true);
                builder.AddComponentParameter(34, "SelectedValue", CertificateFilter.Type);
                builder.AddComponentParameter(35, "Clearable", true);
                builder.AddComponentParameter(36, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, CertificateTypeChangedAsync));
                builder.AddComponentParameter(37, "DataSource", (IEnumerable<TemplateMasterDto>)Templates);
                builder.AddComponentParameter(38, "GetItemValue", new Func<TemplateMasterDto, int>(item => item.MasterId));
                builder.AddComponentParameter(39, "GetItemText", new Func<TemplateMasterDto, string>(item => item.TemplateName));
                builder.AddComponentParameter(40, "Placeholder", "Certificate Type");
                builder.CloseComponent();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // The certificates grid shows FilteredGeneratedCertificates. TotalRows is the
                // server's RowCount, or 0 before any successful fetch, so paging stays usable when
                // the response is missing.
                builder.OpenComponent<ScomsGridView<DtoForCertificateDash>>(41);
                builder.AddComponentParameter(42, "DataSource", (IEnumerable<DtoForCertificateDash>)FilteredGeneratedCertificates);
                builder.AddComponentParameter(43, "EnableDynamicPagination", EnableServerSidePagination);
                builder.AddComponentParameter(44, "EnableSorting", true);
                builder.AddComponentParameter(45, "TotalRows", GeneratedCertificates?.RowCount ?? 0);
                builder.AddComponentParameter(46, "PageSize", CertificateFilter.PageSize);
                builder.AddComponentParameter(47, "CurrentPage", CertificateFilter.PageNumber);
                builder.AddComponentParameter(48, "OnPageChanged", EventCallback.Factory.Create<int>(this, OnPageChangedAsync));
                builder.AddComponentParameter(49, "EnablePagination", true);
                builder.AddComponentParameter(50, "EnableHover", true);
                // The grid's child content declares the columns in display order: image, then the
                // three search columns, then the fixed data columns and the action column.
                builder.AddAttribute(51, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(52);
                    gridBuilder.AddAttribute(53, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(54);
                        columnsBuilder.AddComponentParameter(55, "Heading", "Image");
                        columnsBuilder.AddComponentParameter(56, "Field", "ProfilePicture");
                        // The image column uses a template that receives each row as an object and
                        // hands it to RenderProfilePicture.
                        columnsBuilder.AddAttribute(57, "Template", (RenderFragment<object>)(context => imageBuilder => RenderProfilePicture(imageBuilder, context)));
                        columnsBuilder.CloseComponent();
                        // With server-side paging, these three columns report their search text to
                        // handlers that refetch from the server. They also capture references so
                        // focus can return to them after the grid re-renders.
                        if (EnableServerSidePagination)
                        {
                            columnsBuilder.OpenComponent<GridColumn>(68);
                            columnsBuilder.AddComponentParameter(69, "Filterable", true);
                            columnsBuilder.AddComponentParameter(70, "OnSearchFilterChanged", EventCallback.Factory.Create<string>(this, OnStudentIdInputAsync));
                            columnsBuilder.AddComponentParameter(72, "Heading", "Student ID");
                            columnsBuilder.AddComponentParameter(73, "Field", "StudentId");
                            // The column reference is stored here so OnStudentIdInputAsync can
                            // focus this column after its refresh.
                            columnsBuilder.AddComponentReferenceCapture(74, value => StudentIdColumn = (GridColumn)value);
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(76);
                            columnsBuilder.AddComponentParameter(77, "Filterable", true);
                            columnsBuilder.AddComponentParameter(78, "OnSearchFilterChanged", EventCallback.Factory.Create<string>(this, OnFirstNameInputAsync));
                            columnsBuilder.AddComponentParameter(80, "Heading", "Student's Name");
                            columnsBuilder.AddComponentParameter(81, "Field", "StudentName");
                            columnsBuilder.AddComponentReferenceCapture(82, value => FirstNameColumn = (GridColumn)value);
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(84);
                            columnsBuilder.AddComponentParameter(85, "Filterable", true);
                            columnsBuilder.AddComponentParameter(86, "OnSearchFilterChanged", EventCallback.Factory.Create<string>(this, OnRefNoInputAsync));
                            columnsBuilder.AddComponentParameter(88, "Heading", "Ref No");
                            columnsBuilder.AddComponentParameter(89, "Field", "RefNo");
                            columnsBuilder.AddComponentReferenceCapture(90, value => RefNoColumn = (GridColumn)value);
                            columnsBuilder.CloseComponent();
                        }
                        else
                        {
                            // Without server-side paging, the same three columns are plain
                            // filterable columns with no callbacks and no captured references.
                            columnsBuilder.OpenComponent<GridColumn>(91);
                            columnsBuilder.AddComponentParameter(92, "Filterable", true);
                            columnsBuilder.AddComponentParameter(93, "Heading", "Student ID");
                            columnsBuilder.AddComponentParameter(94, "Field", "StudentId");
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(96);
                            columnsBuilder.AddComponentParameter(97, "Filterable", true);
                            columnsBuilder.AddComponentParameter(98, "Heading", "Student's Name");
                            columnsBuilder.AddComponentParameter(99, "Field", "StudentName");
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(101);
                            columnsBuilder.AddComponentParameter(102, "Filterable", true);
                            columnsBuilder.AddComponentParameter(103, "Heading", "Ref No");
                            columnsBuilder.AddComponentParameter(104, "Field", "RefNo");
                            columnsBuilder.CloseComponent();
                        }
                        // These columns are the same in both modes, and each is marked Filterable.
                        columnsBuilder.OpenComponent<GridColumn>(105);
                        columnsBuilder.AddComponentParameter(106, "Filterable", true);
                        columnsBuilder.AddComponentParameter(107, "Heading", "Father's Name");
                        columnsBuilder.AddComponentParameter(108, "Field", "FatherName");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(110);
                        columnsBuilder.AddComponentParameter(111, "Filterable", true);
                        columnsBuilder.AddComponentParameter(112, "Heading", "Issue Date");
                        columnsBuilder.AddComponentParameter(113, "Field", "IssuedDate");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(115);
                        columnsBuilder.AddComponentParameter(116, "Filterable", true);
                        columnsBuilder.AddComponentParameter(117, "Heading", "Board Type");
                        columnsBuilder.AddComponentParameter(118, "Field", "BoardType");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(120);
                        columnsBuilder.AddComponentParameter(121, "Filterable", true);
                        columnsBuilder.AddComponentParameter(122, "Heading", "Reg No");
                        columnsBuilder.AddComponentParameter(123, "Field", "RegNo");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(125);
                        columnsBuilder.AddComponentParameter(126, "Filterable", true);
                        columnsBuilder.AddComponentParameter(127, "Heading", "Symbol No");
                        columnsBuilder.AddComponentParameter(128, "Field", "SymbolNo");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(130);
                        columnsBuilder.AddComponentParameter(131, "Filterable", true);
                        columnsBuilder.AddComponentParameter(132, "Heading", "Transcript No");
                        columnsBuilder.AddComponentParameter(133, "Field", "TranscriptNo");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.OpenComponent<GridColumn>(135);
                        columnsBuilder.AddComponentParameter(136, "Heading", "Action");
                        // The action column template reads each row as DtoForCertificateDash. Both
                        // Edit and Print appear only when the submenu's OperationPermissions
                        // contain Update; when that list is null, no buttons are drawn.
                        columnsBuilder.AddAttribute(137, "Template", (RenderFragment<object>)(context => actionBuilder =>
                        {
                            var certificate = context as DtoForCertificateDash;
                            if (SubMenu.OperationPermissions?.Contains(PermissionType.Update) ?? false)
                            {
                                actionBuilder.OpenComponent<ScomsButton>(138);
                                actionBuilder.AddComponentParameter(139, "Title", "Edit");
                                // Edit opens the entry form for this row's certificate Id.
                                actionBuilder.AddComponentParameter(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenCertificateUpdateForm(certificate.Id)));
                                actionBuilder.AddComponentParameter(141, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                actionBuilder.AddAttribute(142, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(143, "<i class=\"fa fa-edit\"></i>");
                                }));
                                actionBuilder.CloseComponent();
                                actionBuilder.OpenComponent<ScomsButton>(145);
                                actionBuilder.AddComponentParameter(146, "Title", "Print");
                                // Print builds this row's PDF through GenerateCertificateAsync.
                                actionBuilder.AddComponentParameter(147, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GenerateCertificateAsync(certificate)));
                                actionBuilder.AddComponentParameter(148, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                actionBuilder.AddAttribute(149, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(150, "<i class=\"fas fa-print\"></i>");
                                }));
                                actionBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the certificates grid instance once it is created.
                builder.AddComponentReferenceCapture(151, value => CertificatesGridView = (ScomsGridView<DtoForCertificateDash>)value);
                builder.CloseComponent();
            }
            // The entry form is outside the loading branch. Its OnDialogClose result decides in
            // SubmitCertificateUpdateFormAsync whether the list is fetched again.
            if (ShowCertificateUpdateForm)
            {
                builder.OpenComponent<CertificateGenerationEntryForm>(152);
                builder.AddComponentParameter(153, "Id", CertificateId);
                builder.AddComponentParameter(154, "StudentId", StudentIdForCertificate);
                builder.AddComponentParameter(155, "OnDialogClose", EventCallback.Factory.Create<bool>(this, SubmitCertificateUpdateFormAsync));
                builder.CloseComponent();
            }
            // The student search dialog is always rendered and only shown through ShowDialog. Its
            // OnClose sets ShowStudentSearchDialog to false.
            builder.OpenComponent<ScomsDialog>(156);
            builder.AddComponentParameter(157, "ShowDialog", ShowStudentSearchDialog);
            builder.AddComponentParameter(158, "Width", "1000px");
            builder.AddComponentParameter(159, "ShowFooter", false);
            builder.AddComponentParameter(160, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowStudentSearchDialog = false));
            builder.AddAttribute(161, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(162, "Select Student");
            }));
            builder.AddAttribute(163, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenElement(164, "div");
                dialogBuilder.AddAttribute(165, "class", "card");
                dialogBuilder.OpenElement(166, "div");
                dialogBuilder.AddAttribute(167, "class", "card-header p-1 d-flex gap-1");
                dialogBuilder.OpenComponent<ScomsButton>(168);
                // The refresh button loads students again for the current year, class and section
                // without changing them.
                dialogBuilder.AddComponentParameter(169, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshStudentInfoesAsync));
                dialogBuilder.AddAttribute(170, "ChildContent", (RenderFragment)(iconBuilder =>
                {
                    iconBuilder.AddMarkupContent(171, "<i class=\"fa fa-refresh\"></i>");
                }));
                dialogBuilder.CloseComponent();
                dialogBuilder.OpenElement(173, "div");
                // The Year dropdown selects by AyearId and shows SYear. A change reloads students
                // and keeps the class and section.
                dialogBuilder.OpenComponent<ScomsDropdownList<short, DtoForYear>>(174);
                dialogBuilder.AddComponentParameter(175, "Label", "Year");
                dialogBuilder.AddComponentParameter(176, "EnableFilter", true);
                dialogBuilder.AddComponentParameter(177, "FloatingLabel", true);
                dialogBuilder.AddComponentParameter(178, "GetItemValue", new Func<DtoForYear, short>(item => item.AyearId));
                dialogBuilder.AddComponentParameter(179, "GetItemText", new Func<DtoForYear, string>(item => item?.SYear));
                dialogBuilder.AddComponentParameter(180, "SelectedValue", YearId);
                dialogBuilder.AddComponentParameter(181, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnYearChangedAsync));
                dialogBuilder.AddComponentParameter(182, "Placeholder", "Year");
                dialogBuilder.AddComponentParameter(183, "DataSource", (IEnumerable<DtoForYear>)Years);
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.OpenElement(185, "div");
                // The Class dropdown offers only FilteredClasses. A change also picks new sections
                // and reloads students.
                dialogBuilder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(186);
                dialogBuilder.AddComponentParameter(187, "Label", "Class");
                dialogBuilder.AddComponentParameter(188, "EnableFilter", true);
                dialogBuilder.AddComponentParameter(189, "FloatingLabel", true);
                dialogBuilder.AddComponentParameter(190, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
                dialogBuilder.AddComponentParameter(191, "GetItemText", new Func<DtoForStudentClasses, string>(item => item?.ClassName));
                dialogBuilder.AddComponentParameter(192, "SelectedValue", ClassId);
                dialogBuilder.AddComponentParameter(193, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChangedAsync));
                dialogBuilder.AddComponentParameter(194, "Placeholder", "Class");
                dialogBuilder.AddComponentParameter(195, "DataSource", (IEnumerable<DtoForStudentClasses>)FilteredClasses);
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.OpenElement(197, "div");
                // The Section dropdown offers only the sections of the chosen class.
                dialogBuilder.OpenComponent<ScomsDropdownList<short, DtoForStudentSection>>(198);
                dialogBuilder.AddComponentParameter(199, "EnableFilter", true);
                dialogBuilder.AddComponentParameter(200, "Label", "Section");
                dialogBuilder.AddComponentParameter(201, "FloatingLabel", true);
                dialogBuilder.AddComponentParameter(202, "GetItemValue", new Func<DtoForStudentSection, short>(item => item.SectionID));
                dialogBuilder.AddComponentParameter(203, "GetItemText", new Func<DtoForStudentSection, string>(item => item?.SectionName));
                dialogBuilder.AddComponentParameter(204, "SelectedValue", SectionId);
                dialogBuilder.AddComponentParameter(205, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnSectionChangedAsync));
                dialogBuilder.AddComponentParameter(206, "Placeholder", "Section");
                dialogBuilder.AddComponentParameter(207, "DataSource", (IEnumerable<DtoForStudentSection>)FilteredSections);
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.AddMarkupContent(208, "<div class=\"mx-auto\"></div>");
                dialogBuilder.OpenElement(209, "div");
                dialogBuilder.OpenComponent<ScomsTextBox>(210);
                dialogBuilder.AddComponentParameter(211, "FloatingLabel", true);
                dialogBuilder.AddComponentParameter(212, "Placeholder", "Search...");
                dialogBuilder.AddComponentParameter(213, "Label", "Search...");
                // The search box forwards its text to the student grid's Search method, so this
                // filter works on the rows already loaded rather than fetching again.
                dialogBuilder.AddComponentParameter(214, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => StudentsGrid.Search(text)));
                dialogBuilder.CloseComponent();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                dialogBuilder.CloseElement();
                // While students load, the spinner takes the grid's place. When the grid is
                // rendered again, its reference is captured anew.
                if (StudentSearchSpinner)
                {
                    dialogBuilder.OpenComponent<ScomsSpinner>(215);
                    dialogBuilder.CloseComponent();
                }
                else
                {
                    // The student grid pages its loaded rows locally, 15 per page. Clicking a row
                    // runs OnStudentSelect with that student.
                    dialogBuilder.OpenComponent<ScomsGridView<DtoForParentWithStudent>>(216);
                    dialogBuilder.AddComponentParameter(217, "DataSource", StudentInfos);
                    dialogBuilder.AddComponentParameter(218, "AllowColumnsSelection", true);
                    dialogBuilder.AddComponentParameter(219, "OnRowClicked", EventCallback.Factory.Create<DtoForParentWithStudent>(this, OnStudentSelect));
                    dialogBuilder.AddComponentParameter(220, "EnableSorting", true);
                    dialogBuilder.AddComponentParameter(221, "PageSize", 15);
                    dialogBuilder.AddComponentParameter(222, "EnablePagination", true);
                    dialogBuilder.AddComponentParameter(223, "EnableHover", true);
                    dialogBuilder.AddAttribute(224, "ChildContent", (RenderFragment)(gridBuilder =>
                    {
                        gridBuilder.OpenComponent<GridColumns>(225);
                        gridBuilder.AddAttribute(226, "ChildContent", (RenderFragment)(columnsBuilder =>
                        {
                            columnsBuilder.OpenComponent<GridColumn>(227);
                            columnsBuilder.AddComponentParameter(228, "Heading", "ID");
                            columnsBuilder.AddComponentParameter(229, "Field", "StudentId");
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(231);
                            columnsBuilder.AddComponentParameter(232, "Heading", "Student Name");
                            columnsBuilder.AddComponentParameter(233, "Field", "StudentName");
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(235);
                            columnsBuilder.AddComponentParameter(236, "Heading", "Roll No");
                            columnsBuilder.AddComponentParameter(237, "Field", "RollNo");
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(239);
                            columnsBuilder.AddComponentParameter(240, "Heading", "Father's Name");
                            columnsBuilder.AddComponentParameter(241, "Field", "FatherName");
                            columnsBuilder.CloseComponent();
                            columnsBuilder.OpenComponent<GridColumn>(243);
                            columnsBuilder.AddComponentParameter(244, "Heading", "Mother's Name");
                            columnsBuilder.AddComponentParameter(245, "Field", "MotherName");
                            columnsBuilder.CloseComponent();
                        }));
                        gridBuilder.CloseComponent();
                    }));
                    dialogBuilder.AddComponentReferenceCapture(246, value => StudentsGrid = (ScomsGridView<DtoForParentWithStudent>)value);
                    dialogBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Draws the image cell for one certificate row. With no profile picture it draws a 30px
        /// persona holding the first letter of StudentName; for example, a name starting with "R"
        /// shows "R". Otherwise it draws an image popup whose URL is StudentProfilePictureBaseUrl
        /// joined directly with the stored picture path.
        /// </summary>
        private void RenderProfilePicture(RenderTreeBuilder builder, object context)
        {
            var certificate = context as DtoForCertificateDash;
            if (string.IsNullOrWhiteSpace(certificate?.ProfilePicture))
            {
                // The numbers 58 to 67 used here fit the gap left in the column builder's
                // sequence, so they do not collide with the numbers around them.
                builder.OpenComponent<ScomsPersona>(58);
                builder.AddComponentParameter(59, "Size", "30px");
                builder.AddComponentParameter(60, "BackgroundColor", ScomsConfig.ColorPalette.Secondary);
                builder.AddComponentParameter(61, "Color", "black");
                builder.AddComponentParameter(62, "Initials", certificate?.StudentName?.Substring(0, 1));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<Allevik.Scoms.Shared.Components.ImagePopup.ImagePopup>(63);
                builder.AddComponentParameter(64, "ImageHeight", "30px");
                builder.AddComponentParameter(65, "ImageWidth", "30px");
                builder.AddComponentParameter(66, "ImageUrl", ScomsConfig.StudentProfilePictureBaseUrl + certificate?.ProfilePicture);
                builder.AddComponentParameter(67, "ImageRadius", "50%");
                builder.CloseComponent();
            }
        }
        /// <summary>
        /// Fetches certificates for the current filter and shows the newest first by Id. Calling
        /// OnCertificateTypeChanged with the filter's type then keeps the displayed list, and the
        /// next request, limited to the chosen type.
        /// </summary>
        private async Task RefreshCertificatesAsync()
        {
            try
            {
                // The spinner is raised here as well as during init, so each later refresh also
                // hides the header and the grid until it ends.
                ShowSpinner = true;
                // Every filter field in CertificateFilter goes to the server, including Type, page
                // and column filters.
                GeneratedCertificates = await CertificateClient.GetCertificatesAsync(CertificateFilter);
                // Sorting by Id descending puts the newest certificates first. A null Certificates
                // list stays null.
                GeneratedCertificates.Certificates = GeneratedCertificates.Certificates?.OrderByDescending(x => x.Id).ToList();
                // Running the type filter on the fresh rows makes FilteredGeneratedCertificates
                // match the new response before the re-render.
                OnCertificateTypeChanged(CertificateFilter.Type);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);

            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // The spinner is cleared whether the fetch worked or failed, so a failure still
                // brings back the header and the grid.
                ShowSpinner = false;
                // The re-render is requested explicitly, because this method also runs inside
                // debounce callbacks that are not component event handlers.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Stores the chosen template type and fetches again. The server request and the local
        /// narrowing then both use that type.
        /// </summary>
        private async Task CertificateTypeChangedAsync(int certificate)
        {
            CertificateFilter.Type = certificate;
            await RefreshCertificatesAsync().ConfigureAwait(false);
        }
        private async Task OnFromDateSelectAsync(string date)
        {
            CertificateFilter.FromDate = date;
            await RefreshCertificatesAsync().ConfigureAwait(false);
        }

        private async Task OnToDateSelectAsync(string date)
        {
            CertificateFilter.ToDate = date;
            await RefreshCertificatesAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// A new page number is fetched only in server-side mode; otherwise nothing is requested
        /// here.
        /// </summary>
        private async Task OnPageChangedAsync(int pageNumber)
        {
            if (EnableServerSidePagination)
            {
                CertificateFilter.PageNumber = pageNumber;
                await RefreshCertificatesAsync().ConfigureAwait(false);
            }
        }
        /// <summary>
        /// The filter value is stored at once, and the matches are asked for from their first page,
        /// but the fetch waits 500 ms through DebounceService, so fast typing ends in one request.
        /// Afterwards focus is put back on the column, because the refresh re-renders it.
        /// </summary>
        private async Task OnFirstNameInputAsync(string firstName)
        {
            // The first name filter also resets the page to 1, so a narrower result does not start
            // on a page past its end; for example, page 5 of a search that now has 3 rows.
            CertificateFilter.FirstName = firstName;
            CertificateFilter.PageNumber = 1;
            // This render shows the stored value and the page reset before the debounce wait
            // starts.
            InvokeAsync(StateHasChanged);
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshCertificatesAsync().ConfigureAwait(false);
                // The refresh re-renders the grid, so focus is put back on the first name column.
                await FirstNameColumn.FocusAsync();
            }, 500).ConfigureAwait(false);
            // A second render follows once the debounced work has run.
            InvokeAsync(StateHasChanged);
        }
        /// <summary>
        /// Stores the Student ID filter and resets to page 1. After a 500 ms debounce it fetches
        /// again and gives focus back to the Student ID column.
        /// </summary>
        private async Task OnStudentIdInputAsync(string studentId)
        {
            // Blank text, or text that is no whole number, means no filter (0).
            CertificateFilter.StudentId = int.TryParse(studentId, out var id) ? id : 0;
            // Going back to page 1 keeps the grid from asking for a page that the filtered result
            // no longer has.
            CertificateFilter.PageNumber = 1;
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshCertificatesAsync().ConfigureAwait(false);
                await StudentIdColumn.FocusAsync().ConfigureAwait(false);
            }, 500).ConfigureAwait(false);
        }
        /// <summary>
        /// Stores the Ref No filter and resets to page 1. After a 500 ms debounce it fetches again
        /// and gives focus back to the Ref No column.
        /// </summary>
        private async Task OnRefNoInputAsync(string refNo)
        {
            // Blank text, or text that is no number in the short range (e.g. 40000), means no
            // filter (0).
            CertificateFilter.RefNo = short.TryParse(refNo, out var number) ? number : (short)0;
            CertificateFilter.PageNumber = 1;
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshCertificatesAsync().ConfigureAwait(false);
                await RefNoColumn.FocusAsync().ConfigureAwait(false);
            }, 500).ConfigureAwait(false);
        }
        private async Task OnLastNameInputAsync(string lastName)
        {
            CertificateFilter.LastName = lastName;
            await DebounceService.DebounceAsync(async () =>
            {
                await RefreshCertificatesAsync().ConfigureAwait(false);
                await LastNameColumn.FocusAsync().ConfigureAwait(false);
            }, 500).ConfigureAwait(false);
        }
        /// <summary>
        /// Prints one row. It maps the row into a CertificateDto, looks up the template whose
        /// MasterId equals the row's Type, loads that template's layout, and passes all three to
        /// the JavaScript function generateCertificatePdf. The returned base64 string opens in the
        /// previewer. A missing template or layout stops the work with an error toast.
        /// </summary>
        private async Task GenerateCertificateAsync(DtoForCertificateDash certificate)
        {
            try
            {
                ShowPdfSpinner = true;
                // Pronoun fields use the male forms only when Gender is Male and the female forms
                // otherwise, while SonDaughter gives "daughter" only for Female. IssuedDateAdBs
                // appends the AD date as "( yyyy/MM/dd )" when IssuedDate parses as a Nepali date.
                // DobAd is empty for a blank Dob. PrintDate and PrintDateBsAd come from the
                // current UTC date. ParentName joins the father's and mother's names with " & ".
                var certificateDto = new CertificateDto()
                {
                    RefNo = certificate?.RefNo.ToString(),
                    StudentId = (int)certificate?.StudentId,
                    IssuedDate = certificate?.IssuedDate,
                    IssuedDateAdBs = NepaliDate.TryParse(certificate?.IssuedDate, out var date) ? $"{certificate?.IssuedDate} ( {date.EnglishDate:yyyy/MM/dd} )" : certificate?.IssuedDate,
                    StudentName = certificate?.StudentName,
                    FatherName = certificate?.FatherName,
                    MotherName = certificate?.MotherName,
                    Address = certificate?.Address,
                    ExamType = certificate?.ExamType,
                    BoardDesc = certificate?.BoardDesc,
                    RegNo = certificate?.RegNo,
                    SymbolNo = certificate?.SymbolNo,
                    TranscriptNo = certificate?.TranscriptNo,
                    PerGpa = certificate?.PerGpa.ToString(),
                    Division = certificate?.PDivision,
                    AdmissionYear = certificate?.AdmissionYear,
                    PassedYear = certificate?.PassedYear,
                    YearAd = certificate?.YearAd,
                    YearBs = certificate?.YearBs,
                    Character = certificate?.ChaDetail,
                    ClassName = certificate?.ClassName,
                    ClassCode = certificate?.ClassCode,
                    MissMaster = certificate?.Gender == GenderTypes.Male ? "Mr." : "Miss",
                    SheHe = certificate?.Gender == GenderTypes.Male ? "He" : "She",
                    LowerSheHe = certificate?.Gender == GenderTypes.Male ? "he" : "she",
                    HerHis = certificate?.Gender == GenderTypes.Male ? "His" : "Her",
                    LowerHerHis = certificate?.Gender == GenderTypes.Male ? "his" : "her",
                    HerHim = certificate?.Gender == GenderTypes.Male ? "Him" : "Her",
                    LowerHerHim = certificate?.Gender == GenderTypes.Male ? "him" : "her",
                    SonDaughter = certificate?.Gender == GenderTypes.Female ? "daughter" : "son",
                    Dob = certificate?.Dob,
                    EmisNo = certificate?.EmisNo,
                    BoardType = certificate?.BoardType.ToString().ToUpper(),
                    ParentName = $"{certificate?.FatherName} & {certificate?.MotherName}",
                    PrintDate = DateTime.UtcNow.ToNepaliDate().ToString(default(DateFormats), default(Separators), true),
                    PrintDateBsAd = $"{DateTime.UtcNow.ToNepaliDate().ToString(default(DateFormats), default(Separators), true)} B.S. ({DateTime.UtcNow:yyyy/MM/dd} A.D. )",
                    DobAd = string.IsNullOrWhiteSpace(certificate?.Dob) ? string.Empty : NepaliDate.Parse(certificate?.Dob).EnglishDate.ToString("yyyy/MM/dd"),
                    ProfilePicture = string.IsNullOrWhiteSpace(certificate?.ProfilePicture) ? string.Empty : $"{ScomsConfig.StudentProfilePictureBaseUrl}{certificate?.ProfilePicture}"
                };
                // The templates are fetched again and searched across all types, not only the type
                // 2 list used by the dropdown, so the row's own Type decides which template is
                // used.
                var templates = await TemplateDesignClient.GetTemplateDesignListAsync(ScomsConfig.OfficeId).ConfigureAwait(false);

                var inputParams = templates.FirstOrDefault(x => x.MasterId == certificate?.Type);
                // When no template matches the row's Type, an error toast is shown and no PDF is
                // built. The finally block still clears the PDF spinner.
                if (inputParams == null)
                {
                    ToastService.ShowError("Certificate template is missing, please design the certificate template first, or contact with service provider.");
                    return;
                }
                // The layout is loaded only for the matched template. A null result stops the work
                // with its own message.
                var layout = await TemplateDesignClient.GetTemplateDetailByMasterIdAsync(inputParams.MasterId).ConfigureAwait(false);
                if (layout == null)
                {
                    ToastService.ShowError("Certificate template details are missing, please design the certificate template first, or contact with service provider.");
                    return;
                }

                // The JavaScript function receives the certificate data, the template master and
                // its layout, and returns the PDF as a base64 string.
                var base64 = await JsRuntime.InvokeAsync<string>("generateCertificatePdf", certificateDto, inputParams, layout);

                // The base64 PDF is handed to the previewer with the title "Certificate".
                Previewer.OpenPreviewer(base64, "Certificate");
            }
            catch (JSException)
            {
                ToastService.ShowError("Error while generating certificate card, please try again.");
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                // The PDF spinner is cleared on success, on an early return and on failure.
                ShowPdfSpinner = false;
            }
        }
        /// <summary>
        /// Opens the entry form to edit an existing certificate. StudentIdForCertificate is not
        /// changed here.
        /// </summary>
        private void OpenCertificateUpdateForm(int certificateId)
        {
            CertificateId = certificateId;
            ShowCertificateUpdateForm = true;
        }
        /// <summary>
        /// Closing the form with false only hides it. With true the form is also hidden, and the
        /// list is fetched again so the edits appear.
        /// </summary>
        private async Task SubmitCertificateUpdateFormAsync(bool status)
        {
            if (!status) { ShowCertificateUpdateForm = false; return; }
            ShowCertificateUpdateForm = false;
            await RefreshCertificatesAsync().ConfigureAwait(false);
        }


        /// <summary>
        /// Builds the grid's rows from the last response. A type above 0 keeps only rows of that
        /// Type; for example, type 3 keeps rows whose Type is 3. A type of 0 or less keeps every
        /// row as a new list.
        /// </summary>
        private void OnCertificateTypeChanged(int typeId)
        {
            CertificateFilter.Type = typeId;
            FilteredGeneratedCertificates =
                typeId > 0 ?
                GeneratedCertificates.Certificates.Where(x => x.Type == typeId).ToList() :
                GeneratedCertificates.Certificates.ToList();
        }
        /// <summary>
        /// Both dates are set before the single fetch, so no request is sent with only one end of
        /// the range changed.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            CertificateFilter.FromDate = dateRange.FromDate;
            CertificateFilter.ToDate = dateRange.ToDate;
            await RefreshCertificatesAsync().ConfigureAwait(false);
        }
        /// <summary>
        /// Opens the student search dialog with its spinner and loads classes, sections and years
        /// at the same time. It then offers the office type's classes, picks the user's year and
        /// the first class and section, and lists their students. If any of the three loads fails,
        /// the exception goes to the catch blocks before the lists are assigned.
        /// </summary>
        private async Task OpenStudentSearchDialogAsync()
        {
            try
            {
                ShowStudentSearchDialog = true;
                StudentSearchSpinner = true;
                var classesTask = MasterDataService.GetClassesAsync();
                var sectionsTask = MasterDataService.GetSectionsAsync();
                var years = MasterDataService.GetYearsAsync();
                // Reading Result is done only after WhenAll has finished, so the calls below do
                // not block.
                await Task.WhenAll(classesTask, sectionsTask, years).ConfigureAwait(false);
                Classes = classesTask.Result;
                Sections = sectionsTask.Result;
                Years = years.Result;
                // Only classes whose TypeId equals the office's TypeId from local storage are
                // offered.
                FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetails.TypeId).ToList();
                YearId = ScomsConfig.UserYear;
                // The first offered class and its first section become the default, or 0 when none
                // exists. For example, when the first class has no sections, SectionId becomes 0.
                ClassId = FilteredClasses?.FirstOrDefault()?.ClassId ?? 0;
                FilteredSections = Sections?.Where(x => x.ClassID == ClassId).ToList();
                SectionId = FilteredSections?.FirstOrDefault()?.SectionID ?? 0;
                // The student list is loaded for the defaults just chosen, while the spinner is
                // still up.
                await RefreshStudentInfoesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                StudentSearchSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }
        /// <summary>
        /// Loads students for the current YearId, ClassId and SectionId and the configured office.
        /// It clears the dialog spinner itself, and the callers also clear it in their own finally
        /// blocks.
        /// </summary>
        private async Task RefreshStudentInfoesAsync()
        {
            try
            {
                StudentSearchSpinner = true;
                StudentInfos = await ParentClient.GetParentsWithStudentsAsync(YearId, ScomsConfig.OfficeId, ClassId, SectionId).ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);

            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                StudentSearchSpinner = false;
            }
        }
        /// <summary>
        /// Changes only the year and reloads; the class and section stay as they were.
        /// </summary>
        private async Task OnYearChangedAsync(short yearId)
        {
            try
            {
                StudentSearchSpinner = true;
                YearId = yearId;
                await RefreshStudentInfoesAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                StudentSearchSpinner = false;
            }
        }

        /// <summary>
        /// A class change picks that class's sections and selects the first one, or 0, so SectionId
        /// always belongs to the chosen class before students are reloaded.
        /// </summary>
        private async Task OnClassChangedAsync(short classId)
        {
            try
            {
                ClassId = classId;
                StudentSearchSpinner = true;
                FilteredSections = Sections?.Where(x => x.ClassID == ClassId).ToList();
                SectionId = FilteredSections?.FirstOrDefault()?.SectionID ?? 0;
                await RefreshStudentInfoesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                StudentSearchSpinner = false;
            }
        }
        /// <summary>
        /// Changes only the section and reloads students for it.
        /// </summary>
        private async Task OnSectionChangedAsync(short sectionId)
        {
            try
            {
                StudentSearchSpinner = true;
                SectionId = sectionId;
                await RefreshStudentInfoesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException e)
            {
                HandleException.HttpRequestException(e, ToastService);
            }
            catch (Exception e)
            {
                ToastService.ShowError(e.Message);
            }
            finally
            {
                StudentSearchSpinner = false;
            }
        }
        /// <summary>
        /// Picking a student starts a new certificate: CertificateId 0 together with the picked
        /// StudentId is passed to the entry form. The dialog closes and the form opens.
        /// </summary>
        private void OnStudentSelect(DtoForParentWithStudent student)
        {
            StudentIdForCertificate = student.StudentId;
            CertificateId = 0;
            ShowStudentSearchDialog = false;
            ShowCertificateUpdateForm = true;
        }
        #endregion
    }
}
