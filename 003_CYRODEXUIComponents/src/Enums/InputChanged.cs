/*
 * Carries an input's shown value together with its unmasked value.
 */
namespace CYRODEX.UI.Components.Enums
{
    public class InputChanged
    {
        public string? Value { get; set; }
        public string? UnMaskedValue { get; set; }
    }
}
