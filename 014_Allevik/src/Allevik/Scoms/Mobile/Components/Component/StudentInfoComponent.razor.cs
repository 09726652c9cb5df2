/*
 * Renders a student summary card with the full name, plus class, section and roll number taken
 * from the first StudentDetails entry. It shows the profile photo or, when Photo is blank, a
 * NameInitialsComponent with the initials. Every value is read null-safely from the StudentInfo
 * parameter, so a null student renders an empty card with initials "" instead of throwing.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Shared;

namespace Allevik.Scoms.Mobile.Components.Component
{
    public class StudentInfoComponent : ComponentBase
    {
        [Parameter]
        public DtoForStudentMain StudentInfo { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Built every time, but used only when Photo is not blank.
            string photoUrl = ScomsConfig.StudentProfilePictureBaseUrl + StudentInfo?.Photo;
            // Only the first detail entry is shown; with no entries, class, section and roll
            // number render empty.
            var detail = StudentInfo?.StudentDetails?.FirstOrDefault();

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "card rounded-3 mb-3");
            builder.AddAttribute(2, "style", "background-color:" + ScomsMobileConfig.AppColors?.Primary + ";box-shadow: -1px 9px 19px -2px rgba(84,113,180,0.98);\n-webkit-box-shadow: -1px 9px 19px -2px rgba(84,113,180,0.98);\n-moz-box-shadow: -1px 9px 19px -2px rgba(84,113,180,0.98);");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "card-body rounded-3");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "d-flex flex-row gap-3");

            builder.OpenElement(10, "div");
            builder.AddAttribute(11, "class", "address-info flex-grow-1");

            builder.OpenElement(13, "label");
            builder.AddAttribute(14, "class", "form-check-label text-white");
            builder.AddAttribute(15, "for", "flexRadioDefaultAddress1");

            builder.OpenElement(17, "span");
            builder.AddAttribute(18, "class", "fw-bold mb-0 h6");
            builder.AddAttribute(19, "style", "color:white");
            builder.AddContent(21, StudentInfo?.FirstName);
            builder.AddContent(22, " ");
            builder.AddContent(23, StudentInfo?.LastName);
            builder.CloseElement();

            // Raw markup supplies the line breaks and icons between values, while the values
            // themselves go through AddContent and are rendered as text, not markup.
            builder.AddMarkupContent(24, "\n                    <br>\n                    <i class=\"fa fa-graduation-cap\" aria-hidden=\"true\"></i>\n                    ");
            builder.AddContent(25, detail?.ClassName);
            builder.AddMarkupContent(26, "\n                    <br>\n                    <i class=\"fa fa-th-large\" aria-hidden=\"true\"></i>\n                    ");
            builder.AddContent(27, detail?.SectionName);
            builder.AddMarkupContent(28, "\n                    <br>\n                    <i class=\"fa fa-id-badge\" aria-hidden=\"true\"></i>\n                    ");
            // Boxed to object so that a null RollNo renders as nothing and any other value renders
            // through its ToString.
            builder.AddContent(29, (object)detail?.RollNo);
            builder.AddMarkupContent(30, "\n                    <br>");
            // Closes the label; the CloseElement after it closes the address-info div.
            builder.CloseElement();

            builder.CloseElement();

            builder.AddMarkupContent(31, "\n            ");

            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "category-img");
            // A Photo of only whitespace also counts as missing. As an example of the initials,
            // FirstName "Xa" with LastName "Yo" gives "XY".
            if (string.IsNullOrWhiteSpace(StudentInfo?.Photo))
            {
                // A missing or empty name contributes no initial.
                string initials = (string.IsNullOrEmpty(StudentInfo?.FirstName) ? "" : StudentInfo.FirstName.Substring(0, 1))
                    + (string.IsNullOrEmpty(StudentInfo?.LastName) ? "" : StudentInfo.LastName.Substring(0, 1));
                builder.OpenComponent<NameInitialsComponent>(35);
                // An empty string is passed when both names are missing.
                builder.AddComponentParameter(36, "Initials", initials);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(37, "img");
                builder.AddAttribute(38, "src", photoUrl);
                builder.AddAttribute(39, "alt");
                builder.AddAttribute(40, "class", "img-styles");
                builder.CloseElement();
            }
            builder.CloseElement();

            // These three close, in order, the flex row, the card body and the outer card.
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
