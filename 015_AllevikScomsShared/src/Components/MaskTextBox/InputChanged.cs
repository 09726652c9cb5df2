/*
 * Holds a text input's value together with its unmasked form, both optional.
 */
namespace Allevik.Scoms.Shared.Components.MaskTextBox;
public class InputChanged
{
    public string? Value { get; set; }
    public string? UnMaskedValue { get; set; }
}
