/*
 * Text match rules for a column filter; Contains is 0 here but 1 in SearchType, so convert by
 * name, not number.
 */
using System;

namespace Allevik.Scoms.Shared.Components.Grid.Enum
{
    public enum ColumnFilterType
    {
        Contains,
        StartWith,
        Equals
    }
}
