/*
 * Sort state of a grid column; None is 0 and so the default value.
 */
using System;

namespace Allevik.Scoms.Shared.Components.Grid.Enum
{
    public enum SortingMode
    {
        None,
        Ascending,
        Descending
    }
}
