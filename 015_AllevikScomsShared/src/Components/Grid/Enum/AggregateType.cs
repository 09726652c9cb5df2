/*
 * Aggregate kinds for the grid: Sum is 0, Average is 1.
 */
using System;

namespace Allevik.Scoms.Shared.Components.Grid.Enum
{
    public enum AggregateType
    {
        Sum,
        Average
    }
}
