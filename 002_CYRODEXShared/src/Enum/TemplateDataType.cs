/*
 * Template element kinds; Text is 1, so the implicit members reach Background at 10.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum TemplateDataType
{
    Text = 1,
    Data,
    [Description("Horizontal Line")]
    HorizontalLine,
    [Description("Vertical Line")]
    VerticalLine,
    Image,
    Box,
    [Description("Tabular Data")]
    TabularData,
    [Description("Tabular Data 2")]
    TabularData2,
    Sums,
    Background,
    /// <summary>
    /// The explicit values from 11 continue the same count without overlap.
    /// </summary>
    CombinedData = 11,
    CombinedText = 12,
    Label = 13
}
