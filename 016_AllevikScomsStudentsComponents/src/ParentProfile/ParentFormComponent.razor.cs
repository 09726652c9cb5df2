/*
 * Loads one parent record and shows it in an edit dialog, then validates the edits and sends them
 * back. On start the occupation list and the parent record are fetched in parallel. After that,
 * the permanent and temporary address choices are looked up from the place names stored on the
 * record. Rendering is built by hand: a dialog shell, then a spinner while loading, then the form
 * fields. Each field is bound straight to a property of Parent through setter lambdas. Address
 * search handlers keep the zone, district and VDC ids on Parent in step with the autocomplete
 * choice. The dialog's close callback either cancels or runs validation and the update call.
 */
using System.Linq.Expressions;
using System.Net.Http;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared.Helper;
using Blazored.LocalStorage;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Validation;
using CYRODEX.Shared.Dtos.Response;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Components.AutoComplete;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Students.Components.ParentProfile
{
    /// <summary>
    /// Razor component with a code-built render tree; its state lives in public properties that the
    /// setter lambdas and handlers change between renders.
    /// </summary>
    public class ParentFormComponent : ComponentBase
    {
        [Inject]
        public IMasterDataService MasterDataService { get; set; } = default!;

        [Inject]
        public IParentClient ParentClient { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Inject]
        public ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        public IAddressClient AddressClient { get; set; } = default!;

        /// <summary>
        /// Id passed to ParentProfileAsync when the component initialises; changing it later does
        /// not reload the record.
        /// </summary>
        [Parameter]
        public int ParentId { get; set; }

        /// <summary>
        /// Raised with false when the dialog is dismissed and with true after a successful update.
        /// </summary>
        [Parameter]
        public EventCallback<bool> DialogClose { get; set; }

        /// <summary>
        /// When true, father's first name, last name and mobile number are rendered read-only; the
        /// other fields stay editable.
        /// </summary>
        [Parameter]
        public bool EditParentFromMobile { get; set; }

        /// <summary>
        /// One list feeds both the father's and the mother's occupation dropdowns.
        /// </summary>
        public List<DtoForOccupation> Occupations { get; set; } = default!;

        /// <summary>
        /// True from the start of initialisation until loading finishes or fails; while true the
        /// dialog body shows only a spinner.
        /// </summary>
        public bool ShowEditDialogSpinner { get; set; }

        public bool DisableEditDialogPrimaryBtn { get; set; }

        public string EditDialogPrimaryBtnText { get; set; } = default!;

        public DtoForParent Parent { get; set; } = default!;

        /// <summary>
        /// Stays null unless the record has a temporary VDC name or the user types a search of at
        /// least three characters.
        /// </summary>
        public List<DtoFoGetAddress> TemporaryAddresses { get; set; } = default!;

        /// <summary>
        /// Stays null unless the record has a permanent VDC name or the user types a search of at
        /// least three characters.
        /// </summary>
        public List<DtoFoGetAddress> PermanentAddresses { get; set; } = default!;

        public DtoFoGetAddress SelectedTemporaryAddress { get; set; } = default!;

        public DtoFoGetAddress SelectedPermanentAddress { get; set; } = default!;

        /// <summary>
        /// Text typed into the permanent address box; its length drives the minimum-length hint
        /// under the field.
        /// </summary>
        public string PermanentAddressValue { get; set; } = default!;

        public string TemporaryAddressValue { get; set; } = default!;

        /// <summary>
        /// The same list instance is cleared and refilled by ParentDetailsValidation on each
        /// submit.
        /// </summary>
        public List<string> ErrorMessage { get; set; } = [];

        #region Overrides

        protected async override Task OnInitializedAsync()
        {
            try
            {
                ShowEditDialogSpinner = true;
                DisableEditDialogPrimaryBtn = false;
                EditDialogPrimaryBtnText = "Update";

                // The two independent requests start together, so initial load waits for the
                // slower of them rather than both in turn.
                var occupationsTask = Task.Run(async () => await MasterDataService.GetOccupationsAsync().ConfigureAwait(false));
                var parentTask = Task.Run(async () => await ParentClient.ParentProfileAsync(ParentId).ConfigureAwait(false));

                await Task.WhenAll(occupationsTask, parentTask).ConfigureAwait(false);

                // WhenAll has completed, so Result returns at once; if either task faulted, the
                // await above already threw and these lines are skipped.
                Occupations = occupationsTask.Result;
                Parent = parentTask.Result;

                // Address lookups need Parent, so they run after the parallel loads, one after the
                // other.
                if (!string.IsNullOrWhiteSpace(Parent.VdcName))
                {
                    PermanentAddresses = await AddressClient.GetAddressAsync(Parent.VdcName).ConfigureAwait(false);
                    // FirstOrDefault yields null when no returned entry has the stored VdcID,
                    // leaving the autocomplete with no selection.
                    SelectedPermanentAddress = PermanentAddresses.FirstOrDefault(x => x.VdcId == Parent.VdcID);
                }

                if (!string.IsNullOrWhiteSpace(Parent.TVdcName))
                {
                    TemporaryAddresses = await AddressClient.GetAddressAsync(Parent.TVdcName).ConfigureAwait(false);
                    SelectedTemporaryAddress = TemporaryAddresses.FirstOrDefault(x => x.VdcId == Parent.TVdcID);
                }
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
                // The spinner is cleared even after a failure, so the dialog leaves its loading
                // state whether or not Parent loaded.
                ShowEditDialogSpinner = false;
            }
        }

        /// <summary>
        /// The dialog is always shown; closing it is left to the parent component through
        /// DialogClose.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<ScomsDialog>(0);
            builder.AddComponentParameter(1, "ShowDialog", true);
            builder.AddComponentParameter(2, "PrimaryButtonText", EditDialogPrimaryBtnText);
            builder.AddComponentParameter(3, "DisablePrimaryButton", DisableEditDialogPrimaryBtn);
            // OnClose reports a bool, and HandleEditDialogSubmitAsync treats true as save and
            // false as cancel.
            builder.AddComponentParameter(4, "OnClose", EventCallback.Factory.Create<bool>(this, HandleEditDialogSubmitAsync));
            builder.AddComponentParameter(5, "Width", "1200px");
            // The nested builder has its own sequence space, so it can start at 0.
            builder.AddAttribute(6, "Title", (RenderFragment)(title => title.AddContent(0, "Edit Parent")));
            builder.AddAttribute(7, "ChildContent", (RenderFragment)BuildDialogContent);
            builder.CloseComponent();
        }

        #endregion

        #region Rendering

        private void BuildDialogContent(RenderTreeBuilder builder)
        {
            // Returning early keeps the form fields out of the tree until loading has finished.
            if (ShowEditDialogSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
                return;
            }

            // When loading failed, Parent is null and the fields are not rendered.
            if (Parent is null)
            {
                return;
            }

            // Sequence numbers are fixed per source position so the renderer can diff the tree
            // between renders; the helper calls below each take one slot and open their own
            // region.
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "card");
            // On mobile devices the card body is capped in height and scrolls, so the dialog
            // buttons stay reachable.
            builder.AddAttribute(3, "style", ScomsConfig.IsMobileDevice ? "max-height: 65vh; overflow-y: auto;" : "");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            // Each setter lambda writes into Parent directly, so edits are held in the loaded
            // object until it is sent back on submit.
            RenderTextBox(builder, 8, "form-group col-md-3 mb-2", "Father's First Name", Parent.PFirstName, value => Parent.PFirstName = value, required: true, alphabetWithDot: true, readOnly: EditParentFromMobile);
            RenderTextBox(builder, 9, "form-group col-md-3 mb-2", "Father's Last Name", Parent.PLastName, value => Parent.PLastName = value, required: true, alphabetWithDot: true, readOnly: EditParentFromMobile);
            RenderMaskTextBox(builder, 10, "Mobile No.", Parent.MobileNo, value => Parent.MobileNo = value, () => Parent.MobileNo, required: true, readOnly: EditParentFromMobile);
            RenderOccupationDropdown(builder, 11, Parent.OccupationID, value => Parent.OccupationID = value, required: true);
            RenderTextBox(builder, 12, "form-group col-md-3 mb-2", "Mother's First Name", Parent.MFirstName, value => Parent.MFirstName = value, required: true, alphabetWithDot: true);
            RenderTextBox(builder, 13, "form-group col-md-3 mb-2", "Mother's Last Name", Parent.MLastName, value => Parent.MLastName = value, required: true, alphabetWithDot: true);
            RenderMaskTextBox(builder, 14, "Mobile No.", Parent.MMobileNo, value => Parent.MMobileNo = value, () => Parent.MMobileNo);
            RenderOccupationDropdown(builder, 15, Parent.MOccupationID, value => Parent.MOccupationID = value);
            RenderMaskTextBox(builder, 16, "Telephone No.(Res)", Parent.PhoneR, value => Parent.PhoneR = value, () => Parent.PhoneR);
            RenderMaskTextBox(builder, 17, "Telephone No.(Off)", Parent.PhoneO, value => Parent.PhoneO = value, () => Parent.PhoneO);
            RenderTextBox(builder, 18, "form-group col-md-6 mb-2", "Email", Parent.Email, value => Parent.Email = value);
            RenderTextBox(builder, 19, "form-group col-md-3 mb-2", "Grand Father's First Name", Parent.GFFirstName, value => Parent.GFFirstName = value, alphabetWithDot: true);
            RenderTextBox(builder, 20, "form-group col-md-3 mb-2", "Grand Father's Last Name", Parent.GFLastName, value => Parent.GFLastName = value, alphabetWithDot: true);
            RenderTextBox(builder, 21, "form-group col-md-3 mb-2", "Grand Mother's First Name", Parent.GMFirstName, value => Parent.GMFirstName = value, alphabetWithDot: true);
            RenderTextBox(builder, 22, "form-group col-md-3 mb-2", "Grand Mother's Last Name", Parent.GMLastName, value => Parent.GMLastName = value, alphabetWithDot: true);
            builder.CloseElement();

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "row mt-2");
            builder.AddMarkupContent(25, "<h6>Permanent Address</h6>");
            // Only the permanent address carries the required marker; validation checks its ids,
            // not the typed text.
            RenderAddressAutoComplete(builder, 26, "Enter Permanent Address", PermanentAddresses, SelectedPermanentAddress, OnPermanentAddressChanged, OnPermanentAddressInputAsync, PermanentAddressValue, value => PermanentAddressValue = value, required: true);
            RenderWardNo(builder, 27, Parent.WardNo, value => Parent.WardNo = value);
            RenderTextBox(builder, 28, "col-md-3 mb-2", "Tole", Parent.Tole, value => Parent.Tole = value);
            builder.AddMarkupContent(29, "<h6 class=\"mt-2\">Temporary Address</h6>");
            RenderAddressAutoComplete(builder, 30, "Enter Temporary Address", TemporaryAddresses, SelectedTemporaryAddress, OnTemporaryAddressChanged, OnTemporaryAddressInputAsync, TemporaryAddressValue, value => TemporaryAddressValue = value);
            RenderWardNo(builder, 31, Parent.TWardNo, value => Parent.TWardNo = value);
            RenderTextBox(builder, 32, "col-md-3 mb-2", "Tole", Parent.TVillage, value => Parent.TVillage = value);
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Wraps one text field in a region so its inner sequence numbers can restart at 0 no
        /// matter which outer number the caller passes.
        /// </summary>
        private void RenderTextBox(RenderTreeBuilder builder, int sequence, string cssClass, string label, string? value, Action<string> setValue, bool required = false, bool alphabetWithDot = false, bool? readOnly = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", cssClass);
            builder.OpenComponent<ScomsTextBox>(2);
            if (required)
            {
                builder.AddComponentParameter(3, "EnableRequiredSymbol", true);
            }
            builder.AddComponentParameter(4, "Label", label);
            if (alphabetWithDot)
            {
                builder.AddComponentParameter(5, "AlphabetWithDot", true);
            }
            // A null readOnly omits the parameter entirely, leaving the text box's own default
            // instead of forcing false.
            if (readOnly.HasValue)
            {
                builder.AddComponentParameter(6, "ReadOnly", readOnly.Value);
            }
            builder.AddComponentParameter(7, "Placeholder", label);
            builder.AddComponentParameter(8, "Value", value);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Same layout as RenderTextBox but for a masked input; the caller also supplies an
        /// expression that names the bound property.
        /// </summary>
        private void RenderMaskTextBox(RenderTreeBuilder builder, int sequence, string label, string? value, Action<string> setValue, Expression<Func<string>> valueExpression, bool required = false, bool? readOnly = null)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group col-md-3 mb-2");
            builder.OpenComponent<ScomsMaskTextBox>(2);
            if (required)
            {
                builder.AddComponentParameter(3, "EnableRequiredSymbol", true);
            }
            builder.AddComponentParameter(4, "Mask", "0000000000");
            builder.AddComponentParameter(5, "Placeholder", label);
            if (readOnly.HasValue)
            {
                builder.AddComponentParameter(6, "ReadOnly", readOnly.Value);
            }
            builder.AddComponentParameter(7, "Label", label);
            builder.AddComponentParameter(8, "Value", value);
            builder.AddComponentParameter(9, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.AddComponentParameter(10, "ValueExpression", valueExpression);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Dropdown keyed by short occupation ids; a selected value of 0 matches no item unless the
        /// list contains id 0.
        /// </summary>
        private void RenderOccupationDropdown(RenderTreeBuilder builder, int sequence, short selectedValue, Action<short> setSelectedValue, bool required = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "form-group col-md-3 mb-2");
            builder.OpenComponent<ScomsDropdownList<short, DtoForOccupation>>(2);
            builder.AddComponentParameter(3, "Label", "Occupation");
            if (required)
            {
                builder.AddComponentParameter(4, "EnableRequiredSymbol", true);
            }
            builder.AddComponentParameter(5, "EnableFilter", true);
            builder.AddComponentParameter(6, "GetItemValue", new Func<DtoForOccupation, short>(item => item.OccupationID));
            builder.AddComponentParameter(7, "GetItemText", new Func<DtoForOccupation, string>(item => item.Occupation));
            builder.AddComponentParameter(8, "Placeholder", "Occupation");
            // The cast matches the parameter type the dropdown component expects for its data
            // source.
            builder.AddComponentParameter(9, "DataSource", (IEnumerable<DtoForOccupation>)Occupations);
            builder.AddComponentParameter(10, "SelectedValue", selectedValue);
            builder.AddComponentParameter(11, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, setSelectedValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Each autocomplete is paired with a hint span inside the same region, so the field and
        /// its message render together.
        /// </summary>
        private void RenderAddressAutoComplete(RenderTreeBuilder builder, int sequence, string placeholder, List<DtoFoGetAddress> addresses, DtoFoGetAddress selectedAddress, Action<DtoFoGetAddress> onChanged, Func<string, Task> onInput, string? value, Action<string> setValue, bool required = false)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-6 mb-2");
            builder.OpenComponent<ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(2);
            builder.AddComponentParameter(3, "Label", "Address");
            if (required)
            {
                builder.AddComponentParameter(4, "EnableRequiredSymbol", true);
            }
            builder.AddComponentParameter(5, "Clearable", true);
            // The whole address DTO acts as the item value, so a selection hands zone, district
            // and VDC ids to the change handler at once.
            builder.AddComponentParameter(6, "GetItemValue", new Func<DtoFoGetAddress, DtoFoGetAddress>(item => item));
            builder.AddComponentParameter(7, "GetItemText", new Func<DtoFoGetAddress, string>(item => item.Address));
            builder.AddComponentParameter(8, "SelectedValue", selectedAddress);
            builder.AddComponentParameter(9, "SelectedValueChanged", EventCallback.Factory.Create<DtoFoGetAddress>(this, onChanged));
            builder.AddComponentParameter(10, "OnInput", EventCallback.Factory.Create<string>(this, onInput));
            builder.AddComponentParameter(11, "Placeholder", placeholder);
            builder.AddComponentParameter(12, "DataSource", (IEnumerable<DtoFoGetAddress>)addresses);
            builder.AddComponentParameter(13, "Value", value);
            builder.AddComponentParameter(14, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
            builder.CloseComponent();

            builder.OpenElement(15, "span");
            builder.AddAttribute(16, "class", "text-danger");
            // For example, "Ka" gives length 2 and shows the hint, while "" gives 0 and a null
            // value gives a null length; both of those fail the comparison and leave the span
            // empty.
            var length = value?.Length;
            builder.AddContent(17, length > 0 && length < 3 ? "*Please type at least 3 characters to get address" : "");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Ward number is a plain short with no validation; 0 is accepted.
        /// </summary>
        private void RenderWardNo(RenderTreeBuilder builder, int sequence, short value, Action<short> setValue)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "col-md-3 mb-2");
            builder.OpenComponent<ScomsNumericTextBox<short>>(2);
            builder.AddComponentParameter(3, "Placeholder", "Ward No.");
            builder.AddComponentParameter(4, "Label", "Ward No.");
            builder.AddComponentParameter(5, "Value", value);
            builder.AddComponentParameter(6, "ValueChanged", EventCallback.Factory.Create<short>(this, setValue));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseRegion();
        }

        #endregion

        #region Methods For EditDialog

        /// <summary>
        /// Handles both dialog buttons: false closes without saving, true validates and saves.
        /// </summary>
        private async Task HandleEditDialogSubmitAsync(bool status)
        {
            // Cancelling skips validation, so unsaved edits stay in Parent and are not sent.
            if (!status)
            {
                await DialogClose.InvokeAsync(false).ConfigureAwait(false);
                return;
            }

            try
            {
                // Must run before title-casing, because the alphabet checks look at the raw
                // values.
                ErrorMessage = ParentDetailsValidation();

                if (ErrorMessage.Any())
                {
                    // Only the first message is shown, so the order of checks in
                    // ParentDetailsValidation decides which problem the user sees first.
                    ToastService.ShowError(ErrorMessage.FirstOrDefault()!);
                    return;
                }

                // Disabling the primary button while the request runs keeps a second click from
                // sending another update.
                DisableEditDialogPrimaryBtn = true;
                EditDialogPrimaryBtnText = "Updating...";

                // The names are non-null and non-blank here because validation already rejected
                // blank values.
                Parent.PFirstName = CaseHelper.ToTitleCase(Parent.PFirstName!);
                Parent.PLastName = CaseHelper.ToTitleCase(Parent.PLastName!);
                Parent.MFirstName = CaseHelper.ToTitleCase(Parent.MFirstName!);
                Parent.MLastName = CaseHelper.ToTitleCase(Parent.MLastName!);

                var response = await ParentClient.UpdateParentProfileAsync(Parent).ConfigureAwait(false);

                if (response.IsSuccess)
                {
                    ToastService.ShowSuccess(response.Message);
                    // InvokeAsync moves the callback onto the component's dispatcher, since the
                    // ConfigureAwait(false) await above may resume elsewhere.
                    await InvokeAsync(() => DialogClose.InvokeAsync(true)).ConfigureAwait(false);
                }
                else
                {
                    // A failed response leaves the dialog open with the user's edits still in
                    // Parent.
                    ToastService.ShowError(response.Message);
                }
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
                // Runs on every path, including an early return after failed validation, so the
                // button always goes back to its enabled "Update" state.
                DisableEditDialogPrimaryBtn = false;
                EditDialogPrimaryBtnText = "Update";
            }
        }

        /// <summary>
        /// Builds every message in a fixed order and returns the shared ErrorMessage list; for
        /// example, a blank father's first name and a bad email give two entries, and "Father's
        /// First Name is required" comes first.
        /// </summary>
        private List<string> ParentDetailsValidation()
        {
            ErrorMessage.Clear();

            if (string.IsNullOrWhiteSpace(Parent.PFirstName))
            {
                ErrorMessage.Add("Father's First Name is required");
            }

            if (string.IsNullOrWhiteSpace(Parent.PLastName))
            {
                ErrorMessage.Add("Father's Last Name is required");
            }

            // The alphabet checks run only on non-blank names, so a blank name gives only its
            // "required" message.
            if (!string.IsNullOrWhiteSpace(Parent.PFirstName))
            {
                if (!StringHelper.IsAlphabets(Parent.PFirstName))
                {
                    ErrorMessage.Add("Father's First Name should not contain numeric characters");
                }
            }

            if (!string.IsNullOrWhiteSpace(Parent.PLastName))
            {
                if (!StringHelper.IsAlphabets(Parent.PLastName))
                {
                    ErrorMessage.Add("Father's Last Name should not contain numeric characters");
                }
            }

            if (string.IsNullOrWhiteSpace(Parent.MobileNo))
            {
                ErrorMessage.Add("Father's Phone Number is required");
            }

            // The dropdown leaves the id at 0 until an occupation is picked, so any id of 0 or
            // less counts as missing.
            if (Parent.OccupationID <= 0)
            {
                ErrorMessage.Add("Father's Occupation is required");
            }

            if (string.IsNullOrWhiteSpace(Parent.MFirstName))
            {
                ErrorMessage.Add("Mother's First Name is required");
            }

            if (string.IsNullOrWhiteSpace(Parent.MLastName))
            {
                ErrorMessage.Add("Mother's Last Name is required");
            }

            if (!string.IsNullOrWhiteSpace(Parent.MFirstName))
            {
                if (!StringHelper.IsAlphabets(Parent.MFirstName))
                {
                    ErrorMessage.Add("Mother's First Name should not contain numeric characters");
                }
            }

            if (!string.IsNullOrWhiteSpace(Parent.MLastName))
            {
                if (!StringHelper.IsAlphabets(Parent.MLastName))
                {
                    ErrorMessage.Add("Mother's Last Name should not contain numeric characters");
                }
            }

            // Email is optional, and its format is checked only when something was entered.
            if (!string.IsNullOrWhiteSpace(Parent.Email))
            {
                if (!EmailValidation.IsEmailAddress(Parent.Email))
                {
                    ErrorMessage.Add("Email is not valid");
                }
            }

            // A blank father's number adds only "required" above.
            if (!MobileNoValidation.IsValidMobileNumber(Parent.MobileNo))
            {
                ErrorMessage.Add("Father's Phone Number is not valid");
            }

            if (!MobileNoValidation.IsValidMobileNumber(Parent.MMobileNo!))
            {
                ErrorMessage.Add("Mother's Phone Number is not valid");
            }

            // These ids are set only by choosing an item in the permanent address autocomplete;
            // typed text alone leaves them at 0 and fails here.
            if (Parent.ZoneID <= 0 || Parent.DistrictID <= 0 || Parent.VdcID <= 0)
            {
                ErrorMessage.Add("Permanent Address is required");
            }

            return ErrorMessage;
        }

        /// <summary>
        /// Copies the chosen entry's ids onto Parent so the saved record matches the visible
        /// selection.
        /// </summary>
        private void OnPermanentAddressChanged(DtoFoGetAddress address)
        {
            SelectedPermanentAddress = address;
            // Clearing the autocomplete passes null, which sets all three ids to 0 and makes the
            // permanent address fail validation.
            Parent.ZoneID = (short)(address?.ZoneId ?? 0);
            Parent.DistrictID = (short)(address?.DistrictId ?? 0);
            Parent.VdcID = (short)(address?.VdcId ?? 0);
        }

        /// <summary>
        /// Runs on each keystroke in the permanent address box and refreshes the suggestion list.
        /// </summary>
        private async Task OnPermanentAddressInputAsync(string searchValue)
        {
            PermanentAddressValue = searchValue;
            // Typing invalidates any earlier pick, so the ids are reset until a new entry is
            // chosen; edited text can never be saved with old ids.
            Parent.ZoneID = 0;
            Parent.DistrictID = 0;
            Parent.VdcID = 0;

            // For example, "Ka" (length 2) only empties the list, while "Kat" (length 3) triggers
            // a lookup.
            if (searchValue.Length < 3)
            {
                // The list may still be null if the record had no permanent VDC name and nothing
                // has been searched yet.
                PermanentAddresses?.Clear();
                return;
            }

            try
            {
                // If the lookup throws, the list keeps its earlier contents and only a toast is
                // shown.
                PermanentAddresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false)!;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        /// <summary>
        /// Temporary counterpart of OnPermanentAddressChanged, writing the T-prefixed ids; a null
        /// selection sets them to 0.
        /// </summary>
        private void OnTemporaryAddressChanged(DtoFoGetAddress address)
        {
            SelectedTemporaryAddress = address;
            Parent.TZoneID = (short)(address?.ZoneId ?? 0);
            Parent.TDistrictID = (short)(address?.DistrictId ?? 0);
            Parent.TVdcID = (short)(address?.VdcId ?? 0);
        }

        /// <summary>
        /// Mirrors OnPermanentAddressInputAsync for the temporary address; its ids are reset on
        /// each keystroke too, but validation does not require them.
        /// </summary>
        private async Task OnTemporaryAddressInputAsync(string searchValue)
        {
            TemporaryAddressValue = searchValue;
            Parent.TZoneID = 0;
            Parent.TDistrictID = 0;
            Parent.TVdcID = 0;

            // Below three characters the list is emptied and no lookup is made; the null check
            // covers a list that was never loaded.
            if (searchValue.Length < 3)
            {
                TemporaryAddresses?.Clear();
                return;
            }

            try
            {
                // A failed lookup leaves the previous suggestions in place.
                TemporaryAddresses = await AddressClient.GetAddressAsync(searchValue).ConfigureAwait(false)!;
            }
            catch (HttpRequestException ex)
            {
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
        }

        #endregion
    }
}
