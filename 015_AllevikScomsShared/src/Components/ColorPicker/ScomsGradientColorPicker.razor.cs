/*
 * Edits a CSS linear or radial gradient held in Value as an ordered list of colour stops plus a
 * type and a direction. Value's setter is the hub: each edit rebuilds the CSS text from the
 * current state and assigns it to Value, whose setter notifies the parent through ValueChanged and
 * parses the text back into type, direction and stops. After the first render the component
 * registers itself with registerColorPickerComponent so script can call HideColorPickerPanelMenu,
 * and Dispose releases that reference.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Components.Radio;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.ColorPicker;

public partial class ScomsGradientColorPicker : ComponentBase, IDisposable
{
    [Inject] public IJSRuntime JSRuntime { get; set; } = null!;

    [Parameter] public string Width { get; set; } = null!;

    [Parameter] public bool ShowInlinePreview { get; set; } = false;
    [Parameter] public bool ShowColorPickerPanel { get; set; } = false;
    [Parameter] public bool EnableAddColorOption { get; set; }
    [Parameter] public bool ShowGradientValue { get; set; } = false;
    [Parameter] public string ColorPreviewWidth { get; set; } = null!;


    private string _value;

    [Parameter]
    public string Value
    {
        get => _value;
        set
        {
            // Returning on an unchanged value keeps assignments that reproduce the current text
            // from notifying the parent and reparsing again.
            if (_value == value) return;
            if (string.IsNullOrWhiteSpace(value))
            {
                value = $"linear-gradient(to right, #ff0000 0%, #0000ff 100%)";
            }
            _value = value;
            ValueChanged.InvokeAsync(value);
            UpdateGradientFromValue(value);
        }
    }

    [Parameter] public EventCallback<string> ValueChanged { get; set; }

    private GradientType GradientType { get; set; }
    private string GradientDirection { get; set; }
    private List<ColorStop> ColorStops { get; set; } = [];

    private string GradientStyle => GetGradientStyle();

    protected override void OnInitialized()
    {
        // An unset or null value shows the default gradient without passing it to the parent,
        // whose null value stands for the configured background.
        UpdateGradientFromValue(string.IsNullOrWhiteSpace(Value) ? "linear-gradient(to right, #ff0000 0%, #0000ff 100%)" : Value);
    }

    private DotNetObjectReference<ScomsGradientColorPicker> objRef;

    public void Dispose() => objRef?.Dispose();

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (firstRender)
        {
            await JSRuntime.InvokeVoidAsync("registerColorPickerComponent",
                objRef = DotNetObjectReference.Create(this)).ConfigureAwait(false);
        }
    }

    private void AddColorStop()
    {
        // The new white stop is appended to the end of the list, and list order, not Position,
        // sets its place in the CSS text.
        ColorStops.Add(new ColorStop { Color = "#ffffff", Position = 50 });
        UpdateGradientStyle();
    }

    private void RemoveColorStop(ColorStop stop)
    {
        // At least two stops are kept; removing from a list of two does nothing.
        if (ColorStops.Count <= 2) return;
        ColorStops.Remove(stop);
        UpdateGradientStyle();
    }

    private void UpdateGradientStyle()
    {
        Value = GetGradientStyle();
    }

    private void TogglePickerPanel()
    {
        ShowColorPickerPanel = !ShowColorPickerPanel;
    }

    [JSInvokable]
    public void HideColorPickerPanelMenu()
    {
        ShowColorPickerPanel = false;
        InvokeAsync(StateHasChanged);
    }

    private string GetGradientStyle()
    {
        // Worked example: stops (#ff0000, 0) and (#0000ff, 100) with direction to right give
        // linear-gradient(to right, #ff0000 0%, #0000ff 100%); including the trailing semicolon,
        // and an unknown type gives an empty string.
        var colorStops = string.Join(", ", ColorStops.Select(stop => $"{stop.Color} {stop.Position}%"));

        return GradientType switch
        {
            GradientType.Linear => $"linear-gradient({GradientDirection}, {colorStops});",
            GradientType.Radial => $"radial-gradient(circle, {colorStops});",
            _ => ""
        };
    }

    private void UpdateGradientFromValue(string value)
    {
        if (string.IsNullOrWhiteSpace(value)) return;
        // Text without the word gradient leaves the current type, direction and stops unchanged.
        if (!value.Contains("gradient")) return;

        var type = value.Split('(')[0];
        GradientType = type switch
        {
            "linear-gradient" => GradientType.Linear,
            "radial-gradient" => GradientType.Radial,
            _ => GradientType.Linear
        };


        // Everything between the first opening and the last closing parenthesis is taken, so a
        // trailing semicolon from GetGradientStyle is dropped; for the example above this gives to
        // right, #ff0000 0%, #0000ff 100%.
        var gradientParams = value.Substring(value.IndexOf('(') + 1, (value.LastIndexOf(')') - value.IndexOf('(') - 1));
        var colorStopsPart = gradientParams.Split(',');

        try
        {
            switch (GradientType)
            {
                case GradientType.Linear:
                    GradientDirection = colorStopsPart[0].Trim();
                    colorStopsPart = colorStopsPart.Skip(1).ToArray();
                    break;
                
                case GradientType.Radial:
                    // A leading circle part is skipped; any other first part is treated as a
                    // colour stop.
                    if (colorStopsPart[0].Trim().Contains("circle"))
                    {
                        colorStopsPart = colorStopsPart.Skip(1).ToArray();
                    }
                    break;
            }

            ColorStops = colorStopsPart.Select(part =>
            {
                var components = part.Trim().Split(' ');
                // Each stop must be exactly a colour and a percentage separated by one space;
                // anything else, or a non-integer position, lands in the catch block.
                if (components.Length != 2)
                {
                    throw new FormatException("Invalid gradient color stop format.");
                }

                return new ColorStop
                {
                    Color = components[0],
                    Position = int.Parse(components[1].Replace("%", ""))
                };
            }).ToList();
        }
        catch (Exception ex)
        {
            // Any parse failure resets the stops to red at 0% and blue at 100%, keeping the parsed
            // type, and then writes the rebuilt text back through Value, which notifies the
            // parent.
            ColorStops = [
                new ColorStop { Color = "#ff0000", Position = 0 },
                new ColorStop { Color = "#0000ff", Position = 100 }
            ];

            UpdateGradientStyle();
        }
    }

    private void OnGradientTypeSelect(GradientType gradientType)
    {
        GradientType = gradientType;
        UpdateGradientStyle();
    }

    private void OnGradientDirectionSelect(string direction)
    {
        GradientDirection = direction;
        UpdateGradientStyle();
    }

    private void OnPositionChanged(ChangeEventArgs changeEventArgs, ColorStop stop)
    {
        if (!int.TryParse(changeEventArgs?.Value?.ToString(), out var value)) return;
        stop.Position = value;
        UpdateGradientStyle();
    }

    private void OnColorChanged(ChangeEventArgs changeEventArgs, ColorStop stop)
    {
        stop.Color = changeEventArgs?.Value?.ToString()!;
        UpdateGradientStyle();
    }

    private class ColorStop
    {
        public string Color { get; set; } = null!;
        public int Position { get; set; }
    }
}
