/*
 * Backs a panel that adds or edits one author. On initialization it picks the mode from the
 * AuthorId parameter, loading the existing author for edit or starting from an empty DTO for add,
 * and keeps the loaded name. Submitting sends the author through the author client and reports the
 * outcome to the parent through OnClose as an AuthorDialogResult; cancelling reports a false
 * status without saving. Button text and enabled state are restored after every submit attempt,
 * whether it succeeds, is rejected or throws.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using CYRODEX.Client.Helpers;
using CYRODEX.Shared.Dtos.Response;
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
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Library.Components.Setup;

public partial class AuthorEntryComponent : ComponentBase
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

    [Parameter]
    public int AuthorId { get; set; }

    [Parameter]
    public EventCallback<AuthorDialogResult> OnClose { get; set; }

    #endregion

    #region Data_Members

    public DtoForAuthor? Author { get; set; } = null!;
    public bool ShowSpinner { get; set; }
    public string? PanelTitle { get; set; }
    public string? PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; }
    public string? ExistingAuthorName { get; set; }

    #endregion

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            DisablePrimaryButton = false;
            PrimaryButtonText = AuthorId > 0 ? "Update" : "Add";
            PanelTitle = AuthorId > 0 ? "Edit Author" : "Add Author";
            // Only a positive AuthorId triggers a fetch; zero or negative opens the panel in add
            // mode with a new DTO.
            Author = AuthorId > 0 ? await AuthorClient.GetAuthorAsync(AuthorId).ConfigureAwait(false) : new DtoForAuthor();
            // Keeps the name as loaded so DisablePrimaryBtn can tell whether the user changed it.
            ExistingAuthorName = Author?.AuthorName;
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
            // ConfigureAwait(false) may resume this method off the renderer's context, so the
            // re-render is marshalled back through InvokeAsync.
            InvokeAsync(StateHasChanged);
        }
    }

    private async Task HandlePanelSubmitAsync(bool status)
    {
        // A false status means the panel was dismissed, so the parent is told nothing was saved.
        if (!status)
        {
            AuthorDialogResult result = new()
            {
                Status = false
            };
            await OnClose.InvokeAsync(result).ConfigureAwait(false);
        }
        else
        {
            try
            {
                DisablePrimaryButton = true;
                // The mode here comes from the DTO's own AuthorId, not from the AuthorId
                // parameter.
                PrimaryButtonText = Author!.AuthorId > 0 ? "Updating..." : "Adding...";
                Response response = await AuthorClient.SubmitAuthorAsync(Author).ConfigureAwait(false);
                if (response.IsSuccess is false)
                {
                    ToastService.ShowError(response.Message, true);
                    // Returning still runs the finally block, so the button is re-enabled for
                    // another try.
                    return;
                }

                // The id comes from the server response, so the parent learns which record was
                // saved, including a newly created one.
                AuthorDialogResult result = new()
                {
                    Status = true,
                    AuthorId = response.Id
                };
                await InvokeAsync(() => OnClose.InvokeAsync(result)).ConfigureAwait(false);
                ToastService.ShowSuccess(Author.AuthorId > 0 ? "Author updated successfully" : "New author added successfully");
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
                PrimaryButtonText = Author!.AuthorId > 0 ? "Update" : "Add";
                DisablePrimaryButton = false;
            }
        }
    }

    private bool DisablePrimaryBtn()
    {
        // Returns true when the trimmed names match, e.g. "Ann " and "Ann", so whitespace-only
        // edits count as no change; two null names also match.
        return string.Equals(this.ExistingAuthorName?.Trim(), this.Author?.AuthorName?.Trim(), StringComparison.CurrentCulture);
    }

    /// <summary>
    /// Status is true only after a successful save, and AuthorId then holds the response id; on
    /// cancel AuthorId keeps its default of 0.
    /// </summary>
    public class AuthorDialogResult
    {
        public bool Status { get; set; }
        public int AuthorId { get; set; }
    }
}
