/*
 * Lets a user view, edit and submit monthly extra-class entries (rate and quantity per staff row)
 * for one level, year and Nepali month. On initialization it reads office details and years from
 * browser local storage, loads the levels matching the office type, and defaults the filters to
 * the first level and the current Nepali year and month before fetching the list. Each filter
 * change stores the new value and refetches through RefreshExtraClassesAsync, whose ShowSpinner
 * flag makes the render switch between a spinner and the card with the grid. Submitting goes
 * through a confirmation dialog whose OnClose result is passed to ExtraClassSubmitAsync. All
 * markup is built by hand in BuildRenderTree and its helper methods.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.HRM;
using CYRODEX.UI.Components.Interface;
using NepDate;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Allevik.Scoms.HRM.Components.Setup
{
    public class ExtraClassComponent : ComponentBase
    {
        [Inject] public IMasterDataService MasterDataService { get; set; } = default!;
        [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;
        [Inject] public Microsoft.JSInterop.IJSRuntime JsRuntime { get; set; } = default!;
        [Inject] public IStaffConfigurationClient StaffConfigurationClient { get; set; } = default!;
        [Inject] public IToastService ToastService { get; set; } = default!;

        [Parameter] public Guid SubMenuId { get; set; } = default!;
        [Parameter] public string? ApplicationUrl { get; set; } = default!;
        [Parameter] public string? MenuUrl { get; set; } = default!;

        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Rows for the selected level, year and month, replaced as a whole on each successful
        /// refresh; if a fetch throws, the previous list stays in place.
        /// </summary>
        public List<MonthlyExtraClassDto>? ExtraClasses { get; set; } = default;
        /// <summary>
        /// Assigned by the component reference capture in BuildRenderTree; the search box calls
        /// Search on it, so it is only usable after the grid has rendered at least once.
        /// </summary>
        public ScomsGridView<MonthlyExtraClassDto>? ExtraClassesGridView { get; set; } = default!;
        public DtoForSubMenus? SubMenu { get; set; } = default!;
        /// <summary>
        /// Confirmation dialog state: visibility, plus a primary button that is disabled and
        /// relabelled while a submit is in flight.
        /// </summary>
        public bool ShowSubmitConfirmationDialog { get; set; } = false;
        public bool DisableSubmitConfirmationDialogPrimaryBtn { get; set; } = false;
        public string SubmitConfirmationDialogPrimaryBtnText { get; set; } = default!;

        public CYRODEX.Shared.Scoms.DtoForOfficeDetail OfficeDetail { get; set; } = default!;
        public List<CYRODEX.Shared.Scoms.DtoForLevels> Levels { get; set; } = default!;

        /// <summary>
        /// Selected level; starts as the first level matching the office type and is sent with
        /// every list request.
        /// </summary>
        public short LevelId { get; set; } = default!;

        public List<CYRODEX.Shared.Scoms.DtoForYear>? Years { get; set; } = default!;
        /// <summary>
        /// Selected year, kept as a string so it can be compared with DtoForYear.SYear in the Year
        /// dropdown and put straight into the period key.
        /// </summary>
        public string? Year { get; set; } = default!;

        public NepaliMonths Month { get; set; } = default!;

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Show spinner
                ShowSpinner = true;
                // Get action access
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                OfficeDetail = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Scoms.DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                Years = await LocalStorageService.GetItemAsync<List<CYRODEX.Shared.Scoms.DtoForYear>>("years").ConfigureAwait(false);

                var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
                // Only levels whose TypeId equals the stored office's TypeId are offered, so
                // OfficeDetail must be loaded before this line.
                Levels = levels.Where(x => x.TypeId == OfficeDetail.TypeId).ToList();
                // If no level matches, the null Nullable makes .Value throw
                // InvalidOperationException, which the general catch below shows as an error
                // toast.
                LevelId = (Levels?.FirstOrDefault()?.LevelId).Value;


                // Defaults come from today's Nepali date; the month number is cast directly to
                // NepaliMonths.
                Year = NepaliDate.Now.Year.ToString();
                Month = (NepaliMonths)NepaliDate.Now.Month;

                // The refresh turns ShowSpinner on and off itself, and the finally below clears it
                // again once initialization ends.
                await RefreshExtraClassesAsync().ConfigureAwait(false);
            }
            // Handle Http Request Exception
            catch (System.Net.Http.HttpRequestException e) { HandleException.HttpRequestException(e, ToastService, null); }
            // Handle Exception 
            catch (Exception e) { ToastService.ShowError(e.Message); }
            // Hide Spinner 
            finally { ShowSpinner = false; }
        }

        private async Task OnLevelChangedAsync(short levelId)
        {
            // Stores the new level first, because RefreshExtraClassesAsync reads LevelId rather
            // than taking it as an argument.
            LevelId = levelId;
            await RefreshExtraClassesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Reloads ExtraClasses from the current LevelId, Year and Month, showing the spinner
        /// during the call and reporting failures as toasts instead of rethrowing.
        /// </summary>
        private async Task RefreshExtraClassesAsync()
        {
            try
            {
                // Show spinner
                ShowSpinner = true;
                // Get data
                ExtraClasses = await StaffConfigurationClient.GetMonthlyExtraClassListAsync(LevelId, Allevik.Scoms.Shared.ScomsConfig.OfficeId, $"{Year}/{((int)Month).ToString("00")}").ConfigureAwait(false);
            }
            // Http Exception
            catch (System.Net.Http.HttpRequestException hEx) { HandleException.HttpRequestException(hEx, ToastService, null); }
            // Exception 
            catch (Exception ex) { ToastService.ShowError(ex.Message); }
            // Hide spinner
            finally { ShowSpinner = false; InvokeAsync(StateHasChanged); }
        }

        private void OnExtraClassSubmit()
        {
            // Only opens the dialog with an enabled "Yes" button; saving happens later, when the
            // dialog closes with true.
            ShowSubmitConfirmationDialog = true;
            SubmitConfirmationDialogPrimaryBtnText = "Yes";
            DisableSubmitConfirmationDialogPrimaryBtn = false;
        }

        private bool DisableSubmitBtn()
        {
            // Worked cases: an empty list gives !false = true (disabled), a non-empty list gives
            // false, and a null list gives null, which ?? turns into false (enabled).
            return !ExtraClasses?.Any() ?? false;
        }

        private async Task ExtraClassSubmitAsync(bool status)
        {
            // A false result means the user dismissed the dialog, so it is closed without saving.
            if (!status)
            {
                ShowSubmitConfirmationDialog = false;
                return;
            }

            try
            {
                // Disabling the button and changing its label before the await prevents a second
                // click from sending the list again while the request runs.
                DisableSubmitConfirmationDialogPrimaryBtn = true;
                SubmitConfirmationDialogPrimaryBtnText = "Saving...";

                // Every entry is stamped with the office and user year from ScomsConfig before
                // sending; a null ExtraClasses throws here and is reported by the general catch.
                ExtraClasses.ForEach(x =>
                {
                    x.OfficeId = Allevik.Scoms.Shared.ScomsConfig.OfficeId;
                    x.YearId = Allevik.Scoms.Shared.ScomsConfig.UserYear;
                });

                var result = await StaffConfigurationClient.SubmitMonthlyExtraClassListAsync(ExtraClasses).ConfigureAwait(false);

                // On failure the dialog closes and the server's message is shown, and the edited
                // rows are kept instead of being reloaded.
                if (!result.IsSuccess)
                {
                    ShowSubmitConfirmationDialog = false;
                    ToastService.ShowError(result.Message);
                    return;
                }
                ShowSubmitConfirmationDialog = false;
                ToastService.ShowSuccess($"Monthly extra class entries submitted successfully");
                // After a successful save the list is fetched again, so the grid shows the values
                // as stored.
                await RefreshExtraClassesAsync().ConfigureAwait(false);
            }
            // Handle Http Request Exception
            catch (System.Net.Http.HttpRequestException e) { HandleException.HttpRequestException(e, ToastService, null); }
            // Handle Exception 
            catch (Exception e) { ToastService.ShowError(e.Message); }
            // Reset dialog button
            finally
            {
                // Runs on every path after a confirmed submit, so the next time the dialog opens
                // it starts as "Yes" and enabled.
                SubmitConfirmationDialogPrimaryBtnText = "Yes";
                DisableSubmitConfirmationDialogPrimaryBtn = false;
            }
        }

        private async Task OnYearChangedAsync(string year)
        {
            // Same pattern as the level change: the field is set, then the list is reloaded from
            // all three filters.
            Year = year;
            await RefreshExtraClassesAsync().ConfigureAwait(false);
        }

        private async Task OnMonthChangedAsync(NepaliMonths month)
        {
            Month = month;
            await RefreshExtraClassesAsync().ConfigureAwait(false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While loading, only the spinner replaces the card and grid, so the grid component
            // and its captured reference are torn down and recreated after each refresh.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                // Card header with actions, filters and search
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-end");

                // Regions give the helper methods their own sequence-number space, so their
                // numbering starting at 0 does not clash with the numbers in this method.
                builder.OpenRegion(8);
                BuildActionButtons(builder);
                builder.CloseRegion();

                builder.OpenElement(9, "div");
                builder.AddAttribute(10, "class", "d-flex gap-1");
                builder.OpenRegion(11);
                BuildFilters(builder);
                builder.CloseRegion();
                builder.CloseElement();

                // An empty auto-margin div pushes the search box to the far end of the flex row.
                builder.AddMarkupContent(12, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(15);
                builder.AddComponentParameter(16, "Placeholder", "Search");
                // Each keystroke is passed to the grid's Search method; no filtering of
                // ExtraClasses happens in this component.
                builder.AddComponentParameter(17, "OnInput", EventCallback.Factory.Create<string>(this, new Action<string>(e => ExtraClassesGridView!.Search(e))));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                // Extra class grid
                builder.OpenComponent<ScomsGridView<MonthlyExtraClassDto>>(18);
                // The grid gets the current list on every render, so a refresh that replaces
                // ExtraClasses also replaces the grid's data.
                builder.AddComponentParameter(19, "DataSource", ExtraClasses);
                builder.AddComponentParameter(20, "EnableSorting", true);
                builder.AddComponentParameter(21, "MaxHeight", "65vh");
                builder.AddAttribute(22, "ChildContent", (RenderFragment)BuildGridColumns);
                builder.AddComponentReferenceCapture(23, grid => ExtraClassesGridView = (ScomsGridView<MonthlyExtraClassDto>)grid);
                builder.CloseComponent();
            }

            // Submit confirmation dialog
            builder.OpenComponent<ScomsDialog>(24);
            builder.AddComponentParameter(25, "PrimaryButtonText", SubmitConfirmationDialogPrimaryBtnText);
            builder.AddComponentParameter(26, "DisablePrimaryButton", DisableSubmitConfirmationDialogPrimaryBtn);
            // The dialog's bool result is passed to ExtraClassSubmitAsync, which handles both the
            // confirm and the cancel case.
            builder.AddComponentParameter(27, "OnClose", EventCallback.Factory.Create<bool>(this, ExtraClassSubmitAsync));
            builder.AddComponentParameter(28, "ShowDialog", ShowSubmitConfirmationDialog);
            builder.AddAttribute(29, "Title", (RenderFragment)(title => title.AddContent(0, "Confirmation")));
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(body => body.AddMarkupContent(0, "<p>Are you sure you want to submit the monthly extra class entries?</p>")));
            builder.CloseComponent();
        }

        private void BuildActionButtons(RenderTreeBuilder builder)
        {
            // One button per action of SubMenu. If no submenu or action list was found, no
            // buttons are rendered.
            if (SubMenu?.Actions != null)
            foreach (var action in SubMenu.Actions)
            {
                builder.OpenComponent<ScomsButton>(0);
                builder.AddComponentParameter(1, "Title", action.Title);
                builder.AddComponentParameter(2, "ButtonClass", action.ButtonClass);
                builder.AddComponentParameter(3, "TooltipPosition", TooltipPosition.Bottom);
                // Clicking hands this component and the action's Function value to ActionService,
                // which decides what to run.
                builder.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Action(() => ActionService.HandleActionClick(this, action?.Function))));
                // Whether each button is disabled is decided by ActionService from the action's
                // Method value and this component.
                builder.AddComponentParameter(5, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(0, "i");
                    content.AddAttribute(1, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }
        }

        private void BuildFilters(RenderTreeBuilder builder)
        {
            // Level
            builder.OpenComponent<ScomsDropdownList<short, CYRODEX.Shared.Scoms.DtoForLevels>>(0);
            builder.AddComponentParameter(1, "EnableFilter", true);
            builder.AddComponentParameter(2, "Label", "Level");
            builder.AddComponentParameter(3, "GetItemValue", (Func<CYRODEX.Shared.Scoms.DtoForLevels, short>)(item => item.LevelId));
            builder.AddComponentParameter(4, "GetItemText", (Func<CYRODEX.Shared.Scoms.DtoForLevels, string>)(item => item.LevelName));
            builder.AddComponentParameter(5, "SelectedValue", LevelId);
            builder.AddComponentParameter(6, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
            builder.AddComponentParameter(7, "Placeholder", "Level");
            builder.AddComponentParameter(8, "DataSource", Levels);
            builder.CloseComponent();

            // Year
            builder.OpenComponent<ScomsDropdownList<string, CYRODEX.Shared.Scoms.DtoForYear>>(9);
            builder.AddComponentParameter(10, "EnableFilter", true);
            builder.AddComponentParameter(11, "Label", "Year");
            builder.AddComponentParameter(12, "GetItemValue", (Func<CYRODEX.Shared.Scoms.DtoForYear, string>)(item => item.SYear));
            builder.AddComponentParameter(13, "GetItemText", (Func<CYRODEX.Shared.Scoms.DtoForYear, string>)(item => item.SYear));
            builder.AddComponentParameter(14, "SelectedValue", Year);
            builder.AddComponentParameter(15, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, OnYearChangedAsync));
            builder.AddComponentParameter(16, "Placeholder", "Year");
            builder.AddComponentParameter(17, "DataSource", Years);
            builder.CloseComponent();

            // Month
            builder.OpenComponent<ScomsDropdownList<NepaliMonths, string>>(18);
            builder.AddComponentParameter(19, "EnableFilter", true);
            builder.AddComponentParameter(20, "Label", "Month");
            builder.AddComponentParameter(21, "SelectedValue", Month);
            builder.AddComponentParameter(22, "SelectedValueChanged", EventCallback.Factory.Create<NepaliMonths>(this, OnMonthChangedAsync));
            // The data source is the enum member names; each name is parsed back to NepaliMonths
            // for the value, and its description attribute text is shown as the label.
            builder.AddComponentParameter(23, "DataSource", System.Enum.GetNames(typeof(NepaliMonths)));
            builder.AddComponentParameter(24, "GetItemValue", (Func<string, NepaliMonths>)(item => (NepaliMonths)System.Enum.Parse(typeof(NepaliMonths), item)));
            builder.AddComponentParameter(25, "GetItemText", (Func<string, string>)(item => EnumHelper.GetDescription((NepaliMonths)System.Enum.Parse(typeof(NepaliMonths), item))));
            builder.AddComponentParameter(26, "Placeholder", "Month");
            builder.CloseComponent();
        }

        private void BuildGridColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<GridColumns>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)BuildColumns);
            builder.CloseComponent();
        }

        private void BuildColumns(RenderTreeBuilder columns)
        {
            // Staff
            columns.OpenComponent<GridColumn>(0);
            columns.AddComponentParameter(1, "Heading", "Staff");
            columns.AddComponentParameter(2, "Field", "StaffName");
            columns.CloseComponent();

            // Year month
            columns.OpenComponent<GridColumn>(3);
            columns.AddComponentParameter(4, "Heading", "Year Month");
            columns.AddComponentParameter(5, "Field", "YearMonth");
            // Shows the raw YearMonth value converted to a month-name form by StringHelper; a row
            // that is not a MonthlyExtraClassDto renders an empty span.
            columns.AddAttribute(6, "Template", (RenderFragment<object>)(context => cell =>
            {
                var extraClass = context as MonthlyExtraClassDto;
                cell.OpenElement(0, "span");
                cell.AddContent(1, extraClass != null ? StringHelper.YearMonthNumberToYearMonthName(extraClass.YearMonth) : null);
                cell.CloseElement();
            }));
            columns.CloseComponent();

            // Rate
            columns.OpenComponent<GridColumn>(7);
            columns.AddComponentParameter(8, "Width", "150px");
            columns.AddComponentParameter(9, "Heading", "Rate");
            columns.AddComponentParameter(10, "Field", "Rate");
            // Editable cell: ValueChanged writes the new number straight onto the row object the
            // grid passes in, and nothing is saved until the dialog confirms a submit.
            columns.AddAttribute(11, "Template", (RenderFragment<object>)(context => cell =>
            {
                var extraClass = context as MonthlyExtraClassDto;
                cell.OpenComponent<ScomsNumericTextBox<double>>(0);
                cell.AddComponentParameter(1, "Value", extraClass!.Rate);
                cell.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<double>(this, new Action<double>(value => extraClass.Rate = value)));
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            // Quantity
            columns.OpenComponent<GridColumn>(12);
            columns.AddComponentParameter(13, "Width", "150px");
            columns.AddComponentParameter(14, "Heading", "Quantity");
            columns.AddComponentParameter(15, "Field", "Quantity");
            // Same in-place editing as Rate, applied to Quantity.
            columns.AddAttribute(16, "Template", (RenderFragment<object>)(context => cell =>
            {
                var extraClass = context as MonthlyExtraClassDto;
                cell.OpenComponent<ScomsNumericTextBox<double>>(0);
                cell.AddComponentParameter(1, "Value", extraClass!.Quantity);
                cell.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<double>(this, new Action<double>(value => extraClass.Quantity = value)));
                cell.CloseComponent();
            }));
            columns.CloseComponent();
        }
    }
}
