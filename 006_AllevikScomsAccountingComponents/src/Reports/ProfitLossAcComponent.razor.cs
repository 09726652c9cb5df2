/*
 * Loads and shows a profit and loss report grid for one office and a date range, and lets the user
 * filter, search, export and open a sub-ledger dialog per row. Initialization reads saved settings
 * and dates from browser local storage, then fetches the report through the report client. Each
 * filter change (office, date range, opening checkbox) updates shared component state and calls
 * the same fetch method, which replaces the list the grid and exports read. Tenants whose country
 * is Nepal get a Nepali date-range picker. Other tenants get two native date inputs whose English
 * dates are converted to Nepali date strings before fetching.
 */
namespace Allevik.Scoms.Accounting.Components.Reports
{
    using Blazored.LocalStorage;
    using Microsoft.AspNetCore.Components;
    using Microsoft.AspNetCore.Components.Rendering;
    using Microsoft.AspNetCore.Components.Web;
    using CYRODEX.Client.Interface.Accounting;
    using CYRODEX.Shared.Accounting;
    using CYRODEX.Shared.Dtos.Auth;
    using CYRODEX.Shared.Enum;
    using CYRODEX.Shared.Scoms;
    using CYRODEX.UI.Components.Interface;
    using IToastService = CYRODEX.UI.Components.Interface.IToastService;
    using NepDate;
    using NepDate.Extensions;
    using Allevik.Scoms.Shared;
    using Allevik.Scoms.Shared.Components.Button;
    using Allevik.Scoms.Shared.Components.Checkbox;
    using Allevik.Scoms.Shared.Components.DateRangePicker;
    using Allevik.Scoms.Shared.Components.Dialog;
    using Allevik.Scoms.Shared.Components.DropdDownList;
    using Allevik.Scoms.Shared.Components.Dynamic;
    using Allevik.Scoms.Shared.Components.Grid;
    using Allevik.Scoms.Shared.Components.Spinner;
    using Allevik.Scoms.Shared.Components.TextBox;
    using Allevik.Scoms.Shared.Helper;
    using Allevik.Scoms.Shared.Interface;
    using Allevik.Scoms.Shared.Services;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Net.Http;
    using System.Threading.Tasks;

    /// <summary>
    /// The filter fields (OfficeId, FromDate, ToDate, IsOpening) are the only inputs to the report
    /// request. Any handler that changes one of them must refetch, or the grid keeps showing
    /// results for the old values.
    /// </summary>
    public class ProfitLossAcComponent : ComponentBase
    {
        [Inject]
        public IMasterDataService MasterDataService { get; set; } = default!;

        [Inject]
        public IExportService ExportService { get; set; } = default!;

        [Inject]
        public IReportClient ReportClient { get; set; } = default!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string? ApplicationUrl { get; set; }

        [Parameter]
        public string? MenuUrl { get; set; }

        /// <summary>
        /// Data source for the office dropdown, loaded once during initialization.
        /// </summary>
        public List<DtoForUserOffice>? UserOffices { get; set; }

        /// <summary>
        /// Null until the first successful fetch, then replaced by each fetch result. Exports read
        /// it, and the export button is disabled while it is null or empty.
        /// </summary>
        public List<RepProfitLossDto>? ProfitLossAcList { get; set; }

        /// <summary>
        /// Set by the reference capture when the grid renders. It is null before the first render
        /// of the grid, and the search box and date-range handler use it.
        /// </summary>
        public ScomsGridView<RepProfitLossDto>? ProfitLossAcGrid { get; set; }

        /// <summary>
        /// When true, the render tree shows the spinner in place of the grid.
        /// </summary>
        public bool ShowSpinner { get; set; }

        /// <summary>
        /// Starts from the configured office id and changes only through the office dropdown.
        /// </summary>
        public short OfficeId { get; set; }

        /// <summary>
        /// Nepali date string sent to the report request and saved under "acFromDate". Non-Nepal
        /// tenants set it through the from-date input binder.
        /// </summary>
        public string FromDate { get; set; }

        /// <summary>
        /// Nepali date string saved under "acToDate". For non-Nepal tenants the fetch overwrites it
        /// from ToEnglishDate, so its stored value matters only for Nepal tenants.
        /// </summary>
        public string ToDate { get; set; }

        /// <summary>
        /// Backs the to-date input for non-Nepal tenants. It defaults to the current UTC date and
        /// is converted to a Nepali string only when a fetch runs.
        /// </summary>
        public DateTime ToEnglishDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Backs the from-date input for non-Nepal tenants. It defaults to the current UTC date,
        /// but FromDate is updated from it only when the input changes.
        /// </summary>
        public DateTime FromEnglishDate { get; set; } = DateTime.UtcNow;

