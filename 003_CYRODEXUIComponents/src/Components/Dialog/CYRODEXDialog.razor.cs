/*
 * Renders a modal card or an edge-docked panel over a full-viewport backdrop while ShowDialog is
 * true. OnParametersSetAsync tracks open and close transitions through _initialized. On each
 * transition it hides or restores the page-level alert container through JavaScript and clears
 * alert errors. While the dialog is shown it can also make the card draggable and focus the
 * primary button. Buttons and overlays only report through OnClose (true for the primary button,
 * false otherwise) or OnHide. ShowDialog is never changed here, so the parent must clear it to
 * close the dialog.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.Alert;
using CYRODEX.UI.Components.Configuration;
using CYRODEX.UI.Components.Enums;
using CYRODEX.UI.Components.Services;

namespace CYRODEX.UI.Components.Components.Dialog;

public class CYRODEXDialog : ComponentBase
{
    /// <summary>
    /// Set on open and cleared once ShowDialog turns false. Hiding the general alert container and
    /// clearing errors therefore happen on each show of this instance.
    /// </summary>
    private bool _initialized;
    
    [Inject] 
    public AlertStateHandler AlertStateHandler { get; set; } = null!;

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = null!;
    
    [Parameter]
    public bool ShowDialog { get; set; }

    [Parameter]
    public RenderFragment? Title { get; set; }

    [Parameter]
    public RenderFragment? ChildContent { get; set; }

    [Parameter]
    public EventCallback<bool> OnClose { get; set; }
    
    [Parameter]
    public EventCallback<bool> OnHide { get; set; }

    [Parameter]
    public bool ShowAsPanel { get; set; }

    [Parameter]
    public bool DisablePrimaryButton { get; set; }

    [Parameter]
    public string CssClass { get; set; } = null!;
    
    [Parameter]
    public string Note { get; set; } = null!;

    [Parameter]
    public RenderFragment? FooterTemplate { get; set; } = null!;
    
    [Parameter]
    public RenderFragment? LeftFooterTemplate { get; set; } = null!;
    
    [Parameter]
    public string PrimaryButtonText { get; set; } = "Ok";
    
    [Parameter]
    public string SecondaryButtonText { get; set; } = "Cancel";
    
    [Parameter]
    public string Width { get; set; } = "auto";
    
    [Parameter]
    public string Zindex { get; set; } = "2000";
    
    [Parameter]
    public bool ShowHeader { get; set; } = true;
    
    [Parameter]
    public bool ShowFooter { get; set; } = true;
    
    [Parameter]
    public bool EnableOverlayClick { get; set; }

    [Parameter]
    public PanelPosition PanelPosition { get; set; } = PanelPosition.Right;
    
    /// <summary>
    /// Read once when the instance is constructed. The null-conditional makes it null when
    /// UiConfig.Color is null.
    /// </summary>
    [Parameter]
    public string ThemeColor { get; set; } = UiConfig.Color?.ThemeColor!;

    [Parameter]
    public string ModelBackgroundColor { get; set; } = "rgba(0, 0, 0, 0.2)";
    
    [Parameter]
    public string HeaderIconUrl { get; set; } = string.Empty;
    
    [Parameter]
    public bool ShowHeaderIcon { get; set; } = true;
    
    [Parameter]
    public bool Draggable { get; set; }
    
    [Parameter]
    public bool FocusOnPrimaryBtn { get; set; }
    
    /// <summary>
    /// Only captured when the built-in footer is rendered, that is when ShowFooter is true and
    /// FooterTemplate is null.
    /// </summary>
    public ElementReference PrimaryBtnRef { get; set; }
    /// <summary>
    /// Both ids are new GUIDs per instance. The parent id marks the backdrop and the child id marks
    /// the card. The child id is also the suffix of the card's CSS class targeted by the
    /// narrow-screen style. Both are handed to makeDraggable.
    /// </summary>
    public string ParentDialogId { get; set; } = Guid.NewGuid().ToString();
    public string ChildDialogId { get; set; } = Guid.NewGuid().ToString();

    protected override async Task OnParametersSetAsync()
    {
        if (!ShowDialog && _initialized)
        {
            // The dialog was hidden by the parent: restore the page-level container.
            await JsRuntime
                .InvokeVoidAsync("showAlertContainer", "generalAlertContainer")
                .ConfigureAwait(false);

            _initialized = false;
        }

        if (ShowDialog && !_initialized)
        {
            // The dialog body carries its own CYRODEXAlertContainer. The page-level container is
            // hidden here and shown again when the dialog is hidden.
            await JsRuntime
                .InvokeVoidAsync("hideAlertContainer", "generalAlertContainer")
                .ConfigureAwait(false);

            await InvokeAsync(AlertStateHandler.ClearErrors).ConfigureAwait(false);

            _initialized = true;
        }

        // Runs on every parameter set while the dialog is shown, not only when it opens. The 30 ms
        // pause gives the render a chance to put the elements with these ids into the DOM before
        // the script looks them up.
        if (ShowDialog && Draggable && !ShowAsPanel)
        {
            await Task.Delay(30).ConfigureAwait(false);
            await JsRuntime
                .InvokeVoidAsync("makeDraggable", ChildDialogId, ParentDialogId)
                .ConfigureAwait(false);
        }

        // Skipped when FooterTemplate is set, because PrimaryBtnRef is then never captured.
        if (ShowDialog && FocusOnPrimaryBtn && ShowFooter && FooterTemplate == null)
        {
            await Task.Delay(30).ConfigureAwait(false);
            await PrimaryBtnRef.FocusAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Reports a cancel as false. The parent decides whether to hide the dialog. A re-render is
    /// then queued on the renderer's context so that any change the parent made shows up here.
    /// </summary>
    private async Task CancelDialogAsync()
    {
        await OnClose.InvokeAsync(false).ConfigureAwait(false);

        await InvokeAsync(delegate
        {
            InvokeAsync(StateHasChanged);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Same flow as CancelDialogAsync, but it reports true so the parent can tell the primary
    /// button apart.
    /// </summary>
    private async Task SaveDialogAsync()
    {
        await OnClose.InvokeAsync(true).ConfigureAwait(false);
        
        await InvokeAsync(delegate
        {
            InvokeAsync(StateHasChanged);
        }).ConfigureAwait(false);
    }

    /// <summary>
    /// Used only by the panel overlay. OnHide is preferred when bound, otherwise OnClose gets
    /// false. This path also restores the general alert container.
    /// </summary>
    private async Task CloseDialogAsync()
    {
        // The handler is only attached in the ShowAsPanel branch. This guard keeps it a no-op if
        // the flag has flipped.
        if (!ShowAsPanel)
        {
            return;
        }

        if (OnHide.HasDelegate)
        {
            await OnHide.InvokeAsync(false).ConfigureAwait(false);
        }
        else
        {
            await OnClose.InvokeAsync(false).ConfigureAwait(false);
        }

        await JsRuntime
            .InvokeVoidAsync("showAlertContainer", "generalAlertContainer")
            .ConfigureAwait(false);
        
        // _initialized is not reset here. It is only reset when the parent later passes ShowDialog
        // false, which calls showAlertContainer a second time.
        await InvokeAsync(AlertStateHandler.ClearErrors).ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // When hidden, nothing of the dialog is emitted, but the width style block below is still
        // rendered.
        if (ShowDialog)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "id", ParentDialogId);
            builder.AddAttribute(2, "class", "scoms_dialog_parent position-fixed end-0 top-0");
            builder.AddAttribute(3, "style", $"z-index: {Zindex}!important; height: 100vh; width: 100vw; overflow-y: auto; background-color: {ModelBackgroundColor}");

            if (ShowAsPanel)
            {
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "overlay w-100 h-100 position-absolute");
                builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CloseDialogAsync));
                builder.CloseElement();
            }

            // If ShowAsPanel is also set, both overlays are rendered. This later sibling paints on
            // top, so clicks reach CancelDialogAsync rather than CloseDialogAsync.
            if (EnableOverlayClick)
            {
                builder.OpenElement(7, "div");
                builder.AddAttribute(8, "class", "overlay w-100 h-100 position-absolute");
                builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDialogAsync));
                builder.CloseElement();
            }

            // A modal sits at top 50% and left 50% and is shifted back by half its size, which
            // centres it. A panel is pinned to the top at full viewport height, on the left or
            // right edge. A panel with any other PanelPosition value gets "left: 50%" with no
            // translate.
            var top = ShowAsPanel ? "0" : "50%";
            var horizontalPosition = ShowAsPanel && PanelPosition == PanelPosition.Left
                ? "left: 0"
                : ShowAsPanel && PanelPosition == PanelPosition.Right
                    ? "right: 0"
                    : "left: 50%";
            var transform = ShowAsPanel ? "translate(0,0)" : "translate(-50%,-50%)";
            var height = ShowAsPanel ? "100vh" : "auto";

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "id", ChildDialogId);
            builder.AddAttribute(12, "class", $"card border-0 scoms_dialog_child_{ChildDialogId} shadow-sm position-absolute {CssClass}");
            builder.AddAttribute(13, "style", $"width: {Width}; max-height: 100vh; top: {top}; {horizontalPosition}; transform:  {transform}; height: {height};");

            if (ShowHeader)
            {
                // The grab cursor matches the condition under which makeDraggable is called, so it
                // only appears when the card can actually be dragged.
                var cursor = Draggable && !ShowAsPanel ? "grab" : "";

                builder.OpenElement(14, "div");
                builder.AddAttribute(15, "class", "card-header p-1 py-2 align-items-center d-flex gap-1");
                builder.AddAttribute(16, "style", $"background-color:{ThemeColor}!important;min-height:50px!important; cursor: {cursor}");

                if (ShowHeaderIcon)
                {
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "style", "height: 25px; width: 25px; padding: 2px; border-radius: 2px");
                    builder.AddAttribute(19, "class", "bg-white d-flex align-items-center justify-content-center");
                    builder.OpenElement(20, "img");
                    builder.AddAttribute(21, "src", HeaderIconUrl);
                    builder.AddAttribute(22, "class", "img-fluid");
                    builder.AddAttribute(23, "alt");
                    builder.CloseElement();
                    builder.CloseElement();
                }

                builder.OpenElement(24, "h6");
                builder.AddAttribute(25, "class", "flex-grow-1 text-white");
                builder.AddContent(26, Title);
                builder.CloseElement();
                builder.AddMarkupContent(27, "\n                    ");
                builder.OpenElement(28, "button");
                builder.AddAttribute(29, "class", "btn btn-sm border-0 bg-transparent text-white");
                builder.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDialogAsync));
                builder.AddMarkupContent(31, "<i class=\"fa fa-close\"></i>");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "card-body p-1 overflow-x-auto");
            builder.AddAttribute(34, "style", ShowAsPanel ? "overflow-y: auto" : "height: auto!important");
            // The dialog's own alert container, shown while the page-level one is hidden in
            // OnParametersSetAsync.
            builder.OpenComponent<CYRODEXAlertContainer>(35);
            builder.CloseComponent();
            builder.AddMarkupContent(36, "\n\n                ");
            builder.AddContent(37, ChildContent);
            builder.CloseElement();

            if (ShowFooter)
            {
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "card-footer d-flex gap-1 justify-content-between align-items-center p-2");
                builder.AddAttribute(40, "style", "min-height: 50px");

                // A supplied FooterTemplate replaces the whole built-in footer, including the note
                // or LeftFooterTemplate and both buttons.
                if (FooterTemplate == null)
                {
                    if (LeftFooterTemplate == null)
                    {
                        builder.OpenElement(41, "p");
                        builder.AddAttribute(42, "class", "text-danger");
                        builder.AddContent(43, Note);
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.AddContent(44, LeftFooterTemplate);
                    }

                    builder.OpenElement(45, "div");
                    builder.AddAttribute(46, "class", "d-flex gap-1");
                    builder.OpenElement(47, "button");
                    // Blazor omits a bool attribute when its value is false, so the button is only
                    // disabled while DisablePrimaryButton is true.
                    builder.AddAttribute(48, "disabled", DisablePrimaryButton);
                    builder.AddAttribute(49, "type", "button");
                    builder.AddAttribute(50, "class", "btn btn-sm btn-primary");
                    builder.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveDialogAsync));
                    builder.AddElementReferenceCapture(52, value => PrimaryBtnRef = value);
                    builder.AddContent(53, PrimaryButtonText);
                    builder.CloseElement();
                    builder.AddMarkupContent(54, "\n                            ");
                    builder.OpenElement(55, "button");
                    builder.AddAttribute(56, "type", "button");
                    builder.AddAttribute(57, "class", "btn btn-sm btn-danger");
                    builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CancelDialogAsync));
                    builder.AddContent(59, SecondaryButtonText);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else
                {
                    builder.AddContent(60, FooterTemplate);
                }

                builder.CloseElement();
            }

            builder.CloseElement();
            builder.CloseElement();
        }

        // Only widths with a px, % or vw unit get a breakpoint, so the default "auto" emits
        // nothing. For example, Width "600px" yields max-width: 600px. On viewports that narrow,
        // this card is forced to 96% width.
        if (Width.Contains("px") || Width.Contains("%") || Width.Contains("vw"))
        {
            builder.OpenElement(61, "style");
            builder.AddContent(62, "@media (max-width: ");
            builder.AddContent(63, Width);
            builder.AddMarkupContent(64, ") {\n            .scoms_dialog_child_");
            builder.AddContent(65, ChildDialogId);
            builder.AddMarkupContent(66, " {\n                width: 96%!important;\n            }\n        }\n    ");
            builder.CloseElement();
        }
    }
}
