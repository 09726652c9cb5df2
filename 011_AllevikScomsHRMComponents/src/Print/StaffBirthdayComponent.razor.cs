using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Text.Json;

namespace Allevik.Scoms.HRM.Components.Print
{
    /// <summary>
    /// Component for viewing, filtering, printing, and exporting the list of staff in their birthday
    /// </summary>
    public partial class StaffBirthdayComponent : ComponentBase
    {
        #region Injections

        /// <summary>
        /// Service for previewing PDF documents or other content.
        /// </summary>
        [Inject]
        public IPreviewer Previewer { get; set; } = default!;

        /// <summary>
        /// Client-side service for accessing template designs.
        /// </summary>
        [Inject]
        public ITemplateDesignClient TemplateClient { get; set; } = default!;

        /// <summary>
        /// Service for exporting data to various formats (PDF, Excel, etc.).
        /// </summary>
        [Inject]
        public IExportService ExportService { get; set; } = default!;

        /// <summary>
        /// Runtime interface for interacting with JavaScript.
        /// </summary>
        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;

        /// <summary>
        /// Service for displaying toast notifications to users.
        /// </summary>
        [Inject]
        public IToastService ToastService { get; set; } = default!;

        /// <summary>
        /// Service for employee information.
        /// </summary>
        [Inject]
        public IEmployeeInfoClient EmployeeInfoClient { get; set; } = default!;

        #endregion

        #region Parameters

        /// <summary>
        /// Unique identifier of the submenu this component belongs to, used for permission and access control.
        /// </summary>
        [Parameter]
        public Guid SubMenuId { get; set; }

        /// <summary>
        /// Base URL of the application, used for navigation or linking.
        /// </summary>
        [Parameter]
        public string ApplicationUrl { get; set; } = string.Empty;

        /// <summary>
        /// The URL of the menu this component belongs to.
        /// </summary>
        [Parameter]
        public string MenuUrl { get; set; } = string.Empty;

        #endregion

        /// <summary>
        /// Start date setup for the filter, defaults to today's date in Nepali calendar.
        /// </summary>
        /// <remarks>Initial: NepDate.Extensions.Extensions.ToNepaliDate(DateTime.Now).ToString()</remarks>
        public string FromDate { get; set; } = NepDate.Extensions.Extensions.ToNepaliDate(DateTime.Now).ToString();

        /// <summary>
        /// End date setup for the filter, defaults to today's date in Nepali calendar.
        /// </summary>
        /// <remarks>Initial: NepDate.Extensions.Extensions.ToNepaliDate(DateTime.Now).ToString()</remarks>
        public string ToDate { get; set; } = NepDate.Extensions.Extensions.ToNepaliDate(DateTime.Now).ToString();

        /// <summary>
        /// Submenu permission details, including operations and menu access.
        /// </summary>
        public DtoForSubMenus? SubMenu { get; set; }

        /// <summary>
        /// List of all employee in their birthday, sorted by month and day.
        /// </summary>
        public List<StaffMainDto> StaffsBirthdayList { get; set; } = default!;

        /// <summary>
        /// Grid view component for the staff birthday list, including pagination and column selection.
        /// </summary>
        public ScomsGridView<StaffMainDto> StaffsBirthdayGridview { get; set; } = default!;

        /// <summary>
        /// The number of rows to display per page in the grid, calculated dynamically based on browser height.
        /// </summary>

        public int PageSize { get; set; } = 0;

        /// <summary>
        /// Indicate whether to show a loading spinner while fetching the list of staff in birthday
        /// </summary>
        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Indicates whether to display a spinner during PDF generation.
        /// </summary>
        public bool ShowPdfSpinner { get; set; } = false;

        /// <summary>
        /// Loads the submenu permissions, calculates the page size and loads the list of staff in birthday.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // The spinner is set before the JavaScript page-size call so the grid is not
                // rendered with PageSize still at zero; the grid markup subtracts 4 from it.
                ShowSpinner = true;

                // Calculate dynamic pageSize based on window height
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

