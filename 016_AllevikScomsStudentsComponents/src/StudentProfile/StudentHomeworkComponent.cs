/*
 * Renders a class section's homework as a schedule of Nepali-dated entries, built by hand in
 * BuildRenderTree. On initialization it shows a spinner, resolves the submenu and year list, and
 * loads assignments for the current FromDate–ToDate range. When the schedule reports a new date
 * range, that range is stored and the assignments are fetched again. Clicking an item image opens
 * a preview dialog, and clicking the preview either raises NavigateTo or opens a new tab through
 * JS interop. HomeworkSchedule is captured during rendering, so loading code can toggle the
 * schedule's own spinner once it exists.
 */
using Microsoft.AspNetCore.Components;
using Blazored.LocalStorage;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Chart;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Helper;
using NepDate.Extensions;
using NepDate;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Components.Schedule;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;
using Microsoft.AspNetCore.Components.Rendering;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public class StudentHomeworkComponent : ComponentBase
    {
        [Inject]
        public JsInteropService JsInteropService { get; set; }

        [Inject]
        public IMasterDataService MasterDataService { get; set; }

        [Inject]
        public IToastService ToastService { get; set; }

        [Inject]
        public IYearClient YearClient { get; set; }

        [Inject]
        public IAssignmentClient AssignmentClient { get; set; }

        [Parameter]
        public bool ShowAssignmentAsPanel { get; set; }
        [Parameter]
        public Guid SubMenuId { get; set; }

        [Parameter]
        public string ApplicationUrl { get; set; }

        [Parameter]
        public string MenuUrl { get; set; }

        [Parameter]
        public short ClassId { get; set; }

        [Parameter]
        public short SectionId { get; set; }

        [Parameter]
        public string ThemeColor { get; set; }

        [Parameter]
        public bool ShowGridSerialNo { get; set; }

        [Parameter]
        public bool ShowGridDate { get; set; }

        [Parameter]
        public bool ShowGridAssignment { get; set; }

        [Parameter]
        public bool ShowGridSubject { get; set; }

        [Parameter]
        public bool ShowGridTeacher { get; set; }

        [Parameter]
        public bool ShowStaticActionsOnly { get; set; }

        [Inject]
        public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }

        [Parameter]
        public EventCallback<string> NavigateTo { get; set; }

        /// <summary>
        /// Stays null until a load succeeds, and is handed to the schedule as its DataSource.
        /// </summary>
        public List<DtoForAssignment> Assignments { get; set; }

        public bool ShowSpinner { get; set; }

        public DtoForSubMenus SubMenu { get; set; }

        public string SelectedYear { get; set; }

        public NepaliMonths SelectedMonth { get; set; }

        public List<DtoForYear> Years { get; set; }

        /// <summary>
        /// Both bounds start as today's Nepali date string, so the first load covers a single day
        /// until the schedule's date range picker replaces them.
        /// </summary>
        public string FromDate { get; set; } = NepaliDate.Now.ToString();
        public string ToDate { get; set; } = NepaliDate.Now.ToString();

        public bool ShowImagePreviewDialog { get; set; }
        public string PreviewImageUrl { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree, and only after the schedule branch has
        /// rendered. It is null during the first load, because the spinner is rendered in its place
        /// then.
        /// </summary>
        public CYRODEXSchedule<DtoForAssignment> HomeworkSchedule { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // While this flag is true, BuildRenderTree emits only the spinner and the dialog.
                // The finally block clears it whether or not loading failed.
                ShowSpinner = true;
                // Leading slashes are prepended, so an ApplicationUrl of "app" is looked up as
                // "/app".
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // Fetching the years and months
                Years = await YearClient.YearsAsync().ConfigureAwait(false);
                // An empty or null year list leaves SelectedYear null instead of throwing.
                SelectedYear = Years?.FirstOrDefault()?.SYear;
                SelectedMonth = NepaliDate.Now.MonthName;

                // HomeworkSchedule is still null here, so only the component-level spinner covers
                // this first fetch.
                await LoadAssignmentsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // Failures are reported as toasts only, and the schedule still renders afterwards
                // with whatever Assignments holds, possibly null.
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
        /// Fetches the assignments for ClassId, SectionId and the current date strings. If the call
        /// throws, the assignment never happens, so the previous list stays in place and the error
        /// is shown as a toast.
        /// </summary>
        private async Task LoadAssignmentsAsync()
        {
            try
            {
                // The null check is needed on the initial load, before the schedule reference has
                // been captured.
                if (HomeworkSchedule != null)
                {
                    HomeworkSchedule.ShowSpinner = true;
                }
                Assignments = await AssignmentClient.GetAssignmentBySectionAsync(ClassId, SectionId, FromDate, ToDate).ConfigureAwait(false);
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
                if (HomeworkSchedule != null)
                {
                    HomeworkSchedule.ShowSpinner = false;
                }
                // The render is marshalled through InvokeAsync because ConfigureAwait(false) can
                // resume off the renderer's context. It runs in finally, so the view refreshes
                // even after an error.
                await InvokeAsync(StateHasChanged).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Raised by the schedule's DateRangeChanged callback, which exists only after the schedule
        /// has rendered and been captured, so HomeworkSchedule is set here. The range is copied
        /// before reloading so the request uses the new bounds.
        /// </summary>
        private async Task OnDateRangeChangedAsync(CYRODEXDateRange dateRange)
        {
            HomeworkSchedule.ShowSpinner = true;
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            await LoadAssignmentsAsync().ConfigureAwait(false);
            HomeworkSchedule.ShowSpinner = false;
        }

        /// <summary>
        /// Only sets state. Because the callback targets this component, the EventCallback triggers
        /// the re-render that shows the dialog.
        /// </summary>
        private void OpenImagePreviewDialog(string imageUrl)
        {
            PreviewImageUrl = imageUrl;
            ShowImagePreviewDialog = true;
        }

        /// <summary>
        /// A bound parent handler takes precedence. Without one, the value is opened in a new
        /// browser tab through JS interop.
        /// </summary>
        private async Task NavigateToHomeworkAsync(string homework)
        {
            if (NavigateTo.HasDelegate)
            {
                await NavigateTo.InvokeAsync(homework).ConfigureAwait(false);
            }
            else
            {
                await JsInteropService.RedirectToNewTab(homework).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Every sequence number is a fixed literal tied to its code position, as Blazor's diffing
        /// expects. The loops reuse the same numbers for each repeated item. The dialog is emitted
        /// after both branches, so it exists even while the spinner shows.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<CYRODEXSchedule<DtoForAssignment>>(1);
                // The list is cast so the parameter value matches the IEnumerable type the
                // schedule receives.
                builder.AddComponentParameter(2, "DataSource", (IEnumerable<DtoForAssignment>)Assignments);
                // Mobile devices fill their container, and other devices get a fixed 517px height.
                builder.AddComponentParameter(3, "Height", ScomsConfig.IsMobileDevice ? "100%" : "517px");
                builder.AddComponentParameter(4, "NepaliDateDataSource", true);
                builder.AddComponentParameter(5, "EnableDateRange", true);
                builder.AddComponentParameter(6, "EmptyMessage", "No homework available!");
                builder.AddComponentParameter(7, "FromDate", FromDate);
                builder.AddComponentParameter(8, "ToDate", ToDate);
                builder.AddComponentParameter(9, "ColumnsPerRow", 4);
                builder.AddComponentParameter(10, "EnableSearch", true);
                builder.AddComponentParameter(11, "DateRangeChanged", EventCallback.Factory.Create<CYRODEXDateRange>(this, OnDateRangeChangedAsync));
                // The value is a plain string given to the schedule's Date parameter, so the
                // compiler does not check it against DtoForAssignment.
                builder.AddComponentParameter(12, "Date", "SaveDate");

                // Each date is converted to a Nepali date, and the day number is shown as a
                // heading above the month name.
                RenderFragment<DateTime> dateTemplate = date => dateBuilder =>
                {
                    dateBuilder.OpenElement(14, "h5");
                    dateBuilder.AddAttribute(15, "class", "mb-1");
                    dateBuilder.AddContent(16, date.ToNepaliDate().Day);
                    dateBuilder.CloseElement();
                    dateBuilder.OpenElement(18, "p");
                    dateBuilder.AddContent(19, date.ToNepaliDate().MonthName);
                    dateBuilder.CloseElement();
                };
                builder.AddAttribute(13, "DateTemplate", dateTemplate);

                // Emits one ScomsButton per submenu action. A null SubMenu or null Actions falls
                // back to an empty list, which leaves just an empty flex div.
                RenderFragment headerItemsTemplate = headerBuilder =>
                {
                    headerBuilder.OpenElement(21, "div");
                    headerBuilder.AddAttribute(22, "class", "d-flex gap-1");
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        headerBuilder.OpenComponent<ScomsButton>(23);
                        headerBuilder.AddComponentParameter(24, "Title", action.Title);
                        headerBuilder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                        headerBuilder.AddComponentParameter(26, "ButtonClass", action.ButtonClass);
                        // Each lambda captures its own loop action, and the click is routed
                        // through ActionService with that action's Function. The disabled state is
                        // derived from the action's Method.
                        headerBuilder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                        headerBuilder.AddComponentParameter(28, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        RenderFragment buttonContent = iconBuilder =>
                        {
                            iconBuilder.OpenElement(30, "i");
                            iconBuilder.AddAttribute(31, "class", action?.Icon);
                            iconBuilder.CloseElement();
                        };
                        headerBuilder.AddAttribute(29, "ChildContent", buttonContent);
                        headerBuilder.CloseComponent();
                    }
                    headerBuilder.CloseElement();
                };
                builder.AddAttribute(20, "HeaderItemsTemplate", headerItemsTemplate);

                // Each entry shows the subject as a badge, then the assignment text. The text is
                // cast to MarkupString, so it is inserted as HTML rather than encoded text.
                RenderFragment<DtoForAssignment> template = assignment => itemBuilder =>
                {
                    itemBuilder.OpenElement(33, "div");
                    itemBuilder.AddAttribute(34, "class", "flex-grow-1");
                    itemBuilder.OpenElement(35, "div");
                    itemBuilder.AddAttribute(36, "class", "d-flex gap-2 align-content-center justify-content-between");
                    itemBuilder.OpenElement(37, "p");
                    itemBuilder.OpenElement(38, "span");
                    itemBuilder.AddAttribute(39, "class", "badge bg-success");
                    itemBuilder.AddContent(40, assignment?.SubjectName);
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                    itemBuilder.CloseElement();
                    itemBuilder.OpenElement(42, "div");
                    itemBuilder.AddAttribute(43, "class", "mt-1");
                    itemBuilder.AddContent(44, (MarkupString)assignment?.Assignment);
                    itemBuilder.CloseElement();
                    // Items with no ImageUrls render no images. Each onclick captures that
                    // iteration's imageUrl, so every image previews its own URL.
                    foreach (var imageUrl in assignment?.ImageUrls ?? new List<string>())
                    {
                        itemBuilder.OpenElement(45, "img");
                        itemBuilder.AddAttribute(46, "src", imageUrl);
                        itemBuilder.AddAttribute(47, "style", "width: 100%;height: auto");
                        itemBuilder.AddAttribute(48, "alt", "Assignment");
                        itemBuilder.AddAttribute(49, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenImagePreviewDialog(imageUrl)));
                        itemBuilder.CloseElement();
                    }
                    itemBuilder.CloseElement();
                };
                builder.AddAttribute(32, "Template", template);

                // The reference is refreshed whenever the schedule branch renders, and that is how
                // the load methods reach the schedule's spinner.
                builder.AddComponentReferenceCapture(50, value => HomeworkSchedule = (CYRODEXSchedule<DtoForAssignment>)value);
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsDialog>(51);
            // Visibility follows ShowImagePreviewDialog, and OnClose clears that flag so the
            // dialog hides on the next render.
            builder.AddComponentParameter(52, "ShowDialog", ShowImagePreviewDialog);
            builder.AddComponentParameter(53, "Width", "600px");
            builder.AddComponentParameter(54, "OnClose", EventCallback.Factory.Create<bool>(this, () => { ShowImagePreviewDialog = false; }));
            builder.AddComponentParameter(55, "ShowFooter", false);
            RenderFragment dialogTitle = titleBuilder => titleBuilder.AddContent(57, "Image Preview");
            builder.AddAttribute(56, "Title", dialogTitle);
            RenderFragment dialogContent = contentBuilder =>
            {
                contentBuilder.OpenElement(59, "div");
                // The preview image's URL is what NavigateToHomeworkAsync receives, so NavigateTo
                // handlers get an image URL.
                contentBuilder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => NavigateToHomeworkAsync(PreviewImageUrl))));
                contentBuilder.OpenElement(61, "img");
                contentBuilder.AddAttribute(62, "src", PreviewImageUrl);
                contentBuilder.AddAttribute(63, "style", "width: 100%;height: auto");
                contentBuilder.AddAttribute(64, "alt", "Assignment");
                contentBuilder.CloseElement();
                contentBuilder.CloseElement();
            };
            builder.AddAttribute(58, "ChildContent", dialogContent);
            builder.CloseComponent();
        }
    }
}
