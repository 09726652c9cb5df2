/*
 * Shows a class's exam routine for a chosen academic year and exam type, as a paged grid with a
 * search box on desktop or a paged card list on mobile, and exports it to PDF or Excel. On
 * initialization it resolves the sub-menu and office, loads the years and active exam types, picks
 * the first of each as the default and then loads the routine. Changing either dropdown stores the
 * new id and reloads through the same refresh method, which keeps only applicable entries.
 * ShowSpinner is shared state: while it is true the render tree holds nothing but the spinner. The
 * markup is built by hand in BuildRenderTree, split into helper methods that each use their own
 * range of sequence numbers.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Examination;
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
using Allevik.Scoms.Shared.Components.ListView;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public class StudentExamRoutineComponent : ComponentBase
    {
        /// <summary>
        /// Used by both the views and the export for start and end times, so 14:05 local shows as
        /// "2:05:00 PM" (the AM/PM designator comes from the current culture).
        /// </summary>
        private const string TimeFormat = "h:mm:ss tt";

        [Inject]
        public IJSRuntime JsRuntime { get; set; } = default!;
        [Inject]
        public IExportService ExportService { get; set; } = default!;
        [Inject]
        public IExamTypeService ExamTypeService { get; set; } = default!;
        [Inject]
        public IExamRoutineService ExamRoutineService { get; set; } = default!;
        [Inject]
        public IToastService ToastService { get; set; } = default!;
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject]
        public IYearClient YearClient { get; set; } = default!;
        [Parameter]
        public Func<string, Task>? OnPdfExport { get; set; }
        [Parameter]
        public string ClassName { get; set; } = default!;
        [Parameter]
        public short ClassId { get; set; } = default!;
        [Parameter]
        public short GroupId { get; set; } = default!;
        [Parameter]
        public short LevelId { get; set; } = default!;
        [Parameter]
        public Guid SubMenuId { get; set; } = default!;
        [Parameter]
        public string ApplicationUrl { get; set; } = default!;
        [Parameter]
        public string MenuUrl { get; set; } = default!;
        [Parameter]
        public bool ShowStaticActionsOnly { get; set; } = false;
        /// <summary>
        /// When supplied, this takes precedence over ScomsConfig.OfficeId during initialization; it
        /// is read only there, so a later change does not reload the routine.
        /// </summary>
        [Parameter]
        public short? OfficeIdFromParameter { get; set; }
        public DtoForSubMenus SubMenu { get; set; } = default!;
        public bool ShowSpinner { get; set; }
        public List<DtoForYear> Years { get; set; } = default!;
        public List<ExamRoutineDto> ExamRoutines { get; set; } = [];
        /// <summary>
        /// Set by the reference capture in BuildGrid, so it is only populated on non-mobile
        /// devices; the search box that calls it is rendered under the same condition.
        /// </summary>
        public ScomsGrid<ExamRoutineDto> ExamRoutineGrid { get; set; } = default!;
        public List<DtoForExamType> ExamTypes { get; set; } = default!;
        /// <summary>
        /// ExamTypeId and YearId are the selected filter values sent to the routine query; each
        /// stays 0 when its list came back empty.
        /// </summary>
        public short ExamTypeId { get; set; }
        public short YearId { get; set; }
        public short OfficeId { get; set; }
        [Parameter]
        public int ListViewPageSize { get; set; } = 3;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set first so that any render during the awaits below shows only the spinner.
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                OfficeId = OfficeIdFromParameter ?? ScomsConfig.OfficeId;
                Years = await YearClient.YearsAsync().ConfigureAwait(false);
                // The first year returned becomes the default selection, so the order of the year
                // list decides which year opens first.
                YearId = Years.FirstOrDefault()?.AyearId ?? 0;
                ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
                // Inactive exam types are dropped before choosing the default, so the dropdown and
                // the default only ever offer active ones.
                ExamTypes = [.. ExamTypes.Where(x => x.IsActive)];
                // The exam type id is cast to short here and in the dropdown's GetItemValue,
                // because the filters and the routine service work with short ids.
                ExamTypeId = (short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? 0);
                // Awaited inside this try so a failure while loading the routine is also reported
                // through the toast handlers below.
                await RefreshExamRoutineAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException hre)
            {
                HandleException.HttpRequestException(hre, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // RefreshExamRoutineAsync has already cleared the flag and re-rendered; this also
                // clears it when an earlier step threw before the refresh ran.
                ShowSpinner = false;
            }
        }
        /// <summary>
        /// Shared by initialization and both filter handlers: it queries with the current office,
        /// year, exam type, class and group and replaces ExamRoutines. If the call fails, the
        /// assignment is skipped and the previous list stays on screen.
        /// </summary>
        private async Task RefreshExamRoutineAsync()
        {
            try
            {
                ShowSpinner = true;
                var examRoutines = await ExamRoutineService.ExamRoutineListAsync(OfficeId, YearId, ExamTypeId, ClassId, GroupId).ConfigureAwait(false);
                // Only entries marked IsApplicable are kept; both views and the export button read
                // this filtered list.
                ExamRoutines = [.. examRoutines.Where(x => x.IsApplicable)];
            }
            catch (HttpRequestException hre)
            {
                HandleException.HttpRequestException(hre, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // InvokeAsync routes the re-render through the component's dispatcher, which is
                // needed because the ConfigureAwait(false) continuations above may run off it.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        // Event Handling Methods
        private async Task OnYearChangedAsync(short yearId)
        {
            // These handlers are wired through EventCallbacks whose receiver is this component, so
            // Blazor also re-renders it after the awaited refresh completes.
            YearId = yearId;
            await RefreshExamRoutineAsync().ConfigureAwait(false);
        }

        private async Task OnExamTypeChangedAsync(short examTypeId)
        {
            ExamTypeId = examTypeId;
            await RefreshExamRoutineAsync().ConfigureAwait(false);
        }

        // Export Methods
        private (string[][] headerDetails, List<string> columns, List<object> data) PrepareExportData()
        {
            // Each header row is a label/value pair; if the selected id matches no loaded item,
            // the value is null.
            string[][] headerDetails =
            [
                ["Year", Years?.FirstOrDefault(x => x.AyearId == YearId)?.SYear!],
                ["Exam", ExamTypes?.FirstOrDefault(x => x.ExamTypeId == ExamTypeId)?.ExamType!],
                ["Class", ClassName]
            ];

            var data = ExamRoutines
                .OrderBy(x => x.BsDate)
                .Where(x => x.IsApplicable)
                .Select(x => new { Date = x.BsDate, Subject = x.SubjectName, Time = $"{TimeZoneHelper.GetLocalTimeFromUtc(x.StartTime).ToString(TimeFormat)} - {TimeZoneHelper.GetLocalTimeFromUtc(x.eTime).ToString(TimeFormat)}" })
                .ToList<object>();
            List<string> columns = ["Date", "Subject", "Time"];

            return (headerDetails, columns, data);
        }

        private async Task ExportToPdfAsync()
        {
            var (headerDetails, columns, data) = PrepareExportData();
            // The PDF export receives the same prepared data as the Excel export and uses "Exam
            // Routine" as its title.
            await ExportService.ExportToPdfAsync(columns, data, null, "Exam Routine", headerDetails, true).ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            var (headerDetails, columns, data) = PrepareExportData();
            // The file name carries the current local date converted with NepDate's ToNepaliDate,
            // so repeated exports on the same day get the same name.
            await ExportService.ExportToExcelAsync(columns, data, $"ExamRoutine_{DateTime.Now.ToNepaliDate()}"!, null, "Exam Routine", headerDetails).ConfigureAwait(false);
        }

        /// <summary>
        /// The negation yields null when the list is null, which the ?? turns into true, so the
        /// result is: null list gives true, empty list gives true, and any entry gives false.
        /// </summary>
        private bool DisableExportBtn() => !ExamRoutines?.Any() ?? true;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, the spinner replaces the entire markup, so the filters and the data
            // views are not in the tree at all.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            // Three nested divs (card, header, flex row) are opened here and closed together after
            // the filters and the search box.
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card mt-1");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card-header py-1 px-2");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "d-flex gap-1 flex-column flex-md-row align-items-md-end");

            BuildActionButtons(builder);
            BuildYearFilter(builder);
            BuildExamTypeFilter(builder);

            // The search box only appears when the grid is rendered, because its input handler
            // calls ExamRoutineGrid.Search and that reference exists only in grid mode.
            if (!ScomsConfig.IsMobileDevice)
            {
                builder.AddMarkupContent(44, "<div class=\"mx-auto\"></div>");
                builder.OpenElement(45, "div");
                builder.AddAttribute(46, "class", "mt-auto");
                builder.OpenComponent<ScomsTextBox>(47);
                builder.AddComponentParameter(48, "Placeholder", "Search");
                builder.AddComponentParameter(49, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => ExamRoutineGrid.Search(text)));
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The same device check selects a paged card list for mobile or the searchable grid
            // otherwise, and both are fed ExamRoutines sorted by BsDate.
            if (ScomsConfig.IsMobileDevice)
            {
                BuildListView(builder);
            }
            else
            {
                BuildGrid(builder);
            }
        }

        private void BuildActionButtons(RenderTreeBuilder builder)
        {
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-1 mt-auto");
            // With static actions only, the container div is still emitted empty, so the header
            // layout stays the same.
            if (!ShowStaticActionsOnly)
            {
                // One button per sub-menu action. foreach gives each iteration its own action
                // variable, so every click lambda invokes its own action's Function.
                foreach (var action in SubMenu.Actions)
                {
                    builder.OpenComponent<ScomsButton>(9);
                    // Title and Icon are read after casting the action to DtoForMenuDetails;
                    // ButtonClass, Function and Method are read from the action directly.
                    builder.AddComponentParameter(10, "Title", ((DtoForMenuDetails)action).Title);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    // The disabled state is computed once per render from the action's Method, so
                    // it only changes when this component re-renders.
                    builder.AddComponentParameter(14, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(15, "ChildContent", (RenderFragment)(content =>
                    {
                        content.OpenElement(16, "i");
                        content.AddAttribute(17, "class", ((DtoForMenuDetails)action)?.Icon);
                        content.CloseElement();
                    }));
                    builder.CloseComponent();
                }
            }
            builder.CloseElement();
        }

        private void BuildYearFilter(RenderTreeBuilder builder)
        {
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForYear>>(21);
            builder.AddComponentParameter(22, "Label", "Year");
            builder.AddComponentParameter(23, "FloatingLabel", true);
            builder.AddComponentParameter(24, "EnableFilter", true);
            // The value delegate maps each year to AyearId, which is matched against SelectedValue
            // and passed to OnYearChangedAsync when the user picks another year.
            builder.AddComponentParameter(25, "GetItemValue", (Func<DtoForYear, short>)(item => item.AyearId));
            builder.AddComponentParameter(26, "GetItemText", (Func<DtoForYear, string>)(item => item?.SYear!));
            // SelectedValue is bound one way; the component state changes only through the
            // SelectedValueChanged callback, which triggers the reload.
            builder.AddComponentParameter(27, "SelectedValue", YearId);
            builder.AddComponentParameter(28, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnYearChangedAsync));
            builder.AddComponentParameter(29, "Placeholder", "Year");
            // Years is passed as-is, so the dropdown lists years in the order the year client
            // returned them.
            builder.AddComponentParameter(30, "DataSource", (IEnumerable<DtoForYear>)Years);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildExamTypeFilter(RenderTreeBuilder builder)
        {
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsDropdownList<short, DtoForExamType>>(34);
            builder.AddComponentParameter(35, "Label", "Exam Type");
            builder.AddComponentParameter(36, "EnableFilter", true);
            builder.AddComponentParameter(37, "FloatingLabel", true);
            // Mirrors the year filter, but the value delegate casts ExamTypeId to short to fit the
            // dropdown's short value type.
            builder.AddComponentParameter(38, "GetItemValue", (Func<DtoForExamType, short>)(item => (short)item.ExamTypeId));
            builder.AddComponentParameter(39, "GetItemText", (Func<DtoForExamType, string>)(item => item.ExamType));
            builder.AddComponentParameter(40, "SelectedValue", ExamTypeId);
            builder.AddComponentParameter(41, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnExamTypeChangedAsync));
            builder.AddComponentParameter(42, "Placeholder", "Exam Type");
            // ExamTypes here is the active-only list produced during initialization.
            builder.AddComponentParameter(43, "DataSource", (IEnumerable<DtoForExamType>)ExamTypes);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildListView(RenderTreeBuilder builder)
        {
            // Each card shows subject, BS date and a "start - end" time line, each behind an icon.
            // StartTime is read through a non-null assertion, so the list must not contain null
            // entries.
            RenderFragment<ExamRoutineDto> itemTemplate = context => item =>
            {
                item.OpenElement(58, "div");
                item.AddAttribute(59, "class", "d-flex gap-2 align-items-center py-2");
                item.OpenElement(60, "div");
                item.AddAttribute(61, "class", "flex-grow-1");
                item.OpenElement(62, "p");
                item.AddMarkupContent(63, "<strong class=\"brand-color\"><i class=\"fa fa-book\"></i></strong> ");
                item.AddContent(64, context?.SubjectName);
                item.CloseElement();
                item.OpenElement(66, "p");
                item.AddMarkupContent(67, "<strong class=\"brand-color\"><i class=\"fa fa-calendar\"></i></strong> ");
                item.AddContent(68, context?.BsDate);
                item.CloseElement();
                item.OpenElement(70, "p");
                item.AddMarkupContent(71, "<strong class=\"brand-color\"><i class=\"fa fa-clock\"></i></strong> ");
                item.AddContent(72, TimeZoneHelper.GetLocalTimeFromUtc(context!.StartTime).ToString(TimeFormat));
                item.AddContent(73, " - ");
                item.AddContent(74, TimeZoneHelper.GetLocalTimeFromUtc(context.eTime).ToString(TimeFormat));
                item.CloseElement();
                item.CloseElement();
                item.CloseElement();
            };

            builder.OpenComponent<ScomsListViewComponent<ExamRoutineDto>>(50);
            builder.AddComponentParameter(51, "Height", "94%");
            // The list is sorted by BsDate for display only; ExamRoutines itself keeps the order
            // the service returned.
            builder.AddComponentParameter(52, "DataSource", ExamRoutines.OrderBy(x => x.BsDate));
            builder.AddComponentParameter(53, "EnablePagination", true);
            builder.AddComponentParameter(54, "PageSize", ListViewPageSize);
            builder.AddComponentParameter(55, "CssClass", "mt-1");
            builder.AddComponentParameter(56, "Style", "background-color: whitesmoke");
            builder.AddComponentParameter(57, "Template", itemTemplate);
            builder.CloseComponent();
        }

        private void BuildGrid(RenderTreeBuilder builder)
        {
            // The header cells must stay in the same order as the cells in rowTemplate below:
            // subject, date, start time, end time.
            RenderFragment headerTemplate = header =>
            {
                header.AddMarkupContent(83, "<th>Subject</th>");
                header.AddMarkupContent(84, "<th>Date</th>");
                header.AddMarkupContent(85, "<th>Start Time</th>");
                header.AddMarkupContent(86, "<th>End Time</th>");
            };

            RenderFragment<ExamRoutineDto> rowTemplate = context => row =>
            {
                row.OpenElement(88, "td");
                row.AddContent(89, context?.SubjectName);
                row.CloseElement();
                row.OpenElement(91, "td");
                row.AddContent(92, context?.BsDate);
                row.CloseElement();
                row.OpenElement(94, "td");
                // Start and end times go in separate cells here, each converted from UTC to local
                // time and formatted with TimeFormat.
                row.AddContent(95, TimeZoneHelper.GetLocalTimeFromUtc(context!.StartTime).ToString(TimeFormat));
                row.CloseElement();
                row.OpenElement(97, "td");
                row.AddContent(98, TimeZoneHelper.GetLocalTimeFromUtc(context.eTime).ToString(TimeFormat));
                row.CloseElement();
            };

            builder.OpenElement(75, "div");
            builder.AddAttribute(76, "class", "maintain_table");
            builder.OpenComponent<ScomsGrid<ExamRoutineDto>>(77);
            builder.AddComponentParameter(78, "DataSource", ExamRoutines.OrderBy(x => x.BsDate));
            builder.AddComponentParameter(79, "ShowPagination", true);
            builder.AddComponentParameter(82, "GridHeader", headerTemplate);
            builder.AddComponentParameter(87, "GridRow", rowTemplate);
            // Captures the grid instance after render so the search box's OnInput can call Search
            // on it; before the first grid render the property is unset.
            builder.AddComponentReferenceCapture(99, grid => ExamRoutineGrid = (ScomsGrid<ExamRoutineDto>)grid);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }
}
