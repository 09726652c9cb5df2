/*
 * Backs a text input component whose handlers filter each keystroke, cap its length, forward
 * events to the parent and, after trimming, push the corrected text back into the browser element
 * through the JavaScript functions "setInputValue" and "moveFocus". Input events pass through the
 * character filters, the length cap and the clear handling before OnInput and ValueChanged fire.
 * Change events only update Value and raise OnChanged. The two element references must be bound by
 * the markup before any handler or FocusAsync runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.TextBox
{
    public partial class CYRODEXTextBox
    {
        [Parameter] public string Width { get; set; } = "100%";
        [Inject] public IJSRuntime JSRuntime { get; set; } 
        [Parameter] public string Placeholder { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public string Label { get; set; }
        [Parameter] public bool ReadOnly { get; set; }
        [Parameter] public EventCallback<string> OnInput { get; set; }
        [Parameter] public EventCallback<string> OnChanged { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        [Parameter] public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
        [Parameter] public EventCallback OnFocus { get; set; }
        [Parameter] public EventCallback OnBlur { get; set; }

        [Parameter] public bool EnableRequiredSymbol { get; set; }
        [Parameter] public bool IsClearable { get; set; }
        [Parameter] public string CssClass { get; set; }
        [Parameter] public bool Multiline { get; set; }
        /// <summary>
        /// Kept as a string and used as the number of text rows when Multiline is set.
        /// </summary>
        [Parameter] public string MultilineRow { get; set; } = "3";
        [Parameter] public bool EnableCharacterLimit { get; set; }
        /// <summary>
        /// Only read when EnableCharacterLimit is true.
        /// </summary>
        [Parameter] public int MaxCharacterCount { get; set; }
        [Parameter] public bool BlockNumericCharacter { get; set; }
        [Parameter] public bool FloatingLabel { get; set; }
        [Parameter] public bool AlphabetsOnly { get; set; }
        [Parameter] public bool AlphabetWithDot { get; set; }
        [Parameter] public bool MoveNextOnEnter { get; set; } = true;
        /// <summary>
        /// Each filter tests only the last character of the raw event value, so it treats the most
        /// recent keystroke as the typed one.
        /// </summary>
        private async Task HandleOnInputAsync(ChangeEventArgs e)
        {
            Value = e.Value?.ToString();

            if (AlphabetsOnly && e.Value?.ToString()?.Length > 0 && !char.IsLetter(e.Value.ToString()[^1]) )
            {
                if (e.Value.ToString()[^1] != ' ')
                {
                    // Drops that last character and writes the shorter text into the DOM, because
                    // re-rendering alone does not overwrite what the browser already shows.
                    Value = e.Value?.ToString()[..^1];
                    await ValueChanged.InvokeAsync(Value);
                    await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
                }
            }
            if (AlphabetWithDot && e.Value?.ToString()?.Length > 0 && !char.IsLetter(e.Value.ToString()[^1]))
            {
                // Same rule as AlphabetsOnly, but spaces, dots and both parentheses are also kept.
                if (e.Value.ToString()[^1] != ' ' && e.Value.ToString()[^1] != '.' && e.Value.ToString()[^1] != '(' && e.Value.ToString()[^1] != ')')
                {
                    Value = e.Value?.ToString()[..^1];
                    await ValueChanged.InvokeAsync(Value);
                    await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
                }
            }
            if (BlockNumericCharacter && e.Value?.ToString()?.Length > 0 && char.IsDigit(e.Value.ToString()[^1]))
            {
                Value = e.Value?.ToString()[..^1];
                await ValueChanged.InvokeAsync(Value);
                await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
            }
            if (EnableCharacterLimit)
            {
                // Truncates the raw event text rather than the filtered Value, so this result
                // replaces any earlier trim; with MaxCharacterCount 5, "abcdef" becomes "abcde".
                if (e.Value?.ToString().Length > MaxCharacterCount)
                {
                    Value = e.Value.ToString()[..MaxCharacterCount];
                    await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
                }
            }
            // An emptied clearable box reports the change at once, then moves focus to the hidden
            // input and back to the visible one.
            if (IsClearable  && Value == string.Empty)
            {
                await OnChanged.InvokeAsync(Value).ConfigureAwait(false);
                await _hiddenInput.FocusAsync().ConfigureAwait(false);
                await _input.FocusAsync().ConfigureAwait(false);
            }
            if (OnInput.HasDelegate)
            {
                await OnInput.InvokeAsync(Value).ConfigureAwait(false);
            }

            if (ValueChanged.HasDelegate)
            {
                await ValueChanged.InvokeAsync(Value).ConfigureAwait(false);
            }
        }
        private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
        {
            if (OnKeyDown.HasDelegate)
            {
                await OnKeyDown.InvokeAsync(e).ConfigureAwait(false);
            }
            // Enter jumps to the next field only in single-line mode, because a multiline box
            // needs Enter for new lines.
            if(e.Key == "Enter" && MoveNextOnEnter && !Multiline)
            {
                await JSRuntime.InvokeVoidAsync("moveFocus");
            }
        }
        /// <summary>
        /// Runs on the committed change event; it raises OnChanged but not ValueChanged.
        /// </summary>
        private async Task HandleOnChangeAsync(ChangeEventArgs e)
        {
            Value = e.Value?.ToString();
            if (OnChanged.HasDelegate)
            {
                await OnChanged.InvokeAsync(Value).ConfigureAwait(false);
            }
        }
        private ElementReference _hiddenInput;
        private ElementReference _input;
        /// <summary>
        /// Lets a parent focus the visible input through a component reference.
        /// </summary>
        public async Task FocusAsync()
        {
            await _input.FocusAsync().ConfigureAwait(false);
        }
    }
}
