/*
 * Renders a fixed contact page with a background colour from ScomsConfig, a back button, and a
 * card whose circular product icon overlaps its top edge. The card holds four office and support
 * cards, and a style block follows it. BuildRenderTree emits frames by hand, so each OpenElement
 * needs a matching CloseElement in nesting order. The sequence numbers must stay literal and
 * ascending so Blazor's diffing can pair frames between renders. Only ScomsConfig.Background and
 * ScomsConfig.ProductIcon are read at render time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.UI.Components;
using NepDate;
using Allevik.Scoms.Shared.Components.Button;

namespace Allevik.Scoms.Shared.Components.PageComponents;
/// <summary>
/// Has no parameters or state, so every render yields the same tree apart from the two
/// configuration values.
/// </summary>
public class ContactUsComponent : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenElement(0, "div");
        // The value is concatenated straight into the inline style, so it must be a valid CSS
        // background value. min-height 100vh makes a 900px-tall viewport still get 900px of
        // background under short content.
        __builder.AddAttribute(1, "style", "background: " + ScomsConfig.Background + "; min-height: 100vh");
        __builder.AddAttribute(2, "class", "pt-3 pt-md-5");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "py-5");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "container");
        __builder.OpenElement(7, "div");
        __builder.AddAttribute(8, "class", "mb-2");
        __builder.OpenComponent<ScomsGoBackButton>(9);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(10, "\n            ");
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "card position-relative");
        __builder.OpenElement(13, "div");
        __builder.AddAttribute(14, "class", "rounded-circle position-absolute bg-white overflow-hidden loginLogo p-3 p-md-4 shadow-sm");
        __builder.OpenElement(15, "img");
        __builder.AddAttribute(16, "src", ScomsConfig.ProductIcon);
        __builder.AddAttribute(17, "alt", "logo");
        __builder.AddAttribute(18, "class", "img-fluid");
        __builder.AddAttribute(19, "style", "margin: 0 auto;");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(20, "\n\n                ");
        // Four col-md-3 columns use 4 × 3 = 12 grid units, so from the md breakpoint they fill
        // exactly one row; a fifth card would wrap.
        __builder.AddMarkupContent(21, "<div class=\"card-body\"><h2 class=\"mb-3 mt-3 mt-md-0\">Contact Us</h2>\n                    <h5 class=\"mb-2\">Northwind Softworks Co.</h5>\n                    <div class=\"mt-4\"><div class=\"row g-3\"><div class=\"col-md-3\"><div class=\"card shadow-sm\"><div class=\"card-header\"><h3>Head Office</h3></div>\n                                    <div class=\"card-body\" style=\"min-height: 100px\"><p>1 Example Marg, Sampletown-2, Nepal</p>\n                                        <p><strong>Contact No.</strong>: +977-21000000</p>\n                                        <p><strong>WhatsApp</strong>: <a href=\"https://wa.me/+9779800000001\">+977-9800000001</a></p></div></div></div>\n                            <div class=\"col-md-3\"><div class=\"card shadow-sm\"><div class=\"card-header\"><h3>Representative Office</h3></div>\n                                    <div class=\"card-body\" style=\"min-height: 100px\"><p>100 Example Rd, Springfield OH, USA</p>\n                                        <p><strong>WhatsApp</strong>: <a href=\"https://wa.me/+12165550100\">+1 (216) 555-0100</a></p></div></div></div>\n                            <div class=\"col-md-3\"><div class=\"card shadow-sm\"><div class=\"card-header\"><h3>Branch Office</h3></div>\n                                    <div class=\"card-body\" style=\"min-height: 100px\"><p>Exampleville, Nepal</p>\n                                        <p><strong>WhatsApp</strong>: <a href=\"https://wa.me/+9779800000002\">+977 980-0000002</a></p></div></div></div>\n                            <div class=\"col-md-3\"><div class=\"card shadow-sm\"><div class=\"card-header\"><h3>Support</h3></div>\n                                    <div class=\"card-body\" style=\"min-height: 100px\"><p><strong>Phone No.</strong>: +977-21000000</p>\n                                        <p><strong>WhatsApp/Contact</strong>: <a href=\"https://wa.me/+9779800000003\">+977 980-0000003</a></p>\n                                        <p><strong>WhatsApp/Contact</strong>: <a href=\"https://wa.me/+9779800000002\">+977 980-0000002</a></p></div></div></div></div></div></div>");
        // These close, in order, the card, the container, the py-5 wrapper and the outer
        // background div.
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(22, "\n\n");
        // Emitted after the outer div on every render. The disc's centre sits 20px above the
        // card's top edge. At 760px or narrower, the image shrinks from 120px to 80px.
        __builder.AddMarkupContent(23, "<style>\n    .loginLogo {\n        position: absolute;\n        top: -20px;\n        left: 50%;\n        transform: translate(-50%, -50%);\n    }\n\n    .loginLogo img{\n        width: 120px;\n        height: 120px;\n    }\n\n    @media (max-width: 760px) {\n        .loginLogo img{\n            width: 80px!important;\n            height: 80px!important;\n        }\n    }\n</style>");
    }
}
