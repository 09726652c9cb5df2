/*
 * Drives a Blazor screen that lists languages and lets the user add or edit one in a side panel.
 * On start it resolves the current sub-menu, asks JavaScript for a page size, then loads the list.
 * Picking a row or the add button opens the panel, which loads a fresh copy of the language when
 * editing. Submitting sends that copy and reloads the list, and the panel closes whether the
 * submit succeeds or fails. Errors from each call are shown as toasts rather than thrown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.Library;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using Allevik.Scoms.Shared.Services;
using System.Net.Http.Json;

namespace Allevik.Scoms.Library.Components.Setup;

public partial class LanguagesComponent : ComponentBase
{
    #region Inject DI
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ILanguageClient LanguageClient { get; set; }
    #endregion

    #region Parameter
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    #endregion

    #region Property
    public List<DtoForLanguage> Languages { get; set; }
    public DtoForLanguage Language { get; set; }
    public ScomsGridView<DtoForLanguage> LanguageGridView { get; set; }
    public bool ShowPanel { get; set; }
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; }
    public DtoForSubMenus SubMenu { get; set; }
    public string ExistingLanguageName { get; set; }
    public int PageSize { get; set; }
    public bool ShowPanelSpinner { get; set; }
    #endregion

    #region LifeCycle Method
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            // The grid page size comes from the browser through the "calculatePageSize" script
            // function, so it is only known after this JS call returns.
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);

            // RefreshLanguagesAsync clears ShowSpinner in its own finally block, so the spinner is
            // off before this method's finally runs.
            await RefreshLanguagesAsync().ConfigureAwait(false);
        }
        catch (HttpRequestException ex)
        {
            // Because HttpRequestException is caught before the general Exception, transport
            // failures go to HandleException and every other failure shows its raw message.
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

    private async Task RefreshLanguagesAsync()
    {
        try
        {
            ShowSpinner = true;
            Languages = await LanguageClient.GetLanguagesAsync().ConfigureAwait(false);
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
            // The call is wrapped in InvokeAsync because ConfigureAwait(false) may resume off the
            // renderer's context, and StateHasChanged must run on it.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task ShowLanguagePanelAsync(DtoForLanguage language)
    {
        try
        {
            ShowPanel = true;
            ShowPanelSpinner = true;
            DisablePrimaryButton = false;

            // A LanguageId above zero marks an existing record and switches the panel to edit
            // wording; zero or below means add.
            PrimaryButtonText = (language.LanguageId > 0) ? "Update" : "Add";
            PanelTitle = (language.LanguageId > 0) ? "Edit Language" : "Add Language";
            // When editing, the record is fetched again from the client rather than using the grid
            // row, so the panel edits its own copy.
            Language = (language.LanguageId > 0) ? await LanguageClient.GetLanguageAsync(language.LanguageId).ConfigureAwait(false) : new DtoForLanguage();
            // The row's name is kept so DisablePrimaryBtn can tell whether the user changed it.
            ExistingLanguageName = language?.Language;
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
        await ShowLanguagePanelAsync(new DtoForLanguage()).ConfigureAwait(false);
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status means the panel was cancelled, so it closes without calling the client.
        if (!status)
        {
            ShowPanel = false;
            return;
        }

        try
        {
            DisablePrimaryButton = true;
            // These are set before the awaited submit so the button reads as busy while the
            // request runs.
            PrimaryButtonText = Language.LanguageId > 0 ? "Updating..." : "Adding...";

            Response response = await LanguageClient.SubmitLanguageAsync(Language).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                // The early return still runs the finally block, so a rejected submit also closes
                // the panel.
                return;
            }

            // The list is reloaded before the success toast appears.
            await RefreshLanguagesAsync().ConfigureAwait(false);
            ToastService.ShowSuccess(Language.LanguageId > 0 ? "Language updated successfully" : "New language added successfully");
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
            ShowPanel = false;
        }
    }

    private bool DisablePrimaryBtn()
    {
        // Trimmed names are compared, so " French " against "French" gives true; when both are
        // null, string.Equals also returns true.
        return string.Equals(ExistingLanguageName?.Trim(), Language?.Language?.Trim(), StringComparison.CurrentCulture);
    }
}
