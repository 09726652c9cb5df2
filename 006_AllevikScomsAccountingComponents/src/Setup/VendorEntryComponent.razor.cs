/*
 * Shows a panel dialog for adding or editing one customer or supplier account. AccountId picks the
 * mode: zero or less starts a blank record, anything higher loads that record. OnInitializedAsync
 * reads office, year and organisation data from local storage. It then either fetches the record
 * or creates one filed under the manage head account for CustomerType. Every input writes straight
 * into the shared CustomerSupplier DTO, and in add mode a provider lookup can prefill it. The
 * dialog's close callback either cancels or validates and submits, then reports the outcome
 * through OnFormClosed.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Feedback;
using CYRODEX.Shared.Providers;
using CYRODEX.Shared.Validation;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Accounting.Components.Setup;

/// <summary>
/// The markup is built in code by BuildRenderTree, so each render rebuilds the whole dialog from
/// the current property values. Handlers made with EventCallback.Factory.Create(this, ...)
/// re-render the component once they finish.
/// </summary>
public class VendorEntryComponent : ComponentBase
{
    [Inject] public IAccTreeClient AccTreeClient { get; set; } = null!;

    [Inject] public NavigationManager NavigationManager { get; set; } = null!;

    [Inject] public StateContainerService ContainerService { get; set; } = null!;

    [Inject] public Shared.Interface.IExportService ExportService { get; set; } = null!;

    [Inject] public IJSRuntime JsRuntime { get; set; } = null!;

    [Inject] public ICustomersClient CustomersClient { get; set; } = null!;

    [Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = null!;

    [Inject] public IToastService ToastService { get; set; } = null!;

    [Parameter] public Guid SubMenuId { get; set; }

    [Parameter] public string? ApplicationUrl { get; set; }

    [Parameter] public string? MenuUrl { get; set; }

    /// <summary>
    /// Zero or negative selects add mode. A positive value selects update mode and is the id passed
    /// to GetCusSupByIdAsync.
    /// </summary>
    [Parameter] public int AccountId { get; set; }

    /// <summary>
    /// Raised with Status false on cancel, and with Status true plus the saved Id after a
    /// successful submit. It is not raised when the email check or the submit fails, so the dialog
    /// stays open.
    /// </summary>
    [Parameter] public EventCallback<OnCloseResponse> OnFormClosed { get; set; }

    /// <summary>
    /// Decides which manage head a new record is filed under, the Type string stored on it, and the
    /// word shown in the title.
    /// </summary>
    [Parameter] public CustomerTypes CustomerType { get; set; }
    /// <summary>
    /// The single DTO that every input writes into and that the submit sends. It stays null if
    /// initialisation fails before assigning it, which is why BuildFormContent checks for null.
    /// </summary>
    public CustomersDto CustomerSupplier { get; set; } = null!;
    /// <summary>
    /// Read here only for the office's country, which picks the PAN field label.
    /// </summary>
    public CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse AuthResponse { get; set; } = null!;

    /// <summary>
    /// Loaded once from local storage and stamped onto the DTO just before each submit.
    /// </summary>
    private short OfficeId { get; set; }
    private short YearId { get; set; }

    /// <summary>
    /// Set while a submit is in flight and fed into DisableSubmitBtn, so the primary button can't
    /// fire a second submit.
    /// </summary>
    private bool DisableFormDialogPrimaryBtn { get; set; }
    private string FormDialogPrimaryBtnText { get; set; } = null!;
    private string FormTitle { get; set; } = null!;

    private bool ShowFormSpinner { get; set; }

    /// <summary>
    /// False searches by contact number, true by PAN. It picks both the search box mask and the
    /// lookup endpoint. The radio that changes it is shown only in add mode, so in update mode it
    /// stays false.
    /// </summary>
    private bool FindByPanNo { get; set; }
    /// <summary>
    /// Text typed in the lookup box. When a lookup fails or finds nothing, this text is copied into
    /// PanNo or ContactNo.
    /// </summary>
    private string FindByNo { get; set; } = null!;
    private bool ShowFeedbackDetailsOnPanel { get; set; }
    private bool ShowFeedbackSpinner { get; set; }
    private bool AllowAlphaNumericPan { get; set; }
    /// <summary>
    /// Result of the last provider lookup, or null when nothing was found.
    /// </summary>
    private DtoForProviders Provider { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        try
        {
            ShowFormSpinner = true;
            // The three reads run in order. Because later awaits use ConfigureAwait(false), the
            // finally block requests the re-render through InvokeAsync instead of calling
            // StateHasChanged directly.
            AuthResponse = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo");
            OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
            YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);

            // Button text and title share the same add/update test on AccountId, and the submit
            // path restores the button text the same way.
            FormDialogPrimaryBtnText = AccountId <= 0 ? "Add" : "Update";
            FormTitle = AccountId <= 0 ? "Add" : "Update";

            // Update mode loads the stored record; add mode starts from an empty DTO.
            CustomerSupplier = AccountId <= 0
                ? new CustomersDto()
                : await CustomersClient.GetCusSupByIdAsync(AccountId).ConfigureAwait(false);
            if (AccountId <= 0)
            {
                // The head name comes from ScomsConfig and is passed on as is, even when
                // ManageHead is null.
                var manageHeadName = CustomerType == CustomerTypes.Customer
                    ? ScomsConfig.ManageHead?.Customer
                    : ScomsConfig.ManageHead?.Supplier;
                var manageHead = await AccTreeClient.GetManageHeadAsync(manageHeadName).ConfigureAwait(false);
                // DisableSubmitBtn keeps saving blocked while TypeId is zero or less, so a manage
                // head without a positive AccountId leaves the form unsaveable.
                CustomerSupplier.TypeId = manageHead.AccountId;
                // Stores the enum's numeric value as text; for example, an enum value of 1 becomes
                // "1".
                CustomerSupplier.Type = ((int)CustomerType).ToString();
            }

            DisableFormDialogPrimaryBtn = false;
            FindByPanNo = false;
            FindByNo = string.Empty;
        }
        catch (HttpRequestException httpEx)
        {
            // Errors only raise a toast. The finally block still clears the spinner, so the form
            // renders whatever state was reached.
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // Runs on every path so the spinner never stays up after a failure.
            ShowFormSpinner = false;
            InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Bound to the dialog's OnClose. A false status reports a cancel and returns without touching
    /// the record; true validates and submits.
    /// </summary>
    private async Task HandleFormDialogAsync(bool status)
    {
        if (!status)
        {
            await OnFormClosed.InvokeAsync(new OnCloseResponse { Status = false }).ConfigureAwait(false);

            return;
        }

        try
        {
            // Email is optional; it is checked only when it isn't blank.
            if (!string.IsNullOrWhiteSpace(CustomerSupplier.Email))
                if (!EmailValidation.IsEmailAddress(CustomerSupplier.Email))
                {
                    ToastService.ShowError("Invalid email address.", true);

                    return;
                }

            // Disabled before the await, so a render during the request shows "Adding..." or
            // "Updating..." and blocks a second click.
            DisableFormDialogPrimaryBtn = true;
            FormDialogPrimaryBtnText = AccountId <= 0 ? "Adding..." : "Updating...";

            // Office and year are written at submit time and override any values on a loaded
            // record.
            CustomerSupplier.OfficeId = OfficeId;
            CustomerSupplier.YearId = YearId;

            var response = await CustomersClient.SubmitCusSupAsync(CustomerSupplier).ConfigureAwait(false);

            // A rejected submit shows the server's message and leaves the dialog open for
            // correction.
            if (!response.IsSuccess)
            {
                ToastService.ShowError(response.Message, true);

                return;
            }

            ToastService.ShowSuccess(AccountId <= 0
                ? "Customer/Supplier added successfully."
                : "Customer/Supplier updated successfully.");

            // Only reached on success; the returned Id goes back to the parent with Status true.
            await InvokeAsync(() => OnFormClosed.InvokeAsync(new OnCloseResponse { Status = true, Id = response.Id }))
                .ConfigureAwait(false);
        }
        catch (HttpRequestException httpEx)
        {
            HandleException.HttpRequestException(httpEx, ToastService);
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
        }
        finally
        {
            // Runs on every exit, including the early returns, so the button text and enabled
            // state always return to their idle values.
            DisableFormDialogPrimaryBtn = false;
            FormDialogPrimaryBtnText = AccountId <= 0 ? "Add" : "Update";
        }
    }

    /// <summary>
    /// Re-evaluated on every render. Saving stays blocked until TypeId is positive and all five
    /// required text fields hold non-blank text. For example, a ContactPerson of "  " keeps the
    /// button disabled. With a null DTO, the lifted TypeId comparison gives false, but
    /// IsNullOrWhiteSpace(null) gives true, so the button is still disabled.
    /// </summary>
    private bool DisableSubmitBtn()
    {
        return CustomerSupplier?.TypeId <= 0 ||
                         DisableFormDialogPrimaryBtn ||
                         string.IsNullOrWhiteSpace(CustomerSupplier?.Name) ||
                         string.IsNullOrWhiteSpace(CustomerSupplier?.Address) ||
                         string.IsNullOrWhiteSpace(CustomerSupplier?.PanNo) ||
                         string.IsNullOrWhiteSpace(CustomerSupplier?.ContactPerson) ||
                         string.IsNullOrWhiteSpace(CustomerSupplier?.ContactNo);
    }

    /// <summary>
    /// With isNewSupplier false, the add-mode search box searches using FindByNo. With true, the
    /// update-mode button searches using the record's own PanNo or ContactNo.
    /// </summary>
    private async Task SearchProviderWithFeedbackAsync(bool isNewSupplier)
    {
        try
        {
            ShowFeedbackSpinner = true;
            Provider = FindByPanNo
                ? await CustomersClient.GetProviderByPanNoAsync(!isNewSupplier ? FindByNo : CustomerSupplier.PanNo)
                    .ConfigureAwait(false)
                : await CustomersClient.GetProviderByPhoneNoAsync(
                        !isNewSupplier ? FindByNo : CustomerSupplier.ContactNo)
                    .ConfigureAwait(false);

            // On no match, the toast is shown and FindByNo is copied into whichever field matches
            // the current search mode.
            if (Provider == null)
            {
                ToastService.ShowError("No provider found.", true);
                ((Action)(FindByPanNo ? () => CustomerSupplier.PanNo = FindByNo : () => CustomerSupplier.ContactNo = FindByNo))();

                return;
            }

            // Prefill happens only in add mode. In update mode the result is kept only in
            // Provider, for the feedback panel.
            if (AccountId <= 0)
            {
                // Overwrites each listed field with the provider's values, including anything the
                // user had already typed.
                CustomerSupplier.Name = Provider.Name;
                CustomerSupplier.Address = Provider.Address;
                CustomerSupplier.ContactNo = Provider.PhoneNo;
                CustomerSupplier.Email = Provider.Email;
                CustomerSupplier.PanNo = Provider.PanNo;
                CustomerSupplier.PhoneNo = Provider.ContactNo;
                CustomerSupplier.Fax = Provider.Fax;
                CustomerSupplier.ContactPerson = Provider.ContactPerson;
            }
        }
        catch (HttpRequestException httpEx)
        {
            // A failed request gets the same fallback as no match: FindByNo goes into the field
            // for the current search mode.
            HandleException.HttpRequestException(httpEx, ToastService);
            if (FindByPanNo)
            {
                CustomerSupplier.PanNo = FindByNo;
            }
            else
            {
                CustomerSupplier.ContactNo = FindByNo;
            }
        }
        catch (Exception ex)
        {
            ToastService.ShowError(ex.Message, true);
            if (FindByPanNo)
            {
                CustomerSupplier.PanNo = FindByNo;
            }
            else
            {
                CustomerSupplier.ContactNo = FindByNo;
            }
        }
    }

    /// <summary>
    /// The dialog is always open and shown as a 400px panel. Sequence numbers are fixed literals,
    /// as the render tree diff needs. DisablePrimaryButton is recomputed on each render.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsDialog>(0);
        builder.AddComponentParameter(1, "ShowDialog", true);
        builder.AddComponentParameter(2, "PrimaryButtonText", FormDialogPrimaryBtnText);
        builder.AddComponentParameter(3, "DisablePrimaryButton", DisableSubmitBtn());
        builder.AddComponentParameter(4, "ShowAsPanel", true);
        builder.AddComponentParameter(5, "Width", "400px");
        builder.AddComponentParameter(6, "OnClose", EventCallback.Factory.Create<bool>(this, HandleFormDialogAsync));
        // Builds a title such as "Add Customer" or "Update Supplier" from FormTitle and
        // CustomerType.
        builder.AddAttribute(7, "Title", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.AddContent(8, FormTitle);
            titleBuilder.AddContent(9, " ");
            titleBuilder.AddContent(10, CustomerType == CustomerTypes.Customer ? "Customer" : "Supplier");
        }));
        builder.AddAttribute(11, "ChildContent", (RenderFragment)BuildFormContent);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shows only a spinner while initialising, and nothing if the DTO was never set. Otherwise it
    /// builds the optional lookup section, the record fields and the optional feedback panel.
    /// </summary>
    private void BuildFormContent(RenderTreeBuilder builder)
    {
        if (ShowFormSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(0);
            builder.CloseComponent();
            return;
        }

        if (CustomerSupplier == null)
            return;

        // Shows "Pan No." only for offices in Nepal. Any other country, or missing organisation
        // data, compares unequal and shows "TIN".
        var panLabel = AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal ? "TIN" : "Pan No.";

        builder.OpenElement(1, "div");

        // The provider lookup section is shown only in add mode.
        if (AccountId <= 0)
        {
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "mb-2");
            builder.AddMarkupContent(4, "<label class=\"scoms-label\">Find By</label>");

            builder.OpenComponent<ScomsRadioGroup<bool>>(5);
            // Two-way binding for the search mode: the false option is labelled Contact No. and
            // the true option Pan No.
            builder.AddComponentParameter(6, "SelectedOption", FindByPanNo);
            builder.AddComponentParameter(7, "SelectedOptionChanged",
                EventCallback.Factory.Create<bool>(this, value => FindByPanNo = value));
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(radioBuilder =>
            {
                radioBuilder.OpenComponent<ScomsRadio<bool>>(9);
                radioBuilder.AddComponentParameter(10, "Value", false);
                radioBuilder.AddAttribute(11, "ChildContent",
                    (RenderFragment)(labelBuilder => labelBuilder.AddContent(12, "Contact No.")));
                radioBuilder.CloseComponent();

                radioBuilder.OpenComponent<ScomsRadio<bool>>(13);
                radioBuilder.AddComponentParameter(14, "Value", true);
                radioBuilder.AddAttribute(15, "ChildContent",
                    (RenderFragment)(labelBuilder => labelBuilder.AddContent(16, "Pan No.")));
                radioBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "d-flex gap-1");
            // Both masked boxes share FindByNo, so the typed text carries over when the mode
            // changes. Their different sequence numbers make the diff replace one box with the
            // other.
            if (FindByPanNo)
            {
                builder.OpenComponent<ScomsMaskTextBox>(19);
                builder.AddComponentParameter(20, "Mask", "000000000");
                builder.AddComponentParameter(21, "Value", FindByNo);
                builder.AddComponentParameter(22, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => FindByNo = value));
                builder.AddComponentParameter(23, "ValueExpression", (Expression<Func<string>>)(() => FindByNo));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<ScomsMaskTextBox>(24);
                builder.AddComponentParameter(25, "Mask", "0000000000");
                builder.AddComponentParameter(26, "Value", FindByNo);
                builder.AddComponentParameter(27, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => FindByNo = value));
                builder.AddComponentParameter(28, "ValueExpression", (Expression<Func<string>>)(() => FindByNo));
                builder.CloseComponent();
            }

            builder.OpenComponent<ScomsButton>(29);
            builder.AddComponentParameter(30, "Title", "Search");
            // Search stays disabled until something non-blank is typed.
            builder.AddComponentParameter(31, "IsDisabled", string.IsNullOrWhiteSpace(FindByNo));
            builder.AddComponentParameter(32, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchProviderWithFeedbackAsync(false)));
            builder.AddAttribute(33, "ChildContent",
                (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(34, "<i class=\"fa fa-search\"></i>")));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(35,
                "<p class=\"text-danger\">*Get supplier's details with feedback under scoms network</p>\n<hr>");
        }

        builder.OpenElement(36, "div");
        builder.AddAttribute(37, "class", "mb-2");
        builder.OpenComponent<ScomsTextBox>(38);
        builder.AddComponentParameter(39, "Label", "Name");
        builder.AddComponentParameter(40, "Placeholder", "Name");
        builder.AddComponentParameter(41, "FloatingLabel", true);
        builder.AddComponentParameter(42, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(43, "Value", CustomerSupplier.Name);
        builder.AddComponentParameter(44, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => CustomerSupplier.Name = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(45, "div");
        builder.AddAttribute(46, "class", "mb-2");
        builder.OpenComponent<ScomsTextBox>(47);
        builder.AddComponentParameter(48, "Label", "Address");
        builder.AddComponentParameter(49, "Placeholder", "Address");
        builder.AddComponentParameter(50, "FloatingLabel", true);
        builder.AddComponentParameter(51, "Multiline", true);
        builder.AddComponentParameter(52, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(53, "Value", CustomerSupplier.Address);
        builder.AddComponentParameter(54, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => CustomerSupplier.Address = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(55, "div");
        builder.AddAttribute(56, "class", "mb-2");
        // Picks a free text box or a masked box for the PAN/TIN; both write to
        // CustomerSupplier.PanNo.
        if (AllowAlphaNumericPan)
        {
            builder.OpenComponent<ScomsTextBox>(57);
            builder.AddComponentParameter(58, "Label", panLabel);
            builder.AddComponentParameter(59, "Placeholder", panLabel);
            builder.AddComponentParameter(60, "FloatingLabel", true);
            builder.AddComponentParameter(61, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(62, "Value", CustomerSupplier.PanNo);
            builder.AddComponentParameter(63, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => CustomerSupplier.PanNo = value));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<ScomsMaskTextBox>(64);
            builder.AddComponentParameter(65, "Mask", "000000000");
            builder.AddComponentParameter(66, "Label", panLabel);
            builder.AddComponentParameter(67, "Placeholder", panLabel);
            builder.AddComponentParameter(68, "FloatingLabel", true);
            builder.AddComponentParameter(69, "EnableRequiredSymbol", true);
            builder.AddComponentParameter(70, "Value", CustomerSupplier.PanNo);
            builder.AddComponentParameter(71, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => CustomerSupplier.PanNo = value));
            builder.AddComponentParameter(72, "ValueExpression",
                (Expression<Func<string>>)(() => CustomerSupplier.PanNo));
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenElement(73, "div");
        builder.AddAttribute(74, "class", "mb-2");
        builder.OpenComponent<ScomsTextBox>(75);
        // The box labelled "Office Phone No." reads and writes CustomerSupplier.Fax.
        builder.AddComponentParameter(76, "Label", "Office Phone No.");
        builder.AddComponentParameter(77, "Placeholder", "Office Phone No.");
        builder.AddComponentParameter(78, "FloatingLabel", true);
        builder.AddComponentParameter(79, "Value", CustomerSupplier.Fax);
        builder.AddComponentParameter(80, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => CustomerSupplier.Fax = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "mb-2");
        builder.OpenComponent<ScomsTextBox>(83);
        builder.AddComponentParameter(84, "Label", "Email");
        builder.AddComponentParameter(85, "Placeholder", "Email");
        builder.AddComponentParameter(86, "FloatingLabel", true);
        builder.AddComponentParameter(87, "Value", CustomerSupplier.Email);
        builder.AddComponentParameter(88, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => CustomerSupplier.Email = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(89, "div");
        builder.AddAttribute(90, "class", "mb-2");
        builder.OpenComponent<ScomsTextBox>(91);
        builder.AddComponentParameter(92, "Placeholder", "Contact Person");
        builder.AddComponentParameter(93, "Label", "Contact Person");
        builder.AddComponentParameter(94, "FloatingLabel", true);
        builder.AddComponentParameter(95, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(96, "Value", CustomerSupplier.ContactPerson);
        builder.AddComponentParameter(97, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => CustomerSupplier.ContactPerson = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Contact number uses the ten-character mask, the same one as the contact-number search
        // box.
        builder.OpenElement(98, "div");
        builder.AddAttribute(99, "class", "mb-2");
        builder.OpenComponent<ScomsMaskTextBox>(100);
        builder.AddComponentParameter(101, "Placeholder", "Contact No");
        builder.AddComponentParameter(102, "Label", "Contact No");
        builder.AddComponentParameter(103, "FloatingLabel", true);
        builder.AddComponentParameter(104, "Mask", "0000000000");
        builder.AddComponentParameter(105, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(106, "Value", CustomerSupplier.ContactNo);
        builder.AddComponentParameter(107, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => CustomerSupplier.ContactNo = value));
        builder.AddComponentParameter(108, "ValueExpression",
            (Expression<Func<string>>)(() => CustomerSupplier.ContactNo));
        builder.CloseComponent();
        builder.CloseElement();

        // Update mode offers the feedback button while the panel is hidden. It passes true, so the
        // lookup uses the record's own contact number.
        if (AccountId > 0 && !ShowFeedbackDetailsOnPanel)
        {
            builder.OpenComponent<ScomsButton>(109);
            builder.AddComponentParameter(110, "Title", "Search");
            builder.AddComponentParameter(111, "OnClick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => SearchProviderWithFeedbackAsync(true)));
            builder.AddAttribute(112, "ChildContent", (RenderFragment)(iconBuilder =>
                iconBuilder.AddMarkupContent(113, "<i class=\"fa fa-message\"></i> Show Feedbacks")));
            builder.CloseComponent();
        }

        // While the lookup is running, a spinner replaces the ratings and grid.
        if (ShowFeedbackDetailsOnPanel)
        {
            if (ShowFeedbackSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(114);
                builder.AddComponentParameter(115, "Label", "Loading Feedbacks...");
                builder.CloseComponent();
            }
            else
            {
                // Any() guards against a zero count before dividing. For example, ratings 4, 5 and
                // 3 give 12 / 3 = 4.
                if (Provider?.FeedBacks?.Any() == true)
                {
                    builder.OpenElement(116, "h5");
                    builder.AddAttribute(117, "class", "mb-2");
                    builder.AddMarkupContent(118, "Average Ratings: ");
                    builder.AddContent(119,
                        Provider.FeedBacks.Sum(feedback => feedback.Rating) / Provider.FeedBacks.Count);
                    builder.CloseElement();
                }

                builder.OpenComponent<ScomsGridView<DtoForProviderFeedback>>(120);
                builder.AddComponentParameter(121, "DataSource", Provider?.FeedBacks);
                builder.AddAttribute(122, "ChildContent", (RenderFragment)(gridBuilder =>
                {
                    gridBuilder.OpenComponent<GridColumns>(123);
                    gridBuilder.AddAttribute(124, "ChildContent", (RenderFragment)(columnsBuilder =>
                    {
                        // Columns are named by plain strings; "Rating" matches the property summed
                        // for the average.
                        columnsBuilder.OpenComponent<GridColumn>(125);
                        columnsBuilder.AddComponentParameter(126, "Heading", "Rating");
                        columnsBuilder.AddComponentParameter(127, "Field", "Rating");
                        columnsBuilder.CloseComponent();

                        columnsBuilder.OpenComponent<GridColumn>(128);
                        columnsBuilder.AddComponentParameter(129, "Heading", "Feedback");
                        columnsBuilder.AddComponentParameter(130, "Field", "Feedback");
                        columnsBuilder.CloseComponent();
                    }));
                    gridBuilder.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        builder.CloseElement();
    }

    /// <summary>
    /// Payload for OnFormClosed. Id is set only on a successful submit and stays 0 on cancel.
    /// </summary>
    public class OnCloseResponse
    {
        public bool Status { get; set; }

        public int Id { get; set; }
    }
}
