/*
 * Loads the sector list for a setup page and drives an add/edit panel for one sector.
 * OnInitializedAsync resolves the submenu, asks JavaScript for a page size and loads the list.
 * ShowSectorPanelAsync opens the panel with either a fetched sector or a blank one, and
 * HandlePanelSubmitAsync sends it and reloads the list. Every server call toggles a spinner flag
 * and sends HTTP failures to HandleException, while other errors are shown as a toast with their
 * message.
 */
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Library.Components.Setup;

public partial class SectorsComponent : ComponentBase
{
    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;
    [Inject] public IToastService ToastService { get; set; } = null!;
    [Inject] public ISectorClient SectorClient { get; set; } = null!;
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; } = null!;
    [Parameter] public string MenuUrl { get; set; } = null!;
    public List<DtoForSector>? Sectors { get; set; }
    public DtoForSector? Sector { get; set; }
    public ScomsGridView<DtoForSector>? SectorGridView { get; set; }
    public bool ShowPanel { get; set; } = false;
    public string? PanelTitle { get; set; }
    public string? PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; } = false;
    public DtoForSubMenus SubMenu { get; set; } = null!;
    /// <summary>
    /// Name captured when the panel opens; DisablePrimaryBtn compares the edited name against it.
    /// </summary>
    public string ExistingSectorName { get; set; } = null!;
    public int PageSize { get; set; }
    public bool ShowSpinner { get; set; }
    public bool ShowPanelSpinner { get; set; }


    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            // Both URL parameters get a leading slash before the lookup, so "setup" is passed as
            // "/setup".
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

            // ConfigureAwait(false) lets the continuation leave the renderer's context, which is
            // why later UI refreshes go through InvokeAsync.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
            await RefreshSectorsAsync().ConfigureAwait(false);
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

    private async Task RefreshSectorsAsync()
    {
        try
        {
            // During initialisation this finally clears ShowSpinner before OnInitializedAsync's
            // own finally does.
            ShowSpinner = true;
            Sectors = await SectorClient.GetSectorsAsync().ConfigureAwait(false);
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
            // Not awaited, so the render is queued on the component's dispatcher while this method
            // finishes.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task ShowSectorPanelAsync(DtoForSector sector)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            DisablePrimaryButton = false;
            // A sector id above zero means edit; zero or less means add, so the same panel serves
            // both.
            PrimaryButtonText = sector.SectorId > 0 ? "Update" : "Add";
            PanelTitle = sector.SectorId > 0 ? "Edit Sector" : "Add Sector";

            // For edits the full record is fetched from the server rather than reusing the row
            // passed in.
            Sector = sector.SectorId > 0 ? await SectorClient.GetSectorAsync(sector.SectorId).ConfigureAwait(false) : new();
            // Taken from the passed sector, not the fetched one, so for an add it is the blank
            // sector's name.
            ExistingSectorName = sector?.SectorName;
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
            ShowPanelSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task OnAddBtnClickedAsync()
    {
        await ShowSectorPanelAsync(new()).ConfigureAwait(false);
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status is a cancel: the panel closes and nothing is sent.
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            DisablePrimaryButton = true;
            PrimaryButtonText = Sector.SectorId > 0 ? "Updating..." : "Adding...";

            CYRODEX.Shared.Dtos.Response.Response response = await SectorClient.SubmitSectorAsync(Sector).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                // The finally block still runs after this return, so the panel closes on a
                // rejected submit too.
                return;
            }

            // The list reloads before the success toast, so the grid shows the saved change.
            await RefreshSectorsAsync().ConfigureAwait(false);
            ToastService.ShowSuccess(Sector.SectorId > 0 ? "Sector updated successfully" : "New sector added successfully");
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
            // The panel closes on success, on a server rejection and on an exception alike.
            ShowPanel = false;
        }
    }

    private bool DisablePrimaryBtn()
    {
        // Returns true when the trimmed names match under case-sensitive current-culture
        // comparison. For example, " North" against "North " gives true, and two null names also
        // give true.
        return string.Equals(ExistingSectorName?.Trim(), Sector?.SectorName?.Trim(), StringComparison.CurrentCulture);
    }
}
