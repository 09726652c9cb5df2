/*
 * Coordinates a group of expandable items by cascading itself to its child content, so descendants
 * can register items through AddAccordion and toggle them through ToggleExpanded. It keeps the
 * registered items in order, can auto-expand the first one, and re-renders after each change.
 * Rendering wraps the children in a div whose flex classes follow AccordionDisplay.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Allevik.Scoms.Shared.Components.Accordion;

namespace Allevik.Scoms.Shared.Components.Accordion
{
    public class ScomsAccordion : ComponentBase
    {
        [Parameter] public RenderFragment? ChildContent { get; set; }
        [Parameter] public bool AllowMultipleExpansions { get; set; } = true;
        [Parameter] public AccordionDisplay AccordionDisplay { get; set; } = AccordionDisplay.Horizontal;
        [Parameter] public bool AutoExpandFirstItem { get; set; } = true;
        private List<ScomsAccordionItem> AccordionItems { get; set; } = new();
        public void AddAccordion(ScomsAccordionItem accordionItem)
        {
            // The list is empty only for the first registration, so at most the first item added
            // is opened.
            if (AccordionItems.Count == 0 && AutoExpandFirstItem)
            {
                accordionItem.Expanded = true;
            }
            // Registering the same instance again adds no duplicate entry and causes no re-render.
            if (AccordionItems.Contains(accordionItem))
                return;

            AccordionItems.Add(accordionItem);
            StateHasChanged();
        }

        public void ToggleExpanded(ScomsAccordionItem accordionItem)
        {
            if (!AllowMultipleExpansions)
            {
                // Only the other items are collapsed, so toggling an already open item still
                // closes it and leaves none open.
                foreach (var item in AccordionItems.Where(item => item != accordionItem))
                {
                    item.Expanded = false;
                }
            }
            accordionItem.Expanded = !accordionItem.Expanded;
            StateHasChanged();
        }
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Cascading this instance lets nested components find the accordion that owns them.
            __builder.OpenComponent<CascadingValue<ScomsAccordion>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)(__builder2 =>
            {
                __builder2.OpenElement(3, "div");
                // Vertical always stacks in a column; Flush stacks the items edge to edge without gaps;
                // Horizontal stacks on narrow screens and becomes a row from the md breakpoint up.
                __builder2.AddAttribute(4, "class", AccordionDisplay switch { AccordionDisplay.Vertical => "d-flex gap-1 flex-column", AccordionDisplay.Flush => "d-flex flex-column accordion-flush", _ => "d-flex gap-1 flex-column flex-md-row" });
                __builder2.AddContent(5, ChildContent);
                __builder2.CloseElement();
            }));
            __builder.CloseComponent();
        }
    }
}
