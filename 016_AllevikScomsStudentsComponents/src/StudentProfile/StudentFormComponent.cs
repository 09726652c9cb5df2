/*
 * Renders a student add/edit form as a modal dialog. The dialog holds a card with Prev and Next
 * buttons in its header and, in its body, a tab strip of up to four tabs: personal, academic,
 * parent and address details. The render methods read the component's state objects
 * (StudentInfoes, StudentDetails, ParentDetails, ShiftSection, the lookup lists and the tab page
 * flags) and wire each input back to them through EventCallbacks, so an edit writes straight into
 * those objects and re-renders this component. BuildRenderTree passes the dialog delegates rather
 * than finished markup, so RenderStudentFormContent and the tab renderers run only when the dialog
 * and tab components render their content. Which tabs and scholarship fields appear is decided on
 * every render from Id, Parent, EditStudentFromProfile and StudentDetails.FreeId. Moving between
 * tabs and closing the dialog are left to Prev, NextAsync, NextOnEnterAsync and
 * HandleDialogSubmitAsync.
 */
using System;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Shared.Dtos.Address;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.AutoComplete;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Calendar;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Allevik.Scoms.Shared.Components.NumericTextBox;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.Tabs;
using Allevik.Scoms.Shared.Components.TextBox;

namespace Allevik.Scoms.Students.Components.StudentProfile;

public partial class StudentFormComponent : ComponentBase
{
    /// <summary>
    /// Red hint shown under each address autocomplete while its typed text has 1 to 3 characters.
    /// For example "ab" (length 2) and "abc" (length 3) show it and "abcd" (length 4) clears it. A
    /// null value also shows nothing: the null-conditional Length yields null, which fails the
    /// pattern. An empty string has length 0, which fails the lower bound.
    /// </summary>
    private const string AddressHintText = "*Please type at least 3 characters to get address";

