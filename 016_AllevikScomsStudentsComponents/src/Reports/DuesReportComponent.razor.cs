/*
 * Shows a dues report for one class or all classes of the current office, or a list of students
 * not yet admitted, and lets the user narrow it, export it, print reminder letters and send SMS.
 * Initialization loads office and login details from local storage and master data, then picks the
 * first level and class, which chains OnLevelChangedAsync into OnClassChangedAsync and
 * RefreshDuesListAsync. Server fetches replace StudentDuesLists, and every narrowing step runs
 * FilterDuesList, which rebuilds FilteredStudentDuesLists from it by amount, bill status and
 * student status. Exports and reminders read the grid's visible or sorted rows, while SMS goes to
 * the rows collected in StudentsSelectedToSendSms.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using System.Text.Json;
using IPreviewer = Allevik.Scoms.Shared.Interface.IPreviewer;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.Reports
{
    public partial class DuesReportComponent : ComponentBase
    {
        /// <summary>
        /// Injected services: TransactionClient supplies the report rows, MasterDataService the
        /// levels and classes, TemplateDesignClient the reminder template, and ExportService and
        /// Previewer the outputs.
        /// </summary>
        [Inject] public IMasterDataService MasterDataService { get; set; }
        [Inject] public IPreviewer Previewer { get; set; }
        [Inject] public ITemplateDesignClient TemplateDesignClient { get; set; }
        [Inject] public ISmsService SmsService { get; set; }
        [Inject] public IWebAssemblyHostEnvironment HostEnvironment { get; set; }
        [Inject] public IJSRuntime JSRuntime { get; set; }
        [Inject] public IExportService ExportService { get; set; }
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public StateContainerService ContainerService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Inject] public ITransactionClient TransactionClient { get; set; }

        /// <summary>
        /// Route values handed in by the parent; ApplicationUrl and MenuUrl get a leading slash
        /// before the sub-menu lookup in OnInitializedAsync.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }

        public DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// Unfiltered rows from the last server fetch, sorted by class, section and roll number;
        /// FilterDuesList never changes it, so clearing a filter needs no new fetch.
        /// </summary>
        public List<DtoForStudentDuesList> StudentDuesLists { get; set; }
        /// <summary>
        /// What the grid shows: StudentDuesLists after the amount, bill status and student status
        /// filters.
        /// </summary>
        public List<DtoForStudentDuesList> FilteredStudentDuesLists { get; set; }
        /// <summary>
        /// Reference to the rendered grid; exports and reminders read rows from it, so they follow
        /// the grid's own visible columns and sort order.
        /// </summary>
        public ScomsGridView<DtoForStudentDuesList> StudentDuesGridView { get; set; }

        public List<DtoForLevels> Levels { get; set; }
        public List<DtoForStudentClasses> Classes { get; set; }
        public List<DtoForStudentClasses> FilteredClasses { get; set; }
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Filled by the calculatePageSize script at startup.
        /// </summary>
        public int PageSize { get; set; }
        public short LevelId { get; set; } = 0;
        public short ClassId { get; set; } = 0;
        public bool IsAllClass { get; set; } = false;

        public bool ShowStudentTransactionDialog { get; set; } = false;
        public string StudentTransactionDialogTitle { get; set; }

        public int StudentId { get; set; }

        /// <summary>
        /// Bill status filter; values at or below BillStatus.None switch it off in FilterDuesList,
        /// and otherwise it is compared with each row's Status by enum name.
        /// </summary>
        public BillStatus BillStatus { get; set; } = 0;

        public bool ShowReminderDialog { get; set; } = false;
        public bool ShowFilterBlade { get; set; } = false;
        /// <summary>
        /// Label of the amount filter, rewritten by FilterDuesList to describe the active
        /// comparison and reset by ClearFilter.
        /// </summary>
        public string FilterText { get; set; } = "Filter by amount";
        public FilterType FilterType { get; set; } = FilterType.None;

        /// <summary>
        /// Amounts for the amount filter; ToFilterAmount is read only by FilterType.Between.
        /// </summary>
        public double FromFilterAmount { get; set; } = 0;
        public double ToFilterAmount { get; set; } = 0;
        public bool ShowMessageComposeDialog { get; set; } = false;

        public bool DisableMessageComposeDialogPrimaryBtn { get; set; } = false;

        public string MessageComposeDialogPrimaryBtnText { get; set; }

        /// <summary>
        /// Rows ticked for SMS; rows from FilteredStudentDuesLists are added here, and IsRowChecked
        /// tests membership in this list.
        /// </summary>
        public List<DtoForStudentDuesList> StudentsSelectedToSendSms { get; set; } = new();

        /// <summary>
        /// SMS text with {studentName}, {parentName} and {amount} placeholders, replaced per
        /// student when sending.
        /// </summary>
        public string MessageTemplate { get; set; }

        public SmsTemplateType SmsTemplateType { get; set; } = SmsTemplateType.Dues;

        public bool EnableSmsService { get; set; } = true;

        /// <summary>
        /// True shows the dues list and false the not-admitted list; this picks the endpoint in
        /// RefreshDuesListAsync and the titles used by exports.
        /// </summary>
        public bool IsDuesList { get; set; } = true;
        public bool IsAllChecked { get; set; } = false;

        /// <summary>
        /// Student status filter matched against each row's IsActive; it starts as the first key of
        /// the configured status list, and an empty value turns the test off.
        /// </summary>
        public string StudentStatus { get; set; } = ScomsConfig.StudentStatusList.Keys.FirstOrDefault();

        public bool ShowPdfSpinner { get; set; } = false;

        /// <summary>
        /// Reminder note, built from the Nepali date when the component is created.
        /// </summary>
        public string Note { get; set; } = "Please make the payment by " + NepaliDate.Now;

        /// <summary>
        /// Date passed to the dues endpoint only; it stays null until OnDateSelectAsync sets it.
        /// </summary>
        public string? DueDate { get; set; }


        /// <summary>
        /// Order matters here. OfficeDetail must be loaded before levels are filtered by its
        /// TypeId, and Classes must be set before OnLevelChangedAsync narrows them, which in turn
        /// selects a class and fetches the first report. With no levels, level id 0 is passed on.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails");
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
                var levels = await MasterDataService.GetLevelsAsync();
                // A null OfficeDetail matches only levels whose TypeId equals null.
                Levels = levels.Where(x => x.TypeId == OfficeDetail?.TypeId).ToList();
                Classes = await MasterDataService.GetClassesAsync();
                await OnLevelChangedAsync(Levels?.FirstOrDefault()?.LevelId ?? 0);
                // Sets MessageTemplate for the default Dues type, so the compose dialog opens with
                // text.
                OnSmsTypeChanged(SmsTemplateType);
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
        /// Fetches rows for ClassId from the endpoint chosen by IsDuesList, both for ScomsConfig's
        /// current year and office, sorts them and reapplies the local filters. On any failure the
        /// cached rows are cleared and a toast is shown.
        /// </summary>
        private async Task RefreshDuesListAsync()
        {
            try
            {
                ShowSpinner = true;
                StudentDuesLists = IsDuesList
                        ? await TransactionClient.GetDuesListAsync(ScomsConfig.UserYear, ScomsConfig.OfficeId, ClassId, 0, 0, DueDate)
                        : await TransactionClient.GetNotAdmittedStudentsAsync(ScomsConfig.UserYear, ScomsConfig.OfficeId, ClassId, 0, 0);
                // Sort key order is class, then section, then roll number, so class 3 section A
                // roll 2 comes before class 3 section B roll 1.
                StudentDuesLists = StudentDuesLists
                    .OrderBy(x => x.ClassId)
                    .ThenBy(x => x.SectionName)
                    .ThenBy(x => x.RollNo)
                    .ToList();
                // Reapplies the current amount and status filters to the new rows, so a fetch
                // keeps the user's filters.
                FilterDuesList();
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
                StudentDuesLists?.Clear();
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
                StudentDuesLists?.Clear();
            }
            finally
            {
                ShowSpinner = false;
                // Forces a render after the spinner flag resets, since this also runs from chained
                // calls and not only directly from a UI event.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Rebuilds FilteredStudentDuesLists from StudentDuesLists in two passes: first the amount
        /// filter chosen by FilterType, then bill status and student status. It reads only local
        /// data, so status and amount changes need no server call.
        /// </summary>
        private void FilterDuesList()
        {
            var previousFilteredStudents = StudentDuesLists.ToList();

            // Each arm assigns FilterText and then compares it with itself, which is always true;
            // that only updates the label, and the balance test decides. The label is set once per
            // row checked, so with no rows it is left as it was. Example: Between with 500 and
            // 1000 keeps a balance of 750 and drops 1200, and Contains with 50 keeps 1500 because
            // "1500" contains "50". FilterType.None keeps every row.
            previousFilteredStudents = previousFilteredStudents.Where(x =>
            {
                return FilterType switch
                {
                    FilterType.GreaterThan => (FilterText = $"Filter by amount greater than {FromFilterAmount}") == FilterText &&
                                              x.Balance > FromFilterAmount,

                    FilterType.LessThan => (FilterText = $"Filter by amount less than {FromFilterAmount}") == FilterText &&
                                           x.Balance < FromFilterAmount,

                    FilterType.EqualTo => (FilterText = $"Filter by amount equal to {FromFilterAmount}") == FilterText &&
                                          x.Balance == FromFilterAmount,

                    FilterType.NotEqualTo => (FilterText = $"Filter by amount not equal to {FromFilterAmount}") == FilterText &&
                                             x.Balance != FromFilterAmount,

                    FilterType.GreaterThanOrEqualTo => (FilterText = $"Filter by amount greater than or equal to {FromFilterAmount}") == FilterText &&
                                                       x.Balance >= FromFilterAmount,

                    FilterType.LessThanOrEqualTo => (FilterText = $"Filter by amount less than or equal to {FromFilterAmount}") == FilterText &&
                                                    x.Balance <= FromFilterAmount,

                    FilterType.Between => (FilterText = $"Filter by amount between {FromFilterAmount} and {ToFilterAmount}") == FilterText &&
                                          x.Balance >= FromFilterAmount && x.Balance <= ToFilterAmount,

                    FilterType.Contains => (FilterText = $"Filter by amount containing {FromFilterAmount}") == FilterText &&
                                           x.Balance.ToString().Contains(FromFilterAmount.ToString()!),

                    FilterType.BeginsWith => (FilterText = $"Filter by amount starting with {FromFilterAmount}") == FilterText &&
                                             x.Balance.ToString().StartsWith(FromFilterAmount.ToString()!),

                    FilterType.EndsWith => (FilterText = $"Filter by amount ending with {FromFilterAmount}") == FilterText &&
                                           x.Balance.ToString().EndsWith(FromFilterAmount.ToString()!),

                    _ => true
                };
            }).ToList();

            // There are three cases. Bill status at or below None with a student status filters by
            // IsActive only. Bill status above None filters by Status name, and also by IsActive
            // when a student status is set. Otherwise rows pass unchanged. Example: UnPaid with an
            // empty student status keeps rows whose Status is "UnPaid".
            var filteredStudents = BillStatus switch
            {
                <= BillStatus.None when !string.IsNullOrWhiteSpace(StudentStatus) => previousFilteredStudents.Where(x => x.IsActive == StudentStatus)
                    .ToList(),

                _ => BillStatus > BillStatus.None && !string.IsNullOrWhiteSpace(StudentStatus) ?
                    previousFilteredStudents.Where(x => x.IsActive == StudentStatus && x.Status == BillStatus.ToString())
                    .ToList() :
                    BillStatus > BillStatus.None ?
                    previousFilteredStudents.Where(x => x.Status == BillStatus.ToString()).ToList() :
                    previousFilteredStudents

            };

            FilteredStudentDuesLists = filteredStudents;
        }

        /// <summary>
        /// Narrows Classes to the office type and the chosen level, picks a class and refetches. A
        /// null OfficeDetail leaves FilteredClasses empty, and a null Classes leaves it null.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            FilteredClasses = Classes
                ?.Where(x => OfficeDetail != null && x.TypeId == (int)OfficeDetail.TypeId && x.LevelId == LevelId)
                .ToList();
            // With All Classes checked, or when the level has no classes, ClassId is 0, the value
            // used for all classes.
            ClassId = IsAllClass ? (short)0 : (FilteredClasses?.FirstOrDefault()?.ClassId ?? 0);
            await OnClassChangedAsync(ClassId);
        }

        private async Task OnClassChangedAsync(short classId)
        {
            ClassId = classId;
            await RefreshDuesListAsync();
        }

        private async Task GoToProfileAsync(int id)
        {
            // The student id is stored in the shared state container as a string before navigating
            // to the student profile route; a missing route falls back to an empty URL.
            await ContainerService.SetValueAsync("studentId", id.ToString());
            NavigationManager.NavigateTo(MenuService.GetApplicationAndMainMenuUrl("students", "studentProfile") ?? "", false, false);
        }

        /// <summary>
        /// Checking fetches all classes with ClassId 0. Unchecking returns to the first class of
        /// the current level, so it relies on FilteredClasses already set by OnLevelChangedAsync.
        /// </summary>
        private async Task AllClassCheckedAsync(bool isChecked)
        {
            IsAllClass = isChecked;
            if (isChecked)
            {
                ClassId = 0;
            }
            else
            {
                ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
            }

            await RefreshDuesListAsync();
        }
        /// <summary>
        /// Stores the student for the transaction dialog and titles it with the name plus "'s
        /// Transactions".
        /// </summary>
        private void OpenStudentTransactionComponent(int studentId, string studentName)
        {
            StudentId = studentId;
            ShowStudentTransactionDialog = true;
            StudentTransactionDialogTitle = studentName + "'s Transactions";
        }

        /// <summary>
        /// The argument is inverted: a checked box means the not-admitted list. Switching to that
        /// list resets BillStatus to 0 and empties StudentStatus, which turns off the student
        /// status test. Switching back restores the first student status but leaves BillStatus at
        /// 0.
        /// </summary>
        private async Task OnDuesCheckedAsync(bool isDuesList)
        {
            IsDuesList = !isDuesList;
            if (!IsDuesList)
            {
                BillStatus = 0;
                StudentStatus = string.Empty;
            }
            else
            {
                StudentStatus = ScomsConfig.StudentStatusList.Keys.FirstOrDefault();
            }
            await RefreshDuesListAsync();
        }

        /// <summary>
        /// Filters locally without a fetch; the short await lets Blazor render once with the
        /// spinner shown before it is turned off.
        /// </summary>
        private async Task OnBillStatusChangedAsync(BillStatus billStatus)
        {
            ShowSpinner = true;
            BillStatus = billStatus;
            FilterDuesList();
            await Task.Delay(10);
            ShowSpinner = false;
        }

        /// <summary>
        /// Takes the headings of the grid's visible columns and its visible rows, so exports match
        /// what the grid shows; with no grid both lists are empty.
        /// </summary>
        private (List<string> Columns, List<object> Data) PrepareExportData()
        {
            var columns = StudentDuesGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList() ?? [];
            var data = StudentDuesGridView?.GetVisibleData() ?? [];

            return (columns!, data!);
        }

        private async Task ExportToPdfAsync()
        {
            try
            {
                var (columns, data) = PrepareExportData();
                // Errors are written to the browser console and rethrown, where other actions here
                // show a toast.
                await ExportService.ExportToPdfAsync(columns, data, null, IsDuesList ? "Dues List" : "Not Admitted Students");
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();
            // The file name uses the selected class name, or All_Classes when ClassId is 0; a
            // class named 5 gives Student_Ledger_5.
            await ExportService.ExportToExcelAsync(columns, data, ClassId > 0 ? "Student_Ledger_" + FilteredClasses.FirstOrDefault(x => x.ClassId == ClassId)?.ClassName : "Student_Ledger_All_Classes", null, IsDuesList ? "Dues List" : "Not Admitted Students");
        }

        private bool DisableExportBtn()
        {
            // True when the filtered list is null or empty.
            return FilteredStudentDuesLists is not { } || !FilteredStudentDuesLists.Any();
        }

        private void DisplayReminderDialog()
        {
            ShowReminderDialog = true;
        }

        /// <summary>
        /// A false status is a cancel and only closes the dialog. On confirm it loads the office's
        /// default reminder template, turns the grid's sorted rows into reminder records and has
        /// the duesReminderPdf script render them for the previewer. A template without receipt
        /// content shows an error instead.
        /// </summary>
        private async Task GenerateTemplate(bool status)
        {
            if (status)
            {
                try
                {
                    ShowReminderDialog = false;
                    ShowPdfSpinner = true;
                    var transactionTemplate = await TemplateDesignClient.GetDefaultTemplateAsync(ScomsConfig.OfficeId, TemplateType.Reminder);
                    if (transactionTemplate?.ReceiptTemplate is not null && transactionTemplate.ReceiptTemplate.Any())
                    {
                        // Uses the grid's SortedDataSource, so reminders come out in the grid's
                        // current order and filter. RollNo is cast to int, and CreatedBy joins
                        // first and last name with a space, leaving blanks where they are missing.
                        var reminderDuesDtos = StudentDuesGridView?.SortedDataSource.Select(x => new ReminderDuesDto
                        {
                            StudentId = x.StudentId,
                            StudentName = x.Name,
                            ClassName = x.ClassName,
                            SectionName = x.SectionName,
                            RollNo = (int)x.RollNo,
                            Dues = x.Balance,
                            FatherName = x.ParentName,
                            Note = Note,
                            CreatedDate = DateTime.Now.ToNepaliDate().ToString(default(DateFormats), default(Separators), true),
                            CreatedBy = $"{AuthResponse?.EmployeeInfo?.FirstName} {AuthResponse?.EmployeeInfo?.LastName}",
                        }).ToList();

                        // The script returns a string that the previewer opens under the Dues
                        // Reminder title.
                        var reminder = await JsRuntime.InvokeAsync<string>("duesReminderPdf", reminderDuesDtos, transactionTemplate?.TemplateMaster, transactionTemplate?.ReceiptTemplate);

                        Previewer.OpenPreviewer(reminder, "Dues Reminder");
                    }
                    else
                    {
                        ToastService.ShowError("Reminder template is missing, please design the reminder template first, or contact with service provider.");
                    }
                }
                catch (HttpRequestException ex)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                }
                catch (JSException)
                {
                    // Script failures get a fixed message, not the script's own one.
                    ToastService.ShowError("Error occurred while generating the template.");
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    ShowPdfSpinner = false;
                }
            }
            else
            {
                ShowReminderDialog = false;
            }
        }

        private bool DisableReminderBtn()
        {
            // Reminders are allowed only for the dues list, with the UnPaid bill status and at
            // least one row in the grid.
            return StudentDuesGridView?.SortedDataSource is not ({ } x) || !x.Any() || !IsDuesList || BillStatus != BillStatus.UnPaid;
        }

        /// <summary>
        /// Amounts must be positive: a single bound for most comparisons and both bounds for
        /// Between, so a zero amount cannot be applied from the blade.
        /// </summary>
        private bool DisableFilterBladePrimaryBtn()
        {
            if (FilterType == FilterType.Between)
            {
                return FromFilterAmount <= 0 || ToFilterAmount <= 0;
            }

            return FromFilterAmount <= 0;
        }

        /// <summary>
        /// Confirm reapplies the filters with the blade's current FilterType and amounts; both
        /// paths close the blade.
        /// </summary>
        private void SubmitFilterBlade(bool status)
        {
            if (!status)
            {
                ShowFilterBlade = false;
            }
            else
            {
                FilterDuesList();
                ShowFilterBlade = false;
            }
        }

        /// <summary>
        /// Resets to no amount filter and the default label, then refilters so the status filters
        /// still apply.
        /// </summary>
        private void ClearFilter()
        {
            FilterText = "Filter by amount";
            FilterType = FilterType.None;
            FromFilterAmount = 0;
            ToFilterAmount = 0;
            FilterDuesList();
        }

        /// <summary>
        /// Resets the send button each time the dialog opens.
        /// </summary>
        private void DisplayMessageComposeDialog()
        {
            ShowMessageComposeDialog = true;
            DisableMessageComposeDialogPrimaryBtn = false;
            MessageComposeDialogPrimaryBtnText = "Send";
        }

        /// <summary>
        /// Sends one SMS per selected row, one after another, to the parent's phone number, filling
        /// the template placeholders from that row. If a send throws, earlier messages are already
        /// out, the selection is kept and the dialog stays open. Success clears the selection and
        /// closes the dialog. The button is re-enabled either way.
        /// </summary>
        private async Task SendIndividualAndBulkSmsAsync(bool status)
        {
            if (!status)
            {
                ShowMessageComposeDialog = false;
            }
            else
            {
                try
                {
                    DisableMessageComposeDialogPrimaryBtn = true;
                    MessageComposeDialogPrimaryBtnText = "Sending...";

                    foreach (var student in StudentsSelectedToSendSms)
                    {
                        // Example: a balance of 2500 turns {amount} into "2500" through double
                        // ToString.
                        var messageTemplate = MessageTemplate.Replace("{studentName}", student?.Name).Replace("{parentName}", student?.ParentName).Replace("{amount}", student?.Balance.ToString());
                        await SmsService.SendSmsAsync([student?.ParentPhoneNo], messageTemplate);
                    }
                    ToastService.ShowSuccess("Message sent successfully");
                    StudentsSelectedToSendSms?.Clear();
                    ShowMessageComposeDialog = false;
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
                    DisableMessageComposeDialogPrimaryBtn = false;
                    MessageComposeDialogPrimaryBtnText = "Send";
                }

            }
        }

        private void OnSmsTypeChanged(SmsTemplateType smsTemplateType)
        {
            SmsTemplateType = smsTemplateType;
            // Any type other than Dues or Invoice leaves an empty template.
            MessageTemplate = smsTemplateType switch
            {
                SmsTemplateType.Dues => "Dear {parentName}, we are writing to remind you that {studentName} academic dues of Rs {amount} are still pending and require your attention.",
                SmsTemplateType.Invoice => "Dear {studentName}, your invoice dues is Rs: {amount}",
                _ => ""
            };
        }

        /// <summary>
        /// Clears first, then adds every row of the filtered list, not the whole fetched list, so
        /// ticking twice does not duplicate rows.
        /// </summary>
        private void OnGlobalCheckBoxChanged(bool isChecked)
        {
            IsAllChecked = isChecked;
            StudentsSelectedToSendSms.Clear();
            if (IsAllChecked)
            {
                StudentsSelectedToSendSms.AddRange(FilteredStudentDuesLists);
            }
        }

        /// <summary>
        /// Add does not check for an existing entry, and Remove drops the first match by the DTO's
        /// equality.
        /// </summary>
        private void OnCheckBoxChanged(DtoForStudentDuesList studentInfo, bool isChecked)
        {
            if (isChecked)
            {
                StudentsSelectedToSendSms.Add(studentInfo);
            }
            else
            {
                StudentsSelectedToSendSms.Remove(studentInfo);
            }
        }

        /// <summary>
        /// Uses the same equality as Remove.
        /// </summary>
        private bool IsRowChecked(DtoForStudentDuesList studentDue)
        {
            return StudentsSelectedToSendSms.Contains(studentDue);
        }

        /// <summary>
        /// Same local refilter and spinner pattern as OnBillStatusChangedAsync.
        /// </summary>
        private async Task StudentStatusChangedAsync(string status)
        {
            StudentStatus = status;
            ShowSpinner = true;
            FilterDuesList();
            await Task.Delay(10);
            ShowSpinner = false;
        }

        /// <summary>
        /// A new due date needs a server fetch, since DueDate is sent to the dues endpoint; it has
        /// no effect on the not-admitted list.
        /// </summary>
        private async Task OnDateSelectAsync(string date)
        {
            DueDate = date;
            await RefreshDuesListAsync();
        }

    }
}
