/*
 * Lists the bulk invoice requests for the stored office and year, shows the per-student rows of a
 * chosen request, and lets the user generate, reprocess and print bulk invoices.
 * OnInitializedAsync reads office, organisation, year and office id from local storage, then loads
 * the request list. Clicking a request loads its detail rows and splits their master ids into
 * print batches. Generating walks class, then group, then shift; the shift step loads account
 * heads and upcoming billed months, and the confirmation turns those choices into
 * TransactionProcessing and posts it. Both reprocess dialogs share BulkInvoiceReProcess, and a
 * bulk print fills RePrintUpdates, which are sent once the user confirms after the previewer
 * closes.
 */
using System.Net.Http;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Dtos.Students;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using JsRuntime = Microsoft.JSInterop.IJSRuntime;
using ScomsConfig = Allevik.Scoms.Shared.ScomsConfig;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;


namespace Allevik.Scoms.Students.Components.BulkInvoice
{
    public partial class BulkInvoiceComponent: ComponentBase
    {
        /// <summary>
        /// Payload posted for bulk generation. ShiftChangedAsync replaces it with a new instance so
        /// values from an earlier selection are not carried over.
        /// HandleBulkInvoiceConfirmationAsync fills it field by field just before posting.
        /// </summary>
        public DtoForTransactionProcessing TransactionProcessing { get; set; } = new();
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public ITemplateDesignClient TemplateClient { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ITransactionClient TransactionClient { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public ITenantService TenantService { get; set; }
        [Inject] public JsRuntime JsRuntime { get; set; }
        [Inject] public IBillingClient BillingClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public StateContainerService ContainerService { get; set; }
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }
        /// <summary>
        /// Request grid source, ordered newest first by RefreshInvoiceRequestsAsync.
        /// </summary>
        public List<DtoForBulkInvocieRequests> BulkInvoiceRequests { get; set; }
        /// <summary>
        /// Rows of the request last clicked. They stay null until the first click and are cleared
        /// on each list refresh.
        /// </summary>
        public List<DtoForBulkInvoiceRequestDetails>? BulkInvoiceRequestDetails { get; set; }
        /// <summary>
        /// Request whose details are loaded; the individual reprocess dialog sends it with the
        /// student id.
        /// </summary>
        public string? RequestId { get; set; }
        public bool ShowSpinner { get; set; }
        public bool ShowBulkInvoiceDetailsSpinner { get; set; }
        /// <summary>
        /// Grid page size, computed by the browser-side "calculatePageSize" function during
        /// initialisation.
        /// </summary>
        public int PageSize { get; set; }
        public ScomsGridView<DtoForBulkInvocieRequests>? InvoiceRequestGridView { get; set; }
        public ScomsGridView<DtoForBulkInvoiceRequestDetails>? InvoiceRequestDetailsGridView { get; set; }
        public bool ShowBulkInvoiceDialog { get; set; }
        public bool ShowBulkInvoiceSpinner { get; set; }
        /// <summary>
        /// Full month list returned for the chosen shift. It is never edited: the dropdown and grid
        /// lists are working copies, and a reset rebuilds the dropdown from this list.
        /// </summary>
        public List<DtoForUpCommingBilledMonth>? UpCommingBilledMonths { get; set; }
        public List<DtoForStudentAccountSetup>? StudentAccountSetupList { get; set; }
        /// <summary>
        /// Month selected in the dropdown. AddBilledMonth moves it into the grid and then selects
        /// the next remaining month, or null once the dropdown is empty.
        /// </summary>
        public DtoForUpCommingBilledMonth UpCommingBilledMonth { get; set; }
        public List<DtoForUpCommingBilledMonth> UpCommingBilledMonthsForDropdown { get; set; } = new();
        public List<DtoForUpCommingBilledMonth> UpCommingBilledMonthsForGrid { get; set; } = new();
        /// <summary>
        /// Stays true until at least one month is in the grid, so generation cannot start with no
        /// month chosen.
        /// </summary>
        public bool DisableBulkInvoicePrimaryBtn { get; set; } = true;
        public bool GenerateBulkInvoiceConfirmation { get; set; }
        public bool GenerateInvoicePrimaryBtnDisable { get; set; }
        public string GenerateInvoicePrimaryBtnText { get; set; } = "Yes";
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public short OfficeId { get; set; }
        public short YearId { get; set; }
        public short ClassId { get; set; }
        public short GroupId { get; set; }
        public short ShiftId { get; set; }
        /// <summary>
        /// Set from the chosen class in ClassChangedAsync and passed to the upcoming-billed-months
        /// query.
        /// </summary>
        public short LevelId { get; set; }
        public DtoForOfficeDetail? OfficeDetails { get; set; }
        public List<DtoForStudentClasses>? Classes { get; set; }
        public List<DtoForShift>? Shifts { get; set; }
        public List<DtoForGroupType>? Groups { get; set; }
        /// <summary>
        /// Becomes true only once a shift is picked. Any class or group change hides the generation
        /// fields again until a new shift reloads them.
        /// </summary>
        public bool DisplayGenerationField { get; set; }
        public bool PdfSpinner { get; set; }
        /// <summary>
        /// Request row that the PDF spinner is shown against while a bulk print runs.
        /// </summary>
        public string RequestIdForPdfSpinner { get; set; }
        public DtoForSubMenus? SubMenu { get; set; }
        /// <summary>
        /// State of the select-all checkbox for account heads.
        /// </summary>
        public bool CheckBulkAccountSetup { get; set; }
        public bool ShowBulkInvoiceReprocessConfirmation { get; set; }
        public bool DisableBulkInvoiceReprocessConfirmationPrimaryBtn { get; set; }
        public string BulkInvoiceReprocessConfirmationPrimaryBtnText { get; set; }
        public bool ShowIndividualInvoiceReprocessConfirmation { get; set; }
        public bool DisableIndividualInvoiceReprocessConfirmationPrimaryBtn { get; set; }
        public string IndividualInvoiceReprocessConfirmationPrimaryBtnText { get; set; }
        /// <summary>
        /// Shared by the bulk and individual reprocess dialogs. A default StudentId targets the
        /// whole request, and a set StudentId targets one student.
        /// </summary>
        public DtoForBulkInvoiceReProcess BulkInvoiceReProcess { get; set; } = new();
        /// <summary>
        /// Print batches of master ids built in LoadBulkInvoiceRequestDetailsAsync;
        /// SelectedFromToRange is the batch a bulk print uses.
        /// </summary>
        public List<FromToRange> FromToRanges { get; set; }
        public FromToRange SelectedFromToRange { get; set; }
        /// <summary>
        /// Class of the clicked request, passed to the transaction-detail fetch when printing.
        /// </summary>
        public int ClassIdForPdf { get; set; }
        public bool ShowPrintConfirmationDialog { get; set; }
        /// <summary>
        /// One entry per student of the last bulk print, sent only if the user confirms the print
        /// dialog.
        /// </summary>
        public List<DtoForRePrintUpdate> RePrintUpdates { get; set; } = new();
        /// <summary>
        /// When set, a bulk print forces the template to one invoice per page.
        /// </summary>
        public bool SingleInvoicePerPage { get; set; } 
        
        /// <summary>
        /// Reads YearId before refreshing the list, because the request query depends on it.
        /// OfficeDetails and AuthResponse are kept for later steps: class filtering, office ids in
        /// the payload, staff id and organisation id.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");
                OfficeDetails = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails");
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                YearId = await LocalStorageService.GetItemAsync<short>("userYear");
                OfficeId = await LocalStorageService.GetItemAsync<short>("officeId");
                await RefreshInvoiceRequestsAsync();
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler and other exceptions become an error
                // toast. Either way the finally block clears the page spinner.
                HandleException.HttpRequestException(ex,ToastService,null);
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
        /// Reloads the request list. It runs on start, after a successful generation and after a
        /// successful bulk reprocess. The finally block calls StateHasChanged so the grid and
        /// spinner re-render even when the call fails.
        /// </summary>
        private async Task RefreshInvoiceRequestsAsync()
        {
            try
            {
                ShowSpinner = true;
                // The query uses ScomsConfig.OfficeId with the YearId read from local storage.
                List<DtoForBulkInvocieRequests> bulkInvoiceRequests = await BillingClient.GetBulkInvoiceRequestsAsync(ScomsConfig.OfficeId, YearId);
                BulkInvoiceRequests = bulkInvoiceRequests.OrderByDescending(x=>x.RequestedDateTime).ToList();
                // Clears the details panel so it no longer shows a request from before the
                // refresh; the null-conditional covers the state before any row was clicked.
                BulkInvoiceRequestDetails?.Clear();
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                StateHasChanged();
            }
        }
        
        /// <summary>
        /// Loads the rows of one request and stores its id and class, which the reprocess and print
        /// methods reuse. It is called on a row click and again after an individual reprocess.
        /// </summary>
        private async Task LoadBulkInvoiceRequestDetailsAsync(string requestId,int classId)
        {
            try
            {
                ShowBulkInvoiceDetailsSpinner = true;
                RequestId = requestId;
                ClassIdForPdf = classId;
                BulkInvoiceRequestDetails = await BillingClient.GetBulkInvoiceRequestDetailsAsync(requestId);

                // Rebuilt on every load, so batches never mix requests.
                FromToRanges = new List<FromToRange>();
                // Rows without a positive MasterId are left out, so rows with no invoice id never
                // become batch bounds.
                List<int> masterIds = BulkInvoiceRequestDetails.Select(x=>x.MasterId).Where(x=>x>0).ToList();
                // Each batch spans positions i to i+100, which is 101 ids. For example, 250 ids
                // give batches ids[0]..ids[100], ids[101]..ids[201], and ids[202]..ids[249],
                // because 302 is past the end and To falls back to the last id. From and To are id
                // values taken in the order returned, not positions.
                for (int i = 0; i < masterIds.Count; i+=101)
                {
                    FromToRanges.Add(new FromToRange()
                    {
                        From = masterIds[i],
                        To = i + 100 < masterIds.Count ? masterIds[i + 100]: masterIds.LastOrDefault()
                    });
                }

                // Selects the first batch by default; it is null when the request has no positive
                // master ids.
                SelectedFromToRange = FromToRanges?.FirstOrDefault();
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowBulkInvoiceDetailsSpinner = false;
            }
        }

        /// <summary>
        /// Stores the student id as a string under "studentId" in the shared state container before
        /// navigating, so the profile page can read it. A null profile URL falls back to navigating
        /// to "".
        /// </summary>
        private async Task StudentProfileAsync(int studentId)
        {
            await ContainerService.SetValueAsync("studentId", studentId.ToString());
            NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile") ?? "");
        }

        /// <summary>
        /// Maps a detail row's invoice status to its grid row background colour; any status outside
        /// the four listed gets the last colour.
        /// </summary>
        private static string GetColorProvider(DtoForBulkInvoiceRequestDetails context)
        {
            return context.InvoiceStatus switch
            {
                RequestStatus.Initialized => "#D6EAF8",
                RequestStatus.Processing => "#FAD02E",
                RequestStatus.Completed => "#ABEBC6",
                RequestStatus.Failed => "#FFEBEB",
                _ => "#FDEBD0"
            };
        }

        /// <summary>
        /// Each opening starts the dialog at the class step: the class, group and shift ids go back
        /// to 0 and the generation fields are hidden.
        /// </summary>
        private async Task OpenBulkInvoiceDialogAsync()
        {
            try
            {
                ShowBulkInvoiceDialog = true;
                ShowBulkInvoiceSpinner = true;
                DisplayGenerationField = false;
                ClassId = 0;
                GroupId = 0;
                ShiftId = 0;
                
                List<DtoForStudentClasses>? classes = await MasterDataService.GetClassesAsync();
                // Keeps only the classes whose TypeId matches the office type stored at start.
                Classes = classes.Where(x => x.TypeId == (int)OfficeDetails.TypeId).ToList();
                Shifts = await MasterDataService.GetShiftsAsync();
                
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowBulkInvoiceSpinner = false;
                StateHasChanged();
            }
        }

        /// <summary>
        /// False closes the dialog. True opens the generation confirmation only if at least one
        /// account head is applicable. A null StudentAccountSetupList makes the check yield null
        /// rather than false, so it passes through.
        /// </summary>
        private void HandleBulkInvoiceDialog(bool status)
        {
            if (status is false)
            {
                ShowBulkInvoiceDialog = false;
                return;
            }

            if (StudentAccountSetupList?.Any(x => x.Applicable) is false)
            {
                ToastService.ShowError("Please select atleast one account head to proceed");
                return;
            }
            GenerateBulkInvoiceConfirmation = true;
            GenerateInvoicePrimaryBtnDisable = false;
            GenerateInvoicePrimaryBtnText = "Yes";
        }

        /// <summary>
        /// Moves the selected month from the dropdown into the grid, so a month can be added only
        /// once. A null selection, such as an empty dropdown, does nothing.
        /// </summary>
        private void AddBilledMonth()
        {
            if (UpCommingBilledMonth is null) return;
            
            UpCommingBilledMonthsForGrid.Add(UpCommingBilledMonth);
            UpCommingBilledMonthsForDropdown.Remove(UpCommingBilledMonth);
            UpCommingBilledMonth = UpCommingBilledMonthsForDropdown.FirstOrDefault();
            DisableBulkInvoicePrimaryBtn = UpCommingBilledMonthsForGrid.Any() is false;
        }

        /// <summary>
        /// ToList copies the full server list, so later removals from the dropdown leave
        /// UpCommingBilledMonths intact.
        /// </summary>
        private void ResetUpCommingBilledMonths()
        {
            UpCommingBilledMonthsForDropdown = UpCommingBilledMonths.ToList();
            UpCommingBilledMonthsForGrid = new List<DtoForUpCommingBilledMonth>();
            UpCommingBilledMonth = UpCommingBilledMonthsForDropdown.FirstOrDefault();
            DisableBulkInvoicePrimaryBtn = true;
        }

        /// <summary>
        /// False closes the confirmation. True builds the payload from the current class, group,
        /// shift, chosen months and applicable heads, then posts it. The finally block closes the
        /// confirmation on every path, including failure.
        /// </summary>
        private async Task HandleBulkInvoiceConfirmationAsync(bool status)
        {
            try
            {

                if (status is false)
                {
                    GenerateBulkInvoiceConfirmation = false;
                    return;
                }

                // Disables "Yes" and shows progress text while the request runs.
                GenerateInvoicePrimaryBtnDisable = true;
                GenerateInvoicePrimaryBtnText = "Generating...";
                
                TransactionProcessing.StudentId = 1;
                TransactionProcessing.ClassId = ClassId;
                //for Single Month Monthly invoice
                if (UpCommingBilledMonthsForGrid.Count == 1)
                {
                    TransactionProcessing.MonthName = UpCommingBilledMonthsForGrid?.FirstOrDefault()?.MonthName ?? "";
                    TransactionProcessing.Remarks = UpCommingBilledMonthsForGrid?.FirstOrDefault()?.MonthName ?? "";
                }
                //for Multiple Months Monthly invoice
                else
                {
                    TransactionProcessing.MonthName = "Up to " + UpCommingBilledMonthsForGrid?.LastOrDefault()?.MonthName; 
                    TransactionProcessing.Remarks = "Up to " + UpCommingBilledMonthsForGrid?.LastOrDefault()?.MonthName; 
                }
                
                // The null-forgiving casts and .Value calls throw if the staff id or office ids
                // are missing. The general catch turns that into an error toast.
                TransactionProcessing.UserId = (short)AuthResponse?.EmployeeInfo?.StaffId!;
                TransactionProcessing.OfficeId = OfficeId;
                TransactionProcessing.IOfficeId = (short)(OfficeDetails?.IOfficeID)!.Value;
                TransactionProcessing.VOfficeId = (short)(OfficeDetails?.vOfficeID)!.Value;
                TransactionProcessing.YearId = YearId;
                TransactionProcessing.GroupId = GroupId;
                TransactionProcessing.ShiftId = ShiftId;
                TransactionProcessing.LoginUserId = AuthResponse?.UserId;
                TransactionProcessing.InvoiceDetails = new();

                // Only applicable heads are used; a null StudentAccountSetupList throws here and
                // ends in an error toast.
                foreach (DtoForStudentAccountSetup accountSetup in StudentAccountSetupList?.Where(accountSetup => accountSetup.Applicable)!)
                {
                    foreach (DtoForUpCommingBilledMonth billedMonth in UpCommingBilledMonthsForGrid)
                    {
                        // The period comparison ignores case through ToUpper; a null Period would
                        // throw and end in an error toast.
                        bool add = accountSetup.Period.ToUpper() switch
                        {
                            "ANNUAL" or "NONE" => true,
                            _=> false
                        };
                        
                        // Annual or None heads add one detail for the first grid month, then break
                        // out of the month loop. Every other period adds one detail per grid
                        // month. For example, two months with one monthly and one annual head give
                        // three details: the monthly head twice and the annual head once.
                        if (add)
                        {
                            TransactionProcessing.InvoiceDetails.Add(new InvoiceDetail
                            {
                                Id = (accountSetup?.IncomeTypeId)!.Value,
                                Period = (accountSetup?.Period.ToUpper() switch
                                {
                                    "ANNUAL" => IntimationPeriod.Annual,
                                    "NONE" => IntimationPeriod.None,
                                    _ => IntimationPeriod.Monthly
                                }).ToString(),
                                MonthId = (short)(UpCommingBilledMonthsForGrid?.FirstOrDefault()?.MonthId)!.Value,
                                Amount = (accountSetup?.Rate)!.Value,
                                Discount = (accountSetup?.Discount)!.Value,
                                DiscountPercentage = (accountSetup?.DiscountPercent)!.Value,
                            });
                            
                            break;
                        }
                        
                        TransactionProcessing.InvoiceDetails.Add(new InvoiceDetail
                        {
                            Id = (accountSetup?.IncomeTypeId)!.Value,
                            Period = (accountSetup?.Period.ToUpper() switch
                            {
                                "ANNUAL" => IntimationPeriod.Annual,
                                "NONE" => IntimationPeriod.None,
                                _ => IntimationPeriod.Monthly
                            }).ToString(),
                            MonthId = (short)(billedMonth?.MonthId)!.Value,
                            Amount = (accountSetup?.Rate)!.Value,
                            Discount = (accountSetup?.Discount)!.Value,
                            DiscountPercentage = (accountSetup?.DiscountPercent)!.Value,
                        });
                    }
                }
                // Shift name taken from the loaded shift list; it is null if the id is not found.
                TransactionProcessing.Shift = Shifts?.FirstOrDefault(x => x.ShiftId == ShiftId)?.ShiftName;
                Response response = await BillingClient.BulkInvoiceAsync(TransactionProcessing,await TenantService.GetTenantIdAsync());

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Bulk invoice generated successfully");
                    // Re-running the class change keeps the class but resets group and shift,
                    // hides the generation fields and reloads the groups, so the dialog returns to
                    // the group step. The list refresh then shows the new request.
                    await ClassChangedAsync(ClassId);
                    DisableBulkInvoicePrimaryBtn = true;
                    await RefreshInvoiceRequestsAsync();
                }
                else
                {
                    ToastService.ShowError(response.Message);
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                GenerateBulkInvoiceConfirmation = false;
            }
        }

        /// <summary>
        /// A percent above 100 is rejected: after an error toast and a 30 ms delay, both percent
        /// and amount are set to 0. Otherwise only Discount is recomputed as Rate × percent / 100,
        /// rounded to 2 places. For example, Rate 1500 at 12.5 gives 187.5, and exactly 100 gives
        /// Discount equal to Rate.
        /// </summary>
        private async Task HandleDiscountPercentChangeAsync(decimal discountPercent, DtoForStudentAccountSetup context)
        {
            if (discountPercent > 100)
            {
                ToastService.ShowError("Discount percent can't be greater than 100");
                await Task.Delay(30);
                context.DiscountPercent = 0;
                context.Discount = 0;
            }
            else
            {
                context.Discount = Math.Round(context.Rate * discountPercent / 100,2);
            }
            StateHasChanged();
        }

        /// <summary>
        /// An amount above Rate is rejected and both fields are set to 0. Otherwise the percent is
        /// derived and rounded to 2 places: Rate 1200 with 300 gives 25. A zero Rate yields percent
        /// 0 instead of dividing by zero; with Rate 0 only an amount of 0 gets this far.
        /// </summary>
        private async Task HandleDiscountAmountChangeAsync(decimal discountAmount,DtoForStudentAccountSetup context)
        {
            if (discountAmount > context.Rate)
            {
                ToastService.ShowError("Discount amount can't be greater than rate");
                await Task.Delay(30);
                context.DiscountPercent = 0;
                context.Discount = 0;
            }
            else
            {
                context.Discount = discountAmount;
                context.DiscountPercent = context.Rate == 0 ? 0 : Math.Round(discountAmount /context.Rate * 100,2);
            }
            StateHasChanged();
        }

        /// <summary>
        /// A new class resets group and shift and hides the generation fields, so account heads and
        /// months must be reloaded through a new shift choice.
        /// </summary>
        private async Task ClassChangedAsync(short classId)
        {
            ClassId = classId;
            ShiftId = 0;
            GroupId = 0;
            DisplayGenerationField = false;
            List<DtoForGroupType>? groups = await MasterDataService.GetGroupTypesAsync();
            // All group types are fetched and only those of this class are kept.
            Groups = groups.Where(x => x.ClassID == classId).ToList();
            // The level comes from the loaded class list and falls back to 0 when the class is not
            // in it.
            LevelId = Classes?.FirstOrDefault(x=>x.ClassId == classId)?.LevelId ?? 0;
        }

        /// <summary>
        /// A new group clears the shift and hides the generation fields, for the same reason as a
        /// class change.
        /// </summary>
        private void GroupChangedAsync(short groupId)
        {
            GroupId = groupId;
            DisplayGenerationField = false;
            ShiftId = 0;
        }

        /// <summary>
        /// Picking a shift starts a new payload, empties the month grid and disables the primary
        /// button. It then loads the account heads and upcoming months that the generation fields
        /// show.
        /// </summary>
        private async Task ShiftChangedAsync(short shiftId)
        {
            try
            {
                ShiftId = shiftId;
                DisplayGenerationField = true;
                ShowBulkInvoiceSpinner = true;
                TransactionProcessing = new();
                DisableBulkInvoicePrimaryBtn = true;
                UpCommingBilledMonthsForGrid = new();
                
                // Both fetches start before either is awaited, so they run at the same time. The
                // first reads the ShiftId property and the second the shiftId parameter, which
                // hold the same value because ShiftId was set first.
                Task<List<DtoForStudentAccountSetup>?> studentAccountSetupListTask =  Task.Run(async () =>
                {
                    return await BillingClient.AccountSetupForClassAsync(ClassId, YearId, GroupId, ShiftId, OfficeId);
                });
                
                Task<List<DtoForUpCommingBilledMonth>> upCommingBilledMonthsTask = Task.Run(async () =>
                {
                    return await BillingClient.GetUpCommingBilledMonthsAsync(ClassId,shiftId, OfficeId, GroupId, LevelId);
                });
                
                StudentAccountSetupList = await studentAccountSetupListTask;
                UpCommingBilledMonths = await upCommingBilledMonthsTask;
                // The dropdown gets its own copy and the first month is preselected.
                UpCommingBilledMonthsForDropdown = UpCommingBilledMonths.ToList();
                UpCommingBilledMonth = UpCommingBilledMonthsForDropdown?.FirstOrDefault();
                
                // Marks every loaded head as applicable; a null head list throws here and ends in
                // an error toast.
                OnBulkAccountSetupChecked(true);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowBulkInvoiceSpinner = false;
            }
        }

        /// <summary>
        /// Fetches transaction details for a span of master ids and builds one PDF in the browser.
        /// It then opens the previewer and prepares reprint records for the print confirmation.
        /// </summary>
        private async Task BulkInvoicePrintAsync(string requestId)
        {
            try
            {
                PdfSpinner = true;
                RequestIdForPdfSpinner = requestId;
                
                // Tenants listed in TenantsToRemoveInvoiceRangeSelection print the whole request,
                // from the smallest to the largest positive master id; all others print the
                // selected batch. The Min and Max calls throw on a request with no positive ids,
                // which ends in an error toast.
                DtoForIntimationInfo? intimationInfo = await TransactionClient.GetTransactionDetailsAsync(ScomsConfig.TenantsToRemoveInvoiceRangeSelection.Contains(AuthResponse?.OrgnId.ToString())
                ? BulkInvoiceRequestDetails.Where(x => x.MasterId > 0).Min(x => x.MasterId) : SelectedFromToRange.From,
                ScomsConfig.TenantsToRemoveInvoiceRangeSelection.Contains(AuthResponse?.OrgnId.ToString()) ? BulkInvoiceRequestDetails.Where(x=>x.MasterId>0).Max(x=>x.MasterId) : SelectedFromToRange.To, IntimationType.MonthlyInvoice, false, ClassIdForPdf, ScomsConfig.OfficeId);

                // Only an empty student list stops here. A null result or null list passes this
                // check and then throws in the loop below, which ends in an error toast.
                if (intimationInfo?.StudentInfos?.Any() is false)
                {
                    ToastService.ShowError("Transaction details not found");
                    return;
                }
                
                foreach (var studentInfo in intimationInfo?.StudentInfos)
                {
                    // Fills each student's amount in words from the balance cast to long, so any
                    // fractional part is dropped.
                    studentInfo.InWords = StringHelper.AmountToWords((long) studentInfo?.IntimationMaster?.Balance!);
                }
                // Stops when the receipt template is null or empty.
                if (intimationInfo?.TransactionTemplate?.ReceiptTemplate?.Any() is not true)
                {
                    ToastService.ShowError(
                        "Invoice template is missing, please design the invoice template first, or contact with service provider.");
                    return;
                }
                
                // Overrides the fetched template's per-page count only for this print.
                if (SingleInvoicePerPage)
                {
                    intimationInfo.TransactionTemplate.TemplateMaster.ReportPerPage = 1;
                }

                // The browser-side "generateBulkInvoicePdf" function returns the PDF as a base64
                // string for the previewer.
                string base64Pdf = await JsRuntime.InvokeAsync<string>("generateBulkInvoicePdf", intimationInfo?.StudentInfos!, intimationInfo?.TransactionTemplate?.TemplateMaster!, intimationInfo?.TransactionTemplate?.ReceiptTemplate!);
                
                // Cleared first so the records cover only this print. Each student gets its master
                // id, the current staff id as both user fields, the current UTC time as text and
                // its existing PCount.
                RePrintUpdates.Clear();
                foreach (var studentInfo in intimationInfo.StudentInfos)
                {
                    RePrintUpdates.Add(new DtoForRePrintUpdate
                    {
                        StudentId = (studentInfo?.StudentId)!.Value,
                        MasterId = (studentInfo?.IntimationMaster?.MasterId)!.Value,
                        UserId = (AuthResponse?.EmployeeInfo?.StaffId)!.Value,
                        PUserId = (AuthResponse?.EmployeeInfo?.StaffId)!.Value,
                        DateTime = DateTime.UtcNow.ToString(),
                        PCount = (short) (studentInfo?.IntimationMaster?.PCount)!.Value,
                        IntimationType = IntimationType.MonthlyInvoice
                    });
                }

                // Closing the previewer opens the print confirmation; StateHasChanged requests the
                // render that makes the dialog appear.
                this.Previewer.OpenPreviewer(base64Pdf, "Invoice",onCloseCallback: () =>
                {
                    ShowPrintConfirmationDialog = true;
                    this.StateHasChanged();
                },false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                PdfSpinner = false;
            }
        }
        
        /// <summary>
        /// Prints one invoice by passing the same master id as both bounds, with the class of the
        /// loaded request. It builds no reprint records and sets no close callback, so a single
        /// print never opens the print confirmation.
        /// </summary>
        private async Task InvoicePrintAsync(int masterId)
        {
            try
            {
                PdfSpinner = true;
                
                DtoForIntimationInfo? intimationInfo = await TransactionClient.GetTransactionDetailsAsync(masterId, masterId, IntimationType.MonthlyInvoice, false, ClassIdForPdf);
                
                // A null fetch result throws here and ends in an error toast.
                foreach (var studentInfo in intimationInfo.StudentInfos)
                {
                studentInfo.InWords = StringHelper.AmountToWords((long) studentInfo?.IntimationMaster?.Balance!);
                }
                // Only a present but empty template list stops here; a null one does not match "is
                // false".
                if (intimationInfo?.TransactionTemplate?.ReceiptTemplate?.Any() is false)
                {
                    ToastService.ShowError(
                        "Invoice template is missing, please design the invoice template first, or contact with service provider.");
                    return;
                }

                string base64Pdf = await JsRuntime.InvokeAsync<string>("generateInvoicePdf", intimationInfo?.StudentInfos!, intimationInfo?.TransactionTemplate?.TemplateMaster!, intimationInfo?.TransactionTemplate?.ReceiptTemplate!);
                
                Previewer.OpenPreviewer(base64Pdf, "Invoice",null,false);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex,ToastService,null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                PdfSpinner = false;
            }
        }

        /// <summary>
        /// Sets Applicable on every loaded head to the checkbox state; ShiftChangedAsync calls it
        /// with true so all heads start selected.
        /// </summary>
        private void OnBulkAccountSetupChecked(bool isChecked)
        {
            CheckBulkAccountSetup = isChecked;
            StudentAccountSetupList.ForEach(x => x.Applicable = isChecked);
        }

        /// <summary>
        /// Opens the bulk reprocess confirmation for a request and resets its button.
        /// </summary>
        private void OpenBulkReprocessDialog(string requestId)
        {
            ShowBulkInvoiceReprocessConfirmation = true;
            // Any student id left from an earlier individual reprocess is cleared, so the bulk
            // request covers the whole request.
            BulkInvoiceReProcess.RequestId = requestId;
            BulkInvoiceReProcess.StudentId = default;
            BulkInvoiceReprocessConfirmationPrimaryBtnText = "Yes";
            DisableBulkInvoiceReprocessConfirmationPrimaryBtn = false;
        }

        /// <summary>
        /// On success, closes the dialog and reloads the request list. On failure the dialog stays
        /// open with the error shown, and the finally block re-enables "Yes" so the user can retry.
        /// </summary>
        private async Task HandleBulkReprocessConfirmationAsync(bool status)
        {
            try
            {
                if (status is false)
                {
                    ShowBulkInvoiceReprocessConfirmation = false;
                    return;
                }

                DisableBulkInvoiceReprocessConfirmationPrimaryBtn = true;
                BulkInvoiceReprocessConfirmationPrimaryBtnText = "Processing...";
                Response response = await BillingClient.ReProcessBulkInvoiceAsync(BulkInvoiceReProcess);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Bulk invoice reprocessed successfully");
                    ShowBulkInvoiceReprocessConfirmation = false;
                    await RefreshInvoiceRequestsAsync();
                    return;
                }
                
                ToastService.ShowError(response.Message);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableBulkInvoiceReprocessConfirmationPrimaryBtn = false;
                BulkInvoiceReprocessConfirmationPrimaryBtnText = "Yes";
            }
        }
        
        /// <summary>
        /// Targets one student of the loaded request. It writes into the same object the bulk
        /// dialog uses, which is why the bulk dialog clears StudentId.
        /// </summary>
        private void OpenIndividualReprocessDialog(int studentId)
        {
            ShowIndividualInvoiceReprocessConfirmation = true;
            BulkInvoiceReProcess.RequestId = RequestId;
            BulkInvoiceReProcess.StudentId = studentId;
            IndividualInvoiceReprocessConfirmationPrimaryBtnText = "Yes";
            DisableIndividualInvoiceReprocessConfirmationPrimaryBtn = false;
        }

        /// <summary>
        /// On success, reloads only the current request's rows and its print batches, keeping the
        /// stored class, instead of refreshing the request list.
        /// </summary>
        private async Task HandleIndividualReprocessConfirmationAsync(bool status)
        {
            try
            {
                if (status is false)
                {
                    ShowIndividualInvoiceReprocessConfirmation = false;
                    return;
                }

                DisableIndividualInvoiceReprocessConfirmationPrimaryBtn = true;
                IndividualInvoiceReprocessConfirmationPrimaryBtnText = "Processing...";
                Response response = await BillingClient.ReProcessBulkInvoiceAsync(BulkInvoiceReProcess);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess("Invoice reprocessed successfully");
                    ShowIndividualInvoiceReprocessConfirmation = false;
                    await LoadBulkInvoiceRequestDetailsAsync(BulkInvoiceReProcess.RequestId, ClassIdForPdf);
                    return;
                }
                
                ToastService.ShowError(response.Message);
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService, null);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                DisableIndividualInvoiceReprocessConfirmationPrimaryBtn = false;
                IndividualInvoiceReprocessConfirmationPrimaryBtnText = "Yes";
            }
        }

