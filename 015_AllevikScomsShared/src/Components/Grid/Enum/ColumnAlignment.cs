/*
 * Horizontal alignment for a grid column; Center is 1 here but 2 in Enums.Alignment, so never cast
 * between the two.
 */
using System;

namespace Allevik.Scoms.Shared.Components.Grid.Enum
{
    public enum ColumnAlignment
    {
        Left, 
        Center,
        Right
    }
}
