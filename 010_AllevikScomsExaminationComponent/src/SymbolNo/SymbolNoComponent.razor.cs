/*
 * Code-behind for a Blazor screen that loads, generates and submits symbol numbers for one class,
 * section and exam type. On start it reads the sub-menu, and the year and office IDs from local
 * storage. Each refresh stores the chosen IDs and names, reloads the rows and asks the validator
 * whether entry is locked. The generate dialog fills symbol number, CH and prefix on the grid's
 * sorted rows. The update step stamps the stored IDs onto every row before submitting. Exports
 * take the grid's visible columns and data, so the grid reference must be bound before they run.
 */
using System.Net.Http.Json;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using NepDate.Extensions;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.SymbolNo;

public partial class SymbolNoComponent : ComponentBase
{
    [Inject]
    public IExportService ExportService { get; set; } = null!;
    [Inject]
    public ISymbolNoClient SymbolNoClient { get; set; } = null!;
    [Inject]
    public CYRODEX.UI.Components.Interface.IToastService ToastService { get; set; } = null!;
    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = null!;
    [Inject]
    public IExaminationSetupValidator ExaminationSetupValidator { get; set; } = null!;
    public short ClassId { get; set; }
    public short ExamTypeId { get; set; }
    public short SectionId { get; set; }
    [Parameter]
    public Guid SubMenuId { get; set; }
    [Parameter]
    public string ApplicationUrl { get; set; } = null!;
    [Parameter]
    public string MenuUrl { get; set; } = null!;
    public List<DtoForSymbolNo>? SymbolNoList { get; set; }
    /// <summary>
    /// Filled once from local storage during initialization; both go into the load query and are
    /// copied onto every row on update.
    /// </summary>
    public short YearId { get; set; }
    public short OfficeId { get; set; }
    public bool ShowSpinner { get; set; } = false;
    public ScomsGridView<DtoForSymbolNo> SymbolNoGridView { get; set; } = null!;
    /// <summary>
    /// Dialog inputs: SymbolInitial leads each generated number, and SymbolNoStartingFrom is
    /// advanced once per row, so after generation it holds the next unused suffix.
    /// </summary>
    public int SymbolInitial { get; set; }
    public int SymbolNoStartingFrom { get; set; }
    public bool ShowGenerateSymbolNoDialog { get; set; }
    public string PrefixValue { get; set; } = null!;
    public DtoForSubMenus SubMenu { get; set; } = null!;
    public bool DisableSubmitButton { get; set; } = false;
    public string SubmitButtonText { get; set; } = "Update";
    public string ClassName { get; set; } = null!;
    public string ExamTypeName { get; set; } = null!;
    public string SectionName { get; set; } = null!;
    public bool DisableSymNoEntry { get; set; } = false;
    public bool EnableChGeneration { get; set; } = false;
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // Errors from these reads are shown as toasts rather than rethrown, and the spinner is
            // cleared either way.
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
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
    public async Task OnHandleRefreshButtonAsync(short levelId, short classId, short sectionId, short examTypeId, short yearId, short groupTypeId,
       string className, string sectionName, string examTypeName, string year, string groupType,
        List<DtoForStudentClasses> Classes, List<DtoForExamType> ExamTypes, DtoForExamType ExamType)
    {
        try
        {
            ShowSpinner = true;
            ClassId = classId;
            SectionId = sectionId;
            ExamTypeId = examTypeId;
            ClassName = className;
            ExamTypeName = examTypeName;
            SectionName = sectionName;
            // The list is emptied and the view refreshed before the fetch, so old rows from a
            // previous selection never show beside the new filter.
            SymbolNoList = [];
            InvokeAsync(StateHasChanged);
            await LoadSymbolNoAsync().ConfigureAwait(false);
            // The validator's answer sets DisableSymNoEntry, which DisableUpdateBtn uses to block
            // submitting when entry is locked.
            DisableSymNoEntry = await ExaminationSetupValidator.IsEntryDisableAsync(ScomsConfig.UserYear, classId, examTypeId).ConfigureAwait(false);
            InvokeAsync(StateHasChanged);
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
            InvokeAsync(StateHasChanged);
        }
    }
    public void ClearGrid()
    {
        SymbolNoList = [];
    }
    //Private Methods
    private async Task LoadSymbolNoAsync()
    {
        try
        {
            ShowSpinner = true;
            var symNoList = await SymbolNoClient.GetSymbolNoAsync(YearId, OfficeId, ExamTypeId, ClassId, SectionId).ConfigureAwait(false);
            // Rows whose Status is "D" are dropped, so they never reach the grid, generation or
            // submission.
            SymbolNoList = symNoList.Where(x => x.Status != "D").ToList();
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
            InvokeAsync(StateHasChanged);
        }
    }
    /// <summary>
    /// On a failed response the list is kept so the user can retry. Only a success clears it. The
    /// finally block restores the button in both cases.
    /// </summary>
    private async Task UpdateSymbolNoAsync()
    {
        try
        {
            DisableSubmitButton = true;
            SubmitButtonText = "Updating...";
            // Each row is overwritten with the current exam type, office, year and class before
            // sending, whatever the server returned for them.
            foreach (var item in SymbolNoList!)
            {
                item.ExamTypeID = ExamTypeId;
                item.OfficeID = OfficeId;
                item.AyearID = YearId;
                item.ClassId = ClassId;
            }
            var response = await SymbolNoClient.SubmitSymbolNoAsync(SymbolNoList!).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }
            ToastService.ShowSuccess("Symbol No updated successfully");
            SymbolNoList = [];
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
            DisableSubmitButton = false;
            SubmitButtonText = "Update";
        }
    }
    private void OpenGenerateSymbolNoDialog()
    {
        SymbolNoStartingFrom = 0;
        // The default leading part is the current year in the Nepali calendar, and numbering
        // restarts at suffix 0 each time the dialog opens.
        SymbolInitial = DateTime.Now.ToNepaliDate().Year;
        ShowGenerateSymbolNoDialog = true;
        EnableChGeneration = true;
    }
    private void HandleGenerateSymbolNoDialog(bool status)
    {
        // A false status means the dialog was cancelled and no rows change. Symbol numbers must be
        // generated before CH, because CH is computed from them.
        if (!status)
        {
            ShowGenerateSymbolNoDialog = false;
            return;
        }
        GenerateSymbolNo();
        GenerateCh();
        GeneratePrefix();
        ShowGenerateSymbolNoDialog = false;
    }
    private void GenerateSymbolNo()
    {
        foreach (var data in SymbolNoGridView?.SortedDataSource ?? [])
        {
            // The suffix is zero-padded to four digits. For example, initial 2080 with start 5
            // gives "20800005", then "20800006" for the next row. Rows follow the grid's current
            // sort order.
            string numberString = $"{SymbolInitial}{SymbolNoStartingFrom:D4}";
            data.SymbolNo = numberString;
            SymbolNoStartingFrom++;
        }
    }
    private void GeneratePrefix()
    {
        foreach (var data in SymbolNoGridView?.SortedDataSource ?? [])
        {
            data.Prefix = PrefixValue;
        }
    }
    private void GenerateCh()
    {
        foreach (var data in SymbolNoGridView?.SortedDataSource!)
        {
            if (!EnableChGeneration)
            {
                data.CH = string.Empty;
                continue;
            }
            // An eight-digit number such as "20800005" fits in Int32. Convert.ToInt32 throws
            // FormatException on non-numeric text.
            int symbol = System.Convert.ToInt32(data.SymbolNo);
            // Maps the number cyclically onto A to Z: 1 gives A, 26 gives Z and 27 gives A again.
            char letter = (char)(((symbol - 1) % 26) + 'A');
            data.CH = letter.ToString();
        }
    }
    /// <summary>
    /// Update is blocked while submitting, when entry is locked, when the list is null or empty, or
    /// when no row has a non-blank symbol number.
    /// </summary>
    private bool DisableUpdateBtn() => DisableSubmitButton || DisableSymNoEntry || SymbolNoList?.Any(x => !string.IsNullOrWhiteSpace(x.SymbolNo)) != true || SymbolNoList?.Any() != true;
    private bool DisableGenerateSymbolNoEntryBtn() => SymbolNoList?.Any() != true;
    private (List<string>?, List<object>?) PrepareExportData()
    {
        // Both parts come back null if the grid reference is not yet bound.
        var columns = SymbolNoGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
        var data = SymbolNoGridView?.GetVisibleData();
        return (columns, data);
    }
    private async Task ExportToPdfAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToPdfAsync(columns!, data!).ConfigureAwait(false);
    }
    private async Task ExportToExcelAsync()
    {
        var (columns, data) = PrepareExportData();
        await ExportService.ExportToExcelAsync(columns!, data!, GetFileName()).ConfigureAwait(false);
    }
    string GetFileName()
    {
        // For example, exam type "Final" and class "Ten" give "SymbolNo_EntryFinal_Ten". A section
        // above 0 appends "_" plus its name.
        var filename = "SymbolNo_Entry" + ExamTypeName + "_" + ClassName;
        if (SectionId > 0)
        {
            filename += "_" + SectionName;
        }
        return filename;
    }
    private bool DisableExportBtn()
    {
        // A null grid or data source compares as null, not false, so export is disabled only when
        // a data source exists and has no rows.
        return SymbolNoGridView?.SortedDataSource?.Any() == false;
    }
}
