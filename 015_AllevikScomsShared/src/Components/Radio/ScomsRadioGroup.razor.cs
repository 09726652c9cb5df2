using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Shared.Components.Radio
{
    public class ScomsRadioGroup<T> : ComponentBase
    {
        /// <summary>
        /// Flag to determine the border display of the radio group
        /// </summary>
        [Parameter] public bool EnableBorder { get; set; } = false;

        /// <summary>
        /// Event callback to be invoked when the selected option changes
        /// </summary>
        [Parameter] public EventCallback<T> SelectedOptionChanged { get; set; }

        /// <summary>
        /// The currently selected option
        /// </summary>
        [Parameter] public T SelectedOption { get; set; }

        /// <summary>
        /// Child component of the radio group
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// CSS classes to be applied to the child component
        /// </summary>
        [Parameter] public string CssClass { get; set; }

        /// <summary>
        /// Unique ID for the radio group
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// OnInitialized runs once per instance, so this GUID stays stable across re-renders.
        /// Because it is unique per group, radios in two groups on one page get different names and
        /// don't uncheck each other.
        /// </summary>
        protected override void OnInitialized() => Id = Guid.NewGuid().ToString();

        /// <summary>
        /// Handles the changed event asynchronously for the given value.
        /// </summary>
        /// <param name="value">The new value to be assigned.</param>
        /// <returns>An asynchronous task that represents the operation.</returns>
        public async Task HandleChangedAsync(T value)
        {
            // The value is stored before notifying, so the group holds the new pick even when no
            // parent handles SelectedOptionChanged.
            SelectedOption = value;
            await SelectedOptionChanged.InvokeAsync(value).ConfigureAwait(false);
        }

        /// <summary>
        /// Cascades this group to its radio buttons and renders the container
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Children receive this instance itself, which lets them call HandleChangedAsync
            // directly.
            builder.OpenComponent<CascadingValue<ScomsRadioGroup<T>>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(3, "div");
                // A null CssClass just leaves the base classes "d-flex gap-2".
                content.AddAttribute(4, "class", "d-flex gap-2 " + CssClass);
                content.AddAttribute(5, "style", EnableBorder ? "border: 1px solid lightgray; border-radius: 5px" : "");
                content.AddContent(6, ChildContent);
                content.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
