/*
 * Shows publishers in a grid and opens an entry panel to add one. On start it resolves the
 * submenu, asks the browser script for a page size and loads the list through the publisher
 * client. Closing the panel hides it, and the list is fetched again only when the panel reports
 * success. Every load toggles the spinner and turns failures into toast messages instead of
 * letting them escape.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Components.Setup;

public partial class PublishersComponent : ComponentBase
{
    #region DEPENDENCY INJECTION

    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IPublisherClient PublisherClient { get; set; }

    #endregion DEPENDENCY INJECTION

    #region PARAMETERS

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }

    #endregion PARAMETERS

    #region VARIABLES

    public bool ShowSpinner { get; set; } = false;
    public List<DtoForPublisher> Publishers { get; set; }
    public DtoForPublisher Publisher { get; set; }
    public ScomsGridView<DtoForPublisher> PublisherGridView { get; set; }
    public bool ShowPanel { get; set; } = false;
    public DtoForSubMenus SubMenu { get; set; }
    public string ExistingPublisherName { get; set; }
    public string ExistingAddress { get; set; }
    public string ExistingPhoneNo { get; set; }
    public string ExistingEmail { get; set; }
    public string ExistingRemarks { get; set; }
    public int PageSize { get; set; }
    public int PublisherId { get; set; } = 0;

    #endregion VARIABLES

    #region PAGE FUNCTIONS

    protected async override Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // The page size comes from a JavaScript function in the host page, so it reflects the
            // browser's layout at load time.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            await RefreshPublishersAsync().ConfigureAwait(false);
        }
        catch (System.Net.Http.HttpRequestException ex)
        {
            // The HTTP-specific catch must come before the general one, or it could never be
            // reached; other errors only show their message.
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

    #endregion

    #region TABLE FUNCTIONS

    /// <summary>
    /// On failure Publishers keeps its previous value, which is null on the first load.
    /// </summary>
    private async Task RefreshPublishersAsync()
    {
        try
        {
            ShowSpinner = true;
            Publishers = await PublisherClient.GetPublishersAsync().ConfigureAwait(false);
        }
        catch (System.Net.Http.HttpRequestException ex)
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
            // The awaits above use ConfigureAwait(false), so the re-render is sent back through
            // the component's dispatcher with InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    #endregion TABLE FUNCTIONS

    #region PANEL FUNCTIONS

    /// <summary>
    /// PublisherId takes the given publisher's id; the add button passes a freshly constructed DTO.
    /// </summary>
    private void ShowPublisherPanel(DtoForPublisher publisher)
    {
        ShowPanel = true;
        PublisherId = publisher.PublisherId;
    }

    private void OnAddBtnClicked()
    {
        ShowPublisherPanel(new DtoForPublisher());
    }

    /// <summary>
    /// Both outcomes close the panel, but only a true Status reloads the grid.
    /// </summary>
    private async Task HandlePanelSubmitAsync(PublisherEntryComponent.PublisherDialogResult publisherDialog)
    {
        if (!publisherDialog.Status)
        {
            ShowPanel = false;
            return;
        }
        ShowPanel = false;
        await RefreshPublishersAsync().ConfigureAwait(false);
    }

    #endregion PANEL FUNCTIONS

    #region HELPER FUNCTIONS

    /// <summary>
    /// Returns true only when all five trimmed fields match, for example "Acme " against "Acme";
    /// two nulls also count as equal, so a null Publisher matches only when every Existing value is
    /// null.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        if (string.Equals(ExistingPublisherName?.Trim(), Publisher?.Name?.Trim(), StringComparison.CurrentCulture))
            if (string.Equals(ExistingAddress?.Trim(), Publisher?.Address?.Trim(), StringComparison.CurrentCulture))
                if (string.Equals(ExistingPhoneNo?.Trim(), Publisher?.Phone?.Trim(), StringComparison.CurrentCulture))
                    if (string.Equals(ExistingEmail?.Trim(), Publisher?.Email?.Trim(), StringComparison.CurrentCulture))
                        return string.Equals(ExistingRemarks?.Trim(), Publisher?.Remarks?.Trim(), StringComparison.CurrentCulture);
        // The first differing field leaves the primary button enabled.
        return false;
    }

    #endregion HELPER FUNCTIONS
}
