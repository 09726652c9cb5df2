/*
 * Renders a Gantt chart over a generic item list, using the string parameters as property names
 * that are read from each item by reflection. On initialization it fills any project start or end
 * left at its default from the earliest start and latest end in the data. It then builds a time
 * axis by stepping from start to end in the chosen unit. Bar widths convert a time span into those
 * same units and scale by the pixel width of one unit.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.UI.Components.Configuration;
using CYRODEX.UI.Components.Enums;
using System;
using System.Collections.Generic;
using System.Data;

namespace CYRODEX.UI.Components.Components.GanttChartView;

public partial class CYRODEXGanttChartView<T> : ComponentBase
{

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string? TaskName { get; set; }

    [Parameter]
    public string? StartDateTime { get; set; }

    [Parameter]
    public string? EndDateTime { get; set; }

    [Parameter]
    public string? Duration { get; set; }

    [Parameter]
    public string? Progress { get; set; }

    [Parameter]
    public string? ParentId { get; set; }

    [Parameter]
    public List<T>? DataSource { get; set; }

    [Parameter]
    public RenderFragment<T>? ChildContent { get; set; }

    [Parameter]
    public DateRangeSplitterType DateRangeSplitterType { get; set; } = DateRangeSplitterType.Hour;

    [Parameter]
    public DateTime ProjectStartDateTime { get; set; }

    [Parameter]
    public DateTime ProjectEndDateTime { get; set; }

    [Parameter]
    public string DateTimeFormat { get; set; } = "dd/MM/yyyy";

    [Parameter]
    public RenderFragment<T>? ColumnTextTemplate { get; set; }

    [Parameter]
    public RenderFragment<T>? BarTextTemplate { get; set; }

    [Parameter]
    public string? ThemeColor { get; set; } = UiConfig.Color?.ThemeColor;

    [Parameter]
    public int UnitWidth { get; set; } = 10;

    [Parameter]
    public RenderFragment<T>? BarTitleTemplate { get; set; }

    /// <summary>
    /// Assigned the same list instance as DataSource during initialization, not a copy.
    /// </summary>
    public List<T> FilteredDataSource { get; set; } = new();

    /// <summary>
    /// Points in time from project start up to and including project end, one splitter unit apart;
    /// cleared and rebuilt on each initialization.
    /// </summary>
    public List<DateTime> TopTierDateRange { get; set; } = new();

    protected override void OnInitialized()
    {
        DataSource ??= new List<T>();

        FilteredDataSource = DataSource;

        // DateTime.MinValue means no start was supplied, so it falls back to the earliest parsed
        // start value among the items.
        if (ProjectStartDateTime == DateTime.MinValue)
        {
            ProjectStartDateTime = DataSource.Min(x=> DateTime.Parse(GetValue(x, StartDateTime).ToString()));
        }

        if (ProjectEndDateTime == DateTime.MinValue)
        {
            ProjectEndDateTime = DataSource.Max(x => DateTime.Parse(GetValue(x, EndDateTime).ToString()));
        }

        TopTierDateRange.Clear();

        // Example: start 08:00, end 10:30, Hour gives 08:00, 09:00 and 10:00; the next step,
        // 11:00, passes the end and stops the loop.
        for (DateTime date = ProjectStartDateTime; date <= ProjectEndDateTime; date= AddDateRangeSplitterType(date, DateRangeSplitterType))
        {
            TopTierDateRange.Add(date);
        }
    }

    /// <summary>
    /// A property name that doesn't exist yields null here rather than throwing.
    /// </summary>
    private static object GetValue(T item, string propertyName)
    {
        return item.GetType().GetProperty(propertyName)?.GetValue(item, null)!;
    }

    /// <summary>
    /// Month, quarter and year steps follow the calendar, so their length varies.
    /// </summary>
    private static DateTime AddDateRangeSplitterType(DateTime date, DateRangeSplitterType dateRangeSplitterType)
    {
        return dateRangeSplitterType switch
        {
            DateRangeSplitterType.Minute => date.AddMinutes(1),
            DateRangeSplitterType.Hour => date.AddHours(1),
            DateRangeSplitterType.Day => date.AddDays(1),
            DateRangeSplitterType.Week => date.AddDays(7),
            DateRangeSplitterType.Month => date.AddMonths(1),
            DateRangeSplitterType.Quarter => date.AddMonths(3),
            DateRangeSplitterType.Year => date.AddYears(1),
            _ => date
        };

    }

    /// <summary>
    /// Converts the span to fractional splitter units, then scales by UnitWidth. Example: Day, a
    /// span of 3 days 12 hours and UnitWidth 10 give 3.5 × 10 = 35. A type matching no case leaves
    /// width at 0.
    /// </summary>
    private double GetWidth(DateTime startDate, DateTime endDate)
    {
        var width = 0d;

        switch (DateRangeSplitterType)
        {
            case DateRangeSplitterType.Minute:
                width = (endDate - startDate).TotalMinutes;
                break;

            case DateRangeSplitterType.Hour:
                width = (endDate - startDate).TotalHours;
                break;

            case DateRangeSplitterType.Day:
                width = (endDate - startDate).TotalDays;
                break;

            case DateRangeSplitterType.Week:
                width = (endDate - startDate).TotalDays / 7;
                break;

            // Months, quarters and years are taken as 30, 90 and 365 days, so widths can differ
            // slightly from the calendar steps used for the axis.
            case DateRangeSplitterType.Month:
                width = (endDate - startDate).TotalDays / 30;
                break;

            case DateRangeSplitterType.Quarter:
                width = (endDate - startDate).TotalDays / 90;
                break;

            case DateRangeSplitterType.Year:
                width = (endDate - startDate).TotalDays / 365;
                break;
        }

        return width * UnitWidth;
    }

}
