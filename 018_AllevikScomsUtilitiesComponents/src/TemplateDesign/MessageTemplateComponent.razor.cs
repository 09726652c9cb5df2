/*
 * Lists message templates in a grid and lets the user add, edit or preview one in dialogs, with
 * the template body written in a rich editor. On startup it resolves the submenu, asks the browser
 * for a page size, reads the organisation login info from local storage and then loads the
 * templates. Saving stamps audit fields from that login info, sends the template to the server and
 * reloads the list. Spinner, dialog and button flags drive what the markup shows, and every
 * failure is reported as a toast instead of being thrown.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.General;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using System.Collections.Generic;
using System.Net.Http;
using System;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.RichEditor;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Utilities.Components.TemplateDesign;

public partial class MessageTemplateComponent : ComponentBase
{
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IStorageClient StorageClient { get; set; }
    [Inject] public ITemplateDesignClient TemplateDesignClient { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public ILocalStorageService LocalStorageService { get; set; }

    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    [Parameter] public string TenantId { get; set; }

    public int PageSize { get; set; }

    public List<DtoForMessageTemplate> MessageTemplates { get; set; }
    public DtoForMessageTemplate MessageTemplate { get; set; }

    public ScomsGridView<DtoForMessageTemplate> MessageTemplatesGridView { get; set; }
    public DtosForOrgnAuthResponse AuthResponse { get; set; }

    public bool ShowSpinner { get; set; }

    public DtoForSubMenus SubMenu { get; set; }
    public bool ShowMessageTemplateEntryForm { get; set; } = false;
    public bool DisableMessageTemplateEntryFormPrimaryBtn { get; set; } = false;
    public string MessageTemplateEntryFormPrimaryBtnText { get; set; }
    public string MessageTemplateEntryFormTitle { get; set; }

    public ScomsRichEditor RichEditor { get; set; }

    // Preview
    public bool ShowPreviewDialog { get; set; } = false;
    public DtoForMessageTemplate MessageTemplateForPreview { get; set; }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            /// Get  the Menu Details 
            SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
            /// Page Size
            PageSize = await JsRuntime.InvokeAsync<int>("calculatePageSize");
            /// Get Auth Response
            AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo");
            /// Load data
            await RefreshMessageTemplates();
        }
        catch (HttpRequestException filterEx)
        {
            HandleException.HttpRequestException(filterEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
        }
    }

    private async Task RefreshMessageTemplates()
    {
        try
        {
            ShowSpinner = true;
            // Replaces the whole list on each call, so it reflects the server after every save.
            MessageTemplates = await TemplateDesignClient.GetMessageTemplatesAsync();
        }
        catch (HttpRequestException filterEx)
        {
            HandleException.HttpRequestException(filterEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            ShowSpinner = false;
            // Re-renders explicitly because this also runs after a save, when the cleared spinner
            // must show at once.
            StateHasChanged();
        }
    }

    private void ShowMessageTemplateEntryFormDialog(DtoForMessageTemplate messageTemplate)
    {
        MessageTemplate = messageTemplate;
        ShowMessageTemplateEntryForm = true;
        DisableMessageTemplateEntryFormPrimaryBtn = false;
        // An Id of 0 or less selects Add. For a null template the lifted comparison is false, so
        // the dialog shows Update.
        MessageTemplateEntryFormPrimaryBtnText = messageTemplate?.Id <= 0 ? "Add" : "Update";
        MessageTemplateEntryFormTitle = messageTemplate?.Id <= 0 ? "Add Message Template" : "Edit Message Template";
    }

    private async Task OnMessageTemplateSubmitAsync(bool status)
    {
        // A false status means the dialog was dismissed, so it just closes without saving.
        if (!status)
        {
            ShowMessageTemplateEntryForm = false;
            return;
        }

        try
        {
            DisableMessageTemplateEntryFormPrimaryBtn = true;
            MessageTemplateEntryFormPrimaryBtnText = MessageTemplate.Id <= 0 ? "Adding..." : "Updating...";

            // The body comes from the editor at submit time, so RichEditor must be bound by the
            // markup before this runs.
            MessageTemplate.TemplateBody = await RichEditor.GetHTML();
            // If the login info or its StaffId is null, casting the null value throws; the general
            // catch then shows it as a toast and nothing is sent.
            MessageTemplate.UpdatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId;
            MessageTemplate.UpdatedDateTime = DateTime.UtcNow;

            // Creation stamps are set only for new templates, so edits keep their original creator
            // and time.
            if (MessageTemplate.Id <= 0)
            {
                MessageTemplate.CreatedDateTime = DateTime.UtcNow;
                MessageTemplate.CreatedBy = (short)AuthResponse?.EmployeeInfo?.StaffId;
            }

            Response response = await TemplateDesignClient.SubmitMessageTemplateAsync(MessageTemplate);
            // On a failed response the dialog stays open with the user's input, so they can retry.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);
                return;
            }

            ShowMessageTemplateEntryForm = false;
            ToastService.ShowSuccess($"Message Template saved successfully.");
            await RefreshMessageTemplates();
        }
        catch (HttpRequestException filterEx)
        {
            HandleException.HttpRequestException(filterEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // Always re-enables the button and restores its label, whether the save succeeded,
            // failed or threw.
            DisableMessageTemplateEntryFormPrimaryBtn = false;
            MessageTemplateEntryFormPrimaryBtnText = MessageTemplate?.Id <= 0 ? "Add" : "Update";
        }
    }

    /// <summary>
    /// A fresh template with the default Id opens the form in Add mode.
    /// </summary>
    private void OnAddTemplateBtnClicked() => ShowMessageTemplateEntryFormDialog(new());

    private void ShowMessageTemplatePreviewDialog(DtoForMessageTemplate messageTemplate)
    {
        ShowPreviewDialog = true;
        // The same template object is shown, so the preview shows its current field values.
        MessageTemplateForPreview = messageTemplate;
    }
}
