/*
 * Renders a library dashboard as a grid of count cards, followed by a nested today's-entries
 * component. On initialization the component fetches one overview DTO through the injected client,
 * shows a spinner while the request runs, and reports failures as toasts. BuildRenderTree builds
 * the markup by hand from a static table of card descriptors. It asks each descriptor's selector
 * for its number from the loaded DTO, so adding a card means adding one table row. Until the DTO
 * loads, or if loading fails, the selectors yield null and the cards show no count.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;

namespace Allevik.Scoms.Library.Components.Overview;

public class LibraryOverviewComponent : ComponentBase
{   
    private const string StandardColumn = "col-sm-12 col-md-6 col-lg-3";
    private const string PlainHeader = "card-header";
    private const string SpacedHeader = "card-header d-flex justify-content-between";

    /// <summary>
    /// Describes one card: the CSS for its column, header and icon, its top border color, and a
    /// selector that pulls the shown number out of the overview. Count returns object, so the
    /// nullable count is boxed, and the null-conditional makes it null when no overview is loaded.
    /// </summary>
    private sealed record OverviewCard(
        string Title,
        string ColumnClass,
        string HeaderClass,
        string BorderColor,
        string IconClass,
        string IconStyle,
        Func<DtoForLibraryOverview, object> Count);

    /// <summary>
    /// Twelve cards, rendered in array order, so the grid's layout follows this order; with
    /// col-lg-3 that is four per row on large screens and with col-md-6 two per row on medium ones.
    /// The last four add mb-md-0 to their column class.
    /// </summary>
    private static readonly OverviewCard[] Cards =
    {
        new("Total Books", StandardColumn, PlainHeader, "#1313af", "fa fa-book", "background-color:#F0F8FF;color:#191970;", o => o?.BookCount),
        new("Total Copies", StandardColumn, PlainHeader, "#006165", "fa fa-book", "background-color:#00616522;color:#006165;", o => o?.IndividualBookCount),
        new("Total Books Issued", StandardColumn, PlainHeader, "#7a2000", "fa fa-book", "background-color:#7A20000B;color:#7a2000;", o => o?.BookIssuedCount),
        new("Total Books On Loan", StandardColumn, PlainHeader, "#006a0a", "fa fa-book", "background-color:#006A0A1D;color:#006a0a;", o => o?.BookOnLoanCount),
        new("Total Available Books", StandardColumn, PlainHeader, "#1313af", "fa fa-book", "background-color:#F0F8FF;color:#1313af;", o => o?.AvailableBooksCount),
        new("Total Authors", StandardColumn, SpacedHeader, "#4B0082", "fa fa-user-pen", "background-color:#F5E0FF;color:#4B0082;", o => o?.AuthorCount),
        new("Total Publishers", StandardColumn, SpacedHeader, "#FF4500", "fa fa-newspaper", "background-color:#FFE4B5;color:#FF4500;", o => o?.PublisherCount),
        new("Total Book Languages", StandardColumn, SpacedHeader, "#008080", "fa fa-language", "background-color:#E0FFFF;color:#008080;", o => o?.LanguageCount),
        new("Total Categories", "col-sm-12 col-md-6 col-lg-3  mb-md-0", SpacedHeader, "#008080", "fa fa-tape", "background-color:#E0FFFF;color:#008080;", o => o?.CategoryCount),
        new("Total Sectors", "col-sm-12 col-md-6 col-lg-3 mb-md-0", SpacedHeader, "#FF4500", "fa fa-vector-square", "background-color:#FFE4B5;color:#FF4500;", o => o?.SectorCount),
        new("Total Sub Sectors", "col-sm-12 col-md-6 col-lg-3  mb-md-0", SpacedHeader, "#4B0082", "fa fa-vector-square", "background-color:#F5E0FF;color:#4B0082;", o => o?.SubSectorCount),
        new("Total Book Editors", "col-sm-12 col-md-6 col-lg-3  mb-md-0", PlainHeader, "#191970", "fa fa-spell-check", "background-color:#F0F8FF;color:#191970;", o => o?.EditorCount),
    };

    [Inject]
    public ILibraryOverviewClient LibraryOverviewClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    public bool ShowSpinner { get; set; } = false;

    public DtoForLibraryOverview LibraryOverview { get; set; }

    /// <summary>
    /// Blazor renders once when the first await yields and again when this task completes, so the
    /// spinner set here is visible during the request.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        bool hasUnauthorizedRetry = false;
        bool retry;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                await LoadOverviewAsync().ConfigureAwait(false);
                // A load that returns normally ends the loop without another attempt.
                break;
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService); 
                    break;
                }
                else
                {
                    retry = true;
                    hasUnauthorizedRetry = true;
                    continue;
                }
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Clears the spinner after every attempt, including one that threw, so the grid
                // renders even after a failure.
                ShowSpinner = false;
            }
        } while (retry);

    }


    /// <summary>
    /// Fetches the overview and stores it in LibraryOverview. Every exception is caught and shown
    /// as a toast here, so a failed call skips the assignment and leaves LibraryOverview at its
    /// previous value, which is null on the first load.
    /// </summary>
    private async Task LoadOverviewAsync()
    {
        try
        {
            ShowSpinner = true;
            LibraryOverview = await LibraryOverviewClient
                                    .GetLibraryOverviewAsync()
                                    .ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            Allevik.Scoms.Shared.Helper.HandleException.HttpRequestException(ex, ToastService);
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

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // While loading, only the spinner is rendered; the cards and the today's-entries component
        // are left out entirely.
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
            return;
        }

        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "card border-0");
        builder.AddAttribute(3, "style", "background-color: transparent;");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "card-body p-0 m-0");
        builder.AddAttribute(6, "style", "background-color: transparent;");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "row g-2");

        foreach (var card in Cards)
        {
            // A region per card gives RenderCard's sequence numbers their own scope. Its numbering
            // from 0 does not clash with the outer numbers, and each loop iteration can reuse
            // sequence 9.
            builder.OpenRegion(9);
            RenderCard(builder, card);
            builder.CloseRegion();
        }

        // Closes the row, the card body and the outer card, in that order.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "mt-2");
        builder.OpenComponent<TodayBookEntriesComponent>(12);
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Emits one card: a column wrapper holding a shadowed card with a title header and a body row.
    /// The row splits into a 4-wide icon cell and an 8-wide count cell.
    /// </summary>
    private void RenderCard(RenderTreeBuilder builder, OverviewCard card)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", card.ColumnClass);

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "card shadow");
        // For example, the Total Authors card gets "border-top: 3px solid #4B0082;".
        builder.AddAttribute(4, "style", $"border-top: 3px solid {card.BorderColor};");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", card.HeaderClass);
        builder.OpenElement(7, "span");
        builder.AddContent(8, card.Title);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "card-body");
        builder.OpenElement(11, "div");
        builder.AddAttribute(12, "class", "row");

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "col-4 d-flex align-items-center justify-content-center");
        builder.OpenElement(15, "i");
        // The icon's own class list is joined with dashboard_icon, so every card's icon shares
        // that styling hook while color comes from IconStyle.
        builder.AddAttribute(16, "class", $"{card.IconClass} dashboard_icon");
        builder.AddAttribute(17, "style", card.IconStyle);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "col-8 d-flex flex-column justify-content-center gap-0");
        builder.OpenElement(20, "div");
        builder.OpenElement(21, "h2");
        builder.AddAttribute(22, "class", "dashboard_card_count  p-0 m-0");
        // Calls the card's selector on the current overview; when LibraryOverview is null the
        // selector returns null and the h2 stays empty.
        builder.AddContent(23, card.Count(LibraryOverview));
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Closes the body row, card body, card and column wrapper opened above, innermost first.
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
