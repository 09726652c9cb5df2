/*
 * Acts as the parent of the radio options: it gives them a shared name through Id, records the
 * option a child selects, and reports it.
 */
using Microsoft.AspNetCore.Components;

namespace CYRODEX.UI.Components.Components.Radio
{
    public partial class CYRODEXRadioGroup<T>
    {
        [Parameter]
        public EventCallback<T?> SelectedOptionChanged { get; set; }

        [Parameter]
        public T? SelectedOption { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public bool EnableBorder { get; set; } = false;

        [Parameter]
        public string? CssClass { get; set; }

        public string Id { get; set; } = null!;

        protected override void OnInitialized()
        {
            // Set once at initialization, so the group name stays fixed for the component's
            // lifetime.
            Id = Guid.NewGuid().ToString();
        }

        public async Task HandleChangedAsync(T value)
        {
            // The value is stored before the callback, so the group shows the choice even if the
            // caller does not bind SelectedOption.
            this.SelectedOption = value;
            await SelectedOptionChanged.InvokeAsync(value).ConfigureAwait(false);
        }
    }
}
