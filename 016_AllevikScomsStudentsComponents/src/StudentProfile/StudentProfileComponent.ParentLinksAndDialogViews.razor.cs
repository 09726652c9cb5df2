/*
 * Builds parts of the student profile view and holds small handlers for it: the barcode button
 * label, a status-change form, a billed-month picker and a two-sided parent-merge picker. Each
 * render method matches the RenderFragment signature and writes straight into a RenderTreeBuilder,
 * using hard-coded sequence numbers that must stay unique and unchanged for Blazor's diffing to
 * match frames between renders. Form controls write their selections back into state objects held
 * by the component (UpdateStudentStatus, ParentMerge, SelectedMonthId), and those objects are read
 * again on the next render. Spinner flags decide whether a control or a ScomsSpinner is drawn in
 * its place. The navigation and SMS helpers read the father's and mother's details from the one
 * parent record on StudentMain.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NepDate;
using CYRODEX.Shared;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.StringHelper;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentProfileComponent
{
    /// <summary>
    /// Draws the barcode icon as raw markup, then BarCodeBtnText through AddContent, so the button
    /// text is HTML-encoded rather than treated as markup.
    /// </summary>
    void BarCodeBtnSpinnerView(RenderTreeBuilder __builder2)
    {
        __builder2.AddMarkupContent(296, "<i class=\"fa fa-barcode\"></i> ");
        __builder2.AddContent(297, BarCodeBtnText);
    }

    /// <summary>
    /// Cropping follows the document-ID switch directly: turning ID generation on enables cropping,
    /// and turning it off disables it.
    /// </summary>
    protected void OnGenerateDocumentIdChanged(bool value) => EnableCropping = value;

    private Task GotoStudentParentProfileAsync()
    {
        // The explicit cast to int needs StudentMain and its ParentId to be non-null; if either is
        // null, the cast throws InvalidOperationException instead of navigating.
        return GoToParentProfileAsync((int)StudentMain?.ParentId);
    }

    private void GoToStudentFatherPhoneNumber()
    {
        // Uses the father's fields (MobileNo, PFirstName, PLastName). With no Parent loaded, the
        // number passed is null and the name becomes a single space, because null parts
        // interpolate as empty strings.
        OpenSmsDialog(StudentMain?.Parent?.MobileNo, $"{StudentMain?.Parent?.PFirstName} {StudentMain?.Parent?.PLastName}");
    }

    private Task GotoStudentMotherProfileAsync()
    {
        // Goes to the same ParentId as the father's link, because both parents are fields of one
        // parent record (P* for the father, M* for the mother), not two separate profiles.
        return GoToParentProfileAsync((int)StudentMain?.ParentId);
    }

    private void GoToStudentMotherPhoneNumber()
    {
        // Mother's variant of the SMS shortcut: it reads MMobileNo and the M-prefixed name fields
        // of the same parent record.
        OpenSmsDialog(StudentMain?.Parent?.MMobileNo, $"{StudentMain?.Parent?.MFirstName} {StudentMain?.Parent?.MLastName}");
    }

    /// <summary>
    /// Only hides the SMS dialog by clearing its visibility flag; nothing else is reset here.
    /// </summary>
    private void CancelSmsEntry() => ShowSmsEntryDialog = false;

    /// <summary>
    /// Lays out three stacked mb-1 blocks: status, drop date and reason. UpdateStudentStatus must
    /// be non-null when this renders, since the status and reason bindings dereference it directly;
    /// the ?. on the drop date does not cover those two.
    /// </summary>
    void UpdateStatusView(RenderTreeBuilder __builder2)
    {
        __builder2.OpenElement(457, "div");
        __builder2.AddAttribute(458, "class", "mb-1");
        __builder2.OpenComponent<ScomsDropdownList<string, KeyValuePair<string, string>>>(459);
        __builder2.AddComponentParameter(460, "EnableRequiredSymbol", true);
        __builder2.AddComponentParameter(461, "Label", "Status");
        __builder2.AddComponentParameter(462, "Placeholder", "Status");
        __builder2.AddComponentParameter(463, "EnableFilter", true);
        // Each status entry's Key is the stored value and its Value is the text shown, so IsActive
        // receives the key string, not the display label.
        __builder2.AddComponentParameter(464, "GetItemValue", new Func<KeyValuePair<string, string>, string>(item => item.Key));
        __builder2.AddComponentParameter(465, "GetItemText", new Func<KeyValuePair<string, string>, string>(item => item.Value));
        __builder2.AddComponentParameter(466, "DataSource", (IEnumerable<KeyValuePair<string, string>>)ScomsConfig.StudentStatusList);
        __builder2.AddComponentParameter(467, "SelectedValue", UpdateStudentStatus.IsActive);
        // Completes the two-way binding: a selection is written straight into
        // UpdateStudentStatus.IsActive, and that value comes back as SelectedValue on the next
        // render.
        __builder2.AddComponentParameter(468, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, __value => UpdateStudentStatus.IsActive = __value));
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(469, "\n        ");
        __builder2.OpenElement(470, "div");
        __builder2.AddAttribute(471, "class", "mb-1");
        // The required asterisk is drawn by hand for the date picker, while the dropdown and
        // textbox get theirs from EnableRequiredSymbol.
        __builder2.AddMarkupContent(472, "<label class=\"scoms-label\">Drop Date<span class=\"text-danger\">*</span></label>\n            ");
        __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Calendar.DatePickerComponent>(473);
        // The picker reports the chosen date as a string to DropDateSelected; this view does not
        // assign DropDate itself, it only shows the current value.
        __builder2.AddComponentParameter(474, "OnSelect", EventCallback.Factory.Create<string>(this, DropDateSelected));
        __builder2.AddComponentParameter(475, "SelectedDate", UpdateStudentStatus?.DropDate);
        __builder2.CloseComponent();
        __builder2.CloseElement();
        __builder2.AddMarkupContent(476, "\n        ");
        __builder2.OpenElement(477, "div");
        __builder2.AddAttribute(478, "class", "mb-1");
        __builder2.OpenComponent<ScomsTextBox>(479);
        __builder2.AddComponentParameter(480, "Placeholder", "Reason");
        __builder2.AddComponentParameter(481, "EnableRequiredSymbol", true);
        __builder2.AddComponentParameter(482, "Label", "Reason");
        __builder2.AddComponentParameter(483, "Multiline", true);
        // The row count is passed as the string "3", not an int, matching how this parameter is
        // supplied here.
        __builder2.AddComponentParameter(484, "MultilineRow", "3");
        __builder2.AddComponentParameter(485, "Value", UpdateStudentStatus.Reason);
        // Each keystroke result from the textbox is stored in UpdateStudentStatus.Reason, the same
        // object the status dropdown writes to.
        __builder2.AddComponentParameter(486, "ValueChanged", EventCallback.Factory.Create<string>(this, __value => UpdateStudentStatus.Reason = __value));
        __builder2.CloseComponent();
        __builder2.CloseElement();
    }

    /// <summary>
    /// While ShowMonthResetSpinner is true, only a spinner renders, so the month dropdown and its
    /// current selection are not shown until the flag clears.
    /// </summary>
    void SelectMonthView(RenderTreeBuilder __builder2)
    {
        if (ShowMonthResetSpinner)
        {
            __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Spinner.ScomsSpinner>(498);
            __builder2.CloseComponent();
        }
        else
        {
            __builder2.OpenComponent<ScomsDropdownList<short, DtoForUpCommingBilledMonth>>(499);
            __builder2.AddComponentParameter(500, "EnableFilter", true);
            __builder2.AddComponentParameter(501, "GetItemText", new Func<DtoForUpCommingBilledMonth, string>(item => item.MonthName));
            // MonthId is cast to short so the item value matches the dropdown's short value type
            // and SelectedMonthId.
            __builder2.AddComponentParameter(502, "GetItemValue", new Func<DtoForUpCommingBilledMonth, short>(item => (short)item.MonthId));
            // Months may be null here; the nullable cast passes null through to the dropdown.
            __builder2.AddComponentParameter(503, "DataSource", (IEnumerable<DtoForUpCommingBilledMonth>?)Months);
            __builder2.AddComponentParameter(504, "SelectedValue", SelectedMonthId);
            __builder2.AddComponentParameter(505, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, __value => SelectedMonthId = __value));
            __builder2.CloseComponent();
        }
    }

    /// <summary>
    /// Renders the merge picker as two columns, stacked on small screens (flex-column) and side by
    /// side from md upward (flex-md-row). The left column picks the destination parent and the
    /// right column shows the parent to delete. ParentMerge must be non-null, since both selected
    /// values read it directly.
    /// </summary>
    void SelectMergedParentView(RenderTreeBuilder __builder2)
    {
        if (ShowMergeParentSpinner)
        {
            __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Spinner.ScomsSpinner>(529);
            __builder2.CloseComponent();
        }
        else
        {
            __builder2.OpenElement(530, "div");
            __builder2.AddAttribute(531, "class", "d-flex gap-2 flex-column flex-md-row");
            __builder2.OpenElement(532, "div");
            __builder2.AddAttribute(533, "class", "flex-grow-1 w-100");
            __builder2.OpenComponent<ScomsDropdownList<int, DtoForParentDashboard>>(534);
            __builder2.AddComponentParameter(535, "Clearable", true);
            __builder2.AddComponentParameter(536, "EnableFilter", true);
            __builder2.AddComponentParameter(537, "FloatingLabel", true);
            __builder2.AddComponentParameter(538, "Label", "Destination Parent");
            __builder2.AddComponentParameter(539, "Placeholder", "Destination Parent");
            __builder2.AddComponentParameter(540, "SelectedValue", ParentMerge.DestinationParentId);
            // Unlike the delete side, picking a destination goes through
            // LoadDestinationParentAsync rather than a plain assignment, so that handler is
            // responsible for setting DestinationParentId and loading DestinationParent for the
            // details card.
            __builder2.AddComponentParameter(541, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, LoadDestinationParentAsync));
            // Option text is "FatherName/MotherName (MobileNo)", for example "A/B (M)"; the
            // delete-side list uses the same format so entries read alike on both sides.
            __builder2.AddComponentParameter(542, "GetItemText", new Func<DtoForParentDashboard, string>(item => $"{item.FatherName}/{item.MotherName} ({item.MobileNo})"));
            __builder2.AddComponentParameter(543, "GetItemValue", new Func<DtoForParentDashboard, int>(item => item.ParentId));
            // Leaves out the parent chosen for deletion so it cannot also be the destination. For
            // example, with parents 1, 2, 3 and ToDeleteParentId 2, this list holds 1 and 3. The
            // filtered list is rebuilt with ToList on every render.
            __builder2.AddComponentParameter(544, "DataSource", (IEnumerable<DtoForParentDashboard>?)Parents?.Where(x => x.ParentId != ParentMerge?.ToDeleteParentId).ToList());
            __builder2.CloseComponent();
            // The details card appears only when ShowDestinationParentDetails is set; inside it,
            // ShowDestinationParentSpinner swaps the card for a spinner while data loads.
            if (ShowDestinationParentDetails)
            {
                __builder2.OpenElement(545, "div");
                __builder2.AddAttribute(546, "class", "mt-2");
                if (ShowDestinationParentSpinner)
                {
                    __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Spinner.ScomsSpinner>(547);
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenElement(548, "div");
                    __builder2.AddAttribute(549, "class", "mb-2");
                    __builder2.OpenElement(550, "div");
                    __builder2.AddAttribute(551, "class", "card");
                    __builder2.OpenElement(552, "div");
                    __builder2.AddAttribute(553, "class", "card-body p-2");
                    __builder2.OpenElement(554, "div");
                    __builder2.OpenElement(555, "p");
                    __builder2.AddMarkupContent(556, "<strong>Father's\n                                                        Name:</strong> ");
                    // Father's name is written as first and last name with a literal space; if
                    // DestinationParent is null, both parts render empty.
                    __builder2.AddContent(557, DestinationParent?.PFirstName);
                    __builder2.AddContent(558, " ");
                    __builder2.AddContent(559, DestinationParent?.PLastName);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(560, "\n                                                ");
                    __builder2.OpenElement(561, "p");
                    __builder2.AddMarkupContent(562, "<strong>Mother's\n                                                        Name:</strong> ");
                    __builder2.AddContent(563, DestinationParent?.MFirstName);
                    __builder2.AddContent(564, " ");
                    __builder2.AddContent(565, DestinationParent?.MLastName);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(566, "\n                                                ");
                    __builder2.OpenElement(567, "p");
                    __builder2.AddMarkupContent(568, "<strong>Mobile No.: </strong> ");
                    __builder2.AddContent(569, DestinationParent?.MobileNo);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(570, "\n                                                ");
                    __builder2.OpenElement(571, "p");
                    __builder2.AddMarkupContent(572, "<strong>Address:</strong> ");
                    // Builds the address from zone, district, VDC, ward and tole using the
                    // tenant's AddressFormatting, falling back to the enum default when
                    // AuthResponse or its office profile is missing. The ward becomes null rather
                    // than a string when DestinationParent is null.
                    __builder2.AddContent(573, AddressHelper.GenerateAddress(DestinationParent?.ZoneName, DestinationParent?.DistrictName, DestinationParent?.VdcName, DestinationParent?.WardNo.ToString(), DestinationParent?.Tole, AuthResponse?.TenantOfficesProfile?.AddressFormatting ?? default));
                    __builder2.CloseElement();
                    // These four closes end the div, card, card-body and inner div opened for the
                    // summary, in reverse order.
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(574, "\n                                ");
                    // Lists the students already under the destination parent, so the user can see
                    // who is there before merging.
                    __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForStudentsProfile>>(575);
                    __builder2.AddComponentParameter(576, "DataSource", (IEnumerable<DtoForStudentsProfile>?)DestinationParent?.StudentsProfile);
                    __builder2.AddComponentParameter(577, "EnableBorder", true);
                    // Columns are declared through nested fragments, GridColumns holding one
                    // GridColumn per field. Each column is bound by a field-name string
                    // (StudentID, FirstName, LastName), not by a lambda.
                    __builder2.AddComponentParameter(578, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumns>(579);
                        __builder3.AddAttribute(580, "ChildContent", (RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumn>(581);
                            __builder4.AddComponentParameter(582, "Heading", "Student ID");
                            __builder4.AddComponentParameter(583, "Field", "StudentID");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(584, "\n                                        ");
                            __builder4.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumn>(585);
                            __builder4.AddComponentParameter(586, "Heading", "First Name");
                            __builder4.AddComponentParameter(587, "Field", "FirstName");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(588, "\n                                        ");
                            __builder4.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumn>(589);
                            __builder4.AddComponentParameter(590, "Heading", "Last Name");
                            __builder4.AddComponentParameter(591, "Field", "LastName");
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }
                // Closes the mt-2 details wrapper; this close sits inside the
                // ShowDestinationParentDetails branch so it pairs only with that open.
                __builder2.CloseElement();
            }
            // Ends the left (destination) column before the right column starts.
            __builder2.CloseElement();
            __builder2.AddMarkupContent(592, "\n                ");
            __builder2.OpenElement(593, "div");
            __builder2.AddAttribute(594, "class", "flex-grow-1 w-100");
            __builder2.OpenComponent<ScomsDropdownList<int, DtoForParentDashboard>>(595);
            __builder2.AddComponentParameter(596, "EnableFilter", true);
            __builder2.AddComponentParameter(597, "FloatingLabel", true);
            __builder2.AddComponentParameter(598, "Label", "Parent To Delete");
            __builder2.AddComponentParameter(599, "Placeholder", "Parent To Delete");
            // The parent to delete is shown read-only and is not Clearable, so its value is
            // expected to be set before the dialog opens; the change callback below only writes
            // the id back.
            __builder2.AddComponentParameter(600, "ReadOnly", true);
            __builder2.AddComponentParameter(601, "GetItemText", new Func<DtoForParentDashboard, string>(item => $"{item.FatherName}/{item.MotherName} ({item.MobileNo})"));
            __builder2.AddComponentParameter(602, "GetItemValue", new Func<DtoForParentDashboard, int>(item => item.ParentId));
            // Mirrors the destination filter: the destination parent is left out of this list.
            // With destination 1 and parents 1, 2, 3, only 2 and 3 remain.
            __builder2.AddComponentParameter(603, "DataSource", (IEnumerable<DtoForParentDashboard>?)Parents?.Where(x => x.ParentId != ParentMerge?.DestinationParentId).ToList());
            __builder2.AddComponentParameter(604, "SelectedValue", ParentMerge.ToDeleteParentId);
            // A change here only sets ToDeleteParentId; no loader runs, so ParentToDelete and the
            // details flags depend on other code.
            __builder2.AddComponentParameter(605, "SelectedValueChanged", EventCallback.Factory.Create<int>(this, __value => ParentMerge.ToDeleteParentId = __value));
            __builder2.CloseComponent();
            // Same card and grid layout as the destination side, but it reads ParentToDelete and
            // is gated by ShowDeleteParentDetails and ShowDeleteParentSpinner.
            if (ShowDeleteParentDetails)
            {
                __builder2.OpenElement(606, "div");
                __builder2.AddAttribute(607, "class", "mt-2");
                if (ShowDeleteParentSpinner)
                {
                    __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Spinner.ScomsSpinner>(608);
                    __builder2.CloseComponent();
                }
                else
                {
                    __builder2.OpenElement(609, "div");
                    __builder2.AddAttribute(610, "class", "mb-2");
                    __builder2.OpenElement(611, "div");
                    __builder2.AddAttribute(612, "class", "card");
                    __builder2.OpenElement(613, "div");
                    __builder2.AddAttribute(614, "class", "card-body p-2");
                    __builder2.OpenElement(615, "div");
                    __builder2.OpenElement(616, "p");
                    __builder2.AddMarkupContent(617, "<strong>Father's\n                                                        Name:</strong> ");
                    __builder2.AddContent(618, ParentToDelete?.PFirstName);
                    __builder2.AddContent(619, " ");
                    __builder2.AddContent(620, ParentToDelete?.PLastName);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(621, "\n                                                ");
                    __builder2.OpenElement(622, "p");
                    __builder2.AddMarkupContent(623, "<strong>Mother's\n                                                        Name:</strong> ");
                    __builder2.AddContent(624, ParentToDelete?.MFirstName);
                    __builder2.AddContent(625, " ");
                    __builder2.AddContent(626, ParentToDelete?.MLastName);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(627, "\n                                                ");
                    __builder2.OpenElement(628, "p");
                    __builder2.AddMarkupContent(629, "<strong>Mobile No.: </strong> ");
                    __builder2.AddContent(630, ParentToDelete?.MobileNo);
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(631, "\n                                                ");
                    __builder2.OpenElement(632, "p");
                    __builder2.AddMarkupContent(633, "<strong>Address:</strong> ");
                    // Same address composition as the destination card, using the
                    // parent-to-delete's location fields and the tenant's formatting.
                    __builder2.AddContent(634, AddressHelper.GenerateAddress(ParentToDelete?.ZoneName, ParentToDelete?.DistrictName, ParentToDelete?.VdcName, ParentToDelete?.WardNo.ToString(), ParentToDelete?.Tole, AuthResponse?.TenantOfficesProfile?.AddressFormatting ?? default));
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.CloseElement();
                    __builder2.AddMarkupContent(635, "\n                                ");
                    // Lists the students currently linked to the parent marked for deletion, using
                    // the same three columns as the destination grid.
                    __builder2.OpenComponent<Allevik.Scoms.Shared.Components.Grid.ScomsGridView<DtoForStudentsProfile>>(636);
                    __builder2.AddComponentParameter(637, "DataSource", (IEnumerable<DtoForStudentsProfile>?)ParentToDelete?.StudentsProfile);
                    __builder2.AddComponentParameter(638, "EnableBorder", true);
                    __builder2.AddComponentParameter(639, "ChildContent", (RenderFragment)((__builder3) => {
                        __builder3.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumns>(640);
                        __builder3.AddAttribute(641, "ChildContent", (RenderFragment)((__builder4) => {
                            __builder4.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumn>(642);
                            __builder4.AddComponentParameter(643, "Heading", "Student ID");
                            __builder4.AddComponentParameter(644, "Field", "StudentID");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(645, "\n                                        ");
                            __builder4.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumn>(646);
                            __builder4.AddComponentParameter(647, "Heading", "First Name");
                            __builder4.AddComponentParameter(648, "Field", "FirstName");
                            __builder4.CloseComponent();
                            __builder4.AddMarkupContent(649, "\n                                        ");
                            __builder4.OpenComponent<Allevik.Scoms.Shared.Components.Grid.GridColumn>(650);
                            __builder4.AddComponentParameter(651, "Heading", "Last Name");
                            __builder4.AddComponentParameter(652, "Field", "LastName");
                            __builder4.CloseComponent();
                        }));
                        __builder3.CloseComponent();
                    }));
                    __builder2.CloseComponent();
                }
                // Closes the mt-2 details wrapper for the delete side; like its counterpart, it is
                // opened and closed only when ShowDeleteParentDetails is true.
                __builder2.CloseElement();
            }
            // The first close ends the right (delete) column; the next one ends the flex row that
            // holds both columns.
            __builder2.CloseElement();
            __builder2.CloseElement();
        }
    }
}
