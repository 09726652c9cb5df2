/*
 * Renders a page designer that lists template elements by type in an accordion and draws them as
 * absolutely positioned millimetre boxes over a white page, where they can be dragged, styled and
 * resized. OnInitialized turns the master's paper size and orientation into page dimensions. The
 * first render hands a .NET object reference to page script, which sets up drag and drop, and then
 * applies the zoom; the JS-invokable UpdateElementPosition receives dropped positions. Clicking an
 * element makes it the selected detail, and the toolbar appears. Each toolbar action and each drop
 * changes the shared detail object in place and sends it to the server through
 * SubmitTemplateDetail without waiting. Text positions are stored as anchors: rendering shifts
 * them by font size and alignment, and UpdateElementPosition applies the reverse shift.
 */
using Blazored.LocalStorage;

using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.General;
using CYRODEX.UI.Components.Interface;

using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Accordion;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.ListView;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Helper;

using CYRODEX.Shared.Enum;

namespace Allevik.Scoms.Utilities.Components.TemplateDesign;

public class DraggableTemplateDesignComponent : ComponentBase, IDisposable
{
    #region Parameters

    /// <summary>
    /// The elements of the template, edited in place and resubmitted one at a time. The render
    /// methods enumerate this list without a null check, so it must be set before the first render;
    /// only UpdateElementPosition tolerates null.
    /// </summary>
    [Parameter]
    public List<TemplateDetailDto>? TemplateDetails { get; set; }

    /// <summary>
    /// The page being designed. OnInitialized overwrites its TemplateHeight and TemplateWidth, and
    /// rendering reads them, together with PageMargin and TemplateImageUrl, to size the canvas.
    /// </summary>
    [Parameter]
    public TemplateMasterDto TemplateMaster { get; set; } = null!;

    /// <summary>
    /// Raised by the toolbar's Edit button with the currently selected element.
    /// </summary>
    [Parameter]
    public EventCallback<TemplateDetailDto> OnEdit { get; set; }

    #endregion

    #region Injected Services

    [Inject]
    public ILocalStorageService LocalStorageService { get; set; } = null!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = null!;

    [Inject]
    public IToastService ToastService { get; set; } = null!;

    [Inject]
    public ITemplateDesignClient TemplateDesignClient { get; set; } = null!;

    #endregion

    #region Properties

    /// <summary>
    /// Zoom factor passed to the script's zoomTemplate. It is set on first render and changed in
    /// steps of 0.1 by the zoom buttons, and zooming out never takes it below 0.5.
    /// </summary>
    private double Scale { get; set; }

    /// <summary>
    /// The element last clicked on the canvas. The detail toolbar, and with it every handler that
    /// edits this property, is rendered only while it is not null.
    /// </summary>
    private TemplateDetailDto? TemplateDetail { get; set; } = null!;

