/*
 * Shows today's book entries in a sortable, paged grid with search, refresh and PDF/Excel export.
 * On initialization and on each Refresh click, the entries are fetched from IIndividualBookClient
 * into BookEntries, and the component then re-renders. While a fetch runs, ShowSpinner replaces
 * the whole view with a spinner. Render-time reference capture fills BookEntriesGridView, and
 * search, export and the export buttons' disabled state all read the grid's visible columns, rows
 * or sorted data through it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Library.Components.Overview
{
    public class TodayBookEntriesComponent : ComponentBase
    {
        [Inject] public IIndividualBookClient IndividualBookClient { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IExportService ExportService { get; set; }

        /// <summary>
        /// Stays null until the first fetch succeeds, and the grid is then rendered with a null
        /// DataSource; a failed fetch leaves the previous list in place.
        /// </summary>
        public IEnumerable<DtoForTodayBookEntry> BookEntries { get; set; } // Data source
        /// <summary>
        /// Null until the grid has rendered once, which is why export and button-state code reach
        /// it through null-conditional access.
        /// </summary>
        public ScomsGridView<DtoForTodayBookEntry> BookEntriesGridView { get; set; } // Reference to the grid view component
        /// <summary>
        /// When true, BuildRenderTree emits only the spinner, so the grid is left out of that
        /// render entirely.
        /// </summary>
        public bool ShowSpinner { get; set; }

        // Load data when the component initializes
        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set before the first await so that the render Blazor performs when
                // initialization yields shows the spinner instead of an empty grid.
                ShowSpinner = true;
                await RefreshBookEntriesAsync().ConfigureAwait(false);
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

        // Refresh the data source
        private async Task RefreshBookEntriesAsync()
        {
            try
            {
                ShowSpinner = true;
                // Errors are reported as toasts and not rethrown, so callers such as the Refresh
                // button never see an exception.
                BookEntries = await IndividualBookClient.GetTodayBookEntriesAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared helper; any other exception shows its raw
                // message.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // The continuation may run off the renderer's synchronization context because of
                // ConfigureAwait(false), so the re-render is marshalled back through InvokeAsync.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Exports only what the grid currently shows: headings of visible columns and visible
        /// rows. Both values are null when no grid reference has been captured yet.
        /// </summary>
        private (List<string> columns, List<object> data) PrepareExportData()
        {
            var columns = BookEntriesGridView?.GetVisibleColumns()?.Select(x => x.Heading).ToList();
            var data = BookEntriesGridView?.GetVisibleData();
            return (columns, data);
        }

        private async Task ExportToPdfAsync()
        {
            var (columns, data) = PrepareExportData();

            await ExportService.ExportToPdfAsync(columns, data).ConfigureAwait(false);
        }

        private async Task ExportToExcelAsync()
        {
            var (columns, data) = PrepareExportData();

            // The Excel file name is "BookEntries_" followed by the current local date converted
            // with NepDate's ToNepaliDate; the PDF export passes no name.
            await ExportService.ExportToExcelAsync(columns, data,fileName: $"BookEntries_{DateTime.Now.ToNepaliDate()}").ConfigureAwait(false);
        }

        private bool DisableExportBtn()
        {
            // Disabled unless the grid exists and its sorted data has at least one row; a null
            // grid or null SortedDataSource makes the comparison false, so the button is disabled.
            return !(BookEntriesGridView?.SortedDataSource?.Any() == true);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returning early drops the card and grid from the tree until the fetch completes.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.AddComponentParameter(1, "Label", "Loading Book Entries...");
                builder.CloseComponent();
                return;
            }

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "card");
            builder.AddAttribute(4, "style", "border-top: 3px solid #002a5c");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "card-header py-1 px-2");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");

            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "d-flex gap-1");

            builder.OpenComponent<ScomsButton>(11);
            builder.AddComponentParameter(12, "Title", "Refresh Book Entries");
            // Using `this` as receiver makes Blazor re-render this component after the refresh
            // task finishes.
            builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshBookEntriesAsync));
            builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(17);
            builder.AddComponentParameter(18, "Title", "Export to PDF");
            builder.AddComponentParameter(19, "ButtonClass", "btn-danger");
            // Evaluated on every render, so the buttons re-enable after the data arrives and the
            // grid re-renders.
            builder.AddComponentParameter(20, "IsDisabled", DisableExportBtn());
            builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToPdfAsync));
            builder.AddAttribute(22, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(23, "<i class=\"fa fa-file-pdf\"></i>")));
            builder.CloseComponent();

            builder.OpenComponent<ScomsButton>(25);
            builder.AddComponentParameter(26, "Title", "Export to Excel");
            builder.AddComponentParameter(27, "ButtonClass", "btn-success");
            builder.AddComponentParameter(28, "IsDisabled", DisableExportBtn());
            builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ExportToExcelAsync));
            builder.AddAttribute(30, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(31, "<i class=\"fa fa-file-excel\"></i>")));
            builder.CloseComponent();

            builder.CloseElement();

            builder.AddMarkupContent(33, "<div class=\"mx-auto\"><h5 class=\"badge bg-primary\">Today's Book Entries</h5></div>");

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "flex-grow-1 flex-md-grow-0");
            builder.OpenComponent<ScomsTextBox>(36);
            builder.AddComponentParameter(37, "Placeholder", "Search");
            // Each keystroke forwards the text to the grid's own search, which relies on the grid
            // having been captured.
            builder.AddComponentParameter(38, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => BookEntriesGridView.Search(text)));
            builder.CloseComponent();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenComponent<ScomsGridView<DtoForTodayBookEntry>>(40);
            builder.AddComponentParameter(41, "DataSource", BookEntries);
            builder.AddComponentParameter(42, "AllowColumnsSelection", true);
            builder.AddComponentParameter(43, "EnableSorting", true);
            builder.AddComponentParameter(44, "PageSize", 10);
            builder.AddComponentParameter(45, "EnablePagination", true);
            // Columns are built through AddColumn, which uses three sequence numbers per column,
            // so the starting numbers step by four (49, 53, …, 69).
            builder.AddAttribute(46, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<GridColumns>(47);
                grid.AddAttribute(48, "ChildContent", (RenderFragment)(columns =>
                {
                    AddColumn(columns, 49, "Title", "BookTitle");
                    AddColumn(columns, 53, "Edition", "Edition");
                    AddColumn(columns, 57, "Location", "Location");
                    AddColumn(columns, 61, "Place Of Publication", "PlaceOfPublication");
                    AddColumn(columns, 65, "Published Year", "PublishedYear");
                    AddColumn(columns, 69, "Total Count", "TotalCount");
                }));
                grid.CloseComponent();
            }));
            // Runs after the grid is created, giving search and export their handle on it.
            builder.AddComponentReferenceCapture(72, value => BookEntriesGridView = (ScomsGridView<DtoForTodayBookEntry>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Uses sequence, sequence + 1 and sequence + 2, so callers must leave at least three free
        /// numbers per column to keep sequence numbers unique within the fragment.
        /// </summary>
        private static void AddColumn(RenderTreeBuilder builder, int sequence, string heading, string field)
        {
            builder.OpenComponent<GridColumn>(sequence);
            builder.AddComponentParameter(sequence + 1, "Heading", heading);
            builder.AddComponentParameter(sequence + 2, "Field", field);
            builder.CloseComponent();
        }
    }
}
