/*
 * Sends bulk text messages to parents and staff, either one typed text for a chosen audience or
 * per-row texts imported from a spreadsheet. Initialization reads the signed-in user's info from
 * local storage, picks their first office and narrows the classes to that office's type. The
 * office, class, section and "all" handlers update OfficeId, ClassId and SectionId, then reload
 * the parent grid through LoadParentsWithStudentsAsync and FilterParents, which reset the parent
 * selection each time. SendSmsAsync builds the number list from the audience and current
 * selections and sends it with the typed text. The import path reads the first sheet into
 * PhoneNumberAndSMSList, validates it, and OnImportBtnSubmitAsync sends one batch per distinct
 * message text.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.ExcelService;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.FileUpload;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Utilities.Components.SmsPortal;

public partial class SmsSenderComponent : ComponentBase
{
    #region Injections
    [Inject]
    public IExcelFileManager ExcelFileManager { get; set; }

    [Inject]
    public JsInteropService JsInteropService { get; set; }

    [Inject]
    public IMasterDataService MasterDataService { get; set; }

    [Inject]
    public IOfficeClient OfficeClient { get; set; }

    [Inject]
    public IUserOfficeClient UserOfficeClient { get; set; }

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; }

    [Inject]
    public IParentClient ParentClient { get; set; }

    [Inject]
    public IEmployeeInfoClient EmployeeInfoClient { get; set; }

    [Inject]
    public ISmsService SmsService { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }
    #endregion

    #region Parameters
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    #endregion

    #region Variables
    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowSpinner { get; set; }
    public string TextMessage { get; set; }
    public Audience AudienceType { get; set; }
    /// <summary>
    /// Filled by SendSmsAsync just before sending; for an audience the switch does not list, the
    /// previous list is reused as it is.
    /// </summary>
    public List<string> PhoneNumberList { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }
    public List<DtoForStudentClasses> Classes { get; set; }
    public List<DtoForStudentSection> Sections { get; set; }
    public List<DtoForStudentClasses> FilteredClasses { get; set; }
    public List<DtoForStudentSection> FilteredSections { get; set; }

    // Parent's data
    public List<DtoForParentWithStudent> ListOfSelectedParents { get; set; } = new List<DtoForParentWithStudent>();
    public List<DtoForParentWithStudent> FilteredParentWithStudents { get; set; } = new(); // bus stop filter
    /// <summary>
    /// OfficeId, ClassId and SectionId are passed straight to the parent query; 0 is the value set
    /// by each "all" checkbox and by the All audience.
    /// </summary>
    public short OfficeId { get; set; }
    public short ClassId { get; set; }
    public short SectionId { get; set; }
    public bool DisablePrimaryBtn { get; set; }
    public string PrimaryBtnText { get; set; }
    /// <summary>
    /// Raw result of the last parent query; FilterParents derives FilteredParentWithStudents and
    /// the selection from it, so it has to be loaded before the bus stop checkbox is used.
    /// </summary>
    public IEnumerable<DtoForParentWithStudent> ParentWithStudents { get; set; }

    // Staff's data
    public List<DtoForEmployeeDashboard> Employees { get; set; }
    /// <summary>
    /// After a load this holds the same objects as Employees but in its own list, so clearing or
    /// removing selections leaves Employees intact.
    /// </summary>
    public List<DtoForEmployeeDashboard> ListOfSelectedEmployees { get; set; } = new List<DtoForEmployeeDashboard>();
    public List<DtoForUserOffice> UserOffices { get; set; }
    public bool ShowGridSpinner { get; set; }
    public DtoForOfficeDetail OfficeDetail { get; set; }
    public bool IsBusStopOnly { get; set; }
    public bool ShowImportSpinner { get; set; }
    /// <summary>
    /// Set by ImportSMSAsync from ValidateSMSImport; it is empty when every row passed.
    /// </summary>
    public List<string> ExcelErrorMsgs { get; set; }
    public List<ExcelSheetData> ExcelSheetData { get; set; }
    /// <summary>
    /// Rows of the current import; cleared at the start of each import and after each submit, but
    /// kept when the panel is cancelled.
    /// </summary>
    public List<PhoneNumberAndSMS> PhoneNumberAndSMSList { get; set; } = new();
    /// <summary>
    /// These must equal the spreadsheet header text exactly, asterisk included; a cell under any
    /// other header is not matched and its value stays null.
    /// </summary>
    private const string PhoneNumberKey = "PhoneNumber*";
    private const string MessageKey = "Message*";
    public bool ShowImportSmsPanel { get; set; }
    public string ImportSmsPanelPrimaryBtnText { get; set; }
    public bool DisableImportSmsPanelPrimaryBtn { get; set; }

    #endregion

    #region LifeCycle Methods
    /// <summary>
    /// The steps depend on each other in order: the office list needs the staff id from the stored
    /// auth info, the office detail needs OfficeId, and the class filter needs that detail's
    /// TypeId. Any failure skips the remaining steps, leaves later fields unset and only shows a
    /// toast.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);

            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
            UserOffices = await UserOfficeClient.GetUserOfficesAsync((short)AuthResponse?.EmployeeInfo?.StaffId).ConfigureAwait(false);
            // A user with no offices falls back to OfficeId 0, the same value used for "all
            // offices".
            OfficeId = UserOffices.FirstOrDefault()?.OfficeId ?? 0;
            OfficeDetail = await OfficeClient.GetOfficeDetailAsync(OfficeId).ConfigureAwait(false);

            Classes = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
            Sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);


            // Only classes whose TypeId matches the office type are offered; FilteredSections is
            // not filled here, only by OnClassChangedAsync.
            FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
            ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;

            DisablePrimaryBtn = false;
            PrimaryBtnText = "Send";
            AudienceType = Audience.All;
            TextMessage = string.Empty;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        finally
        {
            // Runs on success and on both error paths, so the spinner never stays on.
            ShowSpinner = false;
        }

    }

    #endregion

    #region DataLoaders
    /// <summary>
    /// Uses the current OfficeId, ClassId and SectionId, so callers set those first; FilterParents
    /// then replaces any manual parent choices with the whole filtered list.
    /// </summary>
    private async Task LoadParentsWithStudentsAsync()
    {
        try
        {
            ShowGridSpinner = true;
            ParentWithStudents = await ParentClient.GetParentsWithStudentsAsync(ScomsConfig.UserYear, OfficeId, ClassId, SectionId).ConfigureAwait(false);
            FilterParents();
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        finally
        {
            ShowGridSpinner = false;
        }
    }
    /// <summary>
    /// Every loaded employee starts out selected, and ToList gives the selection its own list
    /// separate from Employees.
    /// </summary>
    private async Task LoadEmployeesAsync()
    {
        try
        {
            ShowGridSpinner = true;
            Employees = await EmployeeInfoClient.EmployeeInfoesAsync(ScomsConfig.OfficeId, 1).ConfigureAwait(false);
            ListOfSelectedEmployees = Employees.ToList();
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        finally
        {
            ShowGridSpinner = false;
        }
    }
    #endregion

    #region Office, class and section changed
    /// <summary>
    /// ClassId and SectionId keep their earlier values here; only the offered classes change before
    /// the reload.
    /// </summary>
    private async Task OnOfficeChangedAsync(short officeId)
    {
        try
        {
            OfficeId = officeId;
            OfficeDetail = await OfficeClient.GetOfficeDetailAsync(OfficeId).ConfigureAwait(false);
            FilteredClasses = Classes.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();
            await LoadParentsWithStudentsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
    }
    private async Task AllOfficeCheckedAsync(bool isChecked)
    {
        // Checked means 0; unchecked returns to the user's first office.
        OfficeId = isChecked ? (short)0 : UserOffices.FirstOrDefault()?.OfficeId ?? 0;
        // Both branches offer every class rather than those of one office type, and ClassId moves
        // to the first of them.
        FilteredClasses = Classes.ToList();
        ClassId = FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Sections are narrowed to the new class and SectionId moves to its first section, or 0 when
    /// it has none, before a single reload; AudienceTypeChangedAsync reuses this to refresh the
    /// parents.
    /// </summary>
    private async Task OnClassChangedAsync(short classId)
    {
        ClassId = classId;
        FilteredSections = Sections.Where(x => x.ClassID == classId).ToList();
        SectionId = FilteredSections.FirstOrDefault()?.SectionID ?? 0;
        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

    private async Task AllClassCheckedAsync(bool isChecked)
    {
        // Unchecking returns to the first offered class, not to the class picked before.
        ClassId = isChecked ? (short)0 : FilteredClasses.FirstOrDefault()?.ClassId ?? 0;
        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

    private async Task OnSectionChangedAsync(short sectionId)
    {
        SectionId = sectionId;
        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

   

    private async Task AllSectionCheckedAsync(bool isChecked)
    {
        // Reads FilteredSections, which only OnClassChangedAsync fills, so a class change has to
        // come first.
        SectionId = isChecked ? (short)0 : FilteredSections.FirstOrDefault()?.SectionID ?? 0;
        await LoadParentsWithStudentsAsync().ConfigureAwait(false);
    }

    private async Task SendSmsAsync()
    {
        try
        {
            DisablePrimaryBtn = true;
            PrimaryBtnText = "Sending...";
            // Father and Mother both take each selected parent's primary contact number, whichever
            // parent that is. The All case ignores the grids and queries parents and staff again.
            PhoneNumberList = AudienceType switch
            {
                Audience.All => await GetAllPhoneNumbersAsync().ConfigureAwait(false),
                Audience.Staff or Audience.Teacher => ListOfSelectedEmployees.Select(x => x.MobileNo).ToList(),
                Audience.Father or Audience.Mother => GetPrimaryContactNumbers(ListOfSelectedParents),
                _ => PhoneNumberList
            };

            // This return still runs the finally block, so the button is re-enabled and its text
            // restored.
            if (PhoneNumberList == null || !PhoneNumberList.Any())
            {
                ToastService.ShowError("No phone numbers found.", useAlertContainer: true);
                return;
            }

            // One call carries every number with the same text.
            var response = await SmsService.SendSmsAsync(PhoneNumberList, TextMessage).ConfigureAwait(false);

            if (response.Error)
            {
                ToastService.ShowError(response.Message, useAlertContainer: true);
                return;
            }
            // Message and audience are reset only on success; after an error response the typed
            // text stays for a retry.
            ToastService.ShowSuccess(response.Message);
            TextMessage = string.Empty;
            AudienceType = Audience.All;
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        finally
        {
            DisablePrimaryBtn = false;
            PrimaryBtnText = "Send";
        }


    }

    /// <summary>
    /// Queries parents again with the current OfficeId, ClassId and SectionId instead of using the
    /// grid, so the bus stop filter and checkbox choices do not apply. Errors are shown and yield
    /// an empty list, which lets GetAllPhoneNumbersAsync still send to staff.
    /// </summary>
    private async Task<List<string>> GetParentsPhoneNumbersAsync()
    {
        List<string> parentNumbers = new List<string>();
        try
        {
            var parents = await ParentClient.GetParentsWithStudentsAsync(ScomsConfig.UserYear, OfficeId, ClassId, SectionId).ConfigureAwait(false);
            parentNumbers = GetPrimaryContactNumbers(parents.ToList());
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);

        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        return parentNumbers;
    }
    private async Task<List<string>> GetStaffsPhoneNumbersAsync()
    {
        List<string> staffNumbers = new List<string>();
        try
        {
            var staffs = await EmployeeInfoClient.EmployeeInfoesAsync((int)ScomsConfig.OfficeId, 0).ConfigureAwait(false);
            // Numbers are trimmed; a missing MobileNo stays null in the list.
            staffNumbers = staffs.Select(x => x.MobileNo?.Trim()).ToList();
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);

        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);

        }
        return staffNumbers;
    }
    private async Task<List<string>> GetAllPhoneNumbersAsync()
    {
        List<string> allPhoneNumbers = new List<string>();
        try
        {
            // Both requests are started before either is awaited, so they run at the same time.
            var parentPhoneNumbersTask = GetParentsPhoneNumbersAsync();
            var staffPhoneNumbersTask = GetStaffsPhoneNumbersAsync();

            await Task.WhenAll(parentPhoneNumbersTask, staffPhoneNumbersTask).ConfigureAwait(false);

            // Result does not block here because WhenAll has already finished; both helpers catch
            // their own errors, so each yields at least an empty list.
            var parentPhoneNumbers = parentPhoneNumbersTask.Result;
            var staffPhoneNumbers = staffPhoneNumbersTask.Result;
            // Parent numbers come first and duplicates are not removed, so a number held by both a
            // parent and a staff member appears twice.
            allPhoneNumbers = parentPhoneNumbers.Concat(staffPhoneNumbers).ToList();
        }
        catch (HttpRequestException ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);

        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);

        }
        return allPhoneNumbers;
    }

    private async Task AudienceTypeChangedAsync(Audience audience)
    {
        AudienceType = audience;
        // All clears the three ids to 0 without a reload; the All send path queries its own data
        // at send time.
        if (audience == Audience.All)
        {
            OfficeId = 0;
            ClassId = 0;
            SectionId = 0;
            return;
        }

        switch (audience)
        {
            case Audience.Father:
            case Audience.Mother:
                // Going through the class handler recomputes the sections and resets SectionId to
                // the class's first section before the parents reload.
                await OnClassChangedAsync(ClassId).ConfigureAwait(false);
                break;
            case Audience.Staff:
            case Audience.Teacher:
                await LoadEmployeesAsync().ConfigureAwait(false);
                break;
            default:
                break;
        }

    }
    #endregion


    #region  ListOfSelectedParents Operation
    /// <summary>
    /// Changes the selection list only. Remove finds the entry through the DTO's Equals, and the
    /// rows are the same objects FilterParents copied in.
    /// </summary>
    private void ParentCheckedChanged(bool isChecked, DtoForParentWithStudent parent)
    {
        if (isChecked)
        {
            ListOfSelectedParents.Add(parent);

        }
        else
        {
            ListOfSelectedParents.Remove(parent);
        }
    }

    private void AllParentCheckedChanged(bool isChecked)
    {
        if (isChecked)
        {
            // This selects every parent visible after the bus-stop filter.
            ListOfSelectedParents = FilteredParentWithStudents.ToList();
        }
        else
        {
            ListOfSelectedParents.Clear();
        }
    }
    /// <summary>
    /// Takes the mother's number when PrimaryContact is Mother and the father's otherwise, e.g. a
    /// parent whose PrimaryContact is Father yields FatherMobileNo even for the Mother audience.
    /// Empty input gives an empty list, and null numbers are kept.
    /// </summary>
    private static List<string> GetPrimaryContactNumbers(List<DtoForParentWithStudent> parents)
    {
        return parents
            .Select(parent => parent.PrimaryContact == PrimaryContact.Mother ? parent.MotherMobileNo : parent.FatherMobileNo)
            .ToList();
    }

    private void FilterParents()
    {
        // When IsBusStopOnly is set, only parents with BusStopId above zero pass, e.g. rows with
        // BusStopId 0, 3 and 5 leave two. The selection is then reset to all that passed.
        FilteredParentWithStudents = IsBusStopOnly ? ParentWithStudents.Where(x => x.BusStopId > 0).ToList() : ParentWithStudents.ToList();
        ListOfSelectedParents = FilteredParentWithStudents.ToList();
    }

    private void OnBusStopCheckChanged(bool isChecked)
    {
        IsBusStopOnly = isChecked;
        FilterParents();
    }
    #endregion

    #region  ListOfSelectedEmployeees Operation

    /// <summary>
    /// ToList makes a new list, so the Clear in the other branch cannot empty Employees.
    /// </summary>
    private void AllStaffCheckedChanged(bool isChecked)
    {
        if (isChecked)
        {
            ListOfSelectedEmployees = Employees.ToList();
        }
        else
        {
            ListOfSelectedEmployees.Clear();
        }
    }

    private void StaffCheckedChanged(bool isChecked, DtoForEmployeeDashboard staff)
    {
        if (isChecked)
        {
            ListOfSelectedEmployees.Add(staff);
        }
        else
        {
            ListOfSelectedEmployees.Remove(staff);
        }
    }
    #endregion

    private async Task DownloadExcelTemplateAsync()
    {
        // Passes the download name and the template's path to the JS interop service.
        await JsInteropService.DownloadFile("bulk-sms-import-template", "/bulk-sms-import-template.xlsx").ConfigureAwait(false);
    }

    private async Task ImportSMSAsync(InputFileChangeEventArgs arg)
    {
        try
        {
            ShowImportSpinner = true;
            PhoneNumberAndSMSList.Clear();
            var file = arg.File;
            using var memoryStream = new MemoryStream();
            // OpenReadStream refuses files above 512000 bytes, which ends in the catch as a toast.
            // The upload is copied into memory and rewound to position 0 so the reader starts at
            // the first byte.
            await file.OpenReadStream(512000).CopyToAsync(memoryStream).ConfigureAwait(false);
            memoryStream.Position = 0;
            ExcelSheetData = ExcelFileManager.ReadSheetData(file.ContentType, memoryStream);
            // Only the first sheet is read; a workbook with no sheets gives no rows, and the
            // validator then reports that no data was found.
            var rows = ExcelSheetData.FirstOrDefault()?.Rows;
            foreach (var row in rows ?? new List<RowData>())
            {
                var phoneNumber = row.Cells.FirstOrDefault(x => x.Column.ColumnName == PhoneNumberKey)?.Data.ToString();
                var message = row.Cells.FirstOrDefault(x => x.Column.ColumnName == MessageKey)?.Data.ToString();

                // A row is kept even when a cell is missing, with null in that field, so
                // ValidateSMSImport can report it.
                PhoneNumberAndSMSList.Add(new PhoneNumberAndSMS { PhoneNumber = phoneNumber, Message = message });
            }
            ExcelErrorMsgs = ValidateSMSImport(PhoneNumberAndSMSList);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, useAlertContainer: true);
        }
        finally
        {
            ShowImportSpinner = false;
        }
    }

    /// <summary>
    /// Reports every problem instead of stopping at the first, with one message per failed check.
    /// </summary>
    private static List<string> ValidateSMSImport(List<PhoneNumberAndSMS> smsAndPhoneNumber)
    {
        List<string> errorMessages = new List<string>();

        //if there is no any data to import
        if (smsAndPhoneNumber == null || !smsAndPhoneNumber.Any())
        {
            errorMessages.Add("No SMS data found in the excel file.");
            return errorMessages;
        }

        // Loop through each SMS
        for (int i = 0; i < smsAndPhoneNumber.Count; i++)
        {
            var sms = smsAndPhoneNumber.ElementAt(i);
            // The index is shifted by two because spreadsheet rows count from 1 and row 1 holds
            // the headers; index 0 is row 2 and index 4 is row 6.
            int rowNumber = i + 2; // row 2

            // Check if phone number is null 
            if (string.IsNullOrWhiteSpace(sms.PhoneNumber))
            {
                errorMessages.Add($"Column: {PhoneNumberKey}, row {rowNumber} : {PhoneNumberKey} is empty.");
            }

            // Check if phone number is not 10 digits
            if (sms.PhoneNumber is not null && sms.PhoneNumber.Length != 10)
            {
                // Length counts characters, not digits: "98765" has 5 and fails, "+919876543210"
                // has 13 and fails, and three spaces fail both this check and the empty check.
                errorMessages.Add($"Column: {PhoneNumberKey}, row {rowNumber} : {PhoneNumberKey} should be 10 digits.");
            }
            // Check if message is null 
            if (string.IsNullOrWhiteSpace(sms.Message))
            {
                errorMessages.Add($"Column: {MessageKey}, row {rowNumber} : {MessageKey} is empty.");
            }
        }
        return errorMessages;
    }

    /// <summary>
    /// Resets the panel's button state each time it opens.
    /// </summary>
    private void OpenImportSmsPanel()
    {
        ShowImportSmsPanel = true;
        ImportSmsPanelPrimaryBtnText = "Import";
        DisableImportSmsPanelPrimaryBtn = false;
    }

    /// <summary>
    /// One imported row; either field is null when its cell was absent.
    /// </summary>
    public class PhoneNumberAndSMS
    {
        public string PhoneNumber { get; set; }
        public string Message { get; set; }
    }


    /// <summary>
    /// A false status is the cancel path: the panel closes and the imported rows remain.
    /// </summary>
    private async Task OnImportBtnSubmitAsync(bool status)
    {
        if (!status)
        {
            ShowImportSmsPanel = false;
            return;
        }

        try
        {
            DisableImportSmsPanelPrimaryBtn = true;
            ImportSmsPanelPrimaryBtnText = "Importing...";
            #region Group messages by message text
            // Rows are grouped by exact message text with the default case-sensitive comparison,
            // so each distinct text costs one send. E.g. rows (A,"Hi"), (B,"Hi") and (C,"Bye")
            // give two sends: A and B with "Hi", and C with "Bye". Rows with a null message form
            // their own group.
            var groupedMessages = PhoneNumberAndSMSList
                .GroupBy(x => x.Message)
                .Select(g => new { Message = g.FirstOrDefault()?.Message, PhoneNumbers = g.Select(x => x.PhoneNumber).ToList() })
                .ToList();
            #endregion


            #region Send SMS
            var allSent = true;
            foreach (var smsMessage in groupedMessages)
            {
                // Each group's send is awaited in turn. An error response is shown to the user
                // and the remaining groups are still sent.
                SmsResponseDto response = await SmsService.SendSmsAsync(smsMessage?.PhoneNumbers, smsMessage?.Message).ConfigureAwait(false);
                if (response.Error)
                {
                    allSent = false;
                    ToastService.ShowError(response.Message, useAlertContainer: true);
                }
            }
            #endregion

            // The success toast appears only if no group returned an error response.
            if (allSent)
            {
                ToastService.ShowSuccess("SMS sent successfully.");
            }
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message, useAlertContainer: true);
        }
        finally
        {
            // The list is cleared once the sends are done, or after the first one that throws.
            ShowImportSmsPanel = false;
            DisableImportSmsPanelPrimaryBtn = false;
            ImportSmsPanelPrimaryBtnText = "Import";
            PhoneNumberAndSMSList.Clear();
        }

    }
}
