/*
 * A Blazor panel for adding or editing one publisher record. On start it loads the record when
 * PublisherId is positive, or starts a blank DTO otherwise, and keeps a copy of the loaded field
 * values. The render tree binds text boxes straight to the DTO, so each keystroke changes
 * Publisher. That copy lets the primary button stay disabled until something really differs. A
 * submit sends the DTO through the client and, on success, tells the parent through OnClose with a
 * PublisherDialogResult that carries the saved id.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms.Library;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface.Library;
using CYRODEX.UI.Components.Interface;

namespace Allevik.Scoms.Library.Components.Setup;

public class PublisherEntryComponent : ComponentBase
{
    [Inject] public IJSRuntime JsRuntime { get; set; }
    [Inject] public IToastService ToastService { get; set; }
    [Inject] public IPublisherClient PublisherClient { get; set; }
    [Parameter] public Guid SubMenuId { get; set; }
    [Parameter] public string ApplicationUrl { get; set; }
    [Parameter] public string MenuUrl { get; set; }
    /// <summary>
    /// A value above zero selects edit mode, which sets the title and button text and fetches the
    /// record. Zero or a negative value selects add mode.
    /// </summary>
    [Parameter] public int PublisherId { get; set; }
    [Parameter] public EventCallback<PublisherDialogResult> OnClose { get; set; }
    public DtoForPublisher Publisher { get; set; }
    public bool ShowSpinner { get; set; }
    public string PanelTitle { get; set; }
    public string PrimaryButtonText { get; set; }
    public bool DisablePrimaryButton { get; set; }
    /// <summary>
    /// These Existing values are copied once, right after loading, and are not updated after that.
    /// DisablePrimaryBtn compares the live DTO against them.
    /// </summary>
    public string ExistingPublisherName { get; set; }
    public string ExistingAddress { get; set; }
    public string ExistingPhoneNo { get; set; }
    public string ExistingEmail { get; set; }
    public string ExistingRemarks { get; set; }
    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowSpinner = true;
            DisablePrimaryButton = false;
            PrimaryButtonText = PublisherId > 0 ? "Update" : "Add";
            PanelTitle = PublisherId > 0 ? "Edit Publisher" : "Add Publisher";
            // Because of ConfigureAwait(false), the code after this await may run off the
            // renderer's context. That is why the finally block calls StateHasChanged through
            // InvokeAsync.
            Publisher = PublisherId > 0 ? await PublisherClient.GetPublisherAsync(PublisherId).ConfigureAwait(false) : 
                                          new DtoForPublisher();
            // If the fetch throws, this line is never reached and Publisher stays null. The
            // null-conditional reads also cope with the client returning null.
            ExistingPublisherName = Publisher?.Name;
            ExistingAddress = Publisher?.Address;
            ExistingPhoneNo = Publisher?.Phone;
            ExistingRemarks = Publisher?.Remarks;
            ExistingEmail = Publisher?.Email;
        }
        catch (HttpRequestException hex)
        {
            // This catches an HTTP failure from the fetch. The finally block still hides the
            // spinner, so the panel renders without fields.
            HandleException.HttpRequestException(hex, ToastService, null!);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            ShowSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// The dialog passes false when it is dismissed and true when the primary button is pressed.
    /// Dismissal reports Status false to the parent and saves nothing.
    /// </summary>
    private async Task HandlePanelSubmitAsync(bool status)
    {
        if (!status)
        {
            var publisherDialog = new PublisherDialogResult
            {
                Status = false
            };
            await OnClose.InvokeAsync(publisherDialog).ConfigureAwait(false);
            return;
        }
        try
        {
            DisablePrimaryButton = true;
            // The text follows the DTO's own PublisherId, not the parameter. A new DTO keeps its
            // default of 0, so the button reads "Adding...".
            PrimaryButtonText = Publisher.PublisherId > 0 ? "Updating..." : "Adding...";
            Response response = await PublisherClient.SubmitPublisherAsync(Publisher).ConfigureAwait(false);
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message);
                // A rejected save returns without closing the panel, so the user can correct the
                // input. The finally block then restores the button.
                return;
            }
            var publisherDialog = new PublisherDialogResult
            {
                Status = true,
                PublisherId = response.Id
            };
            // response.Id is the id the server gives back for the saved record. For an add, the
            // parent learns the new id this way.
            await InvokeAsync(() => OnClose.InvokeAsync(publisherDialog)).ConfigureAwait(false);
            // The toast appears only after the parent's OnClose handler has finished.
            ToastService.ShowSuccess(Publisher.PublisherId > 0 ? $"Publisher updated successfully" : $"New publisher added successfully");
        }
        catch (HttpRequestException hex)
        {
            HandleException.HttpRequestException(hex, ToastService, null!);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message);
        }
        finally
        {
            // This runs on success, failure and exceptions alike, so the button is never left
            // stuck on "Updating...".
            DisablePrimaryButton = false;
            PrimaryButtonText = Publisher.PublisherId > 0 ? "Update" : "Add";
        }
    }

    /// <summary>
    /// Returns true only when all five fields match the copies after trimming. For example, " Acme
    /// " against "Acme" counts as unchanged. A field that was null and is typed into and then
    /// cleared becomes "", and string.Equals(null, "") is false, so the button turns on.
    /// </summary>
    private bool DisablePrimaryBtn()
    {
        return string.Equals(ExistingPublisherName?.Trim(), Publisher?.Name?.Trim(), StringComparison.CurrentCulture) &&
               string.Equals(ExistingAddress?.Trim(), Publisher?.Address?.Trim(), StringComparison.CurrentCulture) && 
               string.Equals(ExistingPhoneNo?.Trim(), Publisher?.Phone?.Trim(), StringComparison.CurrentCulture) &&
               string.Equals(ExistingEmail?.Trim(), Publisher?.Email?.Trim(), StringComparison.CurrentCulture) &&
               string.Equals(ExistingRemarks?.Trim(), Publisher?.Remarks?.Trim(), StringComparison.CurrentCulture);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each sequence number is a fixed constant, which lets the renderer match frames between
        // renders. New frames need numbers not used elsewhere in this method.
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowAsPanel", true);
        builder.AddComponentParameter(2, "Width", "300px");
        builder.AddComponentParameter(3, "PrimaryButtonText", PrimaryButtonText);
        builder.AddComponentParameter(4, "DisablePrimaryButton",
            DisablePrimaryButton || string.IsNullOrWhiteSpace(Publisher?.Name) || DisablePrimaryBtn());
        // The dialog's bool result is routed to HandlePanelSubmitAsync. Both cancel and submit
        // pass through that handler.
        builder.AddComponentParameter(5, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
        builder.AddComponentParameter(6, "ShowDialog", true);
        builder.AddAttribute(7, "Title", new RenderFragment(titleBuilder =>
        {
            titleBuilder.AddContent(8, PanelTitle);
        }));
        builder.AddAttribute(9, "ChildContent", new RenderFragment(contentBuilder =>
        {
            // While the record is loading, only the spinner is shown, so no box binds to a
            // half-set DTO.
            if (ShowSpinner)
            {
                contentBuilder.OpenComponent<ScomsSpinner>(10);
                contentBuilder.CloseComponent();
                return;
            }

            // A failed load leaves Publisher null: the panel then shows no fields to bind.
            if (Publisher is null)
            {
                return;
            }

            contentBuilder.OpenComponent<ScomsTextBox>(11);
            contentBuilder.AddComponentParameter(12, "AlphabetsOnly", true);
            contentBuilder.AddComponentParameter(13, "Label", "Name");
            contentBuilder.AddComponentParameter(14, "Placeholder", "Name");
            contentBuilder.AddComponentParameter(15, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(16, "EnableRequiredSymbol", true);
            contentBuilder.AddComponentParameter(17, "Value", Publisher.Name);
            // Each ValueChanged callback writes straight into the DTO. That makes the next render
            // re-check the button state against the loaded copies.
            contentBuilder.AddComponentParameter(18, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Publisher.Name = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenElement(19, "div");
            contentBuilder.AddAttribute(20, "class", "my-1");
            contentBuilder.OpenComponent<ScomsMaskTextBox>(21);
            contentBuilder.AddComponentParameter(22, "Label", "Contact No.");
            contentBuilder.AddComponentParameter(23, "Mask", "0000000000");
            contentBuilder.AddComponentParameter(24, "Placeholder", "Contact No.");
            contentBuilder.AddComponentParameter(25, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(26, "Value", Publisher.Phone);
            contentBuilder.AddComponentParameter(27, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Publisher.Phone = value));
            // Only the phone box gets a ValueExpression, which tells the mask box which property
            // it is bound to.
            contentBuilder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => Publisher.Phone));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenComponent<ScomsTextBox>(29);
            contentBuilder.AddComponentParameter(30, "Label", "Email");
            contentBuilder.AddComponentParameter(31, "Placeholder", "Email");
            contentBuilder.AddComponentParameter(32, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(33, "Value", Publisher.Email);
            contentBuilder.AddComponentParameter(34, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Publisher.Email = value));
            contentBuilder.CloseComponent();

            contentBuilder.OpenElement(35, "div");
            contentBuilder.AddAttribute(36, "class", "mt-1");
            contentBuilder.OpenComponent<ScomsTextBox>(37);
            contentBuilder.AddComponentParameter(38, "Label", "Address");
            contentBuilder.AddComponentParameter(39, "Placeholder", "Address");
            contentBuilder.AddComponentParameter(40, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(41, "Value", Publisher.Address);
            contentBuilder.AddComponentParameter(42, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Publisher.Address = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();

            contentBuilder.OpenElement(43, "div");
            contentBuilder.AddAttribute(44, "class", "mt-1");
            contentBuilder.OpenComponent<ScomsTextBox>(45);
            contentBuilder.AddComponentParameter(46, "Label", "Remarks");
            contentBuilder.AddComponentParameter(47, "Placeholder", "Remarks");
            contentBuilder.AddComponentParameter(48, "FloatingLabel", true);
            contentBuilder.AddComponentParameter(49, "Value", Publisher.Remarks);
            contentBuilder.AddComponentParameter(50, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => Publisher.Remarks = value));
            contentBuilder.CloseComponent();
            contentBuilder.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// This is the payload sent to OnClose. Status is false on cancel, leaving PublisherId at 0. On
    /// a successful save, Status is true and PublisherId holds the id from the server's response.
    /// </summary>
    public class PublisherDialogResult
    {
        public bool Status { get; set; }
        public int PublisherId { get; set; }
    }
}
