/*
 * Renders a password field with a show/hide toggle button, optionally preceded by a plain label or
 * wrapped with a floating label, and with an optional red asterisk. BuildRenderTree lays out the
 * wrappers and hands the label asterisk, input and button to helpers that each open their own
 * sequence region, so their inner sequence numbers can restart at zero. Typing goes through
 * HandleOnInputAsync, which updates Value and raises ValueChanged so a parent can bind two-way.
 * The toggle flips IsPasswordVisible, and the next render reads it to pick the input type and the
 * icon.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.PasswordInput
{
    public class ScomsPasswordInput : ComponentBase
    {
        [Inject] public IJSRuntime JsRuntime { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public string Id { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public string Styles { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs> OnChanged { get; set; }
        [Parameter] public EventCallback<ChangeEventArgs> OnInput { get; set; }
        [Parameter] public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
        [Parameter] public bool FloatingLabel { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public bool EnableRequiredSymbol { get; set; }
        [Parameter] public string Width { get; set; } = "100%";
        [Parameter] public string Placeholder { get; set; }
        public ElementReference PasswordInput { get; set; }
        private bool IsPasswordVisible { get; set; } = false;

        protected override void OnInitialized()
        {
            // A blank or whitespace-only Id is replaced with a new Guid, so each instance gets an
            // id on its input even when the parent supplies none.
            if (string.IsNullOrWhiteSpace(Id))
            {
                Id = Guid.NewGuid().ToString();
            }
        }


        /// <summary>
        /// Runs on every keystroke. Value is set before ValueChanged is raised so the parent
        /// receives the same string, and a null e.Value gives a null Value. OnInput is raised only
        /// when the parent bound it.
        /// </summary>
        private async Task HandleOnInputAsync(ChangeEventArgs e)
        {
            Value = e.Value?.ToString();
            await ValueChanged.InvokeAsync(Value);

            if (OnInput.HasDelegate)
                await OnInput.InvokeAsync(e);
        }
        /// <summary>
        /// Called through the button's click callback, after which Blazor re-renders this
        /// component. A call from outside an event handler flips the flag without triggering a
        /// render.
        /// </summary>
        public void TogglePasswordVisibility()
        {
            IsPasswordVisible = !IsPasswordVisible;
        }
        /// <summary>
        /// Uses the reference captured in AddPasswordField, so the input must have rendered at
        /// least once before this can focus it.
        /// </summary>
        public async Task FocusAsync()
        {
            await this.PasswordInput.FocusAsync().ConfigureAwait(false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            // The wrapper is position: relative so that the absolutely positioned toggle button is
            // placed against it. Width defaults to 100%.
            builder.AddAttribute(1, "style", "width: " + Width + "; position: relative;");

            // The static label appears only when Label has text and the floating layout is off.
            // The floating layout renders its own label after the input.
            if (!string.IsNullOrWhiteSpace(Label) && !FloatingLabel)
            {
                builder.OpenElement(2, "label");
                builder.AddAttribute(3, "style", "font-size: 13px;font-weight: 500;color: black");
                builder.AddContent(4, Label);
                AddRequiredSymbol(builder, 5);
                builder.CloseElement();
            }

            if (FloatingLabel)
            {
                // Bootstrap's form-floating styles need the input to come before its label, so the
                // label is rendered after the field. In this layout the label is rendered even
                // when Label is empty.
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "form-floating");
                AddPasswordField(builder, 8);
                builder.OpenElement(9, "label");
                builder.AddContent(10, Label);
                AddRequiredSymbol(builder, 11);
                builder.CloseElement();
                AddToggleButton(builder, 12, "btn btn-sm text-secondary btn-outline-secondary position-absolute end-0 top-50 translate-middle-y");
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(13, "div");
                builder.AddAttribute(14, "class", "position-relative");
                AddPasswordField(builder, 15);
                AddToggleButton(builder, 16, "btn btn-sm btn-outline-secondary position-absolute end-0 top-50 translate-middle-y");
                builder.CloseElement();
            }

            builder.CloseElement();
            // Hides the browser's built-in password reveal and clear buttons, so only this
            // component's toggle shows. It is emitted after the wrapper closes, once for each
            // instance.
            builder.AddMarkupContent(17, "<style>\n    input[type=\"password\"]::-ms-reveal,\n    input[type=\"password\"]::-ms-clear {\n        display: none;\n    }\n</style>");
        }

        private void AddRequiredSymbol(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "span");
            // The asterisk is always rendered and is hidden with d-none when EnableRequiredSymbol
            // is false. For example, false gives the class "text-danger d-none".
            builder.AddAttribute(1, "class", "text-danger " + (EnableRequiredSymbol ? "" : "d-none"));
            builder.AddContent(2, "*");
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddPasswordField(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "input");
            // Switching the type between text and password is what shows or hides the characters.
            builder.AddAttribute(1, "type", IsPasswordVisible ? "text" : "password");
            builder.AddAttribute(2, "id", Id);
            builder.AddAttribute(3, "class", "form-control form-control-sm password input_focus_move " + CssClass);
            builder.AddAttribute(4, "style", Styles);
            builder.AddAttribute(5, "value", Value);
            builder.AddAttribute(6, "placeholder", Placeholder);
            // The new-password hint asks browsers not to autofill a saved password into this
            // field.
            builder.AddAttribute(7, "autocomplete", "new-password");
            // Forwards the native change event to OnChanged. Invoking an unbound EventCallback
            // does nothing.
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnChanged.InvokeAsync(e)));
            builder.AddAttribute(9, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleOnInputAsync));
            builder.AddAttribute(10, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, e => OnKeyDown.InvokeAsync(e)));
            builder.AddElementReferenceCapture(11, reference => PasswordInput = reference);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void AddToggleButton(RenderTreeBuilder builder, int sequence, string buttonClass)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "button");
            // The button type keeps the toggle from submitting an enclosing form.
            builder.AddAttribute(1, "type", "button");
            builder.AddAttribute(2, "class", buttonClass);
            builder.AddAttribute(3, "style", "border: none; background: transparent;");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePasswordVisibility));
            builder.OpenElement(5, "i");
            builder.AddAttribute(6, "class", "bi " + (IsPasswordVisible ? "fa-solid fa-eye" : "fa-solid fa-eye-slash"));
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}
