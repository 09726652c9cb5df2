/*
 * Control styles numbered 1 to 6, from Radio to NumericInput.
 */
namespace CYRODEX.Shared.Enum
{
    public enum DisplayType
    { 
        Radio = 1,
        Checkbox = 2,
        Dropdown = 3,
        Color = 4,
        Pills = 5,
        NumericInput = 6
    }
}
