/*
 * Code-behind for a Blazor page that lists certificate descriptions and lets the user add or edit
 * one in a side panel. On initialization it resolves the sub-menu, fills in a page size if none
 * was passed, and loads the list through the injected client. Adding and editing both go through
 * one panel-opening method, which fetches the stored record for an existing id or starts a blank
 * one. Submitting stamps the record with the configured year and office, sends it, and on success
 * closes the panel and reloads the list. HTTP failures go to a shared helper and other exceptions
 * are shown as toasts.
 */
using CYRODEX.UI.Components.Interface;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.TextBox;
using IconButton = Allevik.Scoms.Shared.Components.Button.ScomsButton;

namespace Allevik.Scoms.Students.Components.Setup;

public partial class CertificateDescriptionComponent : ComponentBase
{
    [Inject] public JsInteropService JsInteropService { get; set; }

    [Inject] public IJSRuntime JsRuntime { get; set; }

    [Inject] public ICertificateDescriptionsClient CertificateDescriptionsClient { get; set; }

    [Inject] public IToastService ToastService { get; set; }

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string ApplicationUrl { get; set; }

    [Parameter]
    public string MenuUrl { get; set; }

    [Parameter]
    public string TenantId { get; set; }

    [Parameter]
    public bool ShowStaticActions { get; set; } = false;

    [Parameter]
    public int? PageSize { get; set; }

    /// <summary>
    /// Record bound to the panel form; it is replaced each time the panel opens.
    /// </summary>
    public DtoForCertificateDescriptions CertificateDescription { get; set; }

    public List<DtoForCertificateDescriptions> CertificateDescriptionList { get; set; }

    public ScomsGridView<DtoForCertificateDescriptions> CertificateDescriptionGridView { get; set; }
    public bool ShowPanel { get; set; }
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    /// <summary>
    /// Set during submit to block repeat clicks; DisablePrimaryBtn separately checks whether the
    /// form fields are valid.
    /// </summary>
    public bool DisablePrimaryButton { get; set; }

    public DtoForSubMenus? SubMenu { get; set; }

    /// <summary>
    /// ShowSpinner covers loading the list, while ShowPanelSpinner covers loading a record into the
    /// panel.
    /// </summary>
    public bool ShowSpinner { get; set; } = false;

    public bool ShowPanelSpinner { get; set; }

    public string? SearchText { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;

            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{this.MenuUrl}", SubMenuId);

            // JS is queried only when the parent passed no PageSize; a supplied value such as 20
            // is kept.
            PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
            await RefreshCertificateDescriptionAsync().ConfigureAwait(false);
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

    private async Task RefreshCertificateDescriptionAsync()
    {
        try
        {
            this.ShowSpinner = true;
            // The search text is cleared so the reloaded grid is not filtered by a stale term.
            this.SearchText = string.Empty;

            this.CertificateDescriptionList = await
                this.CertificateDescriptionsClient.GetCertificateDescriptionsAsync().ConfigureAwait(false);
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
            // The re-render is queued through InvokeAsync because ConfigureAwait(false) can resume
            // off the renderer's context; the call is not awaited.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task AddBtnClickedAsync()
    {
        await ShowCertificateDescriptionPanelAsync(new()).ConfigureAwait(false);
    }

    private async Task
        ShowCertificateDescriptionPanelAsync(DtoForCertificateDescriptions certificateDescriptions)
    {
        try
        {
            this.ShowPanel = true;
            this.ShowPanelSpinner = true;

            // Id > 0 marks an existing record, and Id 0 (as from new()) means add mode, so
            // AddBtnClickedAsync gets "Add" and "Add Description".
            this.PrimaryButtonText = certificateDescriptions.Id > 0 ? "Update" : "Add";
            this.PanelTitle = certificateDescriptions.Id > 0 ? "Edit Description" : "Add Description";

            // For edits the form shows a copy fetched by id rather than the grid row that was
            // clicked.
            this.CertificateDescription = certificateDescriptions.Id > 0
                ? await CertificateDescriptionsClient.GetCertificateDescriptionAsync(certificateDescriptions.Id)
                    .ConfigureAwait(false)
                : new();

            // Reached only when the record loaded without an exception.
            this.DisablePrimaryButton = false;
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
            ShowPanelSpinner = false;
        }
    }
    private bool DisablePrimaryBtn()
    {
        // Returns true (disabled) unless Descriptions has non-whitespace text and Type is
        // positive; for example, text "Pass" with Type 0 stays disabled, and a null record is also
        // disabled.
        return !(!string.IsNullOrWhiteSpace(CertificateDescription?.Descriptions) && CertificateDescription?.Type > 0);
    }
    private async Task OpenEntryPanelAsync(DtoForCertificateDescriptions certificateDescriptions)
    {
        await ShowCertificateDescriptionPanelAsync(certificateDescriptions).ConfigureAwait(false);
    }

    private async Task CertificateDescriptionPanelSubmitAsync(bool status)
    {
        // A false status means the panel was dismissed, so it closes without saving.
        if (!status)
        {
            this.ShowPanel = false;
            return;
        }

        try
        {
            this.DisablePrimaryButton = true;
            // A progress label is shown while the request runs.
            this.PrimaryButtonText = CertificateDescription.Id > 0 ? "Updating..." : "Adding...";
            CertificateDescription.YearId = ScomsConfig.UserYear;
            CertificateDescription.OfficeId = ScomsConfig.OfficeId;

            var response = await this.CertificateDescriptionsClient
                .SubmitCertificateDescriptionAsync(this.CertificateDescription).ConfigureAwait(false);

            if (!response.IsSuccess)
            {
                this.ToastService.ShowError(response.Message);
                // On a failed response the panel stays open with the entered data, and the finally
                // block still resets the button.
                return;
            }

            this.ShowPanel = false;
            await RefreshCertificateDescriptionAsync().ConfigureAwait(false);
            // The success text is picked from CertificateDescription.Id, which the refresh above
            // does not change.
            this.ToastService.ShowSuccess(CertificateDescription?.Id > 0
                ? "Certificate description updated successfully"
                : "Certificate description added successfully");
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
            // Restores the idle label and re-enables the button after success, a failed response
            // or an exception.
            this.PrimaryButtonText = CertificateDescription?.Id > 0 ? "Update" : "Add";
            this.DisablePrimaryButton = false;
        }
    }
}