        /// <summary>
        /// Rows come from the details grid's SortedDataSource, so the export follows the grid's
        /// current order. The headers pair by position with the seven projected fields, and
        /// InvoiceStatus is written as its enum name. With no grid, the data is null.
        /// </summary>
        private (List<string> Columns, List<object> Data) PrepareExportData()
        {
            var dataSource = InvoiceRequestDetailsGridView?.SortedDataSource?.Select(x => new
            {
                x.MasterId,
                x.StudentId,
                x.FirstName,
                x.LastName,
                x.ClassName,
                x.RollNo,
                InvoiceStatus = x.InvoiceStatus.ToString()
            }).ToList<object>();

            List<string> columns = new()
            {
                "S.N.",
                "Student ID",
                "First Name",
                "Last Name",
                "Class",
                "Roll No.",
                "Invoice Status"
            };
            return (columns, dataSource);
        }
        
        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // The file name carries today's date converted to a Nepali date by the NepDate
            // extension.
            await ExportService.ExportToExcelAsync(columns, data, $"Bulk_Invoices_{DateTime.Now.ToNepaliDate()}");
        }
        
        /// <summary>
        /// False closes the dialog. True starts one reprint update per stored record through
        /// Task.Run without awaiting them, so the dialog closes at once whatever their outcome. The
        /// records stay in the list until the next bulk print clears it.
        /// </summary>
        private void OnPrintConfirmationDialogSubmit(bool status)
        {
            if (!status)
            {
                ShowPrintConfirmationDialog = false;
                return;
            }
            
            foreach (DtoForRePrintUpdate rePrintUpdate in RePrintUpdates)
            {
                Task.Run(async () =>
                {
                    await TransactionClient.UpdateTransactionRePrintAsync(rePrintUpdate);
                });
            }
                
            ShowPrintConfirmationDialog = false;
        }

        /// <summary>
        /// A row click loads details only when the submenu grants Read permission; otherwise it
        /// does nothing.
        /// </summary>
        private async Task OnRequestGridRowClickedAsync(DtoForBulkInvocieRequests invoiceRequest)
        {
            if(SubMenu.OperationPermissions?.Contains(PermissionType.Read) ?? false) {
                await LoadBulkInvoiceRequestDetailsAsync(invoiceRequest.RequestId.ToString(), invoiceRequest.ClassId);
            }
        }

        /// <summary>
        /// Bounds of one print batch as master id values, used as From and To in the bulk
        /// transaction-detail fetch.
        /// </summary>
        public class FromToRange
        {
            public int From { get; set; }
            public int To { get; set; }
        }
    }
}
