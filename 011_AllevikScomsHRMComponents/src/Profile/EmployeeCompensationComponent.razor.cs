/*
 * Shows an employee's salary months and, for the chosen month, the income and deduction lines with
 * year-to-date figures, and can export them to Excel or to a PDF pay stub. On init it reads the
 * sub-menu and the organisation info from local storage, then loads the month list and, if there
 * are any months, the details of the first one. SalaryMainId holds the chosen month: the desktop
 * grid row click and the mobile dropdown both change it and reload details, and both exports read
 * that month's YearMonth through it. The PDF is built as an HTML string and turned into a PDF
 * through JS interop. It is then previewed, or on mobile with server storage it is uploaded and
 * passed to the parent through OnPdfExport. The render tree is built by hand, and the grid
 * references it captures are what the load, search and export code later use.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NepDate;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Headers;
using System.Text.Json;

namespace Allevik.Scoms.HRM.Components.Profile;

/// <summary>
/// Renders through a hand-written BuildRenderTree rather than markup, so all layout and event
/// wiring for the view lives in this class.
/// </summary>
public class EmployeeCompensationComponent: ComponentBase
{
    /// <summary>
    /// Used only in PdfDownloadAsync, to upload the generated PDF and remove it again a few seconds
    /// later.
    /// </summary>
    [Inject] public IStorageClient StorageClient { get; set; }
    [Inject] public IExportService ExportService { get; set; }
    [Inject] public IPreviewer Previewer { get; set; }
    /// <summary>
    /// Source of the organisation info stored under the "orgnInfo" key, read once during
    /// initialisation.
    /// </summary>
    [Inject] public ILocalStorageService LocalStorageService { get; set; }
    /// <summary>
    /// Converts the logo URL to base64 and turns the pay-stub HTML into a PDF.
    /// </summary>
    [Inject] public Allevik.Scoms.Shared.Services.JsInteropService JsInteropService { get; set; }
    [Inject] public ICompensationsClient CompensationsClient { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    /// <summary>
    /// Passed to both grids as their Height and their MaxHeight.
    /// </summary>
    [Parameter] public string MaxHeight { get; set; } = "200px";
    [Parameter] public int EmployeeId { get; set; }
    [Parameter] public string EmployeeName { get; set; }
    [Parameter] public string EmployeeAddress { get; set; }
    /// <summary>
    /// SubMenuId, ApplicationUrl and MenuUrl are used together, with a leading slash added to each
    /// URL, to look up the sub-menu whose actions become the header buttons.
    /// </summary>
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    /// <summary>
    /// Read only in the mobile layout, where it adds an Export to PDF button beside the month
    /// dropdown.
    /// </summary>
    [Parameter] public bool ShowStaticActions { get; set; }
    /// <summary>
    /// Called with the uploaded file's media URL after a PDF upload succeeds on a mobile device
    /// with server storage; the file is removed five seconds later.
    /// </summary>
    [Parameter] public Func<string, Task> OnPdfExport { get; set; }
    /// <summary>
    /// Detail lines of the selected month. Null until the first detail load succeeds, and the PDF
    /// button stays disabled while it is null or empty.
    /// </summary>
    public IEnumerable<DtoForSalaryYtd> SalaryDetailList { get; set; }
    /// <summary>
    /// Set by the reference capture in BuildRenderTree. Null until the detail grid first renders,
    /// and used by the search box and the Excel export.
    /// </summary>
    public ScomsGridView<DtoForSalaryYtd> SalaryGrid { get; set; }
    /// <summary>
    /// While true, BuildRenderTree shows only a spinner, so neither grid is in the tree and neither
    /// reference can be captured.
    /// </summary>
    public bool ShowSpinner { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public List<DtoForSalaryMain> SalaryList { get; set; } = new List<DtoForSalaryMain>();
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    /// <summary>
    /// SmId of the selected month, 0 until a non-empty list is loaded; the exports look up its
    /// YearMonth in SalaryList.
    /// </summary>
    public int SalaryMainId { get; set; }
    /// <summary>
    /// Captured only in the desktop layout, so it stays null on mobile devices.
    /// </summary>
    public ScomsGridView<DtoForSalaryMain> YearMonthGrid { get; set; }
    public bool ShowSalaryDetailSpinner { get; set; }
    /// <summary>
    /// Set during PDF export; its spinner is drawn in addition to the normal content, not instead
    /// of it.
    /// </summary>
    public bool ShowPdfSpinner { get; set; }

    /// <summary>
    /// Runs the steps in order: the sub-menu lookup, then the organisation info, then the salary
    /// months. The organisation info is needed only later, for the PDF header.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // AuthResponse is read only through null-conditional access, so a null result leaves
            // the PDF header's organisation fields empty.
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);

            await LoadSalaryMainAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            // HTTP failures go to the shared handler and any other error is shown as a toast, so
            // errors from this step are reported rather than thrown.
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message, useAlertContainer: false);
        }
        finally
        {
            // Also cleared here in case LoadSalaryMainAsync was never reached; a render follows
            // once OnInitializedAsync returns.
            ShowSpinner = false;
        }
    }

    /// <summary>
    /// The inner try reports errors, and the outer finally clears the spinner and re-renders in
    /// every case, so a failed load still leaves the component showing its grids.
    /// </summary>
    private async Task LoadSalaryMainAsync()
    {
        try
        {
            try
            {
                ShowSpinner = true;

                // Replaces the list as a whole; a null result is handled by the null-conditional
                // checks below.
                SalaryList = await CompensationsClient.GetSalaryMainAsync(EmployeeId).ConfigureAwait(false);

                // The spinner has to be cleared and a render requested before the grid reference
                // is used, because the year-month grid is only in the tree, and so only captured,
                // once ShowSpinner is false. InvokeAsync is needed because ConfigureAwait(false)
                // can leave this code off the renderer's context.
                ShowSpinner = false;
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);

                if (SalaryList?.Any() == true)
                {
                    // Selects whichever month the service returned first. For example, a list with
                    // SmId 12 and then 11 selects 12.
                    SalaryMainId = SalaryList?.FirstOrDefault()?.SmId ?? 0;

                    // On mobile the year-month grid is never rendered and YearMonthGrid is null,
                    // so the row highlight is set only on desktop.
                    if (ScomsConfig.IsMobileDevice == false)
                    {
                        YearMonthGrid.SelectedRow = SalaryList?.FirstOrDefault(x => x.SmId == SalaryMainId);
                    }

                    // The detail load does not render on its own; the finally block below
                    // re-renders with the loaded lines.
                    await LoadSalaryDetails(SalaryMainId).ConfigureAwait(false);
                }
            }
            catch (HttpRequestException exception)
            {
                HandleException.HttpRequestException(exception, ToastService);
            }
            catch (Exception rs)
            {
                ToastService.ShowError(rs.Message, useAlertContainer: false);
            }
        }
        finally
        {
            ShowSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Fetches the lines for one month of this employee and does not call StateHasChanged itself.
    /// From LoadSalaryMainAsync the re-render comes from that method's finally block. From the
    /// row-click and dropdown handlers it comes from the EventCallback created with this component
    /// as receiver, which re-renders once the handler finishes. On failure SalaryDetailList keeps
    /// its previous lines, because the assignment only happens when the call returns.
    /// </summary>
    private async Task LoadSalaryDetails(int smId)
    {
        try
        {
            ShowSalaryDetailSpinner = true;
            SalaryDetailList = await CompensationsClient.GetStaffYtdSalaryAsync(EmployeeId, smId).ConfigureAwait(false);
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch(Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
        finally
        {
            ShowSalaryDetailSpinner = false;
        }
    }

    /// <summary>
    /// Dropdown handler for the mobile layout. The selection is updated first, so the exports use
    /// the new month even if the detail load fails.
    /// </summary>
    private async Task SalaryMainChangedAsync(int smId)
    {
        SalaryMainId = smId;
        await LoadSalaryDetails(smId).ConfigureAwait(false);
    }

    /// <summary>
    /// Row-click handler for the desktop year-month grid, with the same effect as the dropdown
    /// handler.
    /// </summary>
    private async Task OnSalaryYearMonthClickedAsync(DtoForSalaryMain salaryMain)
    {
        SalaryMainId = salaryMain.SmId;
        await LoadSalaryDetails(salaryMain.SmId).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the pay stub for the selected month and exports it as a PDF. SalaryDetailList must
    /// not be null, and the PDF button is disabled when it is; a null list makes Sum throw, and
    /// that error is reported as a toast.
    /// </summary>
    private async Task ShowSalaryDetails()
    {
        try
        {
            ShowPdfSpinner = true;
            // Turns the organisation logo into a base64 value that is placed directly in the img
            // src below.
            string logoUrl = await JsInteropService.ImageUrlToBase64Async(AuthResponse?.TenantOfficesProfile?.LogoUrl).ConfigureAwait(false);
            // Take lines Basic (Dr 50000, TillYear 300000), Allowance (Dr 5000, TillYear 30000)
            // and Tax (Cr 2000, TillYear 12000). Gross pay is 55000, and its year total is 330000,
            // because that total is taken only over lines with a DrAmount above zero.
            decimal totalGrossIncome = SalaryDetailList.Sum(x => x.DrAmount);
            decimal totalGrossIncomeYtd = SalaryDetailList.Where(x => x.DrAmount > 0).Sum(x => x.TillYear);
            decimal totalDeduction = SalaryDetailList.Sum(x => x.DrAmount) - SalaryDetailList.Sum(x => x.CrAmount);
            decimal totalDeductionYtd = SalaryDetailList.Where(x => x.DrAmount > 0).Sum(x => x.TillYear) - SalaryDetailList.Where(x => x.CrAmount > 0).Sum(x => x.TillYear);
            var rows = string.Empty;
            // Each income row is a line with a positive DrAmount. The matching year-to-date values
            // go into rowsYtd in the same order, so the two side-by-side tables line up row for
            // row.
            foreach (var item in SalaryDetailList.Where(x => x.DrAmount > 0))
            {
                rows += $@"
                <tr>
                    <td style=""width: 400px;"">{System.Net.WebUtility.HtmlEncode(item.AccountName)}</td>
                    <td style=""text-align: end;"">{item.DrAmount}</td>
                </tr>";
            }

            var rowsYtd = string.Empty;
            // Uses the same filter as the income rows, so each year value sits beside its income
            // line.
            foreach (var item in SalaryDetailList.Where(x => x.DrAmount > 0))
            {
                rowsYtd += $@"
                <tr>
                    <td style=""text-align: end;"">{item.TillYear}</td>
                </tr>";
            }

            var deductionrows = string.Empty;
            // Deduction lines are those with a positive CrAmount. A line that is positive on both
            // sides appears under both income and deductions.
            foreach (var item in SalaryDetailList.Where(x => x.CrAmount > 0))
            {
                deductionrows += $@"
                <tr>
                    <td style=""width: 400px;"">{System.Net.WebUtility.HtmlEncode(item.AccountName)}</td>
                    <td style=""text-align: end;"">{item.CrAmount}</td>
                </tr>";
            }

            var deductionrowsYtd = string.Empty;
            // Uses the same filter as the deduction rows, so each year value lines up with its
            // deduction.
            foreach (var item in SalaryDetailList.Where(x => x.CrAmount > 0))
            {
                deductionrowsYtd += $@"
                <tr>
                    <td style=""text-align: end;"">{item.TillYear}</td>
                </tr>";
            }

            // The month's first day, made by appending "/01" to YearMonth. If no month matches
            // SalaryMainId, YearMonth is null and only "/01" remains.
            var fromDate = SalaryList.FirstOrDefault(x => x.SmId == SalaryMainId)?.YearMonth + "/01";
            // One interpolated string builds the whole stub. The logo img is emitted only when the
            // base64 logo is not blank, and the phone number comes from the office matching
            // ScomsConfig.OfficeId. To Date and Pay Date are both YearMonth plus the last day of
            // that Nepali month, taken from NepaliDate.Parse(fromDate). Each section pairs an 80%
            // table of names and amounts with a 20% table of year values.
            var html = $@"
                <div class=""paystub-template"" style=""padding:15px;"">
                    <p style=""text-align: end;"">ScomsERP</p>
                    <div class=""header"">
                        {(!string.IsNullOrWhiteSpace(logoUrl) ? $"<img src=\"{logoUrl}\" style=\"padding-right: 10px!important\">" : string.Empty)}
                        <div class=""company-info"">
                            <h2>{AuthResponse?.TenantOfficesProfile?.OrgnName}</h2>
                            <p>{AuthResponse?.TenantOfficesProfile?.Address}</p>
                            <p>{AuthResponse?.TenantOfficesProfile?.UserOfficeDetails?.FirstOrDefault(x => x.OfficeId == ScomsConfig.OfficeId)?.PhoneNo}</p>
                        </div>
                    </div>
                    <div class=""content"">
                        <div style=""display: flex; gap: 10px; justify-content: space-between;"">
                            <div class=""employee-info"">
                                <p><strong>{System.Net.WebUtility.HtmlEncode(EmployeeName)}</strong></p>
                                <P>{System.Net.WebUtility.HtmlEncode(EmployeeAddress)}</P>
                            </div>

                            <div class=""paystub-info"">
                                <p><strong>Pay stub</strong></p>
                                <p>From Date: {fromDate}</p>
                                <p>To Date: {SalaryList.FirstOrDefault(x => x.SmId == SalaryMainId)?.YearMonth + "/" + NepaliDate.Parse(fromDate).MonthEndDay}</p>
                                <p>Pay Date: {SalaryList.FirstOrDefault(x => x.SmId == SalaryMainId)?.YearMonth + "/" + NepaliDate.Parse(fromDate).MonthEndDay}</p>
                            </div>
                        </div>

                        <div>
                            <div class=""section"">
                                <table style=""width: 80%;"">
                                    <tr>
                                        <th style=""width: 400px;"">Income</th>
                                        <th style=""width: 400px; text-align: end;"">Month</th>
                                    </tr>
                                    {rows}
                                    <tr class=""highlight"">
                                        <td style=""width: 400px;"">Gross Pay</td>
                                        <td style=""text-align: end;"">{totalGrossIncome}</td>
                                    </tr>
                                </table>
                                <table style=""width: 20%;"">
                                    <tr>
                                        <th style=""text-align: end;"">Current Year</th>
                                    </tr>
                                    {rowsYtd}
                                    <tr>
                                        <td style=""text-align: end;"">{totalGrossIncomeYtd}</td>
                                    </tr>
                                </table>
                            </div>
                            <div class=""section"">
                                <table style=""width: 80%;"">
                                    <tr>
                                        <th style=""width: 400px;"" colspan=""2"">Deductions</th>
                                    </tr>
                                    {deductionrows}
                                </table>
                                <table style=""width: 20%;"">
                                    <tr>
                                        <th style=""visibility: hidden;"">Current Year</th>
                                    </tr>
                                    {deductionrowsYtd}
                                </table>
                            </div>
                        </div>
                    </div>
                </div>";
            // The second argument is the same flag that is used below to choose between upload and
            // preview; a blank result means no PDF, and nothing is shown.
            var result = await JsInteropService.HtmlStringToPdf(html, ScomsConfig.UseServerStorageInMobileForExport).ConfigureAwait(false);

            if (!string.IsNullOrWhiteSpace(result))
            {
                // Only mobile devices with server storage enabled upload the file; every other
                // case opens the previewer directly with the result.
                if (ScomsConfig.IsMobileDevice == true && ScomsConfig.UseServerStorageInMobileForExport == true)
                {
                    await PdfDownloadAsync(result).ConfigureAwait(false);
                }
                else
                {
                    Previewer.OpenPreviewer(result, "Compensation Details", null, false);
                }
            }
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
        finally
        {
            // Runs on success and on failure, clearing the PDF spinner and re-rendering through
            // InvokeAsync for the same reason as in LoadSalaryMainAsync.
            ShowPdfSpinner = false;
            await InvokeAsync(StateHasChanged).ConfigureAwait(false); ;
        }
    }

    /// <summary>
    /// Expects a data URL and decodes the text after the comma as base64, so a string with no comma
    /// throws and is reported as a toast. The bytes go into a multipart form with a "files" part
    /// holding a PDF named by a fresh GUID and an "uploadRequest" part holding the serialized
    /// DtoForFileUpload.
    /// </summary>
    private async Task PdfDownloadAsync(string pdfUrl)
    {
        try
        {
            // Convert the base64 string to a byte array
            var bytes = Convert.FromBase64String(pdfUrl.Split(',')[1]);

            var dataContext = new MultipartFormDataContent();

            var fileContent = new StreamContent(new MemoryStream(bytes));
            fileContent.Headers.ContentType = MediaTypeHeaderValue.Parse("application/pdf");

            // Both the part name and the file name are sent wrapped in quotes.
            dataContext.Add(fileContent, "\"files\"", $"\"{Guid.NewGuid()}.pdf\"");

            // Serialize 'DtoForFileUpload'
            var uploadRequest = new DtoForFileUpload
            {
                RequestFor = FileRequestFor.ExportImageSetting,
                Value = Guid.NewGuid().ToString()
            };

            dataContext.Add(new StringContent(JsonSerializer.Serialize(uploadRequest)), "uploadRequest");
            var res = await StorageClient.UploadFileAsync(dataContext).ConfigureAwait(false);

            if (res.IsSuccess)
            {
                await OnPdfExport(res.MediaUrl).ConfigureAwait(false);

                // Not awaited, so the method returns at once and nothing here observes whether the
                // removal five seconds later succeeds.
                _ = Task.Run(async () =>
                {
                    await Task.Delay(5000);
                    await StorageClient.RemoveFileAsync(res.MediaUrl).ConfigureAwait(false);
                });
            }
            else
            {
                // A failed upload reports the storage response's message and skips the callback.
                ToastService.ShowError(res.Message, useAlertContainer: false);
            }
        }
        catch (HttpRequestException exception)
        {
            HandleException.HttpRequestException(exception, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: false);
        }
    }

    /// <summary>
    /// Applies each key-to-value replacement to the whole text, in dictionary enumeration order, so
    /// a value that contains a later key is replaced again. For example, "Total: {t}" with {"{t}":
    /// "55000"} gives "Total: 55000".
    /// </summary>
    private static string ReplacePlaceholders(string template, Dictionary<string, string> placeholders)
    {
        foreach (var placeholder in placeholders)
        {
            template = template.Replace(placeholder.Key, placeholder.Value);
        }
        return template;
    }

    /// <summary>
    /// Drives the IsDisabled state of the mobile Export to PDF button, so ShowSalaryDetails cannot
    /// be started when there are no lines.
    /// </summary>
    private bool DisableExportBtn()
    {
        return SalaryDetailList is null || !SalaryDetailList.Any();
    }

    /// <summary>
    /// Takes from the detail grid the headings of its visible columns and its visible rows; both
    /// are null if SalaryGrid has not been captured.
    /// </summary>
    private (List<string> columns, List<object> data) PrepareExportData()
    {
        var columns = SalaryGrid?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = SalaryGrid?.GetVisibleData();

        return (columns, data);
    }

    /// <summary>
    /// The file name and the title both use the YearMonth of the selected month; if no month
    /// matches, that part is empty.
    /// </summary>
    public async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync<object>(columns, data, $"{EmployeeName}_Compensation_Details_{SalaryList.FirstOrDefault(x => x.SmId == SalaryMainId)?.YearMonth}", null, $"{EmployeeName}'s Compensation Details for the month of {SalaryList.FirstOrDefault(x => x.SmId == SalaryMainId)?.YearMonth}").ConfigureAwait(false);
    }

    /// <summary>
    /// Sequence numbers are constants tied to each source position, and Blazor's diffing uses them
    /// to match frames between renders, so new frames need new numbers and existing ones must not
    /// be reused. The PDF spinner is added alongside the rest, while ShowSpinner replaces the card
    /// and both grids with a single spinner.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (ShowPdfSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.AddComponentParameter(1, "Centered", true);
            builder.AddComponentParameter(2, "Label", "Exporting to PDF...");
            builder.CloseComponent();
        }

        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(3);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card mt-1");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "card-header p-1");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "d-flex gap-1 flex-column flex-md-row");

            builder.OpenElement(10, "div");
            // The header buttons come from the sub-menu actions, and a null SubMenu gives no
            // buttons. Click handling and the disabled state are passed to ActionService with the
            // action's Function and Method values.
            foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
            {
                builder.OpenComponent<ScomsButton>(11);
                builder.AddComponentParameter(12, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(13, "Title", action?.Title);
                builder.AddComponentParameter(14, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(16, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(childBuilder =>
                {
                    childBuilder.OpenElement(18, "i");
                    childBuilder.AddAttribute(19, "class", action?.Icon);
                    childBuilder.CloseElement();
                }));
                builder.CloseComponent();
            }
            builder.CloseElement();

            // Desktop header: a spacer, then a search box whose input is passed to
            // SalaryGrid.Search.
            if (!ScomsConfig.IsMobileDevice)
            {
                builder.AddMarkupContent(20, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(21, "div");
                builder.OpenComponent<ScomsTextBox>(22);
                builder.AddComponentParameter(23, "Placeholder", "Search");
                builder.AddComponentParameter(24, "OnInput", EventCallback.Factory.Create<string>(this, (string e) => SalaryGrid.Search(e)));
                builder.CloseComponent();
                builder.CloseElement();
            }
            else
            {
                // Mobile header: no year-month grid is rendered here, so the month is chosen from
                // this dropdown, which is bound to SalaryMainId and reloads the details on change.
                builder.OpenElement(25, "div");
                builder.AddAttribute(26, "class", "d-flex align-items-center gap-1");
                if (ShowStaticActions)
                {
                    builder.OpenElement(27, "div");
                    builder.OpenComponent<ScomsButton>(28);
                    builder.AddComponentParameter(29, "IsDisabled", DisableExportBtn());
                    builder.AddComponentParameter(30, "Title", "Export to PDF");
                    builder.AddComponentParameter(31, "ButtonClass", "btn-danger");
                    builder.AddComponentParameter(32, "TooltipPosition", TooltipPosition.Right);
                    builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowSalaryDetails));
                    builder.AddAttribute(34, "ChildContent", (RenderFragment)(childBuilder =>
                    {
                        childBuilder.AddMarkupContent(35, "<i class=\"fa fa-file-pdf\"></i>");
                    }));
                    builder.CloseComponent();
                    builder.CloseElement();
                }

                builder.OpenElement(36, "div");
                builder.AddAttribute(37, "class", "flex-grow-1");
                builder.OpenComponent<ScomsDropdownList<int, DtoForSalaryMain>>(38);
                builder.AddComponentParameter(39, "EnableFilter", true);
                builder.AddComponentParameter(40, "EnableRequiredSymbol", true);
                builder.AddComponentParameter(41, "SelectedValue", SalaryMainId);
                builder.AddComponentParameter(42, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, SalaryMainChangedAsync));
                builder.AddComponentParameter(43, "DataSource", (IEnumerable<DtoForSalaryMain>)SalaryList);
                builder.AddComponentParameter(44, "GetItemValue", new Func<DtoForSalaryMain, int>(item => item.SmId));
                builder.AddComponentParameter(45, "GetItemText", new Func<DtoForSalaryMain, string>(item => item.YearMonth));
                builder.AddComponentParameter(46, "Placeholder", "Salary");
                builder.CloseComponent();
                builder.CloseElement();
                // Closes the flex-grow wrapper and then the mobile d-flex wrapper opened at
                // sequence 25.
                builder.CloseElement();
            }

            // Closes, in order, the header's flex row, the card header and the card.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "d-flex flex-column flex-md-row gap-2 mt-1");
            // Desktop only: the list of months as a grid, where a row click selects the month.
            if (!ScomsConfig.IsMobileDevice)
            {
                builder.OpenComponent<ScomsGridView<DtoForSalaryMain>>(49);
                builder.AddComponentParameter(50, "EnableSorting", true);
                builder.AddComponentParameter(51, "Height", MaxHeight);
                builder.AddComponentParameter(52, "MaxHeight", MaxHeight);
                builder.AddComponentParameter(53, "OnRowClicked", EventCallback.Factory.Create<DtoForSalaryMain>(this, OnSalaryYearMonthClickedAsync));
                builder.AddComponentParameter(54, "DataSource", (IEnumerable<DtoForSalaryMain>)SalaryList);
                builder.AddAttribute(55, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(56);
                    gridBuilder.AddAttribute(57, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(58);
                        columnsBuilder.AddComponentParameter(59, "Heading", "Year Month");
                        columnsBuilder.AddComponentParameter(60, "Field", "YearMonth");
                        columnsBuilder.AddAttribute(61, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var salaryMain = context as DtoForSalaryMain;
                            templateBuilder.OpenElement(62, "span");
                            // Shows the month name produced by StringHelper instead of the raw
                            // YearMonth, and shows nothing if the row is not a DtoForSalaryMain.
                            templateBuilder.AddContent(63, salaryMain != null ? StringHelper.YearMonthNumberToYearMonthName(salaryMain.YearMonth) : null);
                            templateBuilder.CloseElement();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Captures the grid so that LoadSalaryMainAsync can set its SelectedRow.
                builder.AddComponentReferenceCapture(64, value => YearMonthGrid = (ScomsGridView<DtoForSalaryMain>)value);
                builder.CloseComponent();
            }

            builder.OpenElement(65, "div");
            builder.AddAttribute(66, "class", "flex-grow-1");
            // While details load, the detail grid is left out of the tree and a spinner takes its
            // place.
            if (ShowSalaryDetailSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(67);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsGridView<DtoForSalaryYtd>>(68);
                builder.AddComponentParameter(69, "EnableSorting", true);
                builder.AddComponentParameter(70, "Height", MaxHeight);
                builder.AddComponentParameter(71, "MaxHeight", MaxHeight);
                builder.AddComponentParameter(72, "DataSource", SalaryDetailList);
                builder.AddAttribute(73, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(74);
                    gridBuilder.AddAttribute(75, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(76);
                        columnsBuilder.AddComponentParameter(77, "Heading", "Account Name");
                        columnsBuilder.AddComponentParameter(78, "Field", "AccountName");
                        // The account column's aggregate cell shows only the label "Total"; the
                        // Income and Deduction columns below show their own aggregates.
                        columnsBuilder.AddAttribute(79, "AggregateTemplate", (RenderFragment<decimal>)(context => aggregateBuilder =>
                        {
                            aggregateBuilder.AddContent(80, "Total");
                        }));
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(82);
                        columnsBuilder.AddComponentParameter(83, "ShowAggregate", true);
                        columnsBuilder.AddComponentParameter(84, "Heading", "Income");
                        columnsBuilder.AddComponentParameter(85, "Field", "DrAmount");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(87);
                        columnsBuilder.AddComponentParameter(88, "ShowAggregate", true);
                        columnsBuilder.AddComponentParameter(89, "Heading", "Deduction");
                        columnsBuilder.AddComponentParameter(90, "Field", "CrAmount");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // Captured for the search box and the Excel export.
                builder.AddComponentReferenceCapture(91, value => SalaryGrid = (ScomsGridView<DtoForSalaryYtd>)value);
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
