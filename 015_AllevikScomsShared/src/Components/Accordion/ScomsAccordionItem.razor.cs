using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Newtonsoft.Json.Linq;

namespace Allevik.Scoms.Shared.Components.Accordion
{
    public partial class ScomsAccordionItem : ComponentBase
    {
        /// <summary>
        /// Get or sets the Header Text
        /// </summary>
        [Parameter]
        public string Heading { get; set; }

        /// <summary>
        /// Get or sets the Header Template
        /// </summary>
        [Parameter]
        public RenderFragment HeadingTemplate { get; set; }


        /// <summary>
        /// Get or sets Body Template
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Get or sets inline-style for Accordion Item wrapper
        /// </summary>
        [Parameter]
        public string Style { get; set; }

        /// <summary>
        /// Get or sets value to check item is expanded or not
        /// </summary>
        [Parameter]
        public bool Expanded { get; set; }


        /// <summary>
        /// Get or sets ScomsAccordion Component
        /// </summary>
        [CascadingParameter]
        public ScomsAccordion ScomsAccordion { get; set; }

        /// <summary>
        /// Get or sets the background color of the heading
        /// </summary>
        [Parameter]
        public string HeadingBackgroundColor { get; set; }

        /// <summary>
        /// Registers with the cascading parent on first render; this throws if the item is placed
        /// outside a ScomsAccordion, because the cascaded value is then null.
        /// </summary>
        protected override void OnInitialized()
        {
            ScomsAccordion.AddAccordion(this);
        }

        /// <summary>
        /// The parent decides the new expanded state, so sibling items can be changed together.
        /// </summary>
        private void ToggleExpand()
        {
            ScomsAccordion.ToggleExpanded(this);
            // Re-renders this item after the parent changes Expanded.
            StateHasChanged();
        }
    }

}
