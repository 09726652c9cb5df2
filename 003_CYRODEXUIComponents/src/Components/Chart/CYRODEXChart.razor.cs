/*
 * Renders a padded div with an optional title and a canvas, then draws a chart on that canvas by
 * sending a configuration object built from DataSource to the page script function displayChart.
 * Drawing happens once after the first render, and again from OnParametersSetAsync whenever
 * DataSource or ChartType differs from the values recorded after the last such draw. Values are
 * read from each item by reflection, using the property names in XName, YName and YNames, so TItem
 * needs no fixed shape.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CYRODEX.UI.Components.Components.Chart;

public class CYRODEXChart<TItem>() : ComponentBase
{
    /// <summary>
    /// These hold the values from the last draw that a parameter change triggered. They start as an
    /// empty string and null, so the first parameter set normally counts as a change.
    /// </summary>
    private string _previousChartType = string.Empty;
    private IEnumerable<TItem>? _previousDataSource;

    [Inject]
    private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter]
    public string Height { get; set; } = "100%";

    [Parameter]
    public string Width { get; set; } = "100%";

    [Parameter]
    public string? Title { get; set; }

    [Parameter]
    public string? XAxisTitle { get; set; }

    [Parameter]
    public string? YAxisTitle { get; set; }

    [Parameter]
    public IEnumerable<TItem>? DataSource { get; set; }

    [Parameter]
    public string? XName { get; set; }

    [Parameter]
    public string? YName { get; set; }

    [Parameter]
    public List<string>? YNames { get; set; } = [];

    [Parameter]
    public string? ChartType { get; set; } = "bar";

    [Parameter]
    public Dictionary<string, string>? Colors { get; set; } = [];

    /// <summary>
    /// The id is generated once per instance. It becomes the canvas id and is passed to
    /// displayChart so the script draws on this component's canvas.
    /// </summary>
    private string Id { get; } = Guid.NewGuid().ToString();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await InitializeChartAsync().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Default equality is reference equality for lists and arrays, so changing items inside the
    /// same collection does not redraw, but a new collection instance does. On first load both this
    /// path and OnAfterRenderAsync can draw the chart.
    /// </summary>
    protected override async Task OnParametersSetAsync()
    {
        // Only re-render if the DataSource or ChartType changed
        if (!EqualityComparer<IEnumerable<TItem>>.Default.Equals(DataSource, _previousDataSource) || 
            !string.Equals(ChartType, _previousChartType))
        {
            await Task.Delay(100).ConfigureAwait(false);
            await InitializeChartAsync().ConfigureAwait(false);
            // The previous values are recorded only after the draw call completes.
            _previousDataSource = DataSource;
            _previousChartType = ChartType;
        }
    }

    private async Task InitializeChartAsync()
    {
        // With no data nothing is sent to the script, and any chart already drawn stays as it was.
        if (DataSource == null) return;

        // The interop layer serializes these anonymous objects with their member names as written,
        // in the shape Chart.js uses: type, data with labels and datasets, and options.
        var chartConfig = new
        {
            type = ChartType,
            data = new
            {
                labels = DataSource.Select(item => item?.GetType().GetProperty(XName!)?.GetValue(item)),
                datasets = YNames is { Count: 0 } ? [
                    new
                    {
                        // When YNames is empty there is one dataset from YName, labelled with
                        // YName for pie and doughnut and with YAxisTitle otherwise, and every
                        // Colors value is passed. Otherwise each name in YNames becomes a dataset
                        // whose color is looked up under that name. An item lacking the named
                        // property contributes null.
                        label = (ChartType is "pie" or "doughnut" ? YName : YAxisTitle)!,
                        data = DataSource.Select(item => item?.GetType().GetProperty(YName!)?.GetValue(item)),
                        backgroundColor = Colors.Count > 0 ? Colors.Values.ToArray() : null!,
                        borderWidth = 1
                    }
                ]
                : YNames.Select(yName => new
                {
                    label = yName,
                    data = DataSource.Select(item => item?.GetType().GetProperty(yName)?.GetValue(item)),
                    backgroundColor = Colors.TryGetValue(yName, out var yNameValue) ? new[] { yNameValue } : null!,
                    borderWidth = 1
                })
            },
            options = ChartType is "pie" or "doughnut" ? null : new
            {
                scales = new
                {
                    x = new
                    {
                        title = new { display = !string.IsNullOrEmpty(XAxisTitle), text = XAxisTitle, font = new { size = 14, weight = "bold" } }
                    },
                    y = new
                    {
                        title = new { display = !string.IsNullOrEmpty(YAxisTitle), text = YAxisTitle, font = new { size = 14, weight = "bold" } }
                    }
                },
                responsive = true,
                maintainAspectRatio = false,
                aspectRatio = 2,
                plugins = new
                {
                    legend = new { display = ChartType is "pie" or "doughnut" or "line" }
                }
            }
        };
        // Options are null for pie and doughnut, so axis titles, sizing flags and the legend
        // setting reach the script only for other chart types.
        await JSRuntime.InvokeVoidAsync("displayChart", chartConfig, Id).ConfigureAwait(false);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Height and Width go into the style attribute verbatim as CSS values.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "p-2");
        builder.AddAttribute(2, "style", $"height: {Height}; width: {Width}");

        if (!string.IsNullOrWhiteSpace(Title))
        {
            builder.OpenElement(3, "p");
            builder.AddAttribute(4, "class", "text-center text-black fw-bold mb-1");
            builder.AddContent(5, Title);
            builder.CloseElement();
        }

        builder.OpenElement(6, "canvas");
        builder.AddAttribute(7, "id", Id);
        builder.CloseElement();

        builder.CloseElement();
    }
}
