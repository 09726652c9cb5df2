/*
 * Builds a chart from DataSource by reading each item's XName property as a label and its YName or
 * YNames properties as values, all by reflection. These are packed with axis, legend and sizing
 * options into one configuration object, which is sent to the JavaScript function displayChart
 * with this instance's Id. The chart is drawn after the first render and redrawn when DataSource
 * or ChartType changes.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.Chart;
public partial class ScomsChart<TItem>
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter] public string? Title { get; set; }
    [Parameter] public string XAxisTitle { get; set; } = null!;
    [Parameter] public string YAxisTitle { get; set; } = null!;
    [Parameter] public IEnumerable<TItem> DataSource { get; set; } = null!;
    [Parameter] public string Height { get; set; } = "100%";
    [Parameter] public string Width { get; set; } = "100%";
    [Parameter] public List<string> YNames { get; set; } = [];
    [Parameter] public string XName { get; set; } = string.Empty;
    [Parameter] public string YName { get; set; } = string.Empty;
    [Parameter] public string ChartType { get; set; } = "bar"; // "line", "bar", "pie", "doughnut", etc.
    [Parameter] public Dictionary<string, string> Colors { get; set; } = new();
    private string Id { get; set; } = Guid.NewGuid().ToString();

    private IEnumerable<TItem>? _previousDataSource;
    private string? _previousChartType;

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await InitializeChartAsync().ConfigureAwait(false);
        }
    }

    protected override async Task OnParametersSetAsync()
    {
        // DataSource is compared with its own Equals, which for lists and arrays is reference
        // equality, so items changed inside the same collection do not trigger a redraw; a new
        // collection or a new ChartType does.
        if (!EqualityComparer<IEnumerable<TItem>>.Default.Equals(DataSource, _previousDataSource) || !string.Equals(ChartType, _previousChartType))
        {
            await Task.Delay(100).ConfigureAwait(false);
            await InitializeChartAsync().ConfigureAwait(false);
            _previousDataSource = DataSource;
            _previousChartType = ChartType;
        }
    }
    private async Task InitializeChartAsync()
    {
        if (DataSource == null) { return; }

        var chartType = ChartType;
        // The Select is lazy and is only evaluated when the configuration is serialized for the
        // JavaScript call; an item lacking the XName property yields a null label.
        var labels = DataSource?.Select(item => item.GetType().GetProperty(XName)?.GetValue(item));

        // With no YNames, one dataset is built from YName and takes every Colors value as its
        // colour list; otherwise each name gets its own dataset coloured only by its own Colors
        // entry, e.g. YNames [Sales, Cost] with Colors {Sales: #f00} gives Sales [#f00] and Cost
        // null.
        var datasets = YNames.Count == 0 ? new[]{new 
        { 
            label = ChartType is "pie" or "doughnut" ? YName : YAxisTitle,
            data = DataSource?.Select(item => item.GetType().GetProperty(YName)?.GetValue(item)),
            backgroundColor = Colors.Any() ? Colors.Values.ToArray() : null,
            borderWidth = 1
        }} : YNames.Select(yName => new
        {
            label = yName,
            data = DataSource?.Select(item => item.GetType().GetProperty(yName)?.GetValue(item)),
            backgroundColor = Colors.ContainsKey(yName) ? new[] { Colors[yName] } : null,
            borderWidth = 1
        });

        var data = new { labels, datasets };

        // Pie and doughnut charts get no axes; an axis title is displayed only when its text is
        // non-empty.
        var scales = ChartType is "pie" or "doughnut" ? null : new
        {
            x = new
            {
                title = new
                {
                    display = !string.IsNullOrEmpty(XAxisTitle),
                    text = XAxisTitle,
                    font = new { size = 14, weight = "bold" }
                }
            },
            y = new
            {
                title = new
                {
                    display = !string.IsNullOrEmpty(YAxisTitle),
                    text = YAxisTitle,
                    font = new { size = 14, weight = "bold" }
                }
            }
        };

        var options = new
        {
            scales,
            responsive = true,
            maintainAspectRatio = false,
            tension = 2,
            plugins = new
            {
                legend = new
                {
                    display = ChartType is "pie" or "doughnut" or "line"
                }
            }
        };

        var chartConfig = new
        {
            type = chartType,
            data,
            options
        };

        await JSRuntime.InvokeVoidAsync("displayChart", chartConfig, Id).ConfigureAwait(false);
    }
}
