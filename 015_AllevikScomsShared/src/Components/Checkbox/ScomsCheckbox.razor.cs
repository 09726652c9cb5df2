/*
 * Shows a labelled checkbox that copies each change into Checked, reports it through
 * CheckedChanged when a handler is bound, and then re-renders.
 */
using Microsoft.AspNetCore.Components;
namespace Allevik.Scoms.Shared.Components.Checkbox;

public partial class ScomsCheckbox : ComponentBase
{
    [Parameter] public bool Checked { get; set; }
    [Parameter] public EventCallback<bool> CheckedChanged { get; set; }
    [Parameter] public string Id { get; set; } = string.Empty;
    [Parameter] public bool ReadOnly { get; set; }
    [Parameter] public string Label { get; set; } = string.Empty;

    protected override void OnInitialized()
    {
        // A blank Id is replaced with a new GUID so the element always has an identifier after
        // initialization.
        if (string.IsNullOrWhiteSpace(Id))
        {
            Id = Guid.NewGuid().ToString();
        }
    }

    private async Task OnCheckedChangedAsync(ChangeEventArgs e)
    {
        Checked = (bool)e.Value;

        if (CheckedChanged.HasDelegate)
            await CheckedChanged.InvokeAsync(Checked).ConfigureAwait(false);

        await InvokeAsync(StateHasChanged).ConfigureAwait(false);
    }
}
