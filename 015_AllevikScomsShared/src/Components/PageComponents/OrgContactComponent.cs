/*
 * Builds the page directly on a RenderTreeBuilder: BuildRenderTree opens the nested layout and
 * calls Line once per optional detail, and Line writes a labelled paragraph only when its value
 * has text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared.Components.Button;

namespace Allevik.Scoms.Shared.Components.PageComponents;
/// <summary>
/// Renders the school's own contact page from ScomsConfig.ClientInfo: a back button and a card with
/// the school's logo, name, address, phone, e-mail and contact person. Missing details are left out.
/// </summary>
public class OrgContactComponent : ComponentBase
{
    /// <summary>
    /// The four CloseElement calls at the end match the card-body, card, container and outer div
    /// opened here, in reverse order.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        var client = ScomsConfig.ClientInfo;
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "style", "background: " + ScomsConfig.Background + "; min-height: 100vh");
        __builder.AddAttribute(2, "class", "pt-3 pt-md-5");
        __builder.OpenElement(3, "div");
        __builder.AddAttribute(4, "class", "container py-5");
        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "mb-2");
        __builder.OpenComponent<ScomsGoBackButton>(7);
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.OpenElement(8, "div");
        __builder.AddAttribute(9, "class", "card shadow-sm");
        __builder.OpenElement(10, "div");
        __builder.AddAttribute(11, "class", "card-body text-center");
        __builder.OpenElement(12, "img");
        // Falls back to the product icon when there is no client or its logo URL is blank, so
        // client.LogoUrl is only read once that check has passed.
        __builder.AddAttribute(13, "src", string.IsNullOrWhiteSpace(client?.LogoUrl) ? ScomsConfig.ProductIcon : client.LogoUrl);
        __builder.AddAttribute(14, "alt", "logo");
        __builder.AddAttribute(15, "style", "width: 100px; height: 100px;");
        __builder.CloseElement();
        __builder.OpenElement(16, "h2");
        __builder.AddAttribute(17, "class", "mt-3");
        __builder.AddContent(18, client?.OrgnName ?? "Contact Us");
        __builder.CloseElement();
        // Blank parts are dropped before joining, so Address "Main St" with a blank Address2 gives
        // "Main St", and two blanks give an empty string that Line then skips.
        Line(__builder, 20, "Address", string.Join(", ", new[] { client?.Address, client?.Address2 }.Where(a => !string.IsNullOrWhiteSpace(a))));
        Line(__builder, 30, "Phone No.", client?.PhoneNo);
        Line(__builder, 40, "Email", client?.Email);
        Line(__builder, 50, "Contact Person", string.Join(" ", new[] { client?.ContactPerson, client?.CPMobileNo }.Where(a => !string.IsNullOrWhiteSpace(a))));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
    }

    /// <summary>
    /// Uses sequence through sequence + 3, so callers start ten apart (20, 30, 40, 50) to keep
    /// every row's sequence numbers distinct and fixed.
    /// </summary>
    private static void Line(RenderTreeBuilder builder, int sequence, string label, string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return;
        builder.OpenElement(sequence, "p");
        builder.OpenElement(sequence + 1, "strong");
        builder.AddContent(sequence + 2, label);
        builder.CloseElement();
        builder.AddContent(sequence + 3, ": " + value);
        builder.CloseElement();
    }
}