                await RefreshStaffsBirthdayListAsync().ConfigureAwait(false);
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
                // RefreshStaffsBirthdayListAsync already clears the spinner itself. This covers
                // the case where the page-size call throws before the refresh runs.
                ShowSpinner = false;
            }
        }

        #region Refresh

        /// <summary>
        /// Refreshes the list of staff in birthday from the API and re-sorts it by birthday month and day.
        /// </summary>
        private async Task RefreshStaffsBirthdayListAsync()
        {
            try
            {
                ShowSpinner = true;

                StaffsBirthdayList = await EmployeeInfoClient.EmployeesBirthdayAsync(FromDate, ToDate).ConfigureAwait(false);

                // The API returns birthdays in the range but not in calendar order; sorting by
                // Nepali month then day ignores birth year, so someone born on 2050/03/05 comes
                // before someone born on 2040/03/10. NepaliDate.Parse runs for every comparison
                // key and throws on a Dob it cannot read, which drops into the general catch and
                // leaves the unsorted list from the API in place.
                StaffsBirthdayList =
                [
                    .. StaffsBirthdayList
                    .OrderBy(x => NepaliDate.Parse(x.Dob).Month)// Sort by birthday month
                    .ThenBy(x => NepaliDate.Parse(x.Dob).Day),// Then sort by birthday day
                ];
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
                // StateHasChanged is needed because the awaits use ConfigureAwait(false) and the
                // spinner flag changes outside the normal event re-render. It runs on success and
                // on failure alike.
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion

        #region Export & Print

        /// <summary>
        /// Prepares data for printing and exporting
        /// </summary>
        /// <returns> Returns a tuple with columns name and visible data </returns>
        private (List<string>? columns, List<object>? data) PrepareExportData()
        {
            // Only the columns the user has left visible are exported, so the column chooser also
            // shapes the PDF and Excel output. Headings are used instead of field names.
            var columns = StaffsBirthdayGridview?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
            var data = StaffsBirthdayGridview?.GetVisibleData();

            return new(columns, data);
        }

        /// <summary>
        /// Exports employee staff in birthday to PDF
        /// </summary>
        public async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();

            await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
        }

        /// <summary>
        /// Exports employee staff in birthday to Excel
        /// </summary>
        public async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();

            // The file name embeds the Nepali from and to dates as they were when the list was
            // last loaded.
            await ExportService.ExportToExcelAsync(columns, data, $"Staffs_Birthday_{FromDate}_to_{ToDate}").ConfigureAwait(false);
        }

        /// <summary>
        /// Returns whether the export buttons should be disabled based on the filtered list.
        /// </summary>
        /// <returns>Returns True if there are no employees staff in birthday, otherwise returns False.</returns>
        public bool DisableExportBtn()
        {
            // The button is disabled when the grid is missing, when its sorted source is null, or
            // when it is empty; the "!= true" check treats all three cases alike.
            return StaffsBirthdayGridview?.SortedDataSource?.Any() != true;
        }

        #endregion

        #region Date Range Selection

        /// <summary>
        /// Handles the date selection event and updates the data accordingly.
        /// </summary>
        /// <param name="dateRange">Selected date range containing start and end dates.</param>
        private async Task OnDateSelectAsync(CYRODEXDateRange dateRange)
        {
            // The new range is stored before the refresh because RefreshStaffsBirthdayListAsync
            // reads FromDate and ToDate from these fields rather than taking them as arguments.
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;

            await RefreshStaffsBirthdayListAsync().ConfigureAwait(false);
        }

        #endregion

        #region Generate Birthday Cards

        /// <summary>
        /// Generates birthday cards for all staffs based on the displayed list.
        /// </summary>
        public async Task GenerateBirthdayCardsAsync()
        {
            // SortedDataSource is used rather than StaffsBirthdayList, so the cards follow the
            // order the user sorted the grid into. The shown code gives no sign of whether it is
            // narrowed by the grid filters.
            var staffInfos = StaffsBirthdayGridview?.SortedDataSource?.ToList();

            await ExportBirthdayCardsToPdfAsync(staffInfos).ConfigureAwait(false);
        }

        /// <summary>
        /// Generates birthday cards for a single staff line.
        /// </summary>
        /// <param name="staffInfo">Selected staff data object.</param>
        private async Task GenerateBirthdayCardAsync(StaffMainDto staffInfo)
        {
            // A single row is wrapped in a list so that one card and all cards go through the same
            // template and PDF path.
            var staffInfos = new List<StaffMainDto>
            {
                staffInfo,
            };

            await ExportBirthdayCardsToPdfAsync(staffInfos).ConfigureAwait(false);
        }

        /// <summary>
        /// Exports the provided staff birthday list to a PDF using the shared birthday card receipt template.
        /// </summary>
        /// <param name="staffInfos">The staff members whose birthday cards should be generated.</param>
        private async Task ExportBirthdayCardsToPdfAsync(List<StaffMainDto>? staffInfos)
        {
            try
            {
                ShowPdfSpinner = true;

                // The template is fetched again on every print request, so a design saved in
                // another screen takes effect without reloading this page.
                var template = await TemplateClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, TemplateType.StaffBirthday).ConfigureAwait(false);

                // A template with no receipt parts counts as missing, so the JavaScript generator
                // is never called with nothing to render and no preview opens.
                if (template?.ReceiptTemplate?.Any() != true)
                {
                    ToastService.ShowError("Birthday card template is missing, please design the birthday card template first, or contact with service provider.");
                    return;
                }

                // A null staff list yields null birthdayData, which is still passed to the
                // JavaScript function. Dob may be blank here, so DobAd is guarded; the Gregorian
                // date is formatted as yyyy/MM/dd, for example 2000/06/18.
                var birthdayData = staffInfos?.Select(birthday => new StaffBirthdayDto
                {
                    StaffId = birthday.StaffId,
                    Code = birthday.Code,
                    StaffName = $"{birthday.FirstName} {birthday.LastName}",
                    Dob = birthday.Dob,
                    Designation = birthday.PositionName,
                    DobAd = string.IsNullOrWhiteSpace(birthday.Dob) ? string.Empty : NepaliDate.Parse(birthday.Dob).EnglishDate.ToString("yyyy/MM/dd"),
                    ProfilePicture = string.IsNullOrWhiteSpace(birthday.Photo) ? string.Empty : ScomsConfig.EmployeeProfilePictureBaseUrl + birthday.Photo,
                    IssuedDate = NepaliDate.Now.ToString(),
                }).ToList();

                // The generator receives the card data, the template master and the receipt parts
                // in this order and returns the PDF as a base64 string that the previewer opens
                // directly.
                var base64Pdf = await JsRuntime.InvokeAsync<string>("generateBirthdayCardPdf", birthdayData,
                    template?.TemplateMaster, template?.ReceiptTemplate).ConfigureAwait(false);

                // Trigger Previewer to View Pdf
                Previewer.OpenPreviewer(base64Pdf, "Birthday Card");

            }
            catch (JSException)
            {
                // A failure inside the JavaScript generator shows a generic retry message instead
                // of the script's own error text.
                ToastService.ShowError("Error while generating birthday card, please try again.");
            }
            catch (HttpRequestException ex)
            {
                ToastService.ShowError(ex.Message);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The PDF spinner is cleared even on the early return when the template is
                // missing, because that return passes through this finally block.
                ShowPdfSpinner = false;
                InvokeAsync(StateHasChanged);
            }
        }

        #endregion
    }
}
