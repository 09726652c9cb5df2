/*
 * Shows a Blazor screen for entering staff overtime hours for one level, Nepali year and month,
 * and for submitting them. On initialization it loads office details and the year list from
 * browser local storage and keeps only the levels that match the office type. It then defaults the
 * filters to the first level and today's Nepali year and month, and fetches the rows. Each filter
 * change stores the new value and refetches through RefreshStaffOverTimeAsync, which replaces
 * StaffOverTimes wholesale. Hours are edited in place in the grid rows, and the confirmation
 * dialog's OnClose result drives OvertimesSubmitAsync, which posts the whole list and refetches on
 * success.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.HRM;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Tenant;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Constants;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;

namespace Allevik.Scoms.HRM.Components.Setup
{
    public class EmployeeOvertimeComponent : ComponentBase
    {
        #region Injectables

        [Inject]
        public IMasterDataService MasterDataService { get; set; }
        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }
        [Inject]
        public IJSRuntime JsRuntime { get; set; }
        [Inject]
        public ILevelsClient LevelsClient { get; set; }
        [Inject]
        public IStaffConfigurationClient StaffConfigurationClient { get; set; }
        [Inject]
        public IToastService ToastService { get; set; }

        #endregion

        #region Properties

        [Parameter]
        public Guid SubMenuId { get; set; }
        [Parameter]
        public string ApplicationUrl { get; set; }
        [Parameter]
        public string MenuUrl { get; set; }
        /// <summary>
        /// Rows bound to the grid. Hours typed into the grid are written straight into these
        /// objects, so this list is also what gets submitted. A refetch replaces it and drops any
        /// unsaved edits.
        /// </summary>
        public List<StaffOverTimeDto> StaffOverTimes { get; set; } = new();
        /// <summary>
        /// Set by the component reference capture in the render tree, so it stays null until the
        /// grid has rendered at least once. The search box handler calls into it.
        /// </summary>
        public ScomsGridView<StaffOverTimeDto> StaffOverTimeGridView { get; set; }
        /// <summary>
        /// Supplies the Actions rendered as header buttons; when it or its Actions is null, the
        /// header shows no buttons.
        /// </summary>
        public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus SubMenu { get; set; }
        /// <summary>
        /// These three fields drive the confirmation dialog. OnOvertimesSubmit opens it, and
        /// OvertimesSubmitAsync disables and relabels the primary button while saving, then
        /// restores "Yes".
        /// </summary>
        public bool ShowSubmitConfirmationDialog { get; set; } = false;
        public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; } = false;
        public string SubmitConfirmationDialogPrimaryBtnText { get; set; }
        /// <summary>
        /// While true, BuildRenderTree emits only the spinner and the dialog, so the card, filters
        /// and grid leave the render tree.
        /// </summary>
        public bool ShowSpinner { get; set; } = false;
        public DtoForOfficeDetail OfficeDetail { get; set; }
        public List<DtoForLevels> Levels { get; set; } = new();
        /// <summary>
        /// LevelId, Year and Month are the current filter values, and RefreshStaffOverTimeAsync
        /// reads all three to build its query.
        /// </summary>
        public short LevelId { get; set; }
        public List<DtoForYear> Years { get; set; } = new();
        public string Year { get; set; }
        public NepaliMonths Month { get; set; }
        #endregion

        #region Overrides

        protected override async Task OnInitializedAsync()
        {
            try
            {

                ShowSpinner = true;

                // Retrieve the submenu information based on the application URL and menu URL
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                // If the officeDetails entry is missing, reading TypeId in the level filter below
                // throws, and the general catch turns that into an error toast.
                OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                Years = await LocalStorageService.GetItemAsync<List<DtoForYear>>("years").ConfigureAwait(false);

                var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);

                // Keeps only levels whose TypeId equals the office's TypeId.
                Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();

                // When no level matches, .Value on the null result throws
                // InvalidOperationException. The general catch shows it as a toast, and the
                // initial fetch below never runs.
                LevelId = (Levels?.FirstOrDefault()?.LevelId).Value;

                Year = NepaliDate.Now.Year.ToString();

                // Casts the current Nepali month number directly to NepaliMonths, so the enum's
                // numeric values must line up with month numbers.
                Month = (NepaliMonths)NepaliDate.Now.Month;

                // The refresh has its own try/catch/finally, so its errors are toasted there and
                // never reach the catches here.
                await RefreshStaffOverTimeAsync().ConfigureAwait(false);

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
                // Runs after the inner refresh has already cleared the spinner; the framework
                // re-renders once OnInitializedAsync completes.
                ShowSpinner = false;
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");

                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");

                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-end");

                // For each action, the click and the disabled state are delegated to ActionService
                // with the action's Function and Method values. The icon class goes on an i
                // element inside the button.
                if (SubMenu?.Actions != null)
                foreach (var action in SubMenu.Actions)
                {
                    builder.OpenComponent<ScomsButton>(8);
                    builder.AddComponentParameter(9, "Title", action.Title);
                    builder.AddComponentParameter(10, "ButtonClass", action.ButtonClass);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                    builder.AddComponentParameter(13, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                    builder.AddAttribute(14, "ChildContent", (RenderFragment)(iconBuilder =>
                    {
                        iconBuilder.OpenElement(15, "i");
                        iconBuilder.AddAttribute(16, "class", action?.Icon);
                        iconBuilder.CloseElement();
                    }));
                    builder.CloseComponent();
                }

                builder.OpenElement(17, "div");
                builder.AddAttribute(18, "class", "d-flex gap-1");

                // The Level dropdown binds LevelId one way. A selection goes through
                // OnLevelChangedAsync, which updates the property and refetches.
                builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(19);
                builder.AddComponentParameter(20, "EnableFilter", true);
                builder.AddComponentParameter(21, "Label", "Level");
                builder.AddComponentParameter(22, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
                builder.AddComponentParameter(23, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
                builder.AddComponentParameter(24, "SelectedValue", LevelId);
                builder.AddComponentParameter(25, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                builder.AddComponentParameter(26, "Placeholder", "Level");
                builder.AddComponentParameter(27, "DataSource", (IEnumerable<DtoForLevels>)Levels);
                builder.CloseComponent();

                builder.OpenComponent<ScomsDropdownList<string, DtoForYear>>(29);
                builder.AddComponentParameter(30, "EnableFilter", true);
                builder.AddComponentParameter(31, "Label", "Year");
                builder.AddComponentParameter(32, "GetItemValue", new Func<DtoForYear, string>(item => item.SYear));
                builder.AddComponentParameter(33, "GetItemText", new Func<DtoForYear, string>(item => item.SYear));
                builder.AddComponentParameter(34, "SelectedValue", Year);
                builder.AddComponentParameter(35, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, OnYearChangedAsync));
                builder.AddComponentParameter(36, "Placeholder", "Year");
                builder.AddComponentParameter(37, "DataSource", (IEnumerable<DtoForYear>)Years);
                builder.CloseComponent();

                // The items are the enum member names. GetItemValue parses each name back to
                // NepaliMonths, and the shown text is EnumHelper.GetDescription of that parsed
                // value.
                builder.OpenComponent<ScomsDropdownList<NepaliMonths, string>>(39);
                builder.AddComponentParameter(40, "EnableFilter", true);
                builder.AddComponentParameter(41, "Label", "Month");
                builder.AddComponentParameter(42, "SelectedValue", Month);
                builder.AddComponentParameter(43, "SelectedValueChanged", EventCallback.Factory.Create<NepaliMonths>(this, OnMonthChangedAsync));
                builder.AddComponentParameter(44, "DataSource", (IEnumerable<string>)System.Enum.GetNames(typeof(NepaliMonths)));
                builder.AddComponentParameter(45, "GetItemValue", new Func<string, NepaliMonths>(item => (NepaliMonths)System.Enum.Parse(typeof(NepaliMonths), item)));
                builder.AddComponentParameter(46, "GetItemText", new Func<string, string>(item => CYRODEX.Shared.Enum.EnumHelper.GetDescription((NepaliMonths)System.Enum.Parse(typeof(NepaliMonths), item))));
                builder.AddComponentParameter(47, "Placeholder", "Month");
                builder.CloseComponent();

                builder.CloseElement();

                // Inside this flex row, the auto margins push the search box to the far end.
                builder.AddMarkupContent(48, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(49, "div");
                builder.AddAttribute(50, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(51);
                builder.AddComponentParameter(52, "Placeholder", "Search");
                // Passes each input to the grid's Search. This depends on StaffOverTimeGridView
                // already being captured, which happens only after the grid has rendered.
                builder.AddComponentParameter(53, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => StaffOverTimeGridView.Search(text)));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<StaffOverTimeDto>>(55);
                builder.AddComponentParameter(56, "DataSource", (IEnumerable<StaffOverTimeDto>)StaffOverTimes);
                builder.AddComponentParameter(57, "EnableSorting", true);
                builder.AddComponentParameter(58, "MaxHeight", "65vh");
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(60);
                    gridBuilder.AddAttribute(61, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        columnsBuilder.OpenComponent<GridColumn>(62);
                        columnsBuilder.AddComponentParameter(63, "Heading", "Staff");
                        columnsBuilder.AddComponentParameter(64, "Field", "StaffName");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(66);
                        columnsBuilder.AddComponentParameter(67, "Heading", "Year Month");
                        columnsBuilder.AddComponentParameter(68, "Field", "YearMonth");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(70);
                        columnsBuilder.AddComponentParameter(71, "Width", "150px");
                        columnsBuilder.AddComponentParameter(72, "Heading", "Hours");
                        columnsBuilder.AddComponentParameter(73, "Field", "Hours");
                        // The template's context arrives as object and is cast to
                        // StaffOverTimeDto. ValueChanged writes the new value back onto that same
                        // row object, so there is no separate edit buffer.
                        columnsBuilder.AddAttribute(74, "Template", (RenderFragment<object>)(context => templateBuilder =>
                        {
                            var overtime = context as StaffOverTimeDto;
                            templateBuilder.OpenComponent<ScomsNumericTextBox<double>>(75);
                            templateBuilder.AddComponentParameter(76, "Value", overtime.Hours);
                            templateBuilder.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<double>(this, (double value) => overtime.Hours = value));
                            templateBuilder.CloseComponent();
                        }));
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                // The reference is captured again whenever the grid re-renders after a spinner
                // phase, because the spinner branch removes the grid from the tree.
                builder.AddComponentReferenceCapture(78, value => StaffOverTimeGridView = (ScomsGridView<StaffOverTimeDto>)value);
                builder.CloseComponent();
            }

            // The dialog sits outside the spinner branch so it stays in the tree during loading.
            // Its bool OnClose result is handed to OvertimesSubmitAsync.
            builder.OpenComponent<ScomsDialog>(79);
            builder.AddComponentParameter(80, "PrimaryButtonText", SubmitConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(81, "DisablePrimaryButton", DisableSubmitConfirmationDialogPrimaryBtn);
            builder.AddComponentParameter(82, "OnClose", EventCallback.Factory.Create<bool>(this, OvertimesSubmitAsync));
            builder.AddComponentParameter(83, "ShowDialog", ShowSubmitConfirmationDialog);
            builder.AddAttribute(84, "Title", (RenderFragment)(titleBuilder =>
            {
                titleBuilder.AddContent(85, "Confirmation");
            }));
            builder.AddAttribute(86, "ChildContent", (RenderFragment)(bodyBuilder =>
            {
                bodyBuilder.AddMarkupContent(87, "<p>Are you sure you want to submit the overtimes entries?</p>");
            }));
            builder.CloseComponent();
        }
        #endregion
        

        #region Functions
        /// <summary>
        /// Stores the choice before refreshing, because RefreshStaffOverTimeAsync reads the filters
        /// from properties, not from arguments.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;

            await RefreshStaffOverTimeAsync().ConfigureAwait(false);
        }
        private async Task RefreshStaffOverTimeAsync()
        {
            try
            {
                ShowSpinner = true;

                // Builds the period as year, slash, two-digit month: Year "2081" with a Month
                // whose value is 4 gives "2081/04". The office id comes from ScomsConfig, not from
                // OfficeDetail.
                StaffOverTimes = await StaffConfigurationClient.GetOverTimeListAsync(LevelId, ScomsConfig.OfficeId, $"{Year}/{(int)Month:00}").ConfigureAwait(false);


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
                // After ConfigureAwait(false) the code may resume off the renderer's context, so
                // the re-render is queued through InvokeAsync. The returned task is not awaited.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Opens the confirmation dialog with a fresh, enabled "Yes" button. Nothing in this class
        /// calls it directly.
        /// </summary>
        private void OnOvertimesSubmit()
        {
            ShowSubmitConfirmationDialog = true;
            SubmitConfirmationDialogPrimaryBtnText = "Yes";
            DisableSubmitConfirmationDialogPrimaryBtn = false;
        }

        private bool DisableSubmitBtn()
        {
            // There are three cases. An empty list gives true. A non-empty list gives false. A
            // null list makes both Any() and its negation null, so ?? false yields false.
            return !StaffOverTimes?.Any() ?? false;
        }

        private async Task OvertimesSubmitAsync(bool status)
        {
            // A false result means the dialog was dismissed, so it is closed without submitting.
            if (!status)
            {
                ShowSubmitConfirmationDialog = false;
                return;
            }

            try
            {
                // Disables the primary button and shows "Saving..." so it can't be pressed again
                // while the request runs.
                DisableSubmitConfirmationDialogPrimaryBtn = true;
                SubmitConfirmationDialogPrimaryBtnText = "Saving...";

                // Stamps every row with OfficeId and YearId from ScomsConfig before sending. The
                // Year and Month selections only shape the fetch query and are not written onto
                // the rows here.
                StaffOverTimes.ForEach(x => {
                    x.OfficeId = ScomsConfig.OfficeId;
                    x.YearId = ScomsConfig.UserYear;  
                });
                    

                var response = await StaffConfigurationClient.SubmitOverTimeListAsync(StaffOverTimes).ConfigureAwait(false);

                // On an unsuccessful response, the dialog closes and the message is toasted. No
                // refetch happens, so the typed hours stay on screen.
                if (!response.IsSuccess)
                {
                    ShowSubmitConfirmationDialog = false;
                    ToastService.ShowError(response.Message);
                    return;
                }
                ShowSubmitConfirmationDialog = false;
                ToastService.ShowSuccess("Overtimes entries submitted successfully");

                // On success, the list is refetched and replaced with the server's copy.
                await RefreshStaffOverTimeAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // After an exception the dialog is left open. The finally block below re-enables
                // "Yes", so the same entries can be submitted again.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every path after confirmation, resetting the button for the next time
                // the dialog is opened.
                SubmitConfirmationDialogPrimaryBtnText = "Yes";
                DisableSubmitConfirmationDialogPrimaryBtn = false;
            }
        }

        /// <summary>
        /// Like the level handler, stores the pick first so the refresh reads the new Year.
        /// </summary>
        private async Task OnYearChangedAsync(string year)
        {
            Year = year;
            await RefreshStaffOverTimeAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Stores the pick first so the refresh formats the new month into its period string.
        /// </summary>
        private async Task OnMonthChangedAsync(NepaliMonths month)
        {
            Month = month;
            await RefreshStaffOverTimeAsync().ConfigureAwait(false);
        }
        #endregion
    }
}
