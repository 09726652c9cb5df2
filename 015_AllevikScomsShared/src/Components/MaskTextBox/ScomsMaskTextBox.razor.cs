using System.Linq.Expressions;
using System.Text;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.MaskTextBox;

/// <summary>
/// Text box that holds its text to a mask: each '0' takes one digit and any other mask character is
/// written in as it stands, so "000-0000" turns typed "1234567" into "123-4567".
/// </summary>
public partial class ScomsMaskTextBox : ComponentBase
{
    [Parameter] public string Mask { get; set; } = string.Empty;
    [Parameter] public string? Value { get; set; }
    [Parameter] public EventCallback<string> ValueChanged { get; set; }
    [Parameter] public Expression<Func<string>>? ValueExpression { get; set; }
    /// <summary>
    /// The bound value's type as callers name it (TValue="string"); the box always holds text.
    /// </summary>
    [Parameter] public string? TValue { get; set; }
    [Parameter] public string? Placeholder { get; set; }
    [Parameter] public string? Label { get; set; }
    [Parameter] public bool EnableRequiredSymbol { get; set; }
    [Parameter] public bool FloatingLabel { get; set; }
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public EventCallback<string> OnInput { get; set; }
    [Parameter] public EventCallback<InputChanged> OnChanged { get; set; }
    [Parameter] public EventCallback<KeyboardEventArgs> OnKeyDown { get; set; }
    [Inject] public IJSRuntime JSRuntime { get; set; } = null!;

    private ElementReference _input;

    /// <summary>
    /// Applies the mask to typed text: digits fill the '0' places in order, other characters are
    /// dropped, and the mask's own characters are put in between.
    /// </summary>
    private static string ApplyMask(string? text, string mask)
    {
        var digits = new Queue<char>((text ?? string.Empty).Where(char.IsDigit));
        var result = new StringBuilder();
        foreach (var maskChar in mask)
        {
            if (digits.Count == 0) break;
            result.Append(maskChar == '0' ? digits.Dequeue() : maskChar);
        }
        return result.ToString();
    }

    private async Task HandleOnInputAsync(ChangeEventArgs e)
    {
        var typed = e.Value?.ToString();
        Value = ApplyMask(typed, Mask);
        // The browser already shows what was typed, so a changed text is written back.
        if (Value != typed)
        {
            await JSRuntime.InvokeVoidAsync("setInputValue", _input, Value).ConfigureAwait(false);
        }
        // ValueChanged runs before OnInput, so the parent's bound copy already holds the new value
        // when its OnInput handler reads it.
        if (ValueChanged.HasDelegate)
        {
            await InvokeAsync(() => ValueChanged.InvokeAsync(Value)).ConfigureAwait(false);
        }
        if (OnInput.HasDelegate)
        {
            await InvokeAsync(() => OnInput.InvokeAsync(Value)).ConfigureAwait(false);
        }
    }

    private async Task HandleOnChangeAsync(ChangeEventArgs e)
    {
        Value = ApplyMask(e.Value?.ToString(), Mask);
        if (OnChanged.HasDelegate)
        {
            await OnChanged.InvokeAsync(new InputChanged { Value = Value, UnMaskedValue = new string(Value.Where(char.IsDigit).ToArray()) }).ConfigureAwait(false);
        }
    }

    private async Task HandleOnKeyDownAsync(KeyboardEventArgs e)
    {
        if (OnKeyDown.HasDelegate)
        {
            await OnKeyDown.InvokeAsync(e).ConfigureAwait(false);
        }
    }

    public async Task FocusAsync()
    {
        await _input.FocusAsync().ConfigureAwait(false);
    }

    public async Task FocusAndSelectAsync()
    {
        await _input.FocusAsync().ConfigureAwait(false);
        await JSRuntime.InvokeVoidAsync("setInputSelect", _input).ConfigureAwait(false);
    }
}
