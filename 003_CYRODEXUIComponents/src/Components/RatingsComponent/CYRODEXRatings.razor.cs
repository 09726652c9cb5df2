/*
 * A rating selector that remembers the last chosen value, marks the matching button with an extra
 * CSS class, and reports each choice through OnRatingChanged.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Components.Button;

namespace CYRODEX.UI.Components.Components.RatingsComponent
{
    public partial class CYRODEXRatings
    {
        [Parameter]
        public string Width { get; set; } = "100%";

        [Parameter]
        public string Size { get; set; } = "3rem";

        [Parameter]
        public string Gap { get; set; } = "15px";

        [Parameter]
        public EventCallback<int> OnRatingChanged { get; set; }

        /// <summary>
        /// Starts at 0, so no button is active until one is chosen.
        /// </summary>
        private int Rating { get; set; }

        private string GetRatingButtonClass(int rating)
        {
            // With Rating at 3, an input of 3 gives "rating_btn active_rating_btn" and any other
            // input gives "rating_btn ".
            return "rating_btn " + (Rating == rating ? "active_rating_btn" : "");
        }

        private void UpdateRatings(int rating)
        {
            Rating = rating;
            // The returned task is discarded, so the handler may still be running when this method
            // returns.
            _ = OnRatingChanged.InvokeAsync(rating);
        }
    }
}
