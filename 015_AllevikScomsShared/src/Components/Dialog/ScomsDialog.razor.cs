/*
 * Code-behind for a dialog that can also be shown as a side panel, reporting its outcome to the
 * parent through callbacks. The first time a parameter set finds it shown, it hides the general
 * alert container through JS and clears errors in AlertStateHandler. While it is shown, each
 * parameter set hooks a draggable, non-panel dialog up to JS dragging, and the primary button is
 * focused once per opening. The buttons send true (save) or false (cancel) through OnClose, and
 * closing a panel also restores the alert container.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Services;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.Dialog;

/// <summary>
/// A reusable Dialog component
/// </summary>
public partial class ScomsDialog
{

    #region Private Properties

    /// <summary>
    /// Set after the first shown pass and never reset here, so the alert hiding and error clearing
    /// run once per component instance.
    /// </summary>
    private bool _initialized = false;

    /// <summary>
    /// Limits focusing to once per opening; it is cleared whenever ShowDialog is false, so the next
    /// opening focuses again.
    /// </summary>
    private bool _primaryBtnFocused = false;

    #endregion

    #region Services

    [Inject] public AlertStateHandler AlertStateHandler { get; set; } = default!;
    
    [Inject] public IJSRuntime JsRuntime { get; set; } = default!;

    #endregion

    #region Steps

    /// <summary>
    /// Invoked on parameters set
    /// </summary>
    /// <returns></returns>
    protected override async Task OnParametersSetAsync()
    {
        if (ShowDialog && !_initialized)
        {
            // Hide active error messages
            await JsRuntime
                .InvokeVoidAsync("hideAlertContainer",
                    "generalAlertContainer")
                .ConfigureAwait(false);

            await InvokeAsync(() => AlertStateHandler.ClearErrors())
                .ConfigureAwait(false);

            _initialized = true;
        }

        // Runs on every parameter set while shown, not only the first, so makeDraggable may be
        // called repeatedly for the same ids.
        if (ShowDialog && Draggable && !ShowAsPanel)
        {
            // Waits 30 ms before the JS call, giving the shown dialog time to render.
            await Task.Delay(30)
                .ConfigureAwait(false);

            // Make modal draggable
            await JsRuntime
                .InvokeVoidAsync("makeDraggable",
                    ChildDialogId,
                    ParentDialogId)
                .ConfigureAwait(false);
        }

        if (!ShowDialog)
        {
            _primaryBtnFocused = false;
        }

        if (ShowDialog && FocusOnPrimaryBtn && !_primaryBtnFocused)
        {
            // The flag is set before the await, so another parameter set arriving during the delay
            // skips this block instead of focusing twice.
            _primaryBtnFocused = true;
            await Task.Delay(30)
                .ConfigureAwait(false);

            // Focus on primary button
            await PrimaryBtnRef
                .FocusAsync()
                .ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Cancel Dialog Async
    /// </summary>
    /// <returns></returns>
    private async Task CancelDialogAsync()
    {
        // False tells the parent the dialog was cancelled; hiding it is left to the parent
        // changing ShowDialog.
        await OnClose.InvokeAsync(false)
            .ConfigureAwait(false);

        await InvokeAsync(() => StateHasChanged())
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Save Dialog Async
    /// </summary>
    /// <returns></returns>
    private async Task SaveDialogAsync()
    {
        // True tells the parent the dialog was confirmed.
        await OnClose.InvokeAsync(true)
            .ConfigureAwait(false);

        await InvokeAsync(() => StateHasChanged())
            .ConfigureAwait(false);
    }

    /// <summary>
    /// Close Dialog using panel
    /// </summary>
    /// <returns></returns>
    private async Task CloseDialogAsync()
    {
        // Does nothing when the component is not shown as a panel.
        if (ShowAsPanel)
        {
            // OnHide takes precedence when the parent bound it; otherwise the close falls back to
            // OnClose with false.
            if(OnHide.HasDelegate)
            {
                await OnHide.InvokeAsync(false)
                    .ConfigureAwait(false);
            }
            else
            {
                await OnClose.InvokeAsync(false)
                    .ConfigureAwait(false);
            }

            // Show the alert container again
            await JsRuntime
                .InvokeVoidAsync("showAlertContainer",
                    "generalAlertContainer")
                .ConfigureAwait(false);

            // Errors are cleared again after the container is shown, matching the clearing done on
            // opening.
            await InvokeAsync(() => AlertStateHandler.ClearErrors())
                .ConfigureAwait(false);
        }
    }

    #endregion

    #region Parameters

    [Parameter]
    public bool ShowDialog { get; set; }
    [Parameter]
    public RenderFragment Title { get; set; }
    [Parameter]
    public RenderFragment ChildContent { get; set; }
    [Parameter]
    public EventCallback<bool> OnClose { get; set; }
    
    [Parameter]
    public EventCallback<bool> OnHide { get; set; }
    [Parameter]
    public string CssClass { get; set; }
    [Parameter]
    public string Note { get; set; }
    [Parameter]
    public string PrimaryButtonText { get; set; } = "Ok";
    [Parameter]
    public string SecondaryButtonText { get; set; } = "Cancel";
    [Parameter]
    public string Width { get; set; } = "auto";
    [Parameter]
    public string Zindex { get; set; } = "2000";
    [Parameter]
    public RenderFragment? FooterTemplate { get; set; }
    [Parameter]
    public RenderFragment? LeftFooterTemplate { get; set; }
    [Parameter]
    public bool ShowHeader { get; set; } = true;
    [Parameter]
    public bool ShowFooter { get; set; } = true;
    [Parameter]
    public bool ShowAsPanel { get; set; } = false;
    [Parameter]
    public PanelPosition PanelPosition { get; set; } = PanelPosition.Right;
    
    [Parameter]
    public bool EnableOverlayClick { get; set; }
    
    [Parameter]
    public bool Draggable { get; set; }
    
    [Parameter]
    public bool FocusOnPrimaryBtn { get; set; }
    
    /// <summary>
    /// Not a parameter; FocusAsync is called on it, so it must refer to a rendered button by then.
    /// </summary>
    public ElementReference PrimaryBtnRef { get; set; }
    
   [Parameter]
    public bool DisablePrimaryButton { get; set; } = false;
    /// <summary>
    /// Read from ScomsConfig when the instance is created; it is null if ColorPalette is null.
    /// </summary>
    [Parameter]
    public string ThemeColor { get; set; } = ScomsConfig.ColorPalette?.Primary;
    [Parameter]
    public string ModelBackgroundColor { get; set; } = "rgba(0, 0, 0, 0.2)";
    [Parameter]
    public string HeaderIconUrl { get; set; } = ScomsConfig.ClientLogoUrlForDialog!;
    [Parameter]
    public bool ShowHeaderIcon { get; set; } = true;
    /// <summary>
    /// Fresh GUIDs per instance keep element ids distinct when several dialogs exist; both ids go
    /// to makeDraggable.
    /// </summary>
    public string ParentDialogId { get; set; } = Guid.NewGuid().ToString();
    public string ChildDialogId { get; set; } = Guid.NewGuid().ToString();

    #endregion
}
