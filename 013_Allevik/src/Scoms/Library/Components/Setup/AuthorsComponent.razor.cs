/*
 * Backs the authors list page. Initialization resolves the sub-menu from the URL parameters, asks
 * the browser for a page size and loads all authors, retrying that whole sequence once if an HTTP
 * request fails. Adding or editing opens an entry panel for an author id, and when that panel
 * closes the list is reloaded only if it reports a successful save. The spinner is raised around
 * each load and cleared in finally blocks.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Helpers;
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
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Library.Components.Setup;

public partial class AuthorsComponent : ComponentBase
{
    #region Injections

    [Inject]
    public IJSRuntime JsRuntime { get; set; } = null!;

    [Inject]
    public IToastService ToastService { get; set; } = null!;

    [Inject]
    public IAuthorClient AuthorClient { get; set; } = null!;

    #endregion

    #region Params

    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string? ApplicationUrl { get; set; }

    [Parameter]
    public string? MenuUrl { get; set; }

    #endregion

    #region Data_Members

    public List<DtoForAuthor>? Authors { get; set; } = null!;
    public DtoForAuthor? Author { get; set; } = null!;
    public ScomsGridView<DtoForAuthor>? AuthorGridView { get; set; } = null!;
    public bool ShowSpinner { get; set; } = false;
    public bool ShowPanel { get; set; }
    public DtoForSubMenus? SubMenu { get; set; } = null!;
    public string? ExistingAuthorName { get; set; }
    public int PageSize { get; set; }
    public int AuthorId { get; set; }
    #endregion

    protected override async Task OnInitializedAsync()
    {
        // Records whether the single retry has been used, so a second HTTP failure is reported
        // instead of looping again.
        bool hasUnauthorizedRetry = false;
        bool retry = false;
        do
        {
            retry = false;
            try
            {
                ShowSpinner = true;
                SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
                // The page size comes from a JavaScript function named calculatePageSize running
                // in the browser.
                PageSize = await JsRuntime!.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                await RefreshAuthorsAsync().ConfigureAwait(false);
            }
            catch (HttpRequestException ex)
            {
                if (hasUnauthorizedRetry)
                {
                    HandleException.HttpRequestException(ex, ToastService);
                    break;
                }
                // The first HTTP failure is not shown; the loop runs again from the sub-menu
                // lookup.
                retry = true;
                hasUnauthorizedRetry = true;
            }
            catch (Exception ex)
            {
                // Other exceptions are shown as a toast and end the loop, because retry stays
                // false.
                ToastService.ShowError(ex.Message, true);
            }
            finally
            {
                ShowSpinner = false;
            }
        } while (retry);
    }

    #region Helper Methods
    private async Task RefreshAuthorsAsync()
    {
        try
        {
            ShowSpinner = true;
            // The client call takes no arguments, so every refresh reloads the whole author list.
            Authors = await AuthorClient.GetAuthorsAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            HandleException.HttpRequestException(ex, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // Re-renders through InvokeAsync because the awaited call above may have resumed off
            // the renderer's context.
            InvokeAsync(StateHasChanged);
        }
    }

    private void ShowAuthorPanel(DtoForAuthor author)
    {
        ShowPanel = true;
        // Only the id is kept; a new DTO supplies its default id, which the entry panel treats as
        // add mode when it is not above zero.
        AuthorId = author.AuthorId;
    }

    private void OnAddBtnClicked()
    {
        ShowAuthorPanel(new DtoForAuthor());
    }

    private async Task HandlePanelSubmitAsync(AuthorEntryComponent.AuthorDialogResult authorDialog)
    {
        // The panel closes on both cancel and save; a cancel skips the reload request entirely.
        ShowPanel = false;

        if (authorDialog.Status)
        {
            await RefreshAuthorsAsync().ConfigureAwait(false);
        }
    }

    private bool DisablePrimaryBtn()
    {
        return string.Equals(this.ExistingAuthorName?.Trim(), this.Author?.AuthorName?.Trim(), StringComparison.CurrentCulture);
    }
    #endregion
}
