/*
 * Orders column alignments Left, Center, Right; Alignment instead puts Right second.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum ColumnAlignment
    {
        Left,
        Center,
        Right
    }
}