        /// <summary>
        /// Read from local storage under "orgnInfo". Its country id chooses the date controls and
        /// the fetch conversion. A null value or a missing profile counts as non-Nepal, because the
        /// comparison with Nepal is then false.
        /// </summary>
        public DtosForOrgnAuthResponse? AuthResponse { get; set; }

        public DtoForSubMenus? SubMenu { get; set; }

        /// <summary>
        /// Bound to the sub-ledger dialog's ShowDialog. It is set by OpenLedgerDialog and cleared
        /// by the dialog's OnClose.
        /// </summary>
        public bool ShowLedgerDialog { get; set; }

        /// <summary>
        /// Account shown in the sub-ledger dialog. OpenLedgerDialog sets it from the clicked row
        /// before the dialog opens.
        /// </summary>
        public int AccountId { get; set; } = 0;

        /// <summary>
        /// Sent with each report request. Turning it on also moves FromDate to the start of its
        /// fiscal year.
        /// </summary>
        public bool IsOpening { get; set; } = false;

        /// <summary>
        /// The steps run in order because the fetch at the end needs the office, the auth response
        /// and both dates already set. Any failure stops the remaining steps and is reported as a
        /// toast.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                this.ShowSpinner = true;

                // Leading slashes are added because the parameters arrive without them.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                OfficeId = ScomsConfig.VOfficeId;

                // Must come before the fetch, since the fetch checks the country on this response.
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

                UserOffices = await MasterDataService.GetUserOfficesAsync().ConfigureAwait(false);

                // With nothing saved, it falls back to the first day of the current month in the
                // Nepali calendar.
                FromDate = await LocalStorageService.GetItemAsync<string>("acFromDate").ConfigureAwait(false) ?? StringHelper.FirstDateOfCurrentMonthInNepali().ToString();

                // With nothing saved, it falls back to today's local date converted to a Nepali
                // date.
                ToDate = await LocalStorageService.GetItemAsync<string>("acToDate").ConfigureAwait(false) ?? DateTime.Now.ToNepaliDate().ToString();

