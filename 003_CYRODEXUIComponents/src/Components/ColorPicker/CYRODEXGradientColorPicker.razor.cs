/*
 * Edits a CSS linear or radial gradient string through a dropdown panel that offers a type radio
 * group, a direction list for linear gradients, and a color input plus a position slider for each
 * stop. Value is the source of truth. Each edit sets Value to a string built from the current
 * stops, and the Value setter raises ValueChanged and parses that string back into GradientType,
 * GradientDirection and ColorStops. Parsing splits the text between the outer parentheses on
 * top-level commas, and falls back to a #ff0000 to #0000ff pair when a stop cannot be read. A
 * script registered after the first render can close the panel through HideColorPickerPanelMenu.
 */
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.UI.Components.Components.DropDownList;
using CYRODEX.UI.Components.Components.Radio;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.ColorPicker;

public class CYRODEXGradientColorPicker : ComponentBase
{
    /// <summary>
    /// Each ColorStop is one stop as shown in the panel. Position is a whole percentage, and the
    /// range slider caps it at 100.
    /// </summary>
    private class ColorStop
    {
        public string? Color { get; set; }
        public int Position { get; set; }
    }

    [Inject]
    public IJSRuntime JSRuntime { get; set; }

    [Parameter]
    public string Width { get; set; } = "500px";


    [Parameter]
    public bool ShowInlinePreview { get; set; } = false;


    [Parameter]
    public bool ShowColorPickerPanel { get; set; } = false;

    [Parameter]
    public bool EnableAddColorOption { get; set; } = false;

    [Parameter]
    public bool ShowGradientValue { get; set; } = false;

    [Parameter]
    public string ColorPreviewWidth { get; set; } = "70px";

    /// <summary>
    /// This default is used at start and whenever Value is set to a blank string.
    /// </summary>
    private string? _value = "linear-gradient(to right, #ff0000 0%, #0000ff 100%)";

    [Parameter]
    public string? Value
    {
        get => _value;
        set
        {
            // Equal strings return early, so setting the same value raises no ValueChanged and
            // triggers no re-parse.
            if (_value == value) return;
            
            if (string.IsNullOrWhiteSpace(value)) value = "linear-gradient(to right, #ff0000 0%, #0000ff 100%)";

            _value = value;
            // Every accepted change, including those made from inside the component, is reported
            // to the parent and then parsed back. As a result, ColorStops is replaced by fresh
            // objects after each edit.
            ValueChanged.InvokeAsync(value);
            UpdateGradientFromValue(); // Ensure UI updates
        }
    }

    [Parameter]
    public EventCallback<string> ValueChanged { get; set; }

    /// <summary>
    /// Parsing only ever produces Linear or Radial, and the panel offers only these two.
    /// </summary>
    private GradientType GradientType { get; set; }

    private List<string> GradientDirections { get; } =
    [
        "to right",
        "to left",
        "to bottom",
        "to top",
        "to bottom right",
        "to bottom left",
        "to top right",
        "to top left"
    ];

    /// <summary>
    /// Parsing a radial value leaves this untouched, so switching from radial back to linear
    /// restores the last direction.
    /// </summary>
    private string? GradientDirection { get; set; }

    private List<ColorStop> ColorStops { get; set; } = [];

    private string GradientStyle => GetGradientStyle();

    protected override void OnInitialized()
    {
        // This is seeded with the first direction before parsing; a linear Value then replaces it
        // with its own first part.
        GradientDirection = GradientDirections.FirstOrDefault();
        UpdateGradientFromValue();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Passes a reference to this instance so the script can call HideColorPickerPanelMenu, the
        // only method here marked JSInvokable.
        if (firstRender) await JSRuntime.InvokeVoidAsync("registerColorPickerComponent", DotNetObjectReference.Create(this)).ConfigureAwait(false);
    }

    private void AddColorStop()
    {
        // New stops are appended as #ffffff at 50%, so they come last in the generated string even
        // though their position is in the middle.
        ColorStops.Add(new ColorStop { Color = "#ffffff", Position = 50 });
        UpdateGradientStyle();
    }

    private void RemoveColorStop(ColorStop stop)
    {
        // The two-stop minimum matches the render, which shows remove buttons only when there are
        // more than two stops.
        if (ColorStops.Count <= 2) // Maintain at least 2 stops
            return;

        ColorStops.Remove(stop);
        UpdateGradientStyle();
    }

