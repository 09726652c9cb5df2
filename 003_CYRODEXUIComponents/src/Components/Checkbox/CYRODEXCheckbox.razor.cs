/*
 * Renders a checkbox input with an optional label, keeping its own Checked value in step with the
 * browser and reporting each change through CheckedChanged so a parent can bind to it. When Id is
 * blank, a GUID is generated once, which gives the label's for attribute a target.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace CYRODEX.UI.Components.Components.Checkbox;

public class CYRODEXCheckbox : ComponentBase
{
    [Parameter]
    public string? AccentColor { get; set; }

    [Parameter]
    public bool Checked { get; set; }

    [Parameter]
    public EventCallback<bool> CheckedChanged { get; set; }

    [Parameter]
    public string Label { get; set; } = string.Empty;

    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public bool ReadOnly { get; set; }

    protected override void OnInitialized()
    {
        if (string.IsNullOrWhiteSpace(Id))
        {
            Id = Guid.NewGuid().ToString();
        }
    }

    private async Task OnCheckedChangedAsync(ChangeEventArgs e)
    {
        // A checkbox change event carries a bool in Value. The local field is set before the
        // parent is notified, so the re-render shows the new state even when no handler is
        // attached.
        Checked = (bool)e.Value!;

        if (CheckedChanged.HasDelegate)
        {
            await CheckedChanged.InvokeAsync(Checked).ConfigureAwait(false);
        }

        InvokeAsync(StateHasChanged);
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "text-nowrap " + (!string.IsNullOrWhiteSpace(Label) ? "d-flex align-items-center gap-1" : ""));

        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "style", "accent-color: " + AccentColor);
        builder.AddAttribute(5, "id", Id);
        builder.AddAttribute(6, "checked", Checked);
        builder.AddAttribute(7, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnCheckedChangedAsync));
        // ReadOnly maps to disabled, so a read-only box also ignores clicks.
        builder.AddAttribute(8, "disabled", ReadOnly);
        builder.CloseElement();

        if (!string.IsNullOrWhiteSpace(Label))
        {
            builder.OpenElement(9, "Label");
            builder.AddAttribute(10, "for", Id);
            builder.AddContent(11, Label);
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