    /// <summary>
    /// The reference handed to script for drops; released when the component is disposed.
    /// </summary>
    private DotNetObjectReference<DraggableTemplateDesignComponent>? ComponentReference { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Orientation holds a one-letter code that is compared with "P", the first letter of the
    /// Portrait name; any other code swaps height and width. Example: paper size Portrait (210
    /// high, 148 wide) with orientation "L" gives height 148 and width 210. Sizes not in the
    /// switches give 0 for both.
    /// </summary>
    protected override void OnInitialized()
    {
        // The Custom paper size takes its dimensions without regard to Orientation.
        if (TemplateMaster.PaperSize == (short)CYRODEX.Shared.Enum.PaperSize.Custom)
        {
            // The Custom arms of the size switches return the stored values, so the master keeps
            // the dimensions it already had.
            TemplateMaster.TemplateHeight = (short)GetTemplateHeight((CYRODEX.Shared.Enum.PaperSize)TemplateMaster.PaperSize);
            TemplateMaster.TemplateWidth = (short)GetTemplateWidth((CYRODEX.Shared.Enum.PaperSize)TemplateMaster.PaperSize);
        }
        else
        {
            TemplateMaster.TemplateHeight = TemplateMaster.Orientation == PageOrientation.Portrait.ToString().Substring(0, 1)
                ? (short)GetTemplateHeight((CYRODEX.Shared.Enum.PaperSize)TemplateMaster.PaperSize)
                : (short)GetTemplateWidth((CYRODEX.Shared.Enum.PaperSize)TemplateMaster.PaperSize);

            TemplateMaster.TemplateWidth = TemplateMaster.Orientation == PageOrientation.Portrait.ToString().Substring(0, 1)
                ? (short)GetTemplateWidth((CYRODEX.Shared.Enum.PaperSize)TemplateMaster.PaperSize)
                : (short)GetTemplateHeight((CYRODEX.Shared.Enum.PaperSize)TemplateMaster.PaperSize);
        }
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs once, after the markup exists, so the script can attach to the rendered draggable
        // elements and containers.
        if (firstRender)
        {
            // Created before initializeDragDrop, so the script receives a live handle to this
            // instance from the start.
            ComponentReference = DotNetObjectReference.Create(this);
            await JsRuntime.InvokeVoidAsync("initializeDragDrop", ComponentReference).ConfigureAwait(false);

            // A stored value of 0, the default, counts as unset. A stored zoom is used only for
            // the Custom paper size; every other size starts at 1.
            Scale = await LocalStorageService.GetItemAsync<double>("scale").ConfigureAwait(false);
            Scale = TemplateMaster.PaperSize == (short)CYRODEX.Shared.Enum.PaperSize.Custom && Scale != default ? Scale : 1;

            await JsRuntime.InvokeVoidAsync("zoomTemplate", Scale).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Releases the handle held by script; calls that arrive through it after disposal no longer
    /// reach this instance.
    /// </summary>
    public void Dispose() => ComponentReference?.Dispose();

    /// <summary>
    /// Receives the DOM id and the new left and top of a dropped element. Elements are rendered
    /// with the id "element-{DetailId}", so removing the prefix leaves the numeric id.
    /// Convert.ToInt32 throws if the remainder is not a number, but only once there is an element
    /// to compare it against.
    /// </summary>
    [JSInvokable]
    public void UpdateElementPosition(string elementId, double left, double top)
    {
        elementId = elementId.Replace("element-", "");

        // Nothing changes when the list is null or holds no element with that id.
        TemplateDetailDto? detail = TemplateDetails?.FirstOrDefault(x => x.DetailId == Convert.ToInt32(elementId));

        if (detail is null)
        {
            return;
        }

        detail.LeftAlign = Convert.ToDecimal(left);
        detail.TopAlign = Convert.ToDecimal(top);

        // These are the text types that RenderTextElement draws shifted from their stored anchor,
        // so the dropped box corner is turned back into the stored anchor.
        if (detail.Type is 2 or 1 or 7 or 8 or 9)
        {
            // Example: FontSize 10 adds 10 × 0.3528 ≈ 3.53 mm, the same amount RenderTextElement
            // subtracts from TopAlign when drawing.
            detail.TopAlign += PtIntoMm(detail.FontSize);

            // Adds the offset that GetAlignedLeft subtracts when drawing. Example: Caption "Name"
            // at FontSize 10 is 4 × 9 = 36 px wide, or 36 / 3.7795 ≈ 9.525 mm. Centred,
            // GetAlignedLeft returns LeftAlign − 4.7625, so LeftAlign grows by 4.7625 mm;
            // left-aligned text adds 0. The offset does not depend on LeftAlign, so computing it
            // after the assignment above gives the same value.
            detail.LeftAlign += detail.LeftAlign - GetAlignedLeft(detail);
        }

        // Saved in the background; this method returns before the server answers.
        SubmitTemplateDetail(detail);
    }


    #region Toolbox

    /// <summary>
    /// There is no upper limit, and each step stores the value under "scale" and reapplies it
    /// through script. Example: 1.0 becomes 1.1.
    /// </summary>
    private async Task ZoomInAsync()
    {
        Scale += 0.1;

        await LocalStorageService.SetItemAsync("scale", Scale).ConfigureAwait(false);
        await JsRuntime.InvokeVoidAsync("zoomTemplate", Scale).ConfigureAwait(false);
    }

    private async Task ZoomOutAsync()
    {
        // Example: at 0.55 the result 0.45 is raised to 0.5, and once at 0.5 further clicks leave
        // it there.
        Scale = Math.Max(0.5, Scale - 0.1);

        // The value is stored for every paper size, though OnAfterRenderAsync reads it back only
        // for Custom.
        await LocalStorageService.SetItemAsync("scale", Scale).ConfigureAwait(false);
        await JsRuntime.InvokeVoidAsync("zoomTemplate", Scale).ConfigureAwait(false);
    }

    #endregion


    #region Layout Items

    /// <summary>
    /// Row background in the accordion lists: white for active elements and light red for inactive
    /// ones, which RenderTemplateElements also leaves off the canvas.
    /// </summary>
    private static string SetRowColor(TemplateDetailDto templateDetail)
    {
        return templateDetail.IsActive ? "#FFF" : "#FFEBEB";
    }

    #endregion


    #region Template Items

    /// <summary>
    /// Paper heights in millimetres. Custom returns the master's stored height, and any other
    /// unlisted size returns 0, which OnInitialized then stores.
    /// </summary>
    private int GetTemplateHeight(CYRODEX.Shared.Enum.PaperSize paperSize) => paperSize switch
    {
        CYRODEX.Shared.Enum.PaperSize.Landscape => 297,
        CYRODEX.Shared.Enum.PaperSize.Portrait => 210,
        CYRODEX.Shared.Enum.PaperSize.SquareSheetPaper216mm => 279,
        CYRODEX.Shared.Enum.PaperSize.Custom => TemplateMaster.TemplateHeight,
        _ => 0,
    };

    /// <summary>
    /// Width counterpart of GetTemplateHeight. For example, Portrait paper is 148 wide against 210
    /// high.
    /// </summary>
    private int GetTemplateWidth(CYRODEX.Shared.Enum.PaperSize paperSize) => paperSize switch
    {
        CYRODEX.Shared.Enum.PaperSize.Landscape => 210,
        CYRODEX.Shared.Enum.PaperSize.Portrait => 148,
        CYRODEX.Shared.Enum.PaperSize.SquareSheetPaper216mm => 216,
        CYRODEX.Shared.Enum.PaperSize.Custom => TemplateMaster.TemplateWidth,
        _ => 0,
    };

    #endregion


    #region Detail

    /// <summary>
    /// Cycles Left → Center → Right → Left, and any other value, including null, restarts at Left.
    /// The toolbar's alignment icon in RenderDetailToolbar uses the same comparisons.
    /// </summary>
    private void TextAlignBtnClicked()
    {
        if (TemplateDetail.TextAlign == CYRODEX.UI.Components.Enums.Alignment.Left.ToString())
        {
            TemplateDetail.TextAlign = CYRODEX.UI.Components.Enums.Alignment.Center.ToString();
        }
        else if (TemplateDetail.TextAlign == CYRODEX.UI.Components.Enums.Alignment.Center.ToString())
        {
            TemplateDetail.TextAlign = CYRODEX.UI.Components.Enums.Alignment.Right.ToString();
        }
        else
        {
            TemplateDetail.TextAlign = CYRODEX.UI.Components.Enums.Alignment.Left.ToString();
        }

        SubmitTemplateDetail(TemplateDetail);
    }

    /// <summary>
    /// Bold and italic share one TextStyle string, so turning one on replaces the other, and
    /// pressing the active one again returns to Normal.
    /// </summary>
    private void BoldBtnClicked()
    {
        TemplateDetail.TextStyle = TemplateDetail.TextStyle == CYRODEX.UI.Components.Enums.TextStyle.Bold.ToString()
            ? CYRODEX.UI.Components.Enums.TextStyle.Normal.ToString()
            : CYRODEX.UI.Components.Enums.TextStyle.Bold.ToString();

        SubmitTemplateDetail(TemplateDetail);
    }

    private void ItalicBtnClicked()
    {
        TemplateDetail.TextStyle = TemplateDetail.TextStyle == CYRODEX.UI.Components.Enums.TextStyle.Italic.ToString()
            ? CYRODEX.UI.Components.Enums.TextStyle.Normal.ToString()
            : CYRODEX.UI.Components.Enums.TextStyle.Italic.ToString();

        SubmitTemplateDetail(TemplateDetail);
    }

    /// <summary>
    /// Cycles None → Upper → Lower → Title → None, and any other value returns to None.
    /// RenderTextElement applies the result only to the displayed text.
    /// </summary>
    private void TextFormatBtnClicked()
    {
        TemplateDetail.TextFormat = TemplateDetail.TextFormat switch
        {
            CYRODEX.Shared.Enum.TextFormat.None => CYRODEX.Shared.Enum.TextFormat.Upper,
            CYRODEX.Shared.Enum.TextFormat.Upper => CYRODEX.Shared.Enum.TextFormat.Lower,
            CYRODEX.Shared.Enum.TextFormat.Lower => CYRODEX.Shared.Enum.TextFormat.Title,
            _ => CYRODEX.Shared.Enum.TextFormat.None,
        };

        SubmitTemplateDetail(TemplateDetail);
    }

    /// <summary>
    /// Enables or disables the members of the template.
    /// </summary>
    /// <param name="templateDetail">The <see cref="TemplateDetailDto"/> to activate / dactivate.</param>
    /// <returns>The <see cref="Task"/>.</returns>
    private async Task ToggleStatusAsync(TemplateDetailDto templateDetail)
    {
        // The flag is flipped locally before the request and is not reverted by the response, so
        // the list row and the canvas follow it on the next render.
        templateDetail.IsActive = !templateDetail.IsActive;

        // Unlike SubmitTemplateDetail, this call is awaited, so an error toast appears before the
        // click handler completes.
        var response = await TemplateDesignClient.SubmitTemplateDetailAsync(templateDetail).ConfigureAwait(false);

        if (!response.IsSuccess)
        {
            ToastService.ShowError(response.Message);
        }
    }

    /// <summary>
    /// Shared save path for every toolbar edit and every drop. The request runs on the thread pool
    /// and the task is discarded, so callers continue at once and several quick edits can be in
    /// flight together. A failed response shows its message as an error toast.
    /// </summary>
    private void SubmitTemplateDetail(TemplateDetailDto templateDetail)
    {
        _ = Task.Run(async () =>
              {
                  var response = await TemplateDesignClient.SubmitTemplateDetailAsync(templateDetail).ConfigureAwait(false);

                  if (!response.IsSuccess)
                  {
                      ToastService.ShowError(response.Message);
                  }
              });
    }

    /// <summary>
    /// No upper bound; each click submits the new size.
    /// </summary>
    private void IncreaseFont()
    {
        TemplateDetail.FontSize += 1;
        FontChanged(TemplateDetail.FontSize);
    }

    /// <summary>
    /// Handles values typed into the numeric box and is reused by both buttons: it stores the size
    /// and submits it.
    /// </summary>
    private void FontChanged(short fontSize)
    {
        TemplateDetail.FontSize = fontSize;
        SubmitTemplateDetail(TemplateDetail);
    }

    private void DecreaseFont()
    {
        // Stops at 0: a click at 1 goes to 0, and a click at 0 does nothing.
        if (TemplateDetail.FontSize <= 0)
        {
            return;
        }

        TemplateDetail.FontSize -= 1;
        FontChanged(TemplateDetail.FontSize);
    }

    /// <summary>
    /// e.Value holds the colour picker's value string. It becomes the text colour, and for shapes
    /// the border or line colour, since they draw FontColor as their border.
    /// </summary>
    private void ColorChanged(ChangeEventArgs e)
    {
        TemplateDetail.FontColor = e.Value.ToString();

        SubmitTemplateDetail(TemplateDetail);
    }

    /// <summary>
    /// Calculates the left position of a TemplateDetailDto element based on its text alignment.
    /// </summary>
    /// <param name="detail">The TemplateDetailDto object containing position and alignment properties</param>
    /// <returns>Aligned left position as a decimal value</returns>
    private decimal GetAlignedLeft(TemplateDetailDto detail)
    {
        // Estimated width in CSS pixels, from GetTextWidth.
        double textWidth = GetTextWidth(detail);
        // 3.7795275591 is 96 / 25.4, the number of CSS pixels per millimetre, so this turns the
        // pixel estimate into millimetres.
        double scaleFactor = textWidth / 3.7795275591;
        // Compares against the literal names. Centred text starts half its width left of LeftAlign
        // and right-aligned text a full width left, so LeftAlign is the anchor point for the
        // chosen alignment.
        return detail.TextAlign switch
        {
            "Left" => detail.LeftAlign,
            "Center" => detail.LeftAlign - (decimal)(scaleFactor / 2),
            "Right" => detail.LeftAlign - (decimal)scaleFactor,
            _ => detail.LeftAlign, // Default case 
        };
    }

    /// <summary>
    /// Rough pixel width in which each character of Caption counts as 0.9 × FontSize. Example:
    /// "Total" at 12 gives 5 × 10.8 = 54. An empty or null Caption counts as 10.
    /// </summary>
    private static double GetTextWidth(TemplateDetailDto detail)
    {
        if (string.IsNullOrEmpty(detail.Caption))
            return 10;

        double averageCharWidth = detail.FontSize * 0.9;
        return detail.Caption.Length * averageCharWidth;
    }

    private void DecreaseHeight()
    {
        // Height and width stop at 1 when using the buttons. Values typed into the box go straight
        // through HeightChanged and WidthChanged.
        if (TemplateDetail.Height <= 1)
        {
            return;
        }

        TemplateDetail.Height -= 1;
        HeightChanged(TemplateDetail.Height);
    }

    private void IncreaseHeight()
    {
        TemplateDetail.Height += 1;
        HeightChanged(TemplateDetail.Height);
    }

    private void DecreaseWidth()
    {
        if (TemplateDetail.Width <= 1)
        {
            return;
        }

        TemplateDetail.Width -= 1;
        WidthChanged(TemplateDetail.Width);
    }

    private void IncreaseWidth()
    {
        TemplateDetail.Width += 1;
        WidthChanged(TemplateDetail.Width);
    }

    /// <summary>
    /// Stores the value and submits it; called by the numeric box and by both buttons. WidthChanged
    /// below does the same for width.
    /// </summary>
    private void HeightChanged(short height)
    {
        TemplateDetail.Height = height;
        SubmitTemplateDetail(TemplateDetail);
    }

    private void WidthChanged(short width)
    {
        TemplateDetail.Width = width;
        SubmitTemplateDetail(TemplateDetail);
    }

    #endregion


    #region Helpers

    /// <summary>
    /// 0.352777778 mm is one typographic point (25.4 / 72). It moves text between its stored anchor
    /// and its drawn top.
    /// </summary>
    private decimal PtIntoMm(decimal pt) => pt * 0.352777778m;

    #endregion


    #region Rendering

    /// <summary>
    /// Builds two columns: a narrow card with an accordion of all elements grouped by type, and a
    /// wide card with zoom buttons, the page canvas and, while an element is selected, its toolbar.
    /// Sequence numbers are fixed constants. Helpers take a base number and use fixed offsets from
    /// it, such as 26–31 and 33–38 for the zoom buttons, so new markup must use numbers outside
    /// those ranges.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "row g-1");
        builder.AddAttribute(2, "style", "margin-top: 1px!important;");

        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "col-md-2");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "card");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "card-body p-1");
        builder.AddAttribute(9, "style", "max-height: 60vh!important; overflow-y: auto;");
        builder.OpenComponent<ScomsAccordion>(10);
        // Only one group can be open at a time.
        builder.AddComponentParameter(11, "AllowMultipleExpansions", false);
        builder.AddComponentParameter(12, "AccordionDisplay", AccordionDisplay.Flush);
        builder.AddComponentParameter(13, "ChildContent", (RenderFragment)RenderAccordionItems);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(14, "\n");

        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "col-md-10");
        builder.OpenElement(17, "div");
        builder.AddAttribute(18, "class", "card");
        builder.AddAttribute(19, "style", "background-color: lightgray");
        builder.OpenElement(20, "div");
        builder.AddAttribute(21, "class", "card-body p-5 d-flex justify-content-center");
        builder.AddAttribute(22, "id", "card-container");
        builder.AddAttribute(23, "style", "height: 60vh!important; max-height: 60vh!important; overflow: auto!important;");

        builder.OpenElement(24, "div");
        builder.AddAttribute(25, "class", "zoom-controls");
        RenderZoomButton(builder, 26, ZoomInAsync, "Zoom In", "fa fa-magnifying-glass-plus");
        builder.AddMarkupContent(32, "\n");
        RenderZoomButton(builder, 33, ZoomOutAsync, "Zoom Out", "fa fa-magnifying-glass-minus");
        builder.CloseElement();

        builder.AddMarkupContent(39, "\n");

        // The page itself, sized in millimetres from the dimensions OnInitialized set. ondrop and
        // ondragover are plain attribute strings naming page script functions, not .NET handlers.
        builder.OpenElement(40, "div");
        builder.AddAttribute(41, "id", "template-container");
        builder.AddAttribute(42, "ondrop", "drop(event)");
        builder.AddAttribute(43, "ondragover", "allowDrop(event)");
        builder.AddAttribute(44, "style",
            $"position: relative; background: white; height: {TemplateMaster.TemplateHeight}mm; width: {TemplateMaster.TemplateWidth}mm; display: flex; align-items: center; justify-content: center;");

        // An optional page image is drawn inside the page margins. Example: a 210 mm wide page
        // with PageMargin 10 gives a 190 mm wide image box.
        if (!string.IsNullOrWhiteSpace(TemplateMaster.TemplateImageUrl))
        {
            builder.OpenElement(45, "div");
            builder.AddAttribute(46, "style",
                $"height: {TemplateMaster.TemplateHeight - TemplateMaster.PageMargin * 2}mm; width: {TemplateMaster.TemplateWidth - TemplateMaster.PageMargin * 2}mm; background-size: cover");
            builder.OpenElement(47, "img");
            builder.AddAttribute(48, "src", TemplateMaster.TemplateImageUrl);
            builder.AddAttribute(49, "width", "100%");
            builder.AddAttribute(50, "height", "100%");
            builder.AddAttribute(51, "alt");
            builder.CloseElement();
            builder.CloseElement();
        }

        // Elements come after the image in document order and are absolutely positioned within
        // this container.
        RenderTemplateElements(builder);

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // RenderDetailToolbar reads TemplateDetail without null checks, so it is called only after
        // this check.
        if (TemplateDetail is not null)
        {
            RenderDetailToolbar(builder);
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// One accordion group per element type, in this display order; each number is the Type value
    /// that group lists.
    /// </summary>
    private void RenderAccordionItems(RenderTreeBuilder builder)
    {
        RenderAccordionItem(builder, 2, "fa-database", "Data");
        RenderAccordionItem(builder, 1, "fa-font", "Text");
        RenderAccordionItem(builder, 10, "fa-photo-film", "Background");
        RenderAccordionItem(builder, 5, "fa-image", "Image");
        RenderAccordionItem(builder, 6, "fa-square", "Box");
        RenderAccordionItem(builder, 3, "fa-grip-lines", "Horizontal Line");
        RenderAccordionItem(builder, 4, "fa-grip-lines-vertical", "Vertical Line");
        RenderAccordionItem(builder, 7, "fa-table", "Tabular Data");
        RenderAccordionItem(builder, 8, "fa-table", "Tabular Data 2");
        RenderAccordionItem(builder, 9, "fa-calculator", "Sums");
    }

    private void RenderAccordionItem(RenderTreeBuilder builder, short type, string icon, string title)
    {
        // A deferred query, re-run whenever the list view enumerates it, so rows reflect the
        // current list. Where throws on a null TemplateDetails. Types with no elements get no
        // group.
        IEnumerable<TemplateDetailDto> items = TemplateDetails.Where(x => x.Type == type);

        if (!items.Any())
        {
            return;
        }

        builder.OpenComponent<ScomsAccordionItem>(0);
        // Null when no colour palette is configured.
        builder.AddComponentParameter(1, "HeadingBackgroundColor", ScomsConfig.ColorPalette?.Secondary);
        builder.AddComponentParameter(2, "HeadingTemplate",
            (RenderFragment)(heading => heading.AddMarkupContent(0, $"<h6><i style=\"width: 22px\" class=\"fa {icon}\"></i> {title}</h6>")));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenComponent<ScomsListViewComponent<TemplateDetailDto>>(0);
            content.AddComponentParameter(1, "SetRowColor", (Func<TemplateDetailDto, string>)SetRowColor);
            content.AddComponentParameter(2, "DataSource", items);
            content.AddComponentParameter(3, "Template", (RenderFragment<TemplateDetailDto>)RenderListItem);
            content.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Row for one element: its DisplayName and a toggle that calls ToggleStatusAsync. The title
    /// and icon show the current state.
    /// </summary>
    private RenderFragment RenderListItem(TemplateDetailDto context) => builder =>
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "d-flex align-items-center");
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "flex-grow-1");
        builder.AddContent(4, context.DisplayName);
        builder.CloseElement();
        builder.AddMarkupContent(5, "\n");
        builder.OpenElement(6, "div");
        builder.OpenComponent<ScomsButton>(7);
        builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleStatusAsync(context)));
        builder.AddComponentParameter(9, "Title", context.IsActive ? "Deactivate" : "Activate");
        builder.AddComponentParameter(10, "ButtonClass", "border-0 p-0 m-0 brand-color");
        builder.AddComponentParameter(11, "ChildContent", Icon(context.IsActive ? "fa fa-toggle-on" : "fa fa-toggle-off"));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
    };

    private void RenderTemplateElements(RenderTreeBuilder builder)
    {
        // Draws only active elements. Types 1, 2, 7, 8 and 9 are text, 6 a box, 3 and 4 lines, 5
        // an image and 10 a background image; other type values draw nothing. Each kind uses its
        // own base sequence number.
        foreach (TemplateDetailDto detail in TemplateDetails.Where(x => x.IsActive))
        {
            // True for the selected element, which gets the highlight class.
            bool isSelected = TemplateDetail?.DetailId == detail.DetailId;

            switch (detail.Type)
            {
                case 10:
                    // The background image sits at z-index 99, below the other elements at 100;
                    // FontSize sets its border in px.
                    RenderImageElement(builder, 100, detail, isSelected, detail.ImageUrl,
                        $"position: absolute; border: {detail.FontSize}px solid {detail.FontColor}!important; top: {detail.TopAlign}mm!important; height: {detail.Height}mm!important; z-index: 99!important; width: {detail.Width}mm!important; left: {detail.LeftAlign}mm!important;");
                    break;

                case 1:
                case 2:
                case 7:
                case 8:
                case 9:
                    RenderTextElement(builder, detail, isSelected);
                    break;

                case 6:
                    RenderShapeElement(builder, 120, detail, isSelected,
                        $"position: absolute; z-index: 100; font-size: {detail.FontSize}pt!important; top: {detail.TopAlign}mm!important; text-align: {detail.TextAlign}!important; border: {detail.FontSize}px solid {detail.FontColor}!important; height: {detail.Height}mm!important; width: {detail.Width}mm!important; left: {detail.LeftAlign}mm!important;");
                    break;

                case 3:
                    // Drawn as a top border FontSize px thick with width only.
                    RenderShapeElement(builder, 130, detail, isSelected,
                        $"position: absolute; z-index: 100; font-size: {detail.FontSize}pt!important; top: {detail.TopAlign}mm!important; text-align: {detail.TextAlign}!important; border-top: {detail.FontSize}px solid {detail.FontColor}!important; width: {detail.Width}mm!important; left: {detail.LeftAlign}mm!important;");
                    break;

                case 4:
                    // Drawn as a left border FontSize px thick with height only.
                    RenderShapeElement(builder, 140, detail, isSelected,
                        $"position: absolute; z-index: 100; font-size: {detail.FontSize}pt!important; top: {detail.TopAlign}mm!important; text-align: {detail.TextAlign}!important; border-left: {detail.FontSize}px solid {detail.FontColor}!important; height: {detail.Height}mm!important; left: {detail.LeftAlign}mm!important;");
                    break;

                case 5:
                    // Three Caption keywords show fixed placeholder pictures instead of ImageUrl.
                    // Caption is read without a null check, so image elements need one.
                    string? source;

                    if (detail.Caption.Equals("profilePicture", StringComparison.OrdinalIgnoreCase))
                    {
                        source = "/images/noimage.jpg";
                    }
                    else if (detail.Caption.Equals("qrCode", StringComparison.OrdinalIgnoreCase))
                    {
                        source = "/images/qrcode-image.png";
                    }
                    else if (detail.Caption.Equals("barCode", StringComparison.OrdinalIgnoreCase))
                    {
                        source = "/images/barcode-image.png";
                    }
                    else
                    {
                        source = detail?.ImageUrl;
                    }

                    RenderImageElement(builder, 150, detail, isSelected, source,
                        $"position: absolute; z-index: 100; border: {detail.FontSize}px solid {detail.FontColor}!important; top: {detail.TopAlign}mm!important; height: {detail.Height}mm!important; width: {detail.Width}mm!important; left: {detail.LeftAlign}mm!important;");
                    break;
            }
        }
    }

    private void RenderImageElement(RenderTreeBuilder builder, int sequence, TemplateDetailDto detail, bool isSelected, string? source, string style)
    {
        builder.OpenElement(sequence, "img");
        // The draggable attributes take sequence+1 to sequence+5, so the element's own attributes
        // start at sequence+6.
        AddDraggableAttributes(builder, sequence + 1, detail, isSelected);
        builder.AddAttribute(sequence + 6, "src", source);
        builder.AddAttribute(sequence + 7, "alt", "");
        builder.AddAttribute(sequence + 8, "style", style);
        builder.CloseElement();
    }

    private void RenderShapeElement(RenderTreeBuilder builder, int sequence, TemplateDetailDto detail, bool isSelected, string style)
    {
        builder.OpenElement(sequence, "div");
        AddDraggableAttributes(builder, sequence + 1, detail, isSelected);
        builder.AddAttribute(sequence + 6, "style", style);
        builder.CloseElement();
    }

    /// <summary>
    /// Draws text with its top raised by the font size in mm and its left shifted by alignment, so
    /// the stored TopAlign and LeftAlign describe the anchor rather than the box corner.
    /// UpdateElementPosition applies the reverse shift after a drop.
    /// </summary>
    private void RenderTextElement(RenderTreeBuilder builder, TemplateDetailDto detail, bool isSelected)
    {
        string fontStyle = detail.TextStyle == Shared.Enums.TextStyle.Bold.ToString()
            ? "font-weight: bolder"
            : detail.TextStyle == Shared.Enums.TextStyle.Italic.ToString()
                ? "font-style: italic"
                : "";

        // Type 2 shows as {Name}, types 7 and 8 as [Name], type 9 as (Name), and other types as
        // the plain name.
        string text = detail.Type switch
        {
            2 => $"{{{detail.DisplayName}}}",
            7 or 8 => $"[{detail.DisplayName}]",
            9 => $"({detail.DisplayName})",
            _ => detail.DisplayName,
        };

        builder.OpenElement(110, "span");
        AddDraggableAttributes(builder, 111, detail, isSelected);
        builder.AddAttribute(116, "style",
            $"position: absolute!important; z-index: 100; {fontStyle}!important; font-size: {detail.FontSize}pt!important; top: {detail.TopAlign - PtIntoMm(detail.FontSize)}mm!important; color: {detail.FontColor}!important; left: {GetAlignedLeft(detail)}mm!important;");
        builder.AddContent(117, detail.TextFormat switch
        {
            CYRODEX.Shared.Enum.TextFormat.Upper => text.ToUpper(),
            CYRODEX.Shared.Enum.TextFormat.Lower => text.ToLower(),
            CYRODEX.Shared.Enum.TextFormat.Title => CaseHelper.ToTitleCase(text),
            _ => text,
        });
        builder.CloseElement();
    }

    /// <summary>
    /// Gives an element the id "element-{DetailId}" that UpdateElementPosition parses, plus the
    /// class and drag-start hook the page script uses. The click callback sets TemplateDetail and
    /// re-renders the component, which then highlights the element and shows the toolbar. Uses
    /// sequence through sequence+4.
    /// </summary>
    private void AddDraggableAttributes(RenderTreeBuilder builder, int sequence, TemplateDetailDto detail, bool isSelected)
    {
        builder.AddAttribute(sequence, "id", $"element-{detail.DetailId}");
        builder.AddAttribute(sequence + 1, "class", $"draggable-item {(isSelected ? "selected-draggable-item" : "")}");
        builder.AddAttribute(sequence + 2, "draggable", "true");
        builder.AddAttribute(sequence + 3, "ondragstart", "drag(event)");
        builder.AddAttribute(sequence + 4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { TemplateDetail = detail; }));
    }

    private void RenderDetailToolbar(RenderTreeBuilder builder)
    {
        // Shapes use FontSize as their border width, so the same control is labelled Border. Text
        // types get style, format and alignment buttons instead of height and width controls.
        bool isShape = TemplateDetail.Type is 3 or 4 or 5 or 6 or 10;

        builder.OpenElement(200, "div");
        builder.AddAttribute(201, "class", "d-flex mt-1 align-items-center justify-content-center");
        builder.OpenElement(202, "div");
        builder.AddAttribute(203, "class", "d-flex flex-column align-items-center justify-content-center");
        builder.AddAttribute(204, "style", "border-radius: 10px; background-color: whitesmoke;");

        builder.OpenElement(205, "div");
        builder.OpenElement(206, "span");
        builder.AddAttribute(207, "class", "brand-color");
        builder.AddContent(208, "Type: ");
        builder.OpenElement(209, "strong");
        // Casting to the enum displays the type's name rather than its number.
        builder.AddContent(210, (CYRODEX.Shared.Enum.TemplateDataType)TemplateDetail.Type);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(211, "\n");

        builder.OpenElement(212, "div");
        builder.AddAttribute(213, "class", "d-flex gap-2 align-items-center p-2");

        RenderSizeControl(builder, 214, isShape ? "Border" : "Font Size", TemplateDetail.FontSize, DecreaseFont, FontChanged, IncreaseFont);

        if (!isShape)
        {
            RenderButton(builder, 240, BoldBtnClicked, Icon("fa fa-bold"));
            builder.AddMarkupContent(243, "\n");
            RenderButton(builder, 244, ItalicBtnClicked, Icon("fa fa-italic"));
            builder.AddMarkupContent(247, "\n");
            RenderButton(builder, 248, TextFormatBtnClicked, content => content.AddMarkupContent(0, "<span>aA</span>"));
            RenderButton(builder, 251, TextAlignBtnClicked, content =>
            {
                if (TemplateDetail.TextAlign == Shared.Enums.Alignment.Left.ToString())
                {
                    content.AddMarkupContent(0, "<i class=\"fa fa-align-left\"></i>");
                }
                else if (TemplateDetail.TextAlign == Shared.Enums.Alignment.Center.ToString())
                {
                    content.AddMarkupContent(1, "<i class=\"fa fa-align-center\"></i>");
                }
                else
                {
                    content.AddMarkupContent(2, "<i class=\"fa fa-align-right\"></i>");
                }
            });
        }
        else
        {
            // Height is left out for the HorizontalLine type and width for the VerticalLine type.
            if (TemplateDetail.Type != (short)TemplateDataType.HorizontalLine)
            {
                RenderSizeControl(builder, 260, "Height", TemplateDetail.Height, DecreaseHeight, HeightChanged, IncreaseHeight);
            }

            if (TemplateDetail.Type != (short)TemplateDataType.VerticalLine)
            {
                RenderSizeControl(builder, 280, "Width", TemplateDetail.Width, DecreaseWidth, WidthChanged, IncreaseWidth);
            }
        }

        // Colour picker showing FontColor; ColorChanged stores and submits the chosen value.
        builder.OpenElement(300, "input");
        builder.AddAttribute(301, "type", "color");
        builder.AddAttribute(302, "width", "20px");
        builder.AddAttribute(303, "value", TemplateDetail.FontColor);
        builder.AddAttribute(304, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, ColorChanged));
        builder.CloseElement();

        builder.AddMarkupContent(305, "\n");

        builder.OpenComponent<ScomsButton>(306);
        builder.AddComponentParameter(307, "TooltipPosition", Shared.Enums.TooltipPosition.Bottom);
        builder.AddComponentParameter(308, "ButtonClass", "btn-outline-secondary");
        builder.AddComponentParameter(309, "Title", "Edit");
        // Passes the element selected at click time to the parent.
        builder.AddComponentParameter(310, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnEdit.InvokeAsync(TemplateDetail)));
        builder.AddComponentParameter(311, "ChildContent", Icon("fa fa-edit"));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Minus button, numeric box and plus button. Uses sequence through sequence+15, since each
    /// RenderButton call takes three numbers.
    /// </summary>
    private void RenderSizeControl(RenderTreeBuilder builder, int sequence, string label, short value, Action decrease, Action<short> changed, Action increase)
    {
        builder.OpenElement(sequence, "div");
        builder.AddAttribute(sequence + 1, "class", "d-flex");
        RenderButton(builder, sequence + 2, decrease, Icon("fa fa-minus"));
        builder.AddMarkupContent(sequence + 5, "\n");
        builder.OpenComponent<ScomsNumericTextBox<short>>(sequence + 6);
        builder.AddComponentParameter(sequence + 7, "FloatingLabel", true);
        builder.AddComponentParameter(sequence + 8, "Label", label);
        builder.AddComponentParameter(sequence + 9, "Width", "80px");
        builder.AddComponentParameter(sequence + 10, "Value", value);
        builder.AddComponentParameter(sequence + 11, "OnChanged", EventCallback.Factory.Create<short>(this, changed));
        builder.CloseComponent();
        builder.AddMarkupContent(sequence + 12, "\n");
        RenderButton(builder, sequence + 13, increase, Icon("fa fa-plus"));
        builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence through sequence+2.
    /// </summary>
    private void RenderButton(RenderTreeBuilder builder, int sequence, Action onClick, RenderFragment content)
    {
        builder.OpenComponent<ScomsButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(sequence + 2, "ChildContent", content);
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses sequence through sequence+5.
    /// </summary>
    private void RenderZoomButton(RenderTreeBuilder builder, int sequence, Func<Task> onClick, string title, string iconClass)
    {
        builder.OpenComponent<ScomsButton>(sequence);
        builder.AddComponentParameter(sequence + 1, "ButtonClass", "btn btn-primary");
        builder.AddComponentParameter(sequence + 2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddComponentParameter(sequence + 3, "Title", title);
        builder.AddComponentParameter(sequence + 4, "TooltipPosition", Shared.Enums.TooltipPosition.Bottom);
        builder.AddComponentParameter(sequence + 5, "ChildContent", Icon(iconClass));
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps an icon class in an &lt;i&gt; element; the class string is inserted into the markup as
    /// given.
    /// </summary>
    private static RenderFragment Icon(string iconClass) => builder =>
        builder.AddMarkupContent(0, $"<i class=\"{iconClass}\"></i>");

    #endregion

    #endregion
}
