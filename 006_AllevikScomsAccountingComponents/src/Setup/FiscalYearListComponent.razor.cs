using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Accounting.Components.Setup
{
    public class FiscalYearListComponent : ComponentBase
    {
        [Inject]
        public IToastService ToastService { get; set; }

        [Inject]
        public IFiscalYearClient FiscalYearClient { get; set; }

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; }

        [Parameter] public Guid SubMenuId { get; set; }

        [Parameter] public string? ApplicationUrl { get; set; }

        [Parameter] public string? MenuUrl { get; set; }

        private ScomsGrid<DtoForFiscalYear> FiscalYearGrid;
        public bool ShowSpinner { get; set; } = false;
        public List<DtoForFiscalYear>? FiscalYears { get; set; }
        public DtoForFiscalYear? FiscalYear { get; set; }
        public DtoForFiscalYear? LatestFiscalYear;
        public bool ShowPanel { get; set; }
        public string? PrimaryButtonText { get; set; }
        public bool DisablePrimaryButton { get; set; }
        public string? LastFiscalYear { get; set; }




        /// <summary>
        /// Initializes the component asynchronously, fetching fiscal year data and handling any exceptions that occur during the process.
        /// </summary>
        /// <remarks>This method updates the spinner state to indicate loading, fetches fiscal years, and ensures that the spinner is hidden regardless of the outcome. Exception handling is performed to manage HTTP request errors and general exceptions, displaying appropriate error messages to the user.</remarks>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;


                // RefreshFiscalYearsAsync catches its own exceptions, so these handlers only see
                // what escapes from it. Its finally block has already cleared the spinner and
                // requested a render.
                await RefreshFiscalYearsAsync().ConfigureAwait(false);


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

                // ShowSpinner is already false at this point. Blazor renders again after
                // OnInitializedAsync completes, so this value is the one that shows.
                ShowSpinner = false;
            }
        }


        /// <summary>
        /// Refreshes the list of fiscal years by fetching the latest data and updating local storage.
        /// </summary>
        /// <remarks>This method asynchronously retrieves the current fiscal years from the server and updates the local storage with this information. While refreshing, it shows a spinner to indicate loading and catches any potential exceptions that may occur during the HTTP request or other operations. Finally, it hides the spinner and triggers a state change to re-render the component.</remarks>
        private async Task RefreshFiscalYearsAsync()
        {
            try
            {
                ShowSpinner = true;

                // A failed fetch leaves FiscalYears as it was, which is null on first load. The
                // grid then gets null Items.
                FiscalYears = await FiscalYearClient.FiscalYearsAsync().ConfigureAwait(false);

                // The stored entry is removed before it is rewritten under the same key. If the
                // fetch above throws, neither step runs, and the earlier stored list stays in
                // place.
                await LocalStorageService.RemoveItemAsync("fiscalYears").ConfigureAwait(false);

                await LocalStorageService.SetItemAsync("fiscalYears", FiscalYears).ConfigureAwait(false);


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
                // StateHasChanged is needed because this method also runs from the dialog callback
                // after an await. Without it, the refreshed list and the hidden spinner might not
                // render until the next event.
                InvokeAsync(StateHasChanged);
            }
        }




        /// <summary>
        /// Initiates a search operation for fiscal years based on the provided search value.
        /// </summary>
        /// <param name="value">The search criteria used to filter fiscal years in the grid.</param>
        public void FiscalYearsSearch(string value)
        {
            // FiscalYearGrid is assigned only by the reference capture in RenderGrid. The search
            // box is rendered only next to the grid, so input arrives after the grid exists.
            FiscalYearGrid.Search(value);
        }




        /// <summary>
        /// Displays the fiscal year panel and prepares it for adding a new fiscal year.
        /// </summary>
        /// <remarks>This method initializes the panel state, including setting the primary button text and enabling the button. It also checks for existing fiscal years and determines the subsequent year to display in the panel. If any existing fiscal years are present, it identifies the latest one and calculates the next fiscal year based on its B.S. year.</remarks>
        private void ShowFiscalYearPanel()
        {
            try
            {
                PrimaryButtonText = "Add";
                DisablePrimaryButton = false;
                ShowPanel = true;
                // With no fiscal years loaded, the current fiscal year is proposed.
                if (FiscalYears?.Any() == true)
                {
                    // Ordering is by the whole FBsYear string, compared as text. This picks the
                    // latest year only while every value keeps the same fixed-width "yyyy/yyyy"
                    // shape.
                    LatestFiscalYear = FiscalYears.OrderByDescending(f => f.FBsYear).FirstOrDefault();
                    // Characters 5 to 8 of FBsYear are taken as the closing year. With "2080/2081"
                    // the slice is "2081", so the proposed year becomes "2081/2082". A value
                    // shorter than nine characters throws here, and the catch below reports it as
                    // a toast.
                    string year = LatestFiscalYear.FBsYear.Substring(5, 4);
                    // The closing year is parsed as a short and incremented, so it must be
                    // numeric. A non-numeric slice throws FormatException, which is shown as an
                    // error toast and leaves LastFiscalYear unchanged.
                    LastFiscalYear = $"{year}/{short.Parse(year) + 1}";
                }
                else
                {
                    int year = NepDate.NepaliDate.Now.FiscalYearStartDate().Year;
                    LastFiscalYear = $"{year}/{year + 1}";
                }
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }

        }




        /// <summary>
        /// Handles the submission of the fiscal year panel, adding a new fiscal year if the submission is successful.
        /// </summary>
        /// <param name="status">A boolean indicating whether the panel submission should proceed or be canceled.</param>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            // The dialog reports false on cancel or close. Only true goes on to add a year.
            if (!status)
            {
                ShowPanel = false;
                return;
            }
            try
            {
                DisablePrimaryButton = true;
                PrimaryButtonText = "Adding...";
                // Only the B.S. year is sent, and the A.D. year is left empty. The new record
                // takes the value shown in the dialog when it was opened.
                FiscalYear = new DtoForFiscalYear
                {
                    FAdYear = string.Empty,
                    FBsYear = LastFiscalYear,
                };

                Response response = await FiscalYearClient.SubmitFiscalYear(FiscalYear).ConfigureAwait(false);


                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    // Returning inside try still runs the finally block, so the dialog closes on a
                    // failed submit too. PrimaryButtonText and DisablePrimaryButton are reset only
                    // when the panel is opened again.
                    return;
                }

                // The list is reloaded from the server rather than appended locally. This keeps
                // the grid and the "fiscalYears" local storage entry in step with what was
                // actually saved.
                await RefreshFiscalYearsAsync().ConfigureAwait(false);

                ToastService.ShowSuccess("Fiscal year added successfully");


            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowPanel = false;
            }
        }


        /// <summary>
        /// Renders the page title, the action toolbar with the search box, the fiscal year grid and the add dialog.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Fiscal Years")));
            builder.CloseComponent();

            // The toolbar and grid are left out of the tree while loading. This means
            // FiscalYearGrid is unset until the first render without the spinner.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(3);
                builder.CloseComponent();
            }
            else
            {
                RenderToolbar(builder);
                // Sequence numbers are fixed per call site across these helpers. Rendering the
                // same sequence number for different content would break Blazor's diffing.
                builder.AddMarkupContent(25, "\n    ");
                RenderGrid(builder);
            }

            // The dialog is rendered in both branches, so it stays in the tree while the list
            // reloads after an add.
            RenderAddDialog(builder);
        }


        /// <summary>
        /// Builds the card header holding the permitted action buttons and, on the right, the
        /// search box.
        /// </summary>
        private void RenderToolbar(RenderTreeBuilder builder)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card mt-1");
            builder.AddAttribute(6, "style", "border-top: 3px solid #002a5c");
            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "card-header py-1 px-2");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex gap-1 flex-wrap align-items-center");

            // One button is rendered for each action returned for this application, menu and
            // submenu. The clicked action's Function is dispatched through ActionService with this
            // component as the target.
            foreach (DtoForActions action in MenuService.GetActions("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId))
            {
                builder.OpenComponent<ScomsButton>(11);
                builder.AddComponentParameter(12, "ButtonClass", action?.ButtonClass);
                builder.AddComponentParameter(13, "Title", action?.Title);
                builder.AddComponentParameter(14, "TooltipPosition", TooltipPosition.Bottom);
                builder.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
                builder.AddComponentParameter(16, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(content =>
                {
                    content.OpenElement(18, "i");
                    content.AddAttribute(19, "class", action?.Icon);
                    content.CloseElement();
                }));
                builder.CloseComponent();
            }

            builder.AddMarkupContent(20, "<div class=\"mx-auto\"></div>\n                ");
            builder.OpenComponent<ScomsTextBox>(21);
            builder.AddComponentParameter(22, "Width", "200px");
            builder.AddComponentParameter(23, "Placeholder", "Search");
            builder.AddComponentParameter(24, "OnInput", EventCallback.Factory.Create<string>(this, FiscalYearsSearch));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }


        /// <summary>
        /// Builds the paged, sortable grid with 10 rows per page. Each row shows the B.S. and A.D.
        /// year.
        /// </summary>
        private void RenderGrid(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsGrid<DtoForFiscalYear>>(26);
            builder.AddComponentParameter(27, "DataSource", FiscalYears);
            builder.AddComponentParameter(28, "PageSize", 10);
            builder.AddComponentParameter(29, "ShowPagination", true);
            builder.AddComponentParameter(31, "EmptyMessage", "No fiscal year records available");
            builder.AddComponentParameter(32, "StripedEnable", true);
            builder.AddComponentParameter(33, "GridHeader", (RenderFragment)(header =>
            {
                header.AddMarkupContent(34, "<th>Fiscal Year(B.S.)</th>\n            ");
                header.AddMarkupContent(35, "<th>Fiscal Year(A.D.)</th>");
            }));
            builder.AddComponentParameter(36, "GridRow", (RenderFragment<DtoForFiscalYear>)(fiscalYear => row =>
            {
                row.OpenElement(37, "td");
                row.AddContent(38, fiscalYear?.FBsYear);
                row.CloseElement();
                row.AddMarkupContent(39, "\n            ");
                row.OpenElement(40, "td");
                row.AddContent(41, fiscalYear?.FAdYear);
                row.CloseElement();
            }));
            // The reference is captured on every render of the grid, so FiscalYearGrid always
            // points at the current instance.
            builder.AddComponentReferenceCapture(42, grid => FiscalYearGrid = (ScomsGrid<DtoForFiscalYear>)grid);
            builder.CloseComponent();
        }


        /// <summary>
        /// Builds the confirmation dialog, showing LastFiscalYear as computed when the panel was
        /// opened.
        /// </summary>
        private void RenderAddDialog(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(43);
            builder.AddComponentParameter(44, "Width", "400px");
            builder.AddComponentParameter(45, "PrimaryButtonText", PrimaryButtonText);
            builder.AddComponentParameter(46, "DisablePrimaryButton", DisablePrimaryButton);
            builder.AddComponentParameter(47, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(48, "ShowDialog", ShowPanel);
            builder.AddAttribute(49, "Title", (RenderFragment)(title => title.AddContent(50, "Add Fiscal Year")));
            builder.AddAttribute(51, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(52, "p");
                content.AddAttribute(53, "class", "text-dark");
                content.AddContent(54, "Do you want to add the Year ");
                content.OpenElement(55, "span");
                content.AddAttribute(56, "style", "font-weight: bold;");
                content.AddContent(57, LastFiscalYear);
                content.CloseElement();
                content.AddContent(58, " as Fiscal Year ?");
                content.CloseElement();
            }));
            builder.CloseComponent();
        }


    }
}
