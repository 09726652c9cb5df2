/*
 * Renders five emoji buttons as a 1-to-5 rating picker, ordered from angry to lovely. Clicking a
 * button stores its number in Rating and passes that number to OnRatingChanged. On the next
 * render, GetRatingButtonClass compares each button's number with Rating to mark the chosen one.
 * Rating starts at 0, so no button is highlighted until the first click. Each button's
 * EventCallback targets this component, so a click also re-renders it.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.RatingsComponent;

public class ScomsRatings : ComponentBase
{
    /// <summary>
    /// Callback triggered when the rating changes
    /// </summary>
    [Parameter] public EventCallback<int> OnRatingChanged { get; set; }

    /// <summary>
    /// Kept inside the component rather than taken as a parameter, so a parent cannot preselect a
    /// rating. A value of 0 means nothing has been chosen yet.
    /// </summary>
    private int Rating { get; set; }

    /// <summary>
    /// Get the CSS class for the rating button
    /// </summary>
    /// <param name="rating"></param>
    /// <returns></returns>
    private string GetRatingButtonClass(int rating) => "rating_btn " + (Rating == rating ? "active_rating_btn" : "");

    /// <summary>
    /// Update the ratings
    /// </summary>
    /// <param name="rating"></param>
    private void UpdateRatings(int rating)
    {
        // Stored before the parent is notified, so the re-render that follows the click highlights
        // the new choice.
        Rating = rating;
        // Passes the 1-to-5 value to the parent's callback.
        OnRatingChanged.InvokeAsync(rating);
    }

    /// <summary>
    /// Renders one button per rating, from angry to lovely
    /// </summary>
    /// <param name="builder"></param>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mt-2 d-flex align-items-center justify-content-center gap-4");

        // Each button has the same shape: bottom tooltip, title, click handler with a fixed
        // number, computed class and icon. Only the number, title and icon class differ between
        // them.
        builder.OpenComponent<ScomsButton>(2);
        builder.AddComponentParameter(3, "TooltipPosition", TooltipPosition.Bottom);
        builder.AddComponentParameter(4, "Title", "Angry");
        // The lambda captures the constant 1, so this button always reports a rating of 1.
        builder.AddComponentParameter(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateRatings(1)));
        // Evaluated on every render. For example, with Rating 3 this gives "rating_btn " here and
        // "rating_btn active_rating_btn" only on the third button.
        builder.AddComponentParameter(6, "ButtonClass", GetRatingButtonClass(1));
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(8, "<i style=\"font-size: 2.2rem!important;\" class=\"far fa-angry\"></i>")));
        builder.CloseComponent();
        // Whitespace between the buttons; the flex gap controls the actual spacing.
        builder.AddMarkupContent(9, "\n    ");

        // Value 2, disappointed face.
        builder.OpenComponent<ScomsButton>(10);
        builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
        builder.AddComponentParameter(12, "Title", "Disappointed");
        builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateRatings(2)));
        builder.AddComponentParameter(14, "ButtonClass", GetRatingButtonClass(2));
        builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(16, "<i style=\"font-size: 2.2rem!important;\" class=\"far fa-frown\"></i>")));
        builder.CloseComponent();
        builder.AddMarkupContent(17, "\n    ");

        // Value 3, neutral face; this sits in the middle of the row.
        builder.OpenComponent<ScomsButton>(18);
        builder.AddComponentParameter(19, "TooltipPosition", TooltipPosition.Bottom);
        builder.AddComponentParameter(20, "Title", "Neutral");
        builder.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateRatings(3)));
        builder.AddComponentParameter(22, "ButtonClass", GetRatingButtonClass(3));
        builder.AddComponentParameter(23, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(24, "<i style=\"font-size: 2.2rem!important;\" class=\"far fa-meh\"></i>")));
        builder.CloseComponent();
        builder.AddMarkupContent(25, "\n    ");

        // Value 4, smiling face.
        builder.OpenComponent<ScomsButton>(26);
        builder.AddComponentParameter(27, "TooltipPosition", TooltipPosition.Bottom);
        builder.AddComponentParameter(28, "Title", "Smile");
        builder.AddComponentParameter(29, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateRatings(4)));
        builder.AddComponentParameter(30, "ButtonClass", GetRatingButtonClass(4));
        builder.AddComponentParameter(31, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(32, "<i style=\"font-size: 2.2rem!important;\" class=\"far fa-smile\"></i>")));
        builder.CloseComponent();
        builder.AddMarkupContent(33, "\n    ");

        // Value 5, the highest rating.
        builder.OpenComponent<ScomsButton>(34);
        builder.AddComponentParameter(35, "TooltipPosition", TooltipPosition.Bottom);
        builder.AddComponentParameter(36, "Title", "Lovely");
        builder.AddComponentParameter(37, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UpdateRatings(5)));
        builder.AddComponentParameter(38, "ButtonClass", GetRatingButtonClass(5));
        builder.AddComponentParameter(39, "ChildContent", (RenderFragment)(content =>
            content.AddMarkupContent(40, "<i style=\"font-size: 2.2rem!important;\" class=\"far fa-grin-hearts\"></i>")));
        builder.CloseComponent();

        // Closes the flex row that wraps all five buttons.
        builder.CloseElement();
    }
}
