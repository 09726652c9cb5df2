using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Shared.Components.Radio
{
    public partial class ScomsRadio<T> : ComponentBase
    {
        /// <summary>
        /// The value of the radio button
        /// </summary>
        [Parameter] public T Value { get; set; }

        /// <summary>
        /// Child content of radio button
        /// </summary>
        [Parameter] public RenderFragment ChildContent { get; set; }

        /// <summary>
        /// Parent radio group
        /// </summary>
        [CascadingParameter] public ScomsRadioGroup<T> Parent { get; set; }
        /// <summary>
        /// This id links the label's "for" to the input. For example, group id "abc" and value 3
        /// give "abc_3". Values in one group need distinct string forms, or two inputs share an id.
        /// </summary>
        private string Id => $"{Parent?.Id}_{Value}";

        /// <summary>
        /// Name of the radio button
        /// </summary>
        private string GroupName => Parent?.Id;

        /// <summary>
        /// Checked when the group's selected option equals this radio's value.
        /// </summary>
        private bool IsChecked => Parent is not null && EqualityComparer<T>.Default.Equals(Parent.SelectedOption, Value);

        /// <summary>
        /// Handles the change event asynchronously when the value of a radio button changes,
        /// updating the corresponding parent's state and invoking any subscribers of the change event.
        /// </summary>
        /// <param name="e">An object containing event data related to a changed UI element.</param>
        private async Task HandleChangedAsync(ChangeEventArgs e) => await Parent.HandleChangedAsync(Value)
            .ConfigureAwait(false);

        /// <summary>
        /// Renders the radio input together with its label
        /// </summary>
        /// <param name="builder"></param>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The group is found by cascading type, so a radio must sit inside a
            // ScomsRadioGroup<T> with the same T. Changes are reported through that group.
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex align-items-center");

            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "radio");
            builder.AddAttribute(4, "id", Id);
            // All inputs of one group share this name, so the browser keeps only one of them
            // checked at a time.
            builder.AddAttribute(5, "name", GroupName);
            builder.AddAttribute(6, "value", (object)Value);
            builder.AddAttribute(7, "checked", IsChecked);
            builder.AddAttribute(8, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, HandleChangedAsync));
            builder.CloseElement();
            builder.AddMarkupContent(9, "\n    ");

            builder.OpenElement(10, "label");
            builder.AddAttribute(11, "for", Id);
            builder.AddAttribute(12, "style", "margin-left: 2px!important;");
            builder.AddContent(13, ChildContent);
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}