    private void UpdateGradientStyle()
    {   
        // Writing Value goes through the setter, which notifies the parent and re-parses the
        // result.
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
        // The call arrives from script, so the re-render is queued through InvokeAsync onto the
        // component's dispatcher.
        InvokeAsync(StateHasChanged);
    }

    private string GetGradientStyle()
    {
        // For example, stops #ff0000 at 0 and #0000ff at 100 with "to right" give
        // "linear-gradient(to right, #ff0000 0%, #0000ff 100%);". The trailing semicolon stays in
        // Value, and parsing ignores it because only the text between the first '(' and the last
        // ')' is read. Any other type yields an empty string, which the Value setter replaces with
        // the default.
        var colorStops = string.Join(", ", ColorStops.Select(stop => $"{stop.Color} {stop.Position}%"));
        return GradientType switch
        {
            GradientType.Linear => $"linear-gradient({GradientDirection}, {colorStops});",
            GradientType.Radial => $"radial-gradient(circle, {colorStops});",
            _ => ""
        };
    }

    private void UpdateGradientFromValue()
    {
        // Blank values, and strings that do not contain "gradient", leave the current type,
        // direction and stops unchanged.
        if (string.IsNullOrWhiteSpace(Value)) return;

        if (!Value.Contains("gradient")) return;

        // Detect the gradient type
        var gradientTypeString = Value.Split('(')[0];
        // The text before the first '(' picks the type. Any prefix other than radial-gradient,
        // including repeating-linear-gradient, is treated as linear.
        GradientType = gradientTypeString switch
        {
            "linear-gradient" => GradientType.Linear,
            "radial-gradient" => GradientType.Radial,
            _ => GradientType.Linear
        };

        // Extract direction and color stops
        var valueParts = SplitTopLevel(Value.Substring(Value.IndexOf('(') + 1, Value.LastIndexOf(')') - Value.IndexOf('(') - 1));
        try
        {
            switch (GradientType)
            {
                case GradientType.Linear:
                    // For linear gradients the first part is taken as the direction and the rest
                    // as stops, so a linear value is expected to begin with a direction.
                    GradientDirection = valueParts[0].Trim();
                    valueParts = valueParts.Skip(1).ToArray();
                    break;

                case GradientType.Radial:
                    // A radial shape part is dropped only when it contains "circle"; otherwise the
                    // first part is read as a stop.
                    if (valueParts[0].Trim().Contains("circle"))
                    {
                        // Skip the first part if it's "circle"
                        valueParts = valueParts.Skip(1).ToArray();
                    }

                    break;
            }

            // By this point valueParts holds only the stops, so its Length is the stop count used
            // for default positions.
            ColorStops = valueParts.Select((part, index) =>
            {
                var text = part.Trim();
                // Each stop is a color with an optional percentage position, for example "#ff0000 0%".
                // An empty stop goes to the catch below.
                if (text.Length == 0)
                    throw new FormatException("Invalid gradient color stop format.");

                var lastSpace = text.LastIndexOf(' ');
                // A position is read only when the text ends in '%' and has a space before it. For
                // example, "#ff0000 25.6%" gives lastSpace 7, number text "25.6" and position 26,
                // while "#ff0000" alone keeps the whole text as the color.
                var hasPosition = lastSpace > 0 && text.EndsWith('%');
                // Stops without a position are spread by index with integer division: three stops
                // get 0, 50 and 100, and four get 0, 33, 66 and 100. The first stop is always 0,
                // so a single stop never divides by zero.
                return new ColorStop
                {
                    Color = hasPosition ? text.Substring(0, lastSpace).TrimEnd() : text,
                    Position = hasPosition
                        ? (int)Math.Round(double.Parse(text.Substring(lastSpace + 1, text.Length - lastSpace - 2), CultureInfo.InvariantCulture))
                        : (index == 0 ? 0 : index * 100 / (valueParts.Length - 1))
                };
            }).ToList();
        }
        catch (Exception)
        {
            // An exception while reading the direction or the stops, such as an empty stop or a
            // number that fails to parse, resets to two stops. UpdateGradientStyle then writes
            // that pair back to Value, which parses again without error.
            ColorStops =
            [
                new ColorStop { Color = "#ff0000", Position = 0 },
                new ColorStop { Color = "#0000ff", Position = 100 }
            ];
            UpdateGradientStyle();
        }
    }

