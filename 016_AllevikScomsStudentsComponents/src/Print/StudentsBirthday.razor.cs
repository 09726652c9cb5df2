/*
 * Drives the student birthday list page. Setup resolves the sub-menu, gets a page size from a
 * browser script and loads the birthdays. Loading asks the students client for birthdays in the
 * FromDate to ToDate range for the user's year and office, then orders them by Nepali month and
 * day. Choosing a new date range refetches the list. The grid's visible columns and rows feed the
 * PDF and Excel exports, and its sorted rows feed bulk card printing.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Interface;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Print
{
    public partial class StudentsBirthday : ComponentBase
    {
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ITemplateDesignClient TemplateClient { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IStudentInfoesClient StudentInfoesClient { get; set; } = default!;
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }
        public List<DtoForStudentInfo> StudentsBirthdayList { get; set; }
        public ScomsGridView<DtoForStudentInfo> StudentsBirthdayGridview { get; set; }
        public int PageSize { get; set; }
        public bool ShowSpinner { get; set; }
        public bool ShowPdfSpinner { get; set; }

        /// <summary>
        /// Both ends of the range start as today's date converted to a Nepali date string, so the
        /// first load lists today's birthdays.
        /// </summary>
        public string FromDate { get; set; } = DateTime.Now.ToNepaliDate().ToString(); // Set Default to Today Date;
        public string ToDate { get; set; } = DateTime.Now.ToNepaliDate().ToString();

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // The route parameters have no leading slash, so one is added before the sub-menu
                // lookup.
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

                ShowSpinner = true;

                // The page size comes from a browser-side script and must be read before the first
                // load.
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                await RefreshStudentsBirthdayListAsync().ConfigureAwait(false);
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
                ShowSpinner = false;

            }
        }

        private async Task RefreshStudentsBirthdayListAsync()
        {
            try
            {
                ShowSpinner = true;

                // Replaces the whole list. If the call throws, the previous list stays in place.
                StudentsBirthdayList = await StudentInfoesClient.TodayBirthdayListAsync(ScomsConfig.UserYear, ScomsConfig.OfficeId, FromDate, ToDate).ConfigureAwait(false);

                // Sorting uses only month and day, so birth year does not matter: month 3 day 5
                // sorts before month 3 day 12 whatever the years. If any Dob fails to parse, the
                // general catch shows the error and the list keeps the unsorted fetched order.
                StudentsBirthdayList = StudentsBirthdayList
                                        .OrderBy(x => NepaliDate.Parse(x.Dob).Month) // first by month
                                        .ThenBy(x => NepaliDate.Parse(x.Dob).Day)    // then by day
                                        .ToList();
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
                ShowSpinner = false;
                // Re-renders through the dispatcher so that the new list and the cleared spinner
                // are shown.
                InvokeAsync(StateHasChanged);
            }
        }

        #region Export Data
       
        /// <summary>
        /// Exports match what the grid shows: column headings and rows come only from visible
        /// columns. Both are null if the grid reference is not yet set.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            var columns = StudentsBirthdayGridview?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
            var data = StudentsBirthdayGridview?.GetVisibleData();
            return (columns, data);
        }

        public async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();
            await ExportService.ExportToPdfAsync<object>(columns, data).ConfigureAwait(false);
        }

        public async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // The Excel file name includes the selected range, so exports for different ranges get
            // distinct names.
            await ExportService.ExportToExcelAsync<object>(columns, data, $"Students_Birthday_{FromDate}_to_{ToDate}").ConfigureAwait(false);
        }
        /// <summary>
        /// Returns true only when the grid exists and its sorted data is empty. A missing grid or
        /// missing data source leaves the button enabled.
        /// </summary>
        public bool DisableExportBtn() { return StudentsBirthdayGridview?.SortedDataSource?.Any() == false ? true : false; }

        #endregion

        #region Filter

        /// <summary>
        /// Stores both ends of the chosen range and then refetches, so the refresh always uses the
        /// new dates.
        /// </summary>
        private async Task OnDateSelectAsync(CYRODEXDateRange dateRange)
        {
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            await RefreshStudentsBirthdayListAsync().ConfigureAwait(false);
        }

        #endregion

        public async Task GenerateBirthdayCardsAsync()
        {
            // Prints cards for the grid's sorted rows, so the cards follow the order the user sees
            // in the grid rather than the fetched list.
            await ExportBirthdayCardsToPdfAsync(StudentsBirthdayGridview?.SortedDataSource?.ToList()).ConfigureAwait(false);

        }
    }
}
