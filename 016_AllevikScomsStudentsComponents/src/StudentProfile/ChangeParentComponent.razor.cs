/*
 * Lets a user replace the parent linked to a student through two dialogs, with the render tree
 * built by hand instead of from markup. A caller starts the flow with OpenSearchParentPanel and
 * the student's ID, which resets the inputs and shows a search panel. Confirming that panel runs
 * SearchParentAsync, which looks the parent up by ID or by phone number and, on a hit, hides the
 * panel and opens a read-only preview. Confirming the preview runs UpdateParentAsync, which
 * reloads the student record, sets its parent ID from the found parent, saves it and raises
 * OnSubmit. The Parent property carries the search result from the first dialog to the second.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.TextBox;
using System.Net;

namespace Allevik.Scoms.Students.Components.StudentProfile;

/// <summary>
/// OpenSearchParentPanel is the only public method and the only place that sets StudentId and shows
/// the search panel, so any use of this component has to go through it first.
/// </summary>
public class ChangeParentComponent : ComponentBase
{
    [Inject]
    public IParentClient ParentClient { get; set; }

    [Inject]
    public IStudentInfoesClient StudentInfoesClient { get; set; }

    [Inject]
    public IToastService ToastService { get; set; }

    /// <summary>
    /// Raised only after the student record has been saved with the new parent, so the host can
    /// react to the change.
    /// </summary>
    [Parameter]
    public EventCallback OnSubmit { get; set; }


    /// <summary>
    /// Holds the parent returned by the last search; UpdateParentAsync copies its ParentId onto the
    /// student, and the preview dialog shows its name and mobile fields.
    /// </summary>
    private DtoForParent Parent { get; set; }

    /// <summary>
    /// True means the lookup uses ParentId, false means it uses PhoneNumber; the radio group in the
    /// search panel writes this value.
    /// </summary>
    private bool SearchWithParentId { get; set; }
    private bool ShowSearchParentPanel { get; set; }
    private bool DisableSearchParentPanelPrimaryBtn { get; set; }
    private string SearchParentPanelPrimaryBtnText { get; set; }
    private int ParentId { get; set; }
    private string PhoneNumber { get; set; }

    private bool ShowParentPreview { get; set; }
    private bool DisableParentPreviewPrimaryBtn { get; set; }
    private string ParentPreviewPrimaryBtnText { get; set; }

    /// <summary>
    /// Set only by OpenSearchParentPanel and read by UpdateParentAsync to fetch the student record
    /// being changed.
    /// </summary>
    private int StudentId { get; set; }

    /// <summary>
    /// This method prompt user to search parent information
    /// </summary>
    /// <param name="studentId">ID of the student to search the parent / whose parent to replace</param>
    public void OpenSearchParentPanel(int studentId)
    {
        // Every opening starts in Parent ID mode with an enabled "Search" button, whatever state
        // the last search left behind.
        ShowSearchParentPanel = true;
        SearchWithParentId = true;
        DisableSearchParentPanelPrimaryBtn = false;
        SearchParentPanelPrimaryBtnText = "Search";

        this.StudentId = studentId;
        // Clearing both inputs keeps the search button disabled until the user enters something,
        // because BuildRenderTree disables it when ParentId is 0 or the phone number is empty.
        PhoneNumber = string.Empty;
        ParentId = 0;

        // InvokeAsync runs StateHasChanged on the component's dispatcher, so a caller outside the
        // render context can use this method; the returned task is not awaited.
        InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// This method searches for the parent, if provided true in status argument
    /// </summary>
    private async Task SearchParentAsync(bool status)
    {
        // A false status is treated as closing the panel without searching, so it is only hidden.
        if (!status)
        {
            ShowSearchParentPanel = false; return;
        }

        try
        {
            // The disabled flag also stops OnParentIdOrNumberKeyDown from starting a second search
            // on Enter while this one is still running.
            DisableSearchParentPanelPrimaryBtn = true;
            SearchParentPanelPrimaryBtnText = "Searching...";

            Parent = SearchWithParentId
                ? await ParentClient.ParentProfileAsync(ParentId).ConfigureAwait(false)
                : await ParentClient.ParentProfileAsync(PhoneNumber).ConfigureAwait(false);

            // A null result shows an error and leaves the search panel open so the user can
            // correct the input.
            if (Parent is null)
            {
                ToastService.ShowError("Parent not found.");
                return;
            }

            ShowSearchParentPanel = false;
            OpenParentPreview();
        }
        catch (HttpRequestException e)
        {

            // A 204 No Content status is reported the same way as a null result, so both "not
            // found" paths give the same message.
            if (e.StatusCode is HttpStatusCode.NoContent)
            {
                ToastService.ShowError("Parent not found.");
                return;
            }

            ToastService.ShowError(e.Message);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            // The finally block runs on every exit, including the early returns, so the button is
            // always re-enabled and relabelled "Search".
            DisableSearchParentPanelPrimaryBtn = false;
            SearchParentPanelPrimaryBtnText = "Search";
        }
    }

    /// <summary>
    /// This method shows panel of parent information for confirmation
    /// </summary>
    private void OpenParentPreview()
    {
        ShowParentPreview = true;
        DisableParentPreviewPrimaryBtn = false;
        ParentPreviewPrimaryBtnText = "Update";
    }

    /// <summary>
    /// This method update the current parent id on student profile
    /// </summary>
    private async Task UpdateParentAsync(bool status)
    {
        // A false status closes the preview without saving; Parent keeps the found value.
        if (!status)
        {
            ShowParentPreview = false;
            return;
        }

        try
        {
            DisableParentPreviewPrimaryBtn = true;
            ParentPreviewPrimaryBtnText = "Updating...";

            // The student record is fetched fresh and then sent back with only ParentId changed,
            // so every other field is saved as the server returned it.
            var studentInfo = await StudentInfoesClient.GetStudentInfoAsync(StudentId).ConfigureAwait(false);
            if (studentInfo is null)
            {
                ToastService.ShowError("Student not found.");
                return;
            }

            // Parent is set here because the preview only opens after a search returned a non-null
            // parent.
            studentInfo.ParentId = Parent.ParentId;

            var response = await StudentInfoesClient.UpdateStudentMainAsync(studentInfo).ConfigureAwait(false);

            // A null response shows an error and leaves the preview open so the user can try
            // "Update" again.
            if (response is null)
            {
                ToastService.ShowError("Failed to update parent on student profile.");
                return;
            }

            ShowParentPreview = false;
            ToastService.ShowSuccess("Parent updated on student profile successfully.");
            // The preview is hidden and the success toast shown before OnSubmit is raised; the
            // callback is invoked through the dispatcher.
            await InvokeAsync(() => OnSubmit.InvokeAsync()).ConfigureAwait(false);
        }
        catch (HttpRequestException e)
        {
            ToastService.ShowError(e.Message);
        }
        catch (Exception e)
        {
            ToastService.ShowError(e.Message);
        }
        finally
        {
            DisableParentPreviewPrimaryBtn = false;
            ParentPreviewPrimaryBtnText = "Update";
        }
    }

    private async Task OnParentIdOrNumberKeyDown(KeyboardEventArgs arg)
    {
        // Pressing Enter in either search input works like the panel's primary button.
        if(arg.Key == "Enter")
        {
            if (DisableSearchParentPanelPrimaryBtn)
                return;

            await SearchParentAsync(true).ConfigureAwait(false);
        }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Example: in ID mode with ParentId 0 the button is disabled; in phone mode "98765"
        // (length 5) keeps it disabled, while ten digits such as "9876543210" enable it, matching
        // the ten-digit mask below.
        var disableSearch = DisableSearchParentPanelPrimaryBtn
            || (SearchWithParentId && ParentId <= 0)
            || (!SearchWithParentId && (string.IsNullOrWhiteSpace(PhoneNumber) || PhoneNumber?.Length < 10));

        // Search panel
        builder.OpenComponent<ScomsDialog>(0);
        // Sequence numbers are fixed literals that Blazor's diffing uses to match frames between
        // renders, so each source position keeps its number and no number is reused.
        builder.AddComponentParameter(1, "ShowDialog", ShowSearchParentPanel);
        builder.AddComponentParameter(2, "PrimaryButtonText", SearchParentPanelPrimaryBtnText);
        builder.AddComponentParameter(3, "ShowAsPanel", true);
        builder.AddComponentParameter(4, "Width", "300px");
        builder.AddComponentParameter(5, "DisablePrimaryButton", disableSearch);
        // The dialog's bool close result goes straight to SearchParentAsync, which searches on
        // true and hides the panel on false.
        builder.AddComponentParameter(6, "OnClose", EventCallback.Factory.Create<bool>(this, SearchParentAsync));
        builder.AddAttribute(7, "Title", (RenderFragment)(title => title.AddContent(8, "Search Parent")));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(10, "div");
            content.AddAttribute(11, "class", "mb-2");
            content.AddMarkupContent(12, "<label class=\"scoms-label\">Search By</label>\n            ");

            content.OpenComponent<ScomsRadioGroup<bool>>(13);
            content.AddComponentParameter(14, "SelectedOption", SearchWithParentId);
            // Switching mode does not clear the other input, so ParentId or PhoneNumber keeps its
            // value if the user switches back.
            content.AddComponentParameter(15, "SelectedOptionChanged", EventCallback.Factory.Create<bool>(this, value => SearchWithParentId = value));
            content.AddComponentParameter(16, "ChildContent", (RenderFragment)(radios =>
            {
                radios.OpenComponent<ScomsRadio<bool>>(17);
                radios.AddComponentParameter(18, "Value", true);
                radios.AddComponentParameter(19, "ChildContent", (RenderFragment)(label => label.AddContent(20, "Parent ID")));
                radios.CloseComponent();

                radios.AddMarkupContent(21, "\n                ");

                radios.OpenComponent<ScomsRadio<bool>>(22);
                radios.AddComponentParameter(23, "Value", false);
                radios.AddComponentParameter(24, "ChildContent", (RenderFragment)(label => label.AddContent(25, "Phone Number")));
                radios.CloseComponent();
            }));
            content.CloseComponent();
            content.CloseElement();

            content.AddMarkupContent(26, "\n        ");

            content.OpenElement(27, "div");
            // Only the input for the chosen mode is rendered, and both send Enter to the same key
            // handler.
            if (SearchWithParentId)
            {
                content.OpenComponent<ScomsNumericTextBox<int>>(28);
                content.AddComponentParameter(29, "FloatingLabel", true);
                content.AddComponentParameter(30, "Placeholder", "Parent ID");
                content.AddComponentParameter(31, "Label", "Parent ID");
                content.AddComponentParameter(32, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnParentIdOrNumberKeyDown));
                content.AddComponentParameter(33, "EnableRequiredSymbol", true);
                content.AddComponentParameter(34, "Value", ParentId);
                content.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<int>(this, value => ParentId = value));
                content.CloseComponent();
            }
            else
            {
                content.OpenComponent<ScomsMaskTextBox>(36);
                content.AddComponentParameter(37, "FloatingLabel", true);
                content.AddComponentParameter(38, "Placeholder", "Phone Number");
                content.AddComponentParameter(39, "Label", "Phone Number");
                content.AddComponentParameter(40, "Mask", "0000000000");
                content.AddComponentParameter(41, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnParentIdOrNumberKeyDown));
                content.AddComponentParameter(42, "EnableRequiredSymbol", true);
                content.AddComponentParameter(43, "Value", PhoneNumber);
                content.AddComponentParameter(44, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PhoneNumber = value));
                // ValueExpression tells the mask box which property its value is bound to,
                // alongside the Value and ValueChanged pair.
                content.AddComponentParameter(45, "ValueExpression", (System.Linq.Expressions.Expression<Func<string>>)(() => PhoneNumber));
                content.CloseComponent();
            }
            content.CloseElement();
        }));
        builder.CloseComponent();

        builder.AddMarkupContent(46, "\n\n");

        // Parent preview
        builder.OpenComponent<ScomsDialog>(47);
        // Closing the preview goes to UpdateParentAsync, which saves on true and only hides the
        // dialog on false.
        builder.AddComponentParameter(48, "OnClose", EventCallback.Factory.Create<bool>(this, UpdateParentAsync));
        builder.AddComponentParameter(49, "PrimaryButtonText", ParentPreviewPrimaryBtnText);
        builder.AddComponentParameter(50, "Width", "600px");
        builder.AddComponentParameter(51, "ShowDialog", ShowParentPreview);
        builder.AddAttribute(52, "Title", (RenderFragment)(title => title.AddContent(53, "Confirmation")));
        builder.AddAttribute(54, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(55, "div");
            content.AddAttribute(56, "class", "row");

            content.OpenElement(57, "div");
            content.AddAttribute(58, "class", "col-6");

            content.OpenComponent<ScomsTextBox>(59);
            content.AddComponentParameter(60, "Label", "Father's First Name");
            content.AddComponentParameter(61, "ReadOnly", true);
            // The preview fields are read-only views of the found Parent; their ValueChanged
            // callbacks write back into Parent, not into the student record.
            content.AddComponentParameter(62, "Value", Parent.PFirstName);
            content.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.PFirstName = value));
            content.CloseComponent();

            content.AddMarkupContent(64, "\n                ");

            content.OpenComponent<ScomsTextBox>(65);
            content.AddComponentParameter(66, "Label", "Mother's First Name");
            content.AddComponentParameter(67, "ReadOnly", true);
            content.AddComponentParameter(68, "Value", Parent.MFirstName);
            content.AddComponentParameter(69, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MFirstName = value));
            content.CloseComponent();

            content.CloseElement();

            content.AddMarkupContent(70, "\n            ");

            content.OpenElement(71, "div");
            content.AddAttribute(72, "class", "col-6");

            content.OpenComponent<ScomsTextBox>(73);
            content.AddComponentParameter(74, "Label", "Father's Last Name");
            content.AddComponentParameter(75, "ReadOnly", true);
            content.AddComponentParameter(76, "Value", Parent.PLastName);
            content.AddComponentParameter(77, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.PLastName = value));
            content.CloseComponent();

            content.AddMarkupContent(78, "\n                ");

            content.OpenComponent<ScomsTextBox>(79);
            content.AddComponentParameter(80, "Label", "Mother's Last Name");
            content.AddComponentParameter(81, "ReadOnly", true);
            content.AddComponentParameter(82, "Value", Parent.MLastName);
            content.AddComponentParameter(83, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MLastName = value));
            content.CloseComponent();

            content.CloseElement();

            content.AddMarkupContent(84, "\n            ");

            content.OpenElement(85, "div");
            content.AddAttribute(86, "class", "col-12");

            content.OpenComponent<ScomsTextBox>(87);
            content.AddComponentParameter(88, "Label", "Mobile No.");
            content.AddComponentParameter(89, "ReadOnly", true);
            // The mobile number spans the full row under the two name columns, so the user can
            // check it against the number searched for.
            content.AddComponentParameter(90, "Value", Parent.MobileNo);
            content.AddComponentParameter(91, "ValueChanged", EventCallback.Factory.Create<string>(this, value => Parent.MobileNo = value));
            content.CloseComponent();

            content.CloseElement();

            content.CloseElement();

            content.AddMarkupContent(92, "\n        ");
            // A fixed confirmation prompt after the fields; the "Update" button is the only action
            // that changes the student.
            content.AddMarkupContent(93, "<div class=\"alert alert-info mt-2 mb-0\"><p>Parent information has been found. Would you like to update the parent\n                information for this student?</p></div>");
        }));
        builder.CloseComponent();
    }

}