    /// <summary>
    /// Splits on commas at parenthesis depth zero. For example, "to right, rgb(255, 0, 0) 0%, #00f
    /// 100%" gives "to right", " rgb(255, 0, 0) 0%" and " #00f 100%". Parts keep their spaces for
    /// the caller to trim, and text with no comma comes back as one part.
    /// </summary>
    private static string[] SplitTopLevel(string text)
    {
        var parts = new List<string>();
        var depth = 0;
        var start = 0;
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] == '(') depth++;
            else if (text[i] == ')') depth--;
            else if (text[i] == ',' && depth == 0)
            {
                parts.Add(text.Substring(start, i - start));
                start = i + 1;
            }
        }
        parts.Add(text.Substring(start));
        return parts.ToArray();
    }

    private void OnGradientTypeSelect(GradientType gradientType)
    {
        // Changing the type rebuilds Value from the same stops, keeping GradientDirection for a
        // later switch back to linear.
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
        // Slider input that does not parse as an integer is ignored, leaving the stop and Value
        // unchanged.
        if(!int.TryParse(changeEventArgs?.Value?.ToString(), out var position))return;
        stop.Position = position;
        UpdateGradientStyle();
    }

    private void OnColorChanged(ChangeEventArgs changeEventArgs, ColorStop stop)
    {   
        // This runs on oninput, so Value follows the color picker while a color is still being
        // chosen.
        stop.Color = changeEventArgs?.Value?.ToString();
        UpdateGradientStyle();
    }

    /// <summary>
    /// Any click on the header row toggles the panel, and the panel's markup is built only while
    /// ShowColorPickerPanel is true.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "position-relative");
        builder.AddAttribute(2, "style", $"width: {Width};");
        builder.AddAttribute(3, "id", "colorPicker");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "d-flex gap-1 align-items-center");
        builder.AddAttribute(6, "style", $"width: {Width};");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, TogglePickerPanel));
        if (ShowGradientValue)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "input-group");
            builder.AddAttribute(10, "style", "cursor: pointer;");
            builder.AddMarkupContent(11, "<span class=\"input-group-text\" id=\"basic-addon1\"><i class=\"fa fa-eyedropper\"></i></span>");
            builder.OpenElement(12, "input");
            builder.AddAttribute(13, "type", "text");
            builder.AddAttribute(14, "class", "form-control form-control-sm");
            builder.AddAttribute(15, "readonly");
            // The read-only text box shows GradientStyle, which rebuilds the string from the stops
            // on every read.
            builder.AddAttribute(16, "value", GradientStyle);
            builder.CloseElement();
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(17, "<div><span class=\"input-group-text\"><i class=\"fa fa-eyedropper\"></i></span></div>");
        }

        if (ShowInlinePreview)
        {
            builder.OpenElement(18, "div");
            // The inline swatch puts the generated string, with its trailing semicolon, straight
            // into the background property.
            builder.AddAttribute(19, "style", $"background: {GradientStyle}; height: 30px; width: {ColorPreviewWidth};");
            builder.CloseElement();
        }
        builder.CloseElement();

        if (ShowColorPickerPanel)
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "bg-white position-absolute w-100 p-2 color_picker_container shadow-lg rounded-1");
            builder.AddAttribute(22, "style", $"top: 35px; left: 0; max-width: 400px; width: {Width}; z-index: 200; max-height: 500px; overflow-y: auto");

            builder.OpenElement(23, "div");
            builder.AddAttribute(24, "class", "mb-2");
            // Picking a radio sets GradientType and rewrites Value, and the direction list below
            // is rendered only for linear.
            builder.OpenComponent<CYRODEXRadioGroup<GradientType>>(25);
            builder.AddComponentParameter(26, "SelectedOption", GradientType);
            builder.AddComponentParameter(27, "SelectedOptionChanged", EventCallback.Factory.Create<GradientType>(this, OnGradientTypeSelect));
            builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(radioBuilder =>
            {
                radioBuilder.OpenComponent<CYRODEXRadio<GradientType>>(29);
                radioBuilder.AddComponentParameter(30, "Value", GradientType.Linear);
                radioBuilder.AddComponentParameter(31, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(32, "Linear")));
                radioBuilder.CloseComponent();

                radioBuilder.OpenComponent<CYRODEXRadio<GradientType>>(33);
                radioBuilder.AddComponentParameter(34, "Value", GradientType.Radial);
                radioBuilder.AddComponentParameter(35, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(36, "Radial")));
                radioBuilder.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();

            if (GradientType == GradientType.Linear)
            {
                builder.OpenElement(37, "div");
                builder.AddAttribute(38, "class", "mb-2");
                builder.OpenComponent<CYRODEXDropdownList<string, string>>(39);
                builder.AddComponentParameter(42, "DataSource", GradientDirections);
                builder.AddComponentParameter(43, "SelectedValue", GradientDirection);
                builder.AddComponentParameter(44, "SelectedValueChanged", EventCallback.Factory.Create<string>(this, OnGradientDirectionSelect));
                builder.AddComponentParameter(45, "GetItemText", (Func<string, string>)(item => item));
                builder.AddComponentParameter(46, "GetItemValue", (Func<string, string>)(item => item));
                builder.AddComponentParameter(47, "EnableFilter", true);
                builder.AddComponentParameter(48, "FloatingLabel", true);
                builder.AddComponentParameter(49, "Label", "Gradient Direction");
                builder.AddComponentParameter(50, "Placeholder", "Select Gradient Direction");
                builder.CloseComponent();
                builder.CloseElement();
            }

            builder.OpenElement(51, "div");
            builder.AddAttribute(52, "class", "mb-2");
            // Each handler captures its own stop object. Because every edit re-parses Value into
            // new stops, the re-render that follows binds the handlers to the new objects.
            foreach (var stop in ColorStops)
            {
                builder.OpenElement(53, "div");
                builder.AddAttribute(54, "class", "d-flex gap-1 align-items-center mb-1");

                builder.OpenElement(55, "input");
                builder.AddAttribute(56, "type", "color");
                builder.AddAttribute(57, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnColorChanged(e, stop)));
                builder.AddAttribute(58, "style", "width: 80px");
                builder.AddAttribute(59, "value", BindConverter.FormatValue(stop.Color));
                builder.AddAttribute(60, "onchange", EventCallback.Factory.CreateBinder(this, (string? value) => stop.Color = value, stop.Color));
                // This marks value as the attribute the onchange binder updates, so the renderer
                // keeps the input's value in step with the stop.
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();

                builder.OpenElement(61, "input");
                builder.AddAttribute(62, "type", "range");
                builder.AddAttribute(63, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, e => OnPositionChanged(e, stop)));
                builder.AddAttribute(64, "class", "flex-grow-1");
                builder.AddAttribute(65, "max", "100");
                builder.AddAttribute(66, "value", BindConverter.FormatValue(stop.Position));
                builder.AddAttribute(67, "onchange", EventCallback.Factory.CreateBinder(this, (int value) => stop.Position = value, stop.Position));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();

                builder.AddContent(68, "(");
                builder.AddContent(69, stop.Position);
                builder.AddMarkupContent(70, "%)");

                if (ColorStops.Count > 2)
                {
                    builder.OpenElement(71, "button");
                    builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveColorStop(stop)));
                    builder.AddAttribute(73, "class", "btn btn-sm btn-danger");
                    builder.AddMarkupContent(74, "<i class=\"fa fa-multiply\"></i>");
                    builder.CloseElement();
                }
                builder.CloseElement();
            }
            builder.CloseElement();

            if (EnableAddColorOption)
            {
                builder.OpenElement(75, "button");
                builder.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddColorStop));
                builder.AddAttribute(77, "class", "btn btn-sm w-100 date-filter-btn");
                builder.AddMarkupContent(78, "<i class=\"fa fa-plus\"></i> Add Color");
                builder.CloseElement();
            }

            builder.AddMarkupContent(79, "<lable class=\"mt-2\">Preview:</lable>");
            builder.OpenElement(80, "div");
            builder.AddAttribute(81, "class", "gradient-preview");
            // The large preview calls GetGradientStyle directly and gets the same string that
            // GradientStyle returns.
            builder.AddAttribute(82, "style", "background: " + GetGradientStyle());
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();

        // The preview box styles are emitted as a style block inside each instance's markup.
        builder.AddMarkupContent(83, "<style>\n    .gradient-preview {\n        width: 100%;\n        height: 150px;\n        border: 1px solid #ccc;\n    }\n</style>");
    }
}
