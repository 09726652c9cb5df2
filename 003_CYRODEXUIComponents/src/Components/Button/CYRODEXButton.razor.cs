using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Components.Tooltip;
using CYRODEX.UI.Components.Configuration;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.Button
{
    /// <summary>
    /// Represents a reusable button component for CYRODEX UI.
    /// </summary>
    public class CYRODEXButton : ComponentBase
    {
        #region Properties

        /// <summary>
        /// Content to be displayed within the button
        /// </summary>
        [Parameter]
        public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Additional CSS classes to be applied to the button.
        /// </summary>

        [Parameter]
        public string ButtonClass { get; set; } = "btn-primary";

        /// <summary>
        /// Theme color for the button
        /// </summary>
        [Parameter]
        public string ThemeColor { get; set; } = UiConfig.Color?.ThemeColor;

        /// <summary>
        /// Text to be displayed as tooltip
        /// </summary>
        [Parameter]
        public string Title { get; set; }

        /// <summary>
        /// Controls whether tooltip is shown on mouse hover
        /// </summary>
        [Parameter]
        public bool EnableTooltip { get; set; } = true;

        /// <summary>
        /// Position of the tooltip relative to the button
        /// </summary>
        [Parameter]
        public TooltipPosition TooltipPosition { get; set; } = TooltipPosition.Left;

        /// <summary>
        /// Unique identifyer of the button element
        /// </summary>
        public string Id { get; set; } = Guid.NewGuid().ToString();

        /// <summary>
        /// Event triggered when the button is clicked
        /// </summary>
        [Parameter]
        public EventCallback<Microsoft.AspNetCore.Components.Web.MouseEventArgs> OnClick { get; set; }

        /// <summary>
        /// Determines whether the button should be disabled.
        /// </summary>
        [Parameter]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Indicates whether the default click action should be prevented.
        ///  * default: false
        /// </summary>
        [Parameter]
        public bool PreventDefaultClick { get; set; }

        /// <summary>
        /// Enum to determine the type attribute of the button.
        /// </summary>
        [Parameter]
        public ButtonType ButtonType { get; set; }

        #endregion

        #region Event Methods

        /// <summary>
        /// Handles the click event of the button.
        /// </summary>
        /// <param name="args">The mouse event arguments.</param>
        private async Task HandleClickAsync(MouseEventArgs args)
        {
            // Without a bound delegate, a click does nothing.
            if (OnClick.HasDelegate)
            {
                await OnClick.InvokeAsync(args).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Gets the button type based on the enum value.
        /// </summary>
        /// <returns>The button type string.</returns>
        private string GetButtonType()
        {
            // Any unmatched value falls back to "button", so the browser's default type, submit,
            // is never left in place.
            return ButtonType switch
            {
                ButtonType.Button => "button",
                ButtonType.Submit => "submit",
                ButtonType.Reset => "reset",
                _ => "button"
            };
        }

        #endregion

        #region Rendering

        /// <summary>
        /// Renders the button element.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        private void RenderButton(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "button");
            builder.AddAttribute(1, "type", GetButtonType());
            // Id is a new GUID per instance, so each rendered button gets its own element id.
            builder.AddAttribute(2, "id", "btn_" + Id);
            builder.AddAttribute(3, "class", "btn btn-sm scoms-button " + ButtonClass);
            builder.AddAttribute(4, "disabled", IsDisabled);
            // Clicks stop at this button, so a button inside a clickable parent does not also fire
            // the parent's handler.
            builder.AddEventStopPropagationAttribute(5, "onclick", true);
            builder.AddEventPreventDefaultAttribute(6, "onclick", PreventDefaultClick);
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, HandleClickAsync));
            builder.AddContent(8, ChildContent);
            builder.CloseElement();
        }

        /// <summary>
        /// Builds the button markup, wrapped in a tooltip when a title is shown.
        /// </summary>
        /// <param name="builder">The render tree builder.</param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The tooltip wrapper is added only when Title is non-blank and EnableTooltip is true.
            // Both branches render the same button through RenderButton.
            if (string.IsNullOrWhiteSpace(Title) || !EnableTooltip)
            {
                builder.AddContent(0, new RenderFragment(RenderButton));
            }
            else
            {
                builder.OpenComponent<CYRODEXTooltip>(1);
                builder.AddComponentParameter(2, "Title", Title);
                builder.AddComponentParameter(3, "Position", TooltipPosition);
                builder.AddComponentParameter(4, "ChildContent", new RenderFragment(RenderButton));
                builder.CloseComponent();
            }

            // This style block is page-wide, so these rules affect every .btn-primary on the page,
            // not just this button.
            builder.AddMarkupContent(5, "<style>\n    .btn-primary:disabled {\n        filter: brightness(70%);\n    }\n\n    .btn-primary:active, .btn-primary:focus {\n        filter: brightness(70%);\n    }\n</style>");

            // A null or whitespace ThemeColor, including when UiConfig.Color is unset, skips the
            // override and keeps the existing .btn-primary colours.
            if (!string.IsNullOrWhiteSpace(ThemeColor))
            {
                builder.OpenElement(6, "style");
                builder.AddMarkupContent(7, "\n        .btn-primary {\n            background-color: ");
                // AddContent inserts ThemeColor as a text node rather than raw markup. The
                // !important flags let it override other .btn-primary colour rules.
                builder.AddContent(8, ThemeColor);
                builder.AddMarkupContent(9, "!important;\n            border-color: ");
                builder.AddContent(10, ThemeColor);
                builder.AddMarkupContent(11, "!important;\n        }\n    ");
                builder.CloseElement();
            }
        }

        #endregion
    }
}
