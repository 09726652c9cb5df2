/*
 * Lists four alignments, Left, Right, Center and Justify; Left is the default.
 */
namespace CYRODEX.UI.Components.Enums
{
    public enum Alignment
    {
        Left,
        Right,
        Center,
        Justify
    }
}
