/*
 * Text alignment; Center is 2 here, unlike ColumnAlignment, where it is 1.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum Alignment
    {
        Left,
        Right,
        Center,
        Justify,
    }
}
