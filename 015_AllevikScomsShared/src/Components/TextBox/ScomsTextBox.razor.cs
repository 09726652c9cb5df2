/*
 * Wraps a text input whose input handler filters the newest character against the enabled
 * character rules, trims the text to a length limit, and then reports the result to binders and
 * listeners. Filtered values are pushed back to the browser element through JS interop calls on
 * the element reference. Change events only update Value and raise OnChanged, while key presses go
 * to OnKeyDown before focus may move on Enter. FocusAsync and FocusAndSelectAsync let a parent
 * drive focus through a component reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.TextBox;

public partial class ScomsTextBox : ComponentBase
{
    [Parameter] public string Placeholder { get; set; } = null;
    [Parameter] public string Value { get; set; } = null;
    [Parameter] public string Label { get; set; } = null;
    [Parameter] public string Width { get; set; } = "100%";
    [Parameter] public bool ReadOnly { get; set; } = false;
    [Parameter] public bool EnableRequiredSymbol { get; set; } = false;
    [Parameter] public bool IsClearable { get; set; } = false;
    [Parameter] public bool Multiline { get; set; } = false;
    [Parameter] public string MultilineRow { get; set; } = "3";
    [Parameter] public bool EnableCharacterLimit { get; set; } = false;
    [Parameter] public int MaxCharacterCount { get; set; } = 0;
    [Parameter] public bool MoveNextOnEnter { get; set; } = true;
    [Parameter] public bool BlockNumericCharacter { get; set; } = false;
    [Parameter] public bool FloatingLabel { get; set; } = false;
    [Parameter] public bool AlphabetsOnly { get; set; } = false;
    [Parameter] public bool AlphabetWithDot { get; set; } = false;
    [Parameter] public EventCallback<string> OnInput { get; set; }
    [Parameter] public EventCallback<string> OnChanged { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
    [Parameter] public EventCallback OnFocus { get; set; }
    [Parameter] public EventCallback OnBlur { get; set; }
    [Parameter] public string CssClass { get; set; }
    [Inject] public IJSRuntime JSRuntime { get; set; } = null;

    /// <summary>
    /// Element references are set by the markup and are usable only after the first render, which
    /// the focus methods and JS calls rely on.
    /// </summary>
    private ElementReference _hiddenInput;
    private ElementReference _input;

    private async Task HandleOnInputAsync(ChangeEventArgs e)
    {
        Value = e.Value?.ToString();
        // Each filter checks only the last character of the raw e.Value and rebuilds Value from
        // it, so the filters do not stack. With AlphabetsOnly and BlockNumericCharacter both set,
        // "ab1" yields "ab" from each. A paste such as "a1b" passes because its last character is
        // a letter.
        if (AlphabetsOnly && e.Value?.ToString()?.Length > 0 && !char.IsLetter(e.Value.ToString()[e.Value.ToString().Length - 1]) && e.Value.ToString()[e.Value.ToString().Length - 1] != ' ')
        {
            Value = e.Value?.ToString()?[..(e.Value.ToString().Length - 1)];
            await ValueChanged.InvokeAsync(Value).ConfigureAwait(false);
            await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
        }

        // Letters, space, dot and parentheses are allowed as the last character, so "Dr." is kept
        // and "Dr," becomes "Dr".
        if (AlphabetWithDot && e.Value?.ToString()?.Length > 0 && !char.IsLetter(e.Value.ToString()[e.Value.ToString().Length - 1]) && e.Value.ToString()[e.Value.ToString().Length - 1] != ' ' && e.Value.ToString()[e.Value.ToString().Length - 1] != '.' && e.Value.ToString()[e.Value.ToString().Length - 1] != '(' && e.Value.ToString()[e.Value.ToString().Length - 1] != ')')
        {
            Value = e.Value?.ToString()?[..(e.Value.ToString().Length - 1)];
            await InvokeAsync(() => ValueChanged.InvokeAsync(Value)).ConfigureAwait(false);
            await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
        }

        if (BlockNumericCharacter && e.Value?.ToString()?.Length > 0 && char.IsDigit(e.Value.ToString()[e.Value.ToString().Length - 1]))
        {
            Value = e.Value?.ToString()?[..(e.Value.ToString().Length - 1)];
            await InvokeAsync(() => ValueChanged.InvokeAsync(Value)).ConfigureAwait(false);
            await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
        }

        // This runs last among the filters and cuts from the raw input, so it replaces any earlier
        // result: with MaxCharacterCount 5, "abcdefg" becomes "abcde". It raises no ValueChanged
        // itself; the general call below does that. A limit of 0 empties any input.
        if (EnableCharacterLimit && e.Value?.ToString()?.Length > MaxCharacterCount)
        {
            Value = e.Value.ToString()?[..MaxCharacterCount];
            await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
        }

        // Input that ends up empty also raises OnChanged at once, then focus moves to the hidden
        // input and back to the visible one.
        if (IsClearable && Value == string.Empty)
        {
            await InvokeAsync(() => OnChanged.InvokeAsync(Value)).ConfigureAwait(false);
            await _hiddenInput.FocusAsync().ConfigureAwait(false);
            await _input.FocusAsync().ConfigureAwait(false);
        }

        // ValueChanged runs before OnInput, so the parent's bound copy already holds the new value
        // when its OnInput handler reads or resets it. It may fire twice per input when a filter
        // above already raised it; binders receive the same final Value both times.
        if (ValueChanged.HasDelegate)
        {
            await InvokeAsync(() => ValueChanged.InvokeAsync(Value)).ConfigureAwait(false);
        }
        if (OnInput.HasDelegate)
        {
            await InvokeAsync(() => OnInput.InvokeAsync(Value)).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// The caller's OnKeyDown handler runs for every key, before any Enter handling.
    /// </summary>
    private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
    {
        if (OnKeyDown.HasDelegate)
        {
            await OnKeyDown.InvokeAsync(e).ConfigureAwait(false);
        }
        // Enter calls the JS function moveFocus only when MoveNextOnEnter is on and Multiline is
        // off, so a multiline box leaves Enter untouched.
        if (e.Key == "Enter" && MoveNextOnEnter && !Multiline)
        {
            await JSRuntime.InvokeVoidAsync("moveFocus");
        }
    }

    /// <summary>
    /// The change event updates Value and raises OnChanged but not ValueChanged, so two-way binders
    /// learn of edits only through the input handler.
    /// </summary>
    private async Task HandleOnChangeAsync(ChangeEventArgs e)
    {
        Value = e.Value?.ToString();
        if (OnChanged.HasDelegate)
        {
            await OnChanged.InvokeAsync(Value).ConfigureAwait(false);
        }
    }

    public async Task FocusAsync()
    {
        await _input.FocusAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Focus is set first, and then the JS function setInputSelect receives the same element.
    /// </summary>
    public async Task FocusAndSelectAsync()
    {
        await _input.FocusAsync().ConfigureAwait(false);
        await JSRuntime.InvokeVoidAsync("setInputSelect", _input).ConfigureAwait(false);
    }

}