    /// <summary>
    /// Root of the render tree: a single ScomsDialog that is always shown, with the whole form
    /// passed in as render fragments. Each numeric argument is a fixed sequence number tied to its
    /// source position. The renderer matches old and new frames by these numbers when diffing, so
    /// they must stay constant and rise in source order within each builder method. Renumbering
    /// them makes the diff treat the frames as new, which can rebuild child components and lose
    /// their internal state.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<ScomsDialog>(0);
        // ShowDialog is the constant true, so the dialog is visible whenever this component is
        // rendered.
        __builder.AddComponentParameter(1, "ShowDialog", true);
        __builder.AddComponentParameter(2, "PrimaryButtonText", "Save");
        // When the dialog raises OnClose, HandleDialogSubmitAsync receives its bool argument.
        // Because the callback is created with this as receiver, the framework re-renders this
        // component after the handler runs, and again when its returned task completes.
        __builder.AddComponentParameter(3, "OnClose", EventCallback.Factory.Create<bool>(this, HandleDialogSubmitAsync));
        // ShowFooter is false. The navigation controls this code adds are the Prev and Next
        // buttons built in the card header by RenderStudentFormContent.
        __builder.AddComponentParameter(4, "ShowFooter", false);
        __builder.AddComponentParameter(5, "Width", "1200px");
        // Title and ChildContent are RenderFragment parameters, so they are added through
        // AddAttribute with a delegate cast. DialogTitle is read when the dialog renders its
        // title, not when this method runs.
        __builder.AddAttribute(6, "Title", (RenderFragment)(title => title.AddContent(7, DialogTitle)));
        // Passing the method group means the form body is built during the dialog's own render
        // pass. Any re-render of this component hands the dialog a fresh fragment, and the body is
        // rebuilt from the current state objects.
        __builder.AddAttribute(8, "ChildContent", (RenderFragment)RenderStudentFormContent);
        __builder.CloseComponent();
    }

    /// <summary>
    /// Builds the dialog body: either the spinner alone or the full card with navigation header and
    /// tabs. The early return keeps the two mutually exclusive. While ShowSpinner is true, no tab,
    /// input or component reference capture is rendered, so the form fields are absent from the
    /// tree during that time.
    /// </summary>
    private void RenderStudentFormContent(RenderTreeBuilder builder)
    {
        if (ShowSpinner)
        {
            builder.OpenComponent<ScomsSpinner>(9);
            builder.CloseComponent();
            return;
        }

        // Card layout: a header whose flex row puts Prev at the left edge and Next at the right
        // (justify-content-between), then a lightly padded body holding the tab strip.
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "card");

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "card-header px-2 py-1");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "d-flex justify-content-between");

        builder.OpenComponent<ScomsButton>(16);
        // The Prev button's enabled state comes from PrevButtonDisabled, read on each render. A
        // change to that value shows only after a render that follows it, which event callbacks
        // with this as receiver trigger automatically.
        builder.AddComponentParameter(17, "IsDisabled", PrevButtonDisabled);
        builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Prev));
        builder.AddAttribute(19, "ChildContent", (RenderFragment)(content => content.AddContent(20, "Prev")));
        builder.CloseComponent();

        builder.OpenComponent<ScomsButton>(22);
        builder.AddComponentParameter(23, "IsDisabled", NextButtonDisabled);
        // Next runs NextAsync, and its label is NextButtonText. The same button can show different
        // text at different steps without a second component, and its disabled state follows
        // NextButtonDisabled the same way Prev follows its flag.
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, NextAsync));
        builder.AddAttribute(25, "ChildContent", (RenderFragment)(content => content.AddContent(26, NextButtonText)));
        builder.CloseComponent();

        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "card-body p-1");
        builder.OpenComponent<ScomsTabs>(30);
        builder.AddComponentParameter(31, "BackgroundColor", ScomsConfig.ColorPalette.Secondary);
        // ActiveTabId is bound two ways. The tab strip reads it on each render and reports user
        // clicks through ActiveTabIdChanged, whose lambda stores the new id so the next render
        // passes it back. Assigning ActiveTabId from any handler of this component also switches
        // the visible tab on the following render.
        builder.AddComponentParameter(32, "ActiveTabId", ActiveTabId);
        builder.AddComponentParameter(33, "ActiveTabIdChanged", EventCallback.Factory.Create<string>(this, value => ActiveTabId = value));
        // RenderStudentFormTabs runs when ScomsTabs renders its ChildContent, and decides on that
        // pass which ScomsTab children exist.
        builder.AddAttribute(34, "ChildContent", (RenderFragment)RenderStudentFormTabs);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Emits the tab set for the current mode. Personal Details is always present; the other tabs
    /// depend on state. For example, Id 0 with Parent null and EditStudentFromProfile false gives
    /// all four tabs. Id 0 with a non-null Parent gives Personal and Academic. Id 12 with
    /// EditStudentFromProfile true gives only Personal Details.
    /// </summary>
    private void RenderStudentFormTabs(RenderTreeBuilder builder)
    {
        builder.OpenComponent<ScomsTab>(35);
        builder.AddComponentParameter(36, "Text", "Personal Details");
        // Each tab's Id is a constant such as StudentInfoTabId, which ScomsTabs compares with
        // ActiveTabId. IsDisabled is taken from the tab's page flag (StudentInfoPage here), so
        // which tabs can be clicked is controlled by those flags, not by this method.
        builder.AddComponentParameter(37, "Id", StudentInfoTabId);
        builder.AddComponentParameter(38, "IsDisabled", StudentInfoPage);
        builder.AddAttribute(39, "ChildContent", (RenderFragment)RenderPersonalDetailsTab);
        builder.CloseComponent();

        // The academic tab is built only when Id equals 0. Any other Id, including a negative one,
        // leaves it out. The scholarship fields in the personal tab use the test !(Id > 0), so a
        // negative Id shows the scholarship fields but not this tab.
        if (Id == 0)
        {
            // Sequence numbers jump to 266, 365 and 532 so each optional tab keeps the same
            // numbers whether or not the blocks before it are rendered. This lets the diff keep
            // existing tabs intact when another tab appears or disappears.
            builder.OpenComponent<ScomsTab>(266);
            builder.AddComponentParameter(267, "Text", "Academic Details");
            builder.AddComponentParameter(268, "Id", StudentAcademicInfoTabId);
            builder.AddComponentParameter(269, "IsDisabled", StudentAcademicInfoPage);
            builder.AddAttribute(270, "ChildContent", (RenderFragment)RenderAcademicDetailsTab);
            builder.CloseComponent();
        }

        // Parent and address tabs appear together, and only when Parent is null and
        // EditStudentFromProfile is false. If either condition fails, ParentDetails is not
        // editable anywhere in this form, though it is still whatever object the component holds.
        if (Parent is null && !EditStudentFromProfile)
        {
            builder.OpenComponent<ScomsTab>(365);
            builder.AddComponentParameter(366, "Text", "Parents Details");
            builder.AddComponentParameter(367, "Id", ParentsInfoTabId);
            builder.AddComponentParameter(368, "IsDisabled", ParentsInfoPage);
            builder.AddAttribute(369, "ChildContent", (RenderFragment)RenderParentsDetailsTab);
            builder.CloseComponent();

            builder.OpenComponent<ScomsTab>(532);
            builder.AddComponentParameter(533, "Text", "Address");
            builder.AddComponentParameter(534, "Id", ParentsAddressTabId);
            builder.AddComponentParameter(535, "IsDisabled", ParentAddressPage);
            builder.AddAttribute(536, "ChildContent", (RenderFragment)RenderParentsAddressTab);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Builds the personal-details grid. Each input reads a property of StudentInfoes, or
    /// StudentDetails for the scholarship fields, and writes it back from its ValueChanged lambda.
    /// StudentInfoes must therefore be non-null whenever this tab renders: only the two date
    /// pickers use ?. and every other field dereferences it directly.
    /// </summary>
    private void RenderPersonalDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(40, "div");
        builder.OpenElement(41, "div");
        builder.AddAttribute(42, "class", "row");

        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "form-group col-md-6 mb-1");
        builder.OpenComponent<ScomsTextBox>(45);
        builder.AddComponentParameter(46, "Placeholder", "First Name");
        builder.AddComponentParameter(47, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(48, "Label", "First Name");
        // AlphabetWithDot is set on both name boxes and on every parent and grandparent name box,
        // giving all name fields the same input rule.
        builder.AddComponentParameter(49, "AlphabetWithDot", true);
        builder.AddComponentParameter(50, "Value", StudentInfoes.FirstName);
        builder.AddComponentParameter(51, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.FirstName = value));
        // The reference is assigned when the child component is created and reassigned on later
        // renders that keep it. Until the tab has rendered once, FirstNameTxtBox is null, so code
        // that uses it must not run before then. The same holds for every other captured reference
        // in this file.
        builder.AddComponentReferenceCapture(52, reference => FirstNameTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "form-group col-md-6 mb-1");
        builder.OpenComponent<ScomsTextBox>(56);
        builder.AddComponentParameter(57, "Placeholder", "Last Name");
        builder.AddComponentParameter(58, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(59, "Label", "Last Name");
        builder.AddComponentParameter(60, "AlphabetWithDot", true);
        // Last name has both OnChanged and ValueChanged. ValueChanged stores the text in
        // StudentInfoes.LastName, and OnChanged also calls StudentLastNameChanged. The order in
        // which ScomsTextBox raises the two decides whether that handler already sees the new
        // LastName.
        builder.AddComponentParameter(61, "OnChanged", EventCallback.Factory.Create<string>(this, StudentLastNameChanged));
        builder.AddComponentParameter(62, "Value", StudentInfoes.LastName);
        builder.AddComponentParameter(63, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.LastName = value));
        builder.AddComponentReferenceCapture(64, reference => LastNameTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(66, "div");
        builder.AddAttribute(67, "class", "col-md-3 mb-1");
        // The date pickers take no Label parameter, so the label, with its red required star for
        // Date of Birth, is written as raw markup just before the picker.
        builder.AddMarkupContent(68, "<label class=\"scoms-label\">Date of Birth<span class=\"text-danger\">*</span></label>");
        builder.OpenComponent<DatePickerComponent>(69);
        // The picker reports the chosen date as a string to DobSelected; nothing here assigns
        // StudentInfoes.Dob. The selection reaches the model only through that handler, and
        // SelectedDate just seeds the picker with the stored value.
        builder.AddComponentParameter(70, "OnSelect", EventCallback.Factory.Create<string>(this, DobSelected));
        builder.AddComponentParameter(71, "SelectedDate", StudentInfoes?.Dob);
        // Only the birth-date picker's reference is captured, as DobDatePicker. The
        // registration-date picker below has none and reports through RegistrationDateSelected.
        builder.AddComponentReferenceCapture(72, reference => DobDatePicker = (DatePickerComponent)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(74, "div");
        builder.AddAttribute(75, "class", "col-md-3 mb-1");
        builder.AddMarkupContent(76, "<label class=\"scoms-label\">Registration Date</label>");
        builder.OpenComponent<DatePickerComponent>(77);
        builder.AddComponentParameter(78, "OnSelect", EventCallback.Factory.Create<string>(this, RegistrationDateSelected));
        builder.AddComponentParameter(79, "SelectedDate", StudentInfoes?.RegDate);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(81, "div");
        builder.AddAttribute(82, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<string, string>>(83);
        builder.AddComponentParameter(84, "Label", "Gender");
        builder.AddComponentParameter(85, "EnableFilter", true);
        builder.AddComponentParameter(86, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(87, "GetItemValue", new Func<string, string>(item => item));
        builder.AddComponentParameter(88, "GetItemText", new Func<string, string>(item => item));
        builder.AddComponentParameter(89, "Placeholder", "Gender");
        // Enum.GetNames yields the GenderTypes member names. Each name is used as both value and
        // text, so StudentInfoes.Gender holds the member's name, not its numeric value.
        // Enum.GetNames returns a new array on every call, so the dropdown receives a new array
        // instance on each render.
        builder.AddComponentParameter(90, "DataSource", Enum.GetNames(typeof(GenderTypes)));
        builder.AddComponentParameter(91, "SelectedValue", StudentInfoes.Gender);
        builder.AddComponentParameter(92, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.Gender = value));
        builder.AddComponentReferenceCapture(93, reference => GenderDrpdown = (ScomsDropdownList<string, string>)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(95, "div");
        builder.AddAttribute(96, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForReligion>>(97);
        builder.AddComponentParameter(98, "Label", "Religion");
        builder.AddComponentParameter(99, "EnableFilter", true);
        // Lookup dropdowns read the id and display name from each DTO and write the chosen short
        // id straight into StudentInfoes.ReligionID. The caste, nationality, hobby and occupation
        // lists follow the same pattern with their own lists and properties.
        builder.AddComponentParameter(100, "GetItemValue", new Func<DtoForReligion, short>(item => item.ReligionID));
        builder.AddComponentParameter(101, "GetItemText", new Func<DtoForReligion, string>(item => item.ReligionName));
        builder.AddComponentParameter(102, "Placeholder", "Religion");
        builder.AddComponentParameter(103, "DataSource", Religions);
        builder.AddComponentParameter(104, "SelectedValue", StudentInfoes.ReligionID);
        builder.AddComponentParameter(105, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentInfoes.ReligionID = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(107, "div");
        builder.AddAttribute(108, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentCast>>(109);
        builder.AddComponentParameter(110, "Label", "Caste");
        builder.AddComponentParameter(111, "EnableFilter", true);
        builder.AddComponentParameter(112, "GetItemValue", new Func<DtoForStudentCast, short>(item => item.CastID));
        builder.AddComponentParameter(113, "GetItemText", new Func<DtoForStudentCast, string>(item => item.CastName));
        builder.AddComponentParameter(114, "Placeholder", "Caste");
        builder.AddComponentParameter(115, "DataSource", StudentCasts);
        builder.AddComponentParameter(116, "SelectedValue", StudentInfoes.CastID);
        builder.AddComponentParameter(117, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentInfoes.CastID = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(119, "div");
        builder.AddAttribute(120, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForNationality>>(121);
        builder.AddComponentParameter(122, "Label", "Nationality");
        builder.AddComponentParameter(123, "EnableFilter", true);
        // NationalityID is narrowed with a cast because the dropdown's value type is short,
        // matching StudentInfoes.Nationality. If NationalityID is a wider integer type, an id
        // outside -32768 to 32767 does not keep its value through the cast.
        builder.AddComponentParameter(124, "GetItemValue", new Func<DtoForNationality, short>(item => (short)item.NationalityID));
        builder.AddComponentParameter(125, "GetItemText", new Func<DtoForNationality, string>(item => item.NationalityName));
        builder.AddComponentParameter(126, "Placeholder", "Nationality");
        builder.AddComponentParameter(127, "DataSource", Nationalities);
        builder.AddComponentParameter(128, "SelectedValue", StudentInfoes.Nationality);
        builder.AddComponentParameter(129, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentInfoes.Nationality = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(131, "div");
        // The column narrows from col-md-3 to col-md-2 when FreeId is above 1, because Scholarship
        // Type then joins the row. With FreeId 2 and Id 0, Disable Types, Scholarship and
        // Scholarship Type take 2+2+2 = 6 columns. That equals the 3+3 = 6 of Disable Types plus
        // Scholarship when FreeId is 0 or 1. With Id above 0 the scholarship fields are absent,
        // but this test still narrows the column when FreeId is above 1.
        builder.AddAttribute(132, "class", (StudentDetails.FreeId > 1 ? "col-md-2" : "col-md-3") + " mb-1");
        builder.OpenComponent<ScomsDropdownList<string, string>>(133);
        builder.AddComponentParameter(134, "Label", "Disable Types");
        builder.AddComponentParameter(135, "EnableFilter", true);
        builder.AddComponentParameter(136, "GetItemValue", new Func<string, string>(item => item));
        builder.AddComponentParameter(137, "GetItemText", new Func<string, string>(item => item));
        builder.AddComponentParameter(138, "Placeholder", "Disable Types");
        builder.AddComponentParameter(139, "DataSource", Enum.GetNames(typeof(DisableTypes)));
        builder.AddComponentParameter(140, "SelectedValue", StudentInfoes.DisableType);
        builder.AddComponentParameter(141, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.DisableType = value));
        builder.CloseComponent();
        builder.CloseElement();

        // Scholarship fields render only while Id is zero or negative. For a positive Id the row
        // continues directly with Admission No., and the Note field widens to cover the gap.
        if (!(Id > 0))
        {
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", (StudentDetails.FreeId > 1 ? "col-md-2" : "col-md-3") + " mb-1");
            builder.OpenComponent<ScomsDropdownList<short, string>>(144);
            builder.AddComponentParameter(145, "Label", "Scholarship");
            builder.AddComponentParameter(146, "EnableFilter", true);
            builder.AddComponentParameter(147, "EnableRequiredSymbol", true);
            // GetItemValue turns an enum name back into its number. Enum.Parse returns the boxed
            // ScholarShips member and Convert.ToInt16 takes its underlying value, so a member
            // whose value is 2 yields (short)2. A member value outside the short range would make
            // Convert.ToInt16 throw OverflowException while the dropdown evaluates items.
            builder.AddComponentParameter(148, "GetItemValue", new Func<string, short>(item => Convert.ToInt16(Enum.Parse(typeof(ScholarShips), item))));
            builder.AddComponentParameter(149, "GetItemText", new Func<string, string>(item => item.ToString()));
            builder.AddComponentParameter(150, "SelectedValue", StudentDetails.FreeId);
            // Selection goes through FreeTypeChanged, not a direct assignment. Nothing in this
            // method assigns StudentDetails.FreeId, so the Scholarship Type dropdown and the
            // narrower column widths appear only if that handler updates FreeId before the next
            // render.
            builder.AddComponentParameter(151, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, FreeTypeChanged));
            builder.AddComponentParameter(152, "Placeholder", "Scholarship");
            builder.AddComponentParameter(153, "DataSource", Enum.GetNames(typeof(ScholarShips)));
            builder.AddComponentReferenceCapture(154, reference => ScholarshipDrpdown = (ScomsDropdownList<short, string>)reference);
            builder.CloseComponent();
            builder.CloseElement();

            // Scholarship Type exists only while FreeId is above 1; values 0 and 1 leave it out.
            // Hiding it does not clear StudentDetails.ScholarshipTypeId, so a type chosen earlier
            // stays in the object after FreeId drops back.
            if (StudentDetails.FreeId > 1)
            {
                builder.OpenElement(155, "div");
                builder.AddAttribute(156, "class", "col-md-2 mb-1");
                builder.OpenComponent<ScomsDropdownList<short, DtoForScholarshipType>>(157);
                builder.AddComponentParameter(158, "Label", "Scholarship Type");
                builder.AddComponentParameter(159, "EnableFilter", true);
                builder.AddComponentParameter(160, "EnableRequiredSymbol", true);
                // DtoForScholarshipType.Id is cast to short to match
                // StudentDetails.ScholarshipTypeId and the dropdown's value type.
                builder.AddComponentParameter(161, "GetItemValue", new Func<DtoForScholarshipType, short>(item => (short)item.Id));
                builder.AddComponentParameter(162, "GetItemText", new Func<DtoForScholarshipType, string>(item => item.Type));
                builder.AddComponentParameter(163, "Placeholder", "Scholarship Type");
                builder.AddComponentParameter(164, "DataSource", ScholarshipTypes);
                builder.AddComponentParameter(165, "SelectedValue", StudentDetails.ScholarshipTypeId);
                builder.AddComponentParameter(166, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.ScholarshipTypeId = value));
                builder.CloseComponent();
                builder.CloseElement();
            }
        }

        builder.OpenElement(167, "div");
        builder.AddAttribute(168, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(169);
        // Admission No. is read-only to the user but still has a ValueChanged binding. What it
        // shows changes only when StudentInfoes.RegistrationNo is set by code, followed by a
        // render.
        builder.AddComponentParameter(170, "ReadOnly", true);
        builder.AddComponentParameter(171, "Label", "Admission No.");
        builder.AddComponentParameter(172, "Placeholder", "Admission No.");
        builder.AddComponentParameter(173, "Value", StudentInfoes.RegistrationNo);
        builder.AddComponentParameter(174, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.RegistrationNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(176, "div");
        builder.AddAttribute(177, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsMaskTextBox>(178);
        // Ten-character mask of zeros, the same mask on every phone field in this form. Unlike the
        // plain text boxes, each mask box also receives a ValueExpression naming the exact
        // property it is bound to, here StudentInfoes.PhoneNo.
        builder.AddComponentParameter(179, "Mask", "0000000000");
        builder.AddComponentParameter(180, "Placeholder", "Student's Contact No.");
        builder.AddComponentParameter(181, "Label", "Student's Contact No.");
        builder.AddComponentParameter(182, "Value", StudentInfoes.PhoneNo);
        builder.AddComponentParameter(183, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.PhoneNo = value));
        builder.AddComponentParameter(184, "ValueExpression", (Expression<Func<string>>)(() => StudentInfoes.PhoneNo));
        // StudentPhNoTxtBox holds this mask box after render. It is one of the references kept for
        // the student tab, alongside the first name, last name, birth date, gender and scholarship
        // controls.
        builder.AddComponentReferenceCapture(185, reference => StudentPhNoTxtBox = (ScomsMaskTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(187, "div");
        builder.AddAttribute(188, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(189);
        builder.AddComponentParameter(190, "Placeholder", "Student's Email");
        builder.AddComponentParameter(191, "Label", "Student's Email");
        builder.AddComponentParameter(192, "Value", StudentInfoes.EmailAddress);
        builder.AddComponentParameter(193, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.EmailAddress = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(195, "div");
        builder.AddAttribute(196, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<string, string>>(197);
        builder.AddComponentParameter(198, "Label", "Blood Group");
        builder.AddComponentParameter(199, "EnableFilter", true);
        builder.AddComponentParameter(200, "GetItemValue", new Func<string, string>(item => item));
        builder.AddComponentParameter(201, "GetItemText", new Func<string, string>(item => item));
        builder.AddComponentParameter(202, "Placeholder", "Blood Group");
        // BloodGroupDescriptions is a list of plain strings used as both value and text, so
        // StudentInfoes.BloodGroup stores the displayed text itself.
        builder.AddComponentParameter(203, "DataSource", BloodGroupDescriptions);
        builder.AddComponentParameter(204, "SelectedValue", StudentInfoes.BloodGroup);
        builder.AddComponentParameter(205, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.BloodGroup = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(207, "div");
        builder.AddAttribute(208, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(209);
        builder.AddComponentParameter(210, "Label", "Citizenship No.");
        builder.AddComponentParameter(211, "Placeholder", "Citizenship No.");
        builder.AddComponentParameter(212, "Value", StudentInfoes.CitizenShipNo);
        builder.AddComponentParameter(213, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.CitizenShipNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(215, "div");
        builder.AddAttribute(216, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForHobbies>>(217);
        builder.AddComponentParameter(218, "Label", "Hobby");
        builder.AddComponentParameter(219, "EnableFilter", true);
        builder.AddComponentParameter(220, "GetItemValue", new Func<DtoForHobbies, short>(item => (short)item.HobbyId));
        builder.AddComponentParameter(221, "GetItemText", new Func<DtoForHobbies, string>(item => item.Hobbies));
        builder.AddComponentParameter(222, "Placeholder", "Hobby");
        builder.AddComponentParameter(223, "DataSource", Hobbies);
        builder.AddComponentParameter(224, "SelectedValue", StudentInfoes.HobbyId);
        builder.AddComponentParameter(225, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentInfoes.HobbyId = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(227, "div");
        builder.AddAttribute(228, "class", "col-md-3 mb-1");
        // AcGroup and FileNo are short numeric boxes, so they hold whole numbers within the short
        // range and bind directly to StudentInfoes.AcGroup and StudentInfoes.FileNo.
        builder.OpenComponent<ScomsNumericTextBox<short>>(229);
        builder.AddComponentParameter(230, "Label", "Ac Group");
        builder.AddComponentParameter(231, "Placeholder", "Ac Group");
        builder.AddComponentParameter(232, "Value", StudentInfoes.AcGroup);
        builder.AddComponentParameter(233, "ValueChanged", EventCallback.Factory.Create<short>(this, value => StudentInfoes.AcGroup = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(235, "div");
        builder.AddAttribute(236, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(237);
        builder.AddComponentParameter(238, "Label", "IEMIS No.");
        builder.AddComponentParameter(239, "Placeholder", "IEMIS No.");
        builder.AddComponentParameter(240, "Value", StudentInfoes.EmisNo);
        builder.AddComponentParameter(241, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.EmisNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(243, "div");
        builder.AddAttribute(244, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<short>>(245);
        builder.AddComponentParameter(246, "Label", "File No.");
        builder.AddComponentParameter(247, "Placeholder", "File No.");
        builder.AddComponentParameter(248, "Value", StudentInfoes.FileNo);
        builder.AddComponentParameter(249, "ValueChanged", EventCallback.Factory.Create<short>(this, value => StudentInfoes.FileNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(251, "div");
        builder.AddAttribute(252, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(253);
        builder.AddComponentParameter(254, "Label", "RFID");
        builder.AddComponentParameter(255, "Placeholder", "RFID");
        builder.AddComponentParameter(256, "Value", StudentInfoes.RfId);
        builder.AddComponentParameter(257, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.RfId = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(259, "div");
        // Note widens from col-md-6 to col-md-9 when Id is above 0. That adds 3 columns, the width
        // the Scholarship dropdown takes when it is rendered with FreeId 0 or 1.
        builder.AddAttribute(260, "class", (Id > 0 ? "col-md-9" : "col-md-6") + " mb-1");
        builder.OpenComponent<ScomsTextBox>(261);
        builder.AddComponentParameter(262, "Label", "Note");
        builder.AddComponentParameter(263, "Placeholder", "Note");
        builder.AddComponentParameter(264, "Value", StudentInfoes.Comments);
        builder.AddComponentParameter(265, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentInfoes.Comments = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the academic grid, reached only when Id is 0. Most fields write to StudentDetails.
    /// Shift/Section is held in the component's ShiftSection field instead, and a class choice goes
    /// to LoadSectionsAndGroupsByClassAsync. The last field hands its key presses to
    /// NextOnEnterAsync.
    /// </summary>
    private void RenderAcademicDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(271, "div");
        builder.OpenElement(272, "div");
        builder.AddAttribute(273, "class", "row");

        builder.OpenElement(274, "div");
        builder.AddAttribute(275, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(276);
        // MoveNextOnEnter is passed as false for the class list. The other dropdowns in this file
        // do not set it, so they use whatever the component's default is.
        builder.AddComponentParameter(277, "MoveNextOnEnter", false);
        builder.AddComponentParameter(278, "Label", "Class");
        builder.AddComponentParameter(279, "EnableFilter", true);
        builder.AddComponentParameter(280, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(281, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
        builder.AddComponentParameter(282, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
        builder.AddComponentParameter(283, "SelectedValue", StudentDetails.ClassId);
        // The chosen class id goes to LoadSectionsAndGroupsByClassAsync and is not stored by this
        // binding. StudentDetails.ClassId, ShiftSections and GroupTypes change only if that
        // handler or other code updates them. Because the callback's receiver is this component,
        // the tab re-renders with any new lists once the handler's task completes.
        builder.AddComponentParameter(284, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, LoadSectionsAndGroupsByClassAsync));
        builder.AddComponentParameter(285, "Placeholder", "Class");
        builder.AddComponentParameter(286, "DataSource", StudentClasses);
        builder.AddComponentReferenceCapture(287, reference => ClassDrpdown = (ScomsDropdownList<short, DtoForStudentClasses>)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(289, "div");
        builder.AddAttribute(290, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>>(291);
        builder.AddComponentParameter(292, "Label", "Shift/Section");
        builder.AddComponentParameter(293, "EnableFilter", true);
        builder.AddComponentParameter(294, "EnableRequiredSymbol", true);
        // Unlike the other lists, the value type is the DTO itself: GetItemValue returns the item,
        // and the chosen object is stored in ShiftSection, not in StudentDetails. Whether the
        // current ShiftSection shows as selected depends on how the dropdown compares
        // DtoForShiftSection values. A separate instance with equal fields is not equal by default
        // unless that type overrides Equals.
        builder.AddComponentParameter(295, "GetItemValue", new Func<DtoForShiftSection, DtoForShiftSection>(item => item));
        builder.AddComponentParameter(296, "GetItemText", new Func<DtoForShiftSection, string>(item => item.ShiftSection));
        builder.AddComponentParameter(297, "Placeholder", "Shift/Section");
        builder.AddComponentParameter(298, "DataSource", ShiftSections);
        builder.AddComponentParameter(299, "SelectedValue", ShiftSection);
        builder.AddComponentParameter(300, "SelectedValueChanged", EventCallback.Factory.Create<DtoForShiftSection>(this, value => ShiftSection = value));
        builder.AddComponentReferenceCapture(301, reference => ShiftSectionDrpdown = (ScomsDropdownList<DtoForShiftSection, DtoForShiftSection>)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(303, "div");
        builder.AddAttribute(304, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForGroupType>>(305);
        builder.AddComponentParameter(306, "Label", "Group");
        builder.AddComponentParameter(307, "EnableFilter", true);
        builder.AddComponentParameter(308, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(309, "GetItemValue", new Func<DtoForGroupType, short>(item => item.GroupID));
        builder.AddComponentParameter(310, "GetItemText", new Func<DtoForGroupType, string>(item => item.GroupType));
        builder.AddComponentParameter(311, "Placeholder", "Group");
        builder.AddComponentParameter(312, "DataSource", GroupTypes);
        builder.AddComponentParameter(313, "SelectedValue", StudentDetails.GroupId);
        builder.AddComponentParameter(314, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.GroupId = value));
        // GroupTypeDrpdown and ShiftSectionDrpdown are captured along with ClassDrpdown, so the
        // three required academic lists all have references after this tab renders.
        builder.AddComponentReferenceCapture(315, reference => GroupTypeDrpdown = (ScomsDropdownList<short, DtoForGroupType>)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(317, "div");
        builder.AddAttribute(318, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForHouse>>(319);
        builder.AddComponentParameter(320, "Label", "House");
        builder.AddComponentParameter(321, "EnableFilter", true);
        builder.AddComponentParameter(322, "GetItemValue", new Func<DtoForHouse, short>(item => (short)item.Id));
        builder.AddComponentParameter(323, "GetItemText", new Func<DtoForHouse, string>(item => item.HouseName));
        builder.AddComponentParameter(324, "Placeholder", "House");
        builder.AddComponentParameter(325, "DataSource", Houses);
        builder.AddComponentParameter(326, "SelectedValue", StudentDetails.HouseId);
        builder.AddComponentParameter(327, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.HouseId = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(329, "div");
        builder.AddAttribute(330, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<PrimaryContact, string>>(331);
        builder.AddComponentParameter(332, "EnableFilter", true);
        builder.AddComponentParameter(333, "Label", "Primary Contact");
        builder.AddComponentParameter(334, "DataSource", Enum.GetNames(typeof(PrimaryContact)));
        // Primary Contact keeps enum members as values while showing their descriptions.
        // DataSource is the member names, GetItemValue parses each name back to its PrimaryContact
        // member, and GetItemText shows EnumHelper.GetDescription of that member. Enum.Parse
        // cannot fail on these items, since every name comes from Enum.GetNames of the same type.
        // It runs for each item every time values or texts are read.
        builder.AddComponentParameter(335, "GetItemValue", new Func<string, PrimaryContact>(item => Enum.Parse<PrimaryContact>(item)));
        builder.AddComponentParameter(336, "GetItemText", new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<PrimaryContact>(item))));
        builder.AddComponentParameter(337, "Placeholder", "Primary Contact");
        builder.AddComponentParameter(338, "SelectedValue", StudentDetails.PrimaryContact);
        builder.AddComponentParameter(339, "SelectedValueChanged", EventCallback.Factory.Create<PrimaryContact>(this, value => StudentDetails.PrimaryContact = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(341, "div");
        builder.AddAttribute(342, "class", "col-md-2 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<short>>(343);
        builder.AddComponentParameter(344, "Label", "Roll No.");
        builder.AddComponentParameter(345, "Placeholder", "Roll No.");
        // Roll No. is a short numeric box bound to StudentDetails.RollNo and set narrower
        // (col-md-2) than its neighbours, so the row with the col-md-4 Board Registration No.
        // still totals 3+3+2+4 = 12 columns after House and Primary Contact wrap.
        builder.AddComponentParameter(346, "Value", StudentDetails.RollNo);
        builder.AddComponentParameter(347, "ValueChanged", EventCallback.Factory.Create<short>(this, value => StudentDetails.RollNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(349, "div");
        builder.AddAttribute(350, "class", "col-md-4 mb-1");
        builder.OpenComponent<ScomsTextBox>(351);
        builder.AddComponentParameter(352, "Placeholder", "Board Registration No.");
        builder.AddComponentParameter(353, "Label", "Board Registration No.");
        builder.AddComponentParameter(354, "Value", StudentDetails.RegNo);
        builder.AddComponentParameter(355, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentDetails.RegNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(357, "div");
        builder.AddAttribute(358, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(359);
        builder.AddComponentParameter(360, "Placeholder", "Board Symbol No.");
        // Board Symbol No. is the last field of this tab. Every key press in it reaches
        // NextOnEnterAsync, since nothing here filters the KeyboardEventArgs, so picking out Enter
        // is up to that handler.
        builder.AddComponentParameter(361, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, NextOnEnterAsync));
        builder.AddComponentParameter(362, "Label", "Board Symbol No.");
        builder.AddComponentParameter(363, "Value", StudentDetails.SymbolNo);
        builder.AddComponentParameter(364, "ValueChanged", EventCallback.Factory.Create<string>(this, value => StudentDetails.SymbolNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds the parents grid over ParentDetails, which must be non-null when this tab renders.
    /// The father's names and mobile and the mother's names are marked required. The mother's
    /// mobile, both telephones, email and the grandparents' names are not.
    /// </summary>
    private void RenderParentsDetailsTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(370, "div");
        builder.OpenElement(371, "div");
        builder.AddAttribute(372, "class", "row");

        builder.OpenElement(373, "div");
        builder.AddAttribute(374, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(375);
        builder.AddComponentParameter(376, "AlphabetWithDot", true);
        builder.AddComponentParameter(377, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(378, "Label", "Father's First Name");
        builder.AddComponentParameter(379, "Placeholder", "Father's First Name");
        builder.AddComponentParameter(380, "Value", ParentDetails.PFirstName);
        builder.AddComponentParameter(381, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.PFirstName = value));
        builder.AddComponentReferenceCapture(382, reference => FatherFirstNameTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(384, "div");
        builder.AddAttribute(385, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(386);
        builder.AddComponentParameter(387, "AlphabetWithDot", true);
        builder.AddComponentParameter(388, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(389, "Label", "Father's Last Name");
        builder.AddComponentParameter(390, "Placeholder", "Father's Last Name");
        builder.AddComponentParameter(391, "Value", ParentDetails.PLastName);
        builder.AddComponentParameter(392, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.PLastName = value));
        builder.AddComponentReferenceCapture(393, reference => FatherLastNameTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(395, "div");
        builder.AddAttribute(396, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsMaskTextBox>(397);
        // Only the father's mobile carries EnableRequiredSymbol. The mother's mobile uses the same
        // ten-zero mask without it.
        builder.AddComponentParameter(398, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(399, "Mask", "0000000000");
        builder.AddComponentParameter(400, "Placeholder", "Mobile No.");
        builder.AddComponentParameter(401, "Label", "Mobile No.");
        builder.AddComponentParameter(402, "Value", ParentDetails.MobileNo);
        builder.AddComponentParameter(403, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.MobileNo = value));
        builder.AddComponentParameter(404, "ValueExpression", (Expression<Func<string>>)(() => ParentDetails.MobileNo));
        builder.AddComponentReferenceCapture(405, reference => FatherMobileNoTxtBox = (ScomsMaskTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(407, "div");
        builder.AddAttribute(408, "class", "form-group col-md-3 mb-1");
        // Both occupation lists share Occupations. This one writes ParentDetails.OccupationID and
        // captures OccupationDrpdown; the mother's list writes MOccupationID and captures nothing.
        builder.OpenComponent<ScomsDropdownList<short, DtoForOccupation>>(409);
        builder.AddComponentParameter(410, "Label", "Occupation");
        builder.AddComponentParameter(411, "EnableFilter", true);
        builder.AddComponentParameter(412, "GetItemValue", new Func<DtoForOccupation, short>(item => item.OccupationID));
        builder.AddComponentParameter(413, "GetItemText", new Func<DtoForOccupation, string>(item => item.Occupation));
        builder.AddComponentParameter(414, "Placeholder", "Occupation");
        builder.AddComponentParameter(415, "DataSource", Occupations);
        builder.AddComponentParameter(416, "SelectedValue", ParentDetails.OccupationID);
        builder.AddComponentParameter(417, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => ParentDetails.OccupationID = value));
        builder.AddComponentReferenceCapture(418, reference => OccupationDrpdown = (ScomsDropdownList<short, DtoForOccupation>)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(420, "div");
        builder.AddAttribute(421, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(422);
        builder.AddComponentParameter(423, "AlphabetWithDot", true);
        builder.AddComponentParameter(424, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(425, "Label", "Mother's First Name");
        builder.AddComponentParameter(426, "Placeholder", "Mother's First Name");
        builder.AddComponentParameter(427, "Value", ParentDetails.MFirstName);
        builder.AddComponentParameter(428, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.MFirstName = value));
        builder.AddComponentReferenceCapture(429, reference => MotherFirstNameTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(431, "div");
        builder.AddAttribute(432, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(433);
        builder.AddComponentParameter(434, "AlphabetWithDot", true);
        builder.AddComponentParameter(435, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(436, "Label", "Mother's Last Name");
        builder.AddComponentParameter(437, "Placeholder", "Mother's Last Name");
        builder.AddComponentParameter(438, "Value", ParentDetails.MLastName);
        builder.AddComponentParameter(439, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.MLastName = value));
        builder.AddComponentReferenceCapture(440, reference => MotherLastNameTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(442, "div");
        builder.AddAttribute(443, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsMaskTextBox>(444);
        builder.AddComponentParameter(445, "Mask", "0000000000");
        builder.AddComponentParameter(446, "Placeholder", "Mobile No.");
        builder.AddComponentParameter(447, "Label", "Mobile No.");
        builder.AddComponentParameter(448, "Value", ParentDetails.MMobileNo);
        builder.AddComponentParameter(449, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.MMobileNo = value));
        builder.AddComponentParameter(450, "ValueExpression", (Expression<Func<string>>)(() => ParentDetails.MMobileNo));
        builder.AddComponentReferenceCapture(451, reference => MotherMobileNoTxtBox = (ScomsMaskTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(453, "div");
        builder.AddAttribute(454, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsDropdownList<short, DtoForOccupation>>(455);
        builder.AddComponentParameter(456, "Label", "Occupation");
        builder.AddComponentParameter(457, "EnableFilter", true);
        builder.AddComponentParameter(458, "GetItemValue", new Func<DtoForOccupation, short>(item => item.OccupationID));
        builder.AddComponentParameter(459, "GetItemText", new Func<DtoForOccupation, string>(item => item.Occupation));
        builder.AddComponentParameter(460, "Placeholder", "Occupation");
        builder.AddComponentParameter(461, "DataSource", Occupations);
        builder.AddComponentParameter(462, "SelectedValue", ParentDetails.MOccupationID);
        builder.AddComponentParameter(463, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, value => ParentDetails.MOccupationID = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(465, "div");
        builder.AddAttribute(466, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsMaskTextBox>(467);
        builder.AddComponentParameter(468, "Mask", "0000000000");
        // The residence and office telephones reuse the ten-zero mobile mask and bind PhoneR and
        // PhoneO, with a ValueExpression for each as on the other mask boxes.
        builder.AddComponentParameter(469, "Placeholder", "Telephone No.(Res)");
        builder.AddComponentParameter(470, "Label", "Telephone No.(Res)");
        builder.AddComponentParameter(471, "Value", ParentDetails.PhoneR);
        builder.AddComponentParameter(472, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.PhoneR = value));
        builder.AddComponentParameter(473, "ValueExpression", (Expression<Func<string>>)(() => ParentDetails.PhoneR));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(475, "div");
        builder.AddAttribute(476, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsMaskTextBox>(477);
        builder.AddComponentParameter(478, "Mask", "0000000000");
        builder.AddComponentParameter(479, "Placeholder", "Telephone No.(Off)");
        builder.AddComponentParameter(480, "Label", "Telephone No.(Off)");
        builder.AddComponentParameter(481, "Value", ParentDetails.PhoneO);
        builder.AddComponentParameter(482, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.PhoneO = value));
        builder.AddComponentParameter(483, "ValueExpression", (Expression<Func<string>>)(() => ParentDetails.PhoneO));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(485, "div");
        builder.AddAttribute(486, "class", "form-group col-md-6 mb-1");
        builder.OpenComponent<ScomsTextBox>(487);
        builder.AddComponentParameter(488, "Label", "Email");
        builder.AddComponentParameter(489, "Placeholder", "Email");
        builder.AddComponentParameter(490, "Value", ParentDetails.Email);
        builder.AddComponentParameter(491, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.Email = value));
        // EmailTxtBox is the only optional parent field whose reference is captured. The email box
        // also spans six columns, twice the other fields in this tab.
        builder.AddComponentReferenceCapture(492, reference => EmailTxtBox = (ScomsTextBox)reference);
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(494, "div");
        builder.AddAttribute(495, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(496);
        builder.AddComponentParameter(497, "Label", "Grand Father's First Name");
        builder.AddComponentParameter(498, "AlphabetWithDot", true);
        builder.AddComponentParameter(499, "Placeholder", "Grand Father's First Name");
        builder.AddComponentParameter(500, "Value", ParentDetails.GFFirstName);
        builder.AddComponentParameter(501, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.GFFirstName = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(503, "div");
        builder.AddAttribute(504, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(505);
        builder.AddComponentParameter(506, "Label", "Grand Father's Last Name");
        builder.AddComponentParameter(507, "AlphabetWithDot", true);
        builder.AddComponentParameter(508, "Placeholder", "Grand Father's Last Name");
        builder.AddComponentParameter(509, "Value", ParentDetails.GFLastName);
        builder.AddComponentParameter(510, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.GFLastName = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(512, "div");
        builder.AddAttribute(513, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(514);
        builder.AddComponentParameter(515, "Label", "Grand Mother's First Name");
        builder.AddComponentParameter(516, "AlphabetWithDot", true);
        builder.AddComponentParameter(517, "Placeholder", "Grand Mother's First Name");
        builder.AddComponentParameter(518, "Value", ParentDetails.GMFirstName);
        builder.AddComponentParameter(519, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.GMFirstName = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(521, "div");
        builder.AddAttribute(522, "class", "form-group col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(523);
        // Last field of the parents tab. MoveNextOnEnter is false and every key press goes to
        // NextOnEnterAsync, the same pairing used on the last field of the academic and address
        // tabs.
        builder.AddComponentParameter(524, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, NextOnEnterAsync));
        builder.AddComponentParameter(525, "MoveNextOnEnter", false);
        builder.AddComponentParameter(526, "Label", "Grand Mother's Last Name");
        builder.AddComponentParameter(527, "AlphabetWithDot", true);
        builder.AddComponentParameter(528, "Placeholder", "Grand Mother's Last Name");
        builder.AddComponentParameter(529, "Value", ParentDetails.GMLastName);
        builder.AddComponentParameter(530, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.GMLastName = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }

    /// <summary>
    /// Builds two address blocks, permanent and temporary, each with an autocomplete, a ward number
    /// and a tole. Only the permanent address is marked required. Only its ward and tole boxes call
    /// handlers beyond the plain binding, and only its autocomplete reference is captured.
    /// </summary>
    private void RenderParentsAddressTab(RenderTreeBuilder builder)
    {
        builder.OpenElement(537, "div");
        builder.OpenElement(538, "div");
        builder.AddAttribute(539, "class", "row");
        builder.AddMarkupContent(540, "<h6>Permanent Address</h6>");

        builder.OpenElement(541, "div");
        builder.AddAttribute(542, "class", "col-md-6 mb-1");
        builder.OpenComponent<ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(543);
        builder.AddComponentParameter(544, "Label", "Address");
        builder.AddComponentParameter(545, "Clearable", true);
        builder.AddComponentParameter(546, "EnableRequiredSymbol", true);
        builder.AddComponentParameter(547, "GetItemValue", new Func<DtoFoGetAddress, DtoFoGetAddress>(item => item));
        builder.AddComponentParameter(548, "GetItemText", new Func<DtoFoGetAddress, string>(item => item.Address));
        builder.AddComponentParameter(549, "SelectedValue", SelectedPermanentAddress);
        builder.AddComponentParameter(550, "SelectedValueChanged", EventCallback.Factory.Create<DtoFoGetAddress>(this, OnPermanentAddressChanged));
        // The autocomplete carries two bindings. SelectedValue and SelectedValueChanged cover the
        // chosen DtoFoGetAddress and are routed to OnPermanentAddressChanged. Value and
        // ValueChanged cover the typed text, held in PermanentAddressValue. OnInput passes each
        // typed string to OnPermanentAddressInputAsync, and the suggestions shown are
        // PermanentAddresses, so they change only when that list is replaced or refilled.
        builder.AddComponentParameter(551, "OnInput", EventCallback.Factory.Create<string>(this, OnPermanentAddressInputAsync));
        builder.AddComponentParameter(552, "Placeholder", "Enter Permanent Address");
        builder.AddComponentParameter(553, "DataSource", PermanentAddresses);
        builder.AddComponentParameter(554, "Value", PermanentAddressValue);
        builder.AddComponentParameter(555, "ValueChanged", EventCallback.Factory.Create<string>(this, value => PermanentAddressValue = value));
        builder.AddComponentReferenceCapture(556, reference => PermanentAddressDropdown = (ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>)reference);
        builder.CloseComponent();
        builder.OpenElement(558, "span");
        builder.AddAttribute(559, "class", "text-danger");
        // The hint depends on PermanentAddressValue as stored by ValueChanged: "abc" shows
        // AddressHintText, while "abcd", "" and null render an empty span. The span is always
        // emitted, so the layout does not shift when the hint appears.
        builder.AddContent(560, PermanentAddressValue?.Length is > 0 and <= 3 ? AddressHintText : "");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(562, "div");
        builder.AddAttribute(563, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<short>>(564);
        // The permanent ward sends its input to WardNoChanged through OnInput as well as storing
        // it in ParentDetails.WardNo via ValueChanged. The temporary ward has only the binding.
        builder.AddComponentParameter(565, "OnInput", EventCallback.Factory.Create<short>(this, WardNoChanged));
        builder.AddComponentParameter(566, "Placeholder", "Ward No.");
        builder.AddComponentParameter(567, "Label", "Ward No.");
        builder.AddComponentParameter(568, "Value", ParentDetails.WardNo);
        builder.AddComponentParameter(569, "ValueChanged", EventCallback.Factory.Create<short>(this, value => ParentDetails.WardNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(571, "div");
        builder.AddAttribute(572, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(573);
        // The permanent tole likewise calls ToleChanged through OnChanged in addition to writing
        // ParentDetails.Tole.
        builder.AddComponentParameter(574, "OnChanged", EventCallback.Factory.Create<string>(this, ToleChanged));
        builder.AddComponentParameter(575, "Label", "Tole");
        builder.AddComponentParameter(576, "Placeholder", "Tole");
        builder.AddComponentParameter(577, "Value", ParentDetails.Tole);
        builder.AddComponentParameter(578, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.Tole = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(580, "<h6 class=\"mt-2\">Temporary Address</h6>");

        builder.OpenElement(581, "div");
        builder.AddAttribute(582, "class", "col-md-6 mb-1");
        builder.OpenComponent<ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(583);
        builder.AddComponentParameter(584, "Label", "Address");
        builder.AddComponentParameter(585, "Clearable", true);
        builder.AddComponentParameter(586, "GetItemValue", new Func<DtoFoGetAddress, DtoFoGetAddress>(item => item));
        builder.AddComponentParameter(587, "GetItemText", new Func<DtoFoGetAddress, string>(item => item.Address));
        // The temporary address mirrors the permanent one with its own SelectedTemporaryAddress,
        // TemporaryAddresses, TemporaryAddressValue and handlers. It is not marked required and
        // captures no component reference.
        builder.AddComponentParameter(588, "SelectedValue", SelectedTemporaryAddress);
        builder.AddComponentParameter(589, "SelectedValueChanged", EventCallback.Factory.Create<DtoFoGetAddress>(this, OnTemporaryAddressChanged));
        builder.AddComponentParameter(590, "OnInput", EventCallback.Factory.Create<string>(this, OnTemporaryAddressInputAsync));
        builder.AddComponentParameter(591, "Placeholder", "Enter Temporary Address");
        builder.AddComponentParameter(592, "DataSource", TemporaryAddresses);
        builder.AddComponentParameter(593, "Value", TemporaryAddressValue);
        builder.AddComponentParameter(594, "ValueChanged", EventCallback.Factory.Create<string>(this, value => TemporaryAddressValue = value));
        builder.CloseComponent();
        builder.OpenElement(596, "span");
        builder.AddAttribute(597, "class", "text-danger");
        // Same 1-to-3-character rule as the permanent hint, applied to TemporaryAddressValue.
        builder.AddContent(598, TemporaryAddressValue?.Length is > 0 and <= 3 ? AddressHintText : "");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(600, "div");
        builder.AddAttribute(601, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsNumericTextBox<short>>(602);
        builder.AddComponentParameter(603, "Label", "Ward No.");
        builder.AddComponentParameter(604, "Placeholder", "Ward No.");
        // The temporary ward binds ParentDetails.TWardNo with no extra input handler.
        builder.AddComponentParameter(605, "Value", ParentDetails.TWardNo);
        builder.AddComponentParameter(606, "ValueChanged", EventCallback.Factory.Create<short>(this, value => ParentDetails.TWardNo = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(608, "div");
        builder.AddAttribute(609, "class", "col-md-3 mb-1");
        builder.OpenComponent<ScomsTextBox>(610);
        builder.AddComponentParameter(611, "MoveNextOnEnter", false);
        // Last field of the address tab and of the form when this tab is shown. Its own Enter
        // handling is off, and every key press goes to NextOnEnterAsync.
        builder.AddComponentParameter(612, "OnKeyDown", EventCallback.Factory.Create<KeyboardEventArgs>(this, NextOnEnterAsync));
        builder.AddComponentParameter(613, "Label", "Tole");
        builder.AddComponentParameter(614, "Placeholder", "Tole");
        // The temporary Tole box binds ParentDetails.TVillage, while the permanent Tole box binds
        // ParentDetails.Tole.
        builder.AddComponentParameter(615, "Value", ParentDetails.TVillage);
        builder.AddComponentParameter(616, "ValueChanged", EventCallback.Factory.Create<string>(this, value => ParentDetails.TVillage = value));
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();
    }
}