                await GetProfitLossAcListAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler. Every other exception shows its message
                // as an error toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                // Also clears the spinner if a step before the fetch threw, since the fetch's own
                // finally would not have run.
                this.ShowSpinner = false;
            }
        }

        /// <summary>
        /// Fetches the report for the current filters and stores the result in ProfitLossAcList.
        /// Every filter handler calls it. On failure the previous list is kept and an error toast
        /// is shown.
        /// </summary>
        private async Task GetProfitLossAcListAsync()
        {
            try
            {
                this.ShowSpinner = true;

                // Non-Nepal tenants, including the case where the auth response is missing, take
                // this branch.
                if (AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal)
                {
                    // Only the to date is converted here. The from date was converted when its
                    // input changed, or came from storage or the month-start default.
                    ToDate = ToEnglishDate.ToNepaliDate().ToString();
                }

                // The date strings are passed as they are, with no parsing or validation in this
                // component.
                this.ProfitLossAcList = await ReportClient.GetBProfitLossReportsAsync(FromDate, ToDate, OfficeId, IsOpening).ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                this.ShowSpinner = false;
                // Triggers a rerender through InvokeAsync, because ConfigureAwait(false) may
                // resume this code off the renderer's context.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Takes a new to date. A blank value empties the grid without making a request, and any
        /// other value refetches with the existing from date.
        /// </summary>
        private async Task OnToDateChangedAsync(string toDate)
        {
            ToDate = toDate;

            if (string.IsNullOrWhiteSpace(toDate))
            {
                // Empties the existing list in place, so the grid and export button see no rows.
                // If the list is null, nothing happens.
                this.ProfitLossAcList?.Clear();
                return;
            }

            await this.GetProfitLossAcListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the shared input for both exports: column captions, row objects and a total row.
        /// Captions are matched to row properties by position, so both lists must keep the same
        /// order of seven fields.
        /// </summary>
        private (List<string>, List<dynamic>, dynamic) PrepareExportData()
        {
            // Projects each report row to the seven exported fields in caption order.
            var data = this.ProfitLossAcList.Select(x => new
            {
                x.Code,
                x.MainLedger,
                x.SubLedger,
                x.Opening,
                x.CrAmount,
                x.DrAmount,
                x.Closing
            }).ToList<dynamic>();

            // Captions line up one-to-one with the projected properties above.
            var columns = new List<string>
                {
                    "Code",
                    "Main Ledger",
                    "Sub Ledger",
                    "Opening",
                    "Cr. Amount",
                    "Dr. Amount",
                    "Closing"
                };

            // Sums each amount column over all rows. For example, Opening values 100 and 50 give
            // an Opening total of 150. The ledger text cells are empty strings.
            var totalRow = new
            {
                Code = "Total",
                MainLedger = "",
                SubLedger = "",
                Opening = this.ProfitLossAcList?.Sum(x => x.Opening),
                CrAmount = this.ProfitLossAcList?.Sum(x => x.CrAmount),
                DrAmount = this.ProfitLossAcList?.Sum(x => x.DrAmount),
                Closing = this.ProfitLossAcList?.Sum(x => x.Closing)
            };

            return (columns, data, totalRow);
        }

        private async Task ExportToPdfAsync()
        {
            var (columns, data, totalRow) = PrepareExportData();

            // The PDF gets a fixed title together with the same columns, rows and total as the
            // Excel export.
            await ExportService.ExportToPdfAsync(columns, data, totalRow: totalRow, title: "Income & Expenditure A/C Report").ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            var (columns, data, totalRow) = PrepareExportData();

            // The file name ends with the current ToDate string, so exports for different end
            // dates get different names.
            await ExportService.ExportToExcelAsync(columns, data, $"Profit_Loss_{ToDate}", totalRow: totalRow).ConfigureAwait(false);
        }

        /// <summary>
        /// Null makes Any() yield null, and null is not equal to true, so both a null list and an
        /// empty list disable the button.
        /// </summary>
        private bool DisableExportBtn() => this.ProfitLossAcList?.Any() != true;

        /// <summary>
        /// AccountId is set before the dialog flag, so the dialog content renders with the clicked
        /// account when it opens.
        /// </summary>
        private void OpenLedgerDialog(int accountId)
        {
            AccountId = accountId;
            this.ShowLedgerDialog = true;
        }

        /// <summary>
        /// Refetches for the new office with the current dates and opening flag.
        /// </summary>
        private async Task OnOfficeChangedAsync(short officeId)
        {
            OfficeId = officeId;
            await this.GetProfitLossAcListAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Records the flag, then moves the range start to the fiscal year start of the current
        /// FromDate and keeps ToDate. For example, a FromDate in the middle of a fiscal year
        /// becomes that year's first day. Going through the date-range handler saves both dates and
        /// refetches. FromDate must parse as a Nepali date.
        /// </summary>
        private async Task OnOpeningCheckedChangedAsync(bool isChecked)
        {
            IsOpening = isChecked;
            var dateRange = new CYRODEXDateRange
            {
                FromDate = NepaliDate.Parse(FromDate).FiscalYearStartDate().ToString(),
                ToDate = ToDate
            };

            await OnDateRangeChangedAsync(dateRange).ConfigureAwait(false);
        }

        /// <summary>
        /// Shows the grid spinner, saves the new range, fetches, then hides the grid spinner. The
        /// grid checks guard against the grid not having rendered yet.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            if (ProfitLossAcGrid != null)
            {
                ProfitLossAcGrid.ShowSpinner = true;
            }

            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;

            // Saving the dates lets the next initialization restore this range instead of using
            // the month-start defaults.
            await LocalStorageService.SetItemAsync("acFromDate", FromDate).ConfigureAwait(false);
            await LocalStorageService.SetItemAsync("acToDate", ToDate).ConfigureAwait(false);

            await this.GetProfitLossAcListAsync().ConfigureAwait(false);

            if (ProfitLossAcGrid != null)
            {
                ProfitLossAcGrid.ShowSpinner = false;
            }
        }

        /// <summary>
        /// Builds the toolbar (actions, office, dates, opening checkbox, search), then either the
        /// spinner or the grid, then the sub-ledger dialog. The sequence numbers are fixed
        /// constants, and the renderer relies on them to match elements between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card mt-1");
            builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

            builder.OpenElement(7, "div");
            builder.OpenComponent<DynamicActions>(8);
            builder.AddComponentParameter(9, "Actions", SubMenu?.Actions);
            // Disabling and click handling of actions are delegated to ActionService together with
            // this component instance.
            builder.AddComponentParameter(10, "IsActionDisable", new Func<DtoForActions, bool>(action => ActionService.DisableBtn(this, action?.Method)));
            builder.AddComponentParameter(11, "OnActionClicked", EventCallback.Factory.Create<DtoForActions>(this, new Action<DtoForActions>(action => ActionService.HandleActionClick(this, action?.Function))));
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(12, "\n            ");

            builder.OpenElement(13, "div");
            builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(14);
            builder.AddComponentParameter(15, "Clearable", true);
            builder.AddComponentParameter(16, "Label", "Office");
            builder.AddComponentParameter(17, "Placeholder", "Office");
            builder.AddComponentParameter(18, "EnableFilter", true);
            builder.AddComponentParameter(19, "FloatingLabel", true);
            builder.AddComponentParameter(20, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
            builder.AddComponentParameter(21, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
            builder.AddComponentParameter(22, "SelectedValue", OfficeId);
            // Changing the office refetches through OnOfficeChangedAsync.
            builder.AddComponentParameter(23, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
            builder.AddComponentParameter(24, "DataSource", (IEnumerable<DtoForUserOffice>?)UserOffices);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(25, "\n            ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "flex-grow-1 flex-md-grow-0");
            // Nepal tenants get the Nepali range picker. All others get two native date inputs,
            // and changing those inputs does not fetch.
            if (AuthResponse?.TenantOfficesProfile?.CountryId == (int)Countries.Nepal)
            {
                builder.OpenComponent<CYRODEXDateRangePicker>(28);
                // The picker reports both dates together, and that goes straight into the
                // save-and-fetch handler.
                builder.AddComponentParameter(29, "OnDateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                builder.AddComponentParameter(30, "Width", "400px");
                builder.AddComponentParameter(31, "MobileWidth", "100%");
                builder.AddComponentParameter(32, "FromDate", FromDate);
                builder.AddComponentParameter(33, "ToDate", ToDate);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(34, "div");
                builder.AddAttribute(35, "class", "d-flex gap-1");

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "flex-grow-1");
                builder.OpenElement(38, "input");
                builder.AddAttribute(39, "type", "date");
                builder.AddAttribute(40, "class", "form-control form-control-sm");
                // Native date inputs need the yyyy-MM-dd format, so both formatting and parsing
                // use the invariant culture.
                builder.AddAttribute(41, "value", BindConverter.FormatValue(FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // The binder updates FromEnglishDate and FromDate and does not fetch. The new value
                // is used the next time another filter triggers a fetch.
                builder.AddAttribute(42, "onchange", EventCallback.Factory.CreateBinder(this, value => { FromEnglishDate = value; FromDate = value.ToNepaliDate().ToString(); }, FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Tells the renderer that the browser updates "value", so the attribute is diffed
                // against what the user typed.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(43, "\n                        ");

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "flex-grow-1");
                builder.OpenElement(46, "input");
                builder.AddAttribute(47, "type", "date");
                builder.AddAttribute(48, "class", "form-control form-control-sm");
                builder.AddAttribute(49, "value", BindConverter.FormatValue(ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                // Stores only the English date. It reaches ToDate through the conversion in the
                // fetch method.
                builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => ToEnglishDate = value, ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n            ");

            builder.OpenElement(52, "div");
            builder.OpenComponent<ScomsCheckbox>(53);
            builder.AddComponentParameter(54, "Checked", IsOpening);
            // Toggling the checkbox resets the start date and refetches through
            // OnOpeningCheckedChangedAsync.
            builder.AddComponentParameter(55, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnOpeningCheckedChangedAsync));
            builder.AddComponentParameter(56, "Label", "Opening");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n            <div class=\"mx-auto\"></div>\n            ");

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(60);
            builder.AddComponentParameter(61, "FloatingLabel", true);
            builder.AddComponentParameter(62, "Label", "Search");
            builder.AddComponentParameter(63, "Placeholder", "Search");
            // Forwards each keystroke to the grid's search through the captured reference.
            builder.AddComponentParameter(64, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(text => ProfitLossAcGrid.Search(text))));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // While a fetch runs, the grid is replaced by the spinner.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(65);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<RepProfitLossDto>>(66);
                builder.AddComponentParameter(67, "DataSource", (IEnumerable<RepProfitLossDto>?)ProfitLossAcList);
                builder.AddComponentParameter(68, "MaxHeight", "60vh");
                builder.AddComponentParameter(69, "EnableSorting", true);
                // Each column Field must match a RepProfitLossDto property name for the grid to
                // show its value.
                builder.AddAttribute(70, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(71);
                    gridBuilder.AddAttribute(72, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(73);
                        columnsBuilder.AddComponentParameter(74, "Field", "Code");
                        columnsBuilder.AddComponentParameter(75, "Heading", "Code");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(76, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(77);
                        columnsBuilder.AddComponentParameter(78, "Field", "MainLedger");
                        columnsBuilder.AddComponentParameter(79, "Heading", "Main Ledger");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(80, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(81);
                        columnsBuilder.AddComponentParameter(82, "Field", "SubLedger");
                        columnsBuilder.AddComponentParameter(83, "Heading", "Sub Ledger");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(84, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(85);
                        columnsBuilder.AddComponentParameter(86, "Field", "Opening");
                        columnsBuilder.AddComponentParameter(87, "Heading", "Opening");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(88, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(89);
                        columnsBuilder.AddComponentParameter(90, "Field", "CrAmount");
                        columnsBuilder.AddComponentParameter(91, "Heading", "Cr. Amount");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(92, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(93);
                        columnsBuilder.AddComponentParameter(94, "Field", "DrAmount");
                        columnsBuilder.AddComponentParameter(95, "Heading", "Dr. Amount");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(96, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(97);
                        columnsBuilder.AddComponentParameter(98, "Field", "Closing");
                        columnsBuilder.AddComponentParameter(99, "Heading", "Closing");
                        columnsBuilder.CloseComponent();
                        columnsBuilder.AddMarkupContent(100, "\n            ");

                        columnsBuilder.OpenComponent<GridColumn>(101);
                        columnsBuilder.AddComponentParameter(102, "Heading", "Action");
                        // The row object is cast to the report DTO. The sub-ledger button appears
                        // only when the submenu grants the View permission.
                        columnsBuilder.AddAttribute(103, "Template", (RenderFragment<object>)(context => actionBuilder =>
                        {
                            var report = context as RepProfitLossDto;

                            if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) == true)
                            {
                                actionBuilder.OpenComponent<ScomsButton>(104);
                                actionBuilder.AddComponentParameter(105, "Title", "Sub Ledgers");
                                // Captures the row's account id, so the dialog opens for the
                                // clicked row.
                                actionBuilder.AddComponentParameter(106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLedgerDialog(report.AccountId)));
                                actionBuilder.AddComponentParameter(107, "ButtonClass", "border-0 p-0 m-0 brand-color");
                                actionBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(iconBuilder =>
                                {
                                    iconBuilder.AddMarkupContent(109, "<i class=\"fa fa-file\"></i>");
                                }));
                                actionBuilder.CloseComponent();
                            }
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Stores the grid instance so the search box and range handler can reach it.
                builder.AddComponentReferenceCapture(110, value => ProfitLossAcGrid = (ScomsGridView<RepProfitLossDto>)value);
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsDialog>(111);
            // Visibility follows ShowLedgerDialog, and OnClose sets it back to false.
            builder.AddComponentParameter(112, "ShowDialog", ShowLedgerDialog);
            builder.AddComponentParameter(113, "ShowFooter", false);
            builder.AddComponentParameter(114, "Width", "800px");
            builder.AddComponentParameter(115, "OnClose", EventCallback.Factory.Create<bool>(this, new Action(() => ShowLedgerDialog = false)));
            builder.AddAttribute(116, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(117, "Sub Ledger");
            }));
            builder.AddAttribute(118, "ChildContent", (RenderFragment)(dialogBuilder =>
            {
                dialogBuilder.OpenComponent<SubLedgerComponent>(119);

                // Substring drops the first character of the looked-up URL. This matches how this
                // component receives its own URL parameters and adds "/" back.
                var applicationUrl = MenuService.GetApplicationUrl("accounting");
                dialogBuilder.AddComponentParameter(120, "ApplicationUrl", applicationUrl.Substring(1, applicationUrl.Length - 1));

                var menuUrl = MenuService.GetMainMenuUrl("accounting", "accountingReports");
                dialogBuilder.AddComponentParameter(121, "MenuUrl", menuUrl.Substring(1, menuUrl.Length - 1));

                // The sub-ledger submenu id is looked up by key under the accounting reports menu.
                dialogBuilder.AddComponentParameter(122, "SubMenuId", MenuService.GetSubMenuIdFromKey("accounting", "accountingReports", "subLedgerComponent"));
                // Passes the chosen account and locks the dialog's account dropdown, so it shows
                // only the clicked row's ledger.
                dialogBuilder.AddComponentParameter(123, "AccountId", (int?)AccountId);
                dialogBuilder.AddComponentParameter(124, "DisableAccountSelectionDropDown", true);
                dialogBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
