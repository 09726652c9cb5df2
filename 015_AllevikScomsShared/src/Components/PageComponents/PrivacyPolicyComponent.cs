/*
 * Renders a fixed privacy policy page in the same shell as the contact page: a background from
 * ScomsConfig, a back button, and a card with a circular product icon overlapping its top edge.
 * The card holds one large markup string with the policy text, and a style block follows it.
 * BuildRenderTree writes frames directly with fixed sequence numbers. The open and close calls
 * must stay balanced in nesting order for the tree to be valid. Only ScomsConfig.Background and
 * ScomsConfig.ProductIcon are read at render time; everything else is constant.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.UI.Components;
using NepDate;
using Allevik.Scoms.Shared.Components.Button;
using System.Linq;

namespace Allevik.Scoms.Shared.Components.PageComponents;
/// <summary>
/// Holds no parameters, fields or lifecycle logic, so each render rebuilds the identical tree apart
/// from the two configuration values.
/// </summary>
public class PrivacyPolicyComponent : ComponentBase
{
    /// <summary>
    /// Sequence numbers run 0 to 23 in source order. Blazor's diffing matches frames between
    /// renders by these numbers, so they must be literal and ascending rather than computed.
    /// Numbering is per component, so sharing values with the contact page causes no clash.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // Unlike the contact page, there is no min-height here, so the background spans only as
        // much height as the content.
        __builder.AddAttribute(1, "style", "background: " + ScomsConfig.Background);
        // The top padding is smaller on narrow screens and grows from the md breakpoint up.
        __builder.AddAttribute(2, "class", "pt-3 pt-md-5");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "py-5");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "container");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "mb-2");
        // The back button receives no attributes from this page. It must be closed with
        // CloseComponent before its wrapping div is closed.
        __builder.OpenComponent<ScomsGoBackButton>(9);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(10, "\n            ");
        __builder.OpenElement(11, "div");
        // position-relative makes this card the containing block for the absolutely positioned
        // logo circle. The loginLogo offsets are therefore measured from the card's edges, not
        // from the page.
        __builder.AddAttribute(12, "class", "card position-relative");
        __builder.OpenElement(13, "div");
        // rounded-circle with overflow-hidden clips the icon into a white disc. The loginLogo
        // class links this element to the positioning rules in the style block at the end, so
        // removing it drops the overlap.
        __builder.AddAttribute(14, "class", "rounded-circle position-absolute bg-white overflow-hidden loginLogo p-3 p-md-4 shadow-sm");
        __builder.OpenElement(15, "img");
        // Evaluated on each render, so whatever ScomsConfig.ProductIcon holds at that moment
        // becomes the image source.
        __builder.AddAttribute(16, "src", ScomsConfig.ProductIcon);
        __builder.AddAttribute(17, "alt", "logo");
        __builder.AddAttribute(18, "class", "img-fluid");
        // margin 0 auto centres the image horizontally inside the disc when the disc is wider than
        // the image.
        __builder.AddAttribute(19, "style", "margin: 0 auto;");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\n\n                ");
        // Each numbered section is its own ol element, and continuity comes from the start
        // attribute (2, 3 and so on). Inserting or removing a section therefore means renumbering
        // every later start value by hand. The "Account Management" item gets number 8 because it
        // is the second li inside the list that starts at 7. "9. Contact Us" is literal text, not
        // list numbering, so it must be updated manually whenever the sections above change count.
        // The list-style-type none wrappers keep the nested lists indented without showing an
        // outer bullet. The runs of &nbsp; indent the sub-headings so they line up with that
        // nesting. The whole policy is one static markup string, so editing the wording means
        // editing this escaped string directly; an unescaped quote would end the literal.
        __builder.AddMarkupContent(21, "<div class=\"card-body\"><h2 class=\"mb-3 mt-3 mt-md-0\">Privacy Policy</h2>\n                    <div class=\"content-part\"><p>Effective Date: 27th May 2024</p>\n                        <p>This Privacy Policy explains how Northwind Softworks Co.(“we,” “our,” or “us”) collects, uses, shares, and protects personal information from users (“you” or “users”) of our iOS and Android mobile applications (the “App”) which are integrated with the School Management Software (<strong>Scoms</strong>). This Privacy Policy also outlines your rights and choices regarding the personal information you provide to us. By using our App, you consent to the practices described in this Privacy Policy.</p>\n                        <ol><li><strong>\n                                    Information We Collect:<br></strong>We collect and store the following types of information when you use our App:\n                            </li></ol>\n                        <ul><li><strong>User Information:</strong> When you create a password, we collect information such as your mobile number or email address to search for your profile in the School Management Software (<strong>Scoms</strong>). If found, you can create a password to access your child’s activities, homework, and account information, etc.</li>\n                            <li><strong>Location Information:</strong> We collect device location information to provide attendance tracking functionality. You can enable or disable location services through your device settings.</li>\n                            <li><strong>Photos and Images:</strong> We collect images that you submit for homework or notice purposes. These images may include personal information and are stored securely in connection with the relevant tasks.</li>\n                            <li><strong>Device Information:</strong> We collect information about your device, including device type, operating system, and unique device identifiers, to provide technical support and improve app performance.</li></ul>\n                        <ol start=\"2\"><li><strong>\n                                    How We Use Your Information:<br></strong>We use the collected information for the following purposes:\n                            </li></ol>\n                        <ul><li>To enable user authentication through the School Management Software (<strong>Scoms</strong>).</li>\n                            <li>To provide attendance tracking based on device location.</li>\n                            <li>To facilitate the submission of homework or notices using images.</li>\n                            <li>To communicate with you about app updates, news, and relevant information.</li>\n                            <li>To improve the functionality and performance of the App.</li>\n                            <li>To ensure the security and integrity of the App and its users.</li></ul>\n                        <ol start=\"3\"><li><strong>\n                                    Sharing of Information:<br></strong><span style=\"font-size: revert;\">We highly prioritize the privacy of our users and do not sell, trade, or rent Users’ personal identification information to third parties. However, we may share your personal information under the following circumstances:</span>\n                                <p></p>\n                                <ul><li><p style=\"text-align: left;\"><strong>Integration with School Management Software (Scoms):</strong> We integrate with the School Management Software (Scoms) to facilitate seamless functionality and data synchronization. In this process, only necessary information is shared to verify user mobile numbers and ensure accurate data representation. Users can only create accounts using their own information within the software.</p></li>\n                                    <li><p style=\"text-align: left;\"><strong>Legal Requirements:</strong> We may disclose your information if required by law, a court order, or a governmental agency. We will make reasonable efforts to notify you before such disclosure unless prohibited by law or in cases of imminent harm.</p></li></ul></li></ol>\n                        <ol start=\"4\"><li><strong>Your Choices:</strong></li></ol>\n                        <ul><li style=\"list-style-type: none;\"><ul><li><strong>Account Information:</strong> You can update your account information at any time by accessing your account settings within the App.</li>\n                                    <li><strong>Location Information:</strong> You can control the location services for the App through your device settings.</li>\n                                    <li><strong>Account Deletion:</strong> You have the right to delete your account. Deleting your account will remove your login information and associated data from our systems. However, data you have provided to the school through the App will be retained as required by the school’s policies and legal obligations. For account deletion contact the School.</li></ul></li></ul>\n                        <ol start=\"5\"><li><strong>\n                                    Security:<br></strong>We take appropriate measures to protect your personal information from unauthorized access, disclosure, alteration, or destruction.\n                            </li></ol>\n                        <ol start=\"6\"><li><strong>\n                                    Children’s Privacy:<br></strong>Our App is not intended for use by children under the age of 13. We do not knowingly collect personal information from children under 13 without parental consent.\n                            </li></ol>\n                        <ol start=\"7\"><li><strong>\n                                    Changes to this Privacy Policy:<br></strong>We may update this Privacy Policy from time to time to reflect changes in our practices or for legal reasons. We will notify you of any material changes through the App or by other means.\n                            </li>\n                            <li><h4>Account Management</h4></li></ol>\n                        <p><strong>&nbsp; &nbsp; &nbsp; &nbsp; Account Creation:</strong></p>\n                        <ul><li style=\"list-style-type: none;\"><ul><li>User accounts in the app are created and managed solely by the respective schools. Parents cannot create accounts themselves; they are provided with login credentials by the school to access their child’s attendance and transaction information.</li></ul></li></ul>\n                        <p><strong>&nbsp; &nbsp; &nbsp; &nbsp; Password Management:</strong></p>\n                        <ul><li style=\"list-style-type: none;\"><ul><li>Parents can create a password or reset a forgotten password directly within the app. This feature ensures that parents can securely access their accounts.</li></ul></li></ul>\n                        <p><strong>&nbsp; &nbsp; &nbsp; &nbsp; Account Deletion:</strong></p>\n                        <ul><li style=\"list-style-type: none;\"><ul><li>Users can request account deletion by contacting their respective school. The school administration is responsible for processing these deletion requests.</li>\n                                    <li>To assist users, the app provides an option to initiate a deletion request. Users can navigate to the “Profile” menu and select “Request Account Deletion,” which will guide them on how to contact the school.</li>\n                                    <li>User data is not stored on the app’s site. All user data related to attendance and transactions is managed and stored by the school.</li></ul></li></ul>\n                        <p><strong>&nbsp; &nbsp; &nbsp; &nbsp; School’s Role in Account Management:</strong></p>\n                        <ul><li style=\"list-style-type: none;\"><ul><li>Since the app is used to monitor children’s attendance and transactions, the creation and deletion of accounts are controlled by the schools. Schools have the authority to add or remove user accounts based on their requirements.</li>\n                                    <li>If you have any questions or concerns regarding your account, please contact the school administration directly.</li></ul></li></ul>\n                        <p><strong>\n                                9. Contact Us:<br></strong>If you have any questions or concerns about this Privacy Policy, please contact us at <a href=\"mailto:support@northwind-softworks.example\">support@northwind-softworks.example</a>.\n                        </p>\n                        <p>By using our App, you acknowledge that you have read and understood this Privacy Policy, and you agree to the collection, use, and sharing of your information as described herein.</p></div></div>");
        // These four closes end the card, the container, the py-5 wrapper and the outer background
        // div, in that order. The policy markup lands inside the card because it is added before
        // the first of them.
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        // Only whitespace between the page markup and the style block; it has no visual effect.
        __builder.AddMarkupContent(22, "\n\n");
        // These rules match the contact page's block apart from whitespace, so any change to logo
        // size or placement must be made in both. left 50% with translate(-50%, -50%) centres the
        // disc horizontally and lifts it by half its own height, with top -20px adding another
        // 20px. With a 120px image and p-3 padding of 16px per side, the disc is about 152px tall.
        // Its top then sits about 20 + 76 = 96px above the card, and it reaches about 56px into
        // the card.
        __builder.AddMarkupContent(23, "<style>\n    .loginLogo {\n        position: absolute;\n        top: -20px;\n        left: 50%;\n        transform: translate(-50%, -50%);\n    }\n    \n    .loginLogo img{\n        width: 120px; \n        height: 120px;\n    }\n    \n    @media (max-width: 760px) {\n        .loginLogo img{\n            width: 80px!important;\n            height: 80px!important;\n        }\n    }\n</style>");
    }
}
