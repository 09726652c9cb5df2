/*
 * Renders a wrapper div holding the child content and a hidden span with Title, then style
 * elements whose selectors all begin with a class built from Id, so each instance's rules reach
 * only its own markup. The base rules make the wrapper the positioning anchor and reveal the span
 * on hover. A second style block, chosen by Position, places the span and its arrow on one side.
 * Both blocks go through AddScopedRule, which writes the class prefix before each rule.
 */
using System;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.Tooltip
{
    public class CYRODEXTooltip : ComponentBase
    {
        /// <summary>
        /// Each instance gets a fresh Guid unless one is passed, so tooltips left at the default
        /// never share a class; two tooltips given the same Id share rules.
        /// </summary>
        [Parameter] 
        public string Id { get; set; } = Guid.NewGuid().ToString();

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter] 
        public string Title { get; set; }

        [Parameter]
        public TooltipPosition Position { get; set; }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // This class must match the prefix AddScopedRule writes, or none of the styles apply.
            builder.AddAttribute(1, "class", "scoms-tooltip-" + Id);
            builder.AddContent(2, ChildContent);
            builder.OpenElement(3, "span");
            builder.AddAttribute(4, "class", "tooltiptext");
            builder.AddContent(5, Title);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(6, "style");
            // Rules starting with a space target descendants of the wrapper, while the hover rule
            // starts with ":" to qualify the wrapper itself. With Id "abc" it becomes
            // ".scoms-tooltip-abc:hover .tooltiptext".
            AddScopedRule(builder, 7,
                " {\n        position: relative;\n        display: inline-block;\n        cursor: pointer;\n    }\n");
            AddScopedRule(builder, 8,
                " .tooltiptext {\n        visibility: hidden;\n        min-width: 120px;\n        background-color: rgba(0, 0, 0, 1);\n"
                + "        color: #fff;\n        text-align: center;\n        border-radius: 6px;\n        position: absolute;\n"
                + "        padding: 5px;\n        z-index: 1000;\n    }\n");
            AddScopedRule(builder, 9,
                " .tooltiptext::after {\n        content: \" \";\n        position: absolute;\n        margin-top: -5px;\n"
                + "        border-width: 5px;\n        border-style: solid;\n    }\n");
            AddScopedRule(builder, 10,
                ":hover .tooltiptext {\n        visibility: visible;\n    }\n");
            builder.CloseElement();

            // A value outside the four cases emits no position block, leaving the span at its
            // default absolute spot.
            switch (Position)
            {
                case TooltipPosition.Top:
                    // margin-left -60px is half the 120px min-width, centering a minimum-width
                    // span on left:50%. The arrow's -5px offsets half its 10px width (two 5px
                    // borders).
                    RenderPositionStyle(builder, 11,
                        " .tooltiptext {\n            bottom: 150%;\n            left: 50%;\n            margin-left: -60px;\n        }\n",
                        " .tooltiptext::after {\n            top: 100%;\n            left: 50%;\n            margin-left: -5px;\n"
                        + "            border-color: rgba(0, 0, 0, 1) transparent transparent transparent;\n        }\n");
                    break;
                case TooltipPosition.Bottom:
                    RenderPositionStyle(builder, 12,
                        " .tooltiptext {\n            top: 150%;\n            left: 50%;\n            margin-left: -60px;\n        }\n",
                        " .tooltiptext::after {\n            bottom: 100%;\n            left: 50%;\n"
                        + "            border-color: transparent transparent rgba(0, 0, 0, 1) transparent;\n        }\n");
                    break;
                case TooltipPosition.Right:
                    RenderPositionStyle(builder, 13,
                        " .tooltiptext {\n            top: -5px;\n            left: 150%;\n        }\n",
                        " .tooltiptext::after {\n            top: 50%;\n            right: 100%;\n"
                        + "            border-color: transparent rgba(0, 0, 0, 1) transparent transparent;\n        }\n");
                    break;
                case TooltipPosition.Left:
                    RenderPositionStyle(builder, 14,
                        " .tooltiptext {\n            top: -5px;\n            right: 150%;\n        }\n",
                        " .tooltiptext::after {\n            top: 50%;\n            left: 100%;\n"
                        + "            border-color: transparent transparent transparent rgba(0, 0, 0, 1);\n        }\n");
                    break;
            }
        }

        /// <summary>
        /// Renders the style block that places the tooltip on the chosen side
        /// </summary>
        private void RenderPositionStyle(RenderTreeBuilder builder, int sequence, string textRule, string arrowRule)
        {
            // The region starts a fresh sequence space, so the inner 0–2 cannot collide with the
            // caller's numbers. Each caller passes its own constant sequence (11–14), so switching
            // Position replaces the block rather than patching it.
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "style");
            AddScopedRule(builder, 1, textRule);
            AddScopedRule(builder, 2, arrowRule);
            builder.CloseElement();
            builder.CloseRegion();
        }

        /// <summary>
        /// Writes a CSS rule whose selector starts with the tooltip's own class
        /// </summary>
        private void AddScopedRule(RenderTreeBuilder builder, int sequence, string rule)
        {
            // The region lets every call reuse 0–2 internally; callers must pass distinct
            // sequences, as the 7–10 and 1–2 calls do.
            builder.OpenRegion(sequence);
            builder.AddMarkupContent(0, "\n    .scoms-tooltip-");
            builder.AddContent(1, Id);
            builder.AddMarkupContent(2, rule);
            builder.CloseRegion();
        }
    }

}
