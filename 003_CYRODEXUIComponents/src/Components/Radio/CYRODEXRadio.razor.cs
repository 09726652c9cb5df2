/*
 * A radio option gets its group through a cascading parameter and uses the group's Id as its name.
 * It shows as checked when its Value equals the group's SelectedOption, and it passes its Value to
 * the group on change.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace CYRODEX.UI.Components.Components.Radio
{
    public partial class CYRODEXRadio<T>
    {
        [Parameter]
        public T? Value { get; set; }

        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        [Parameter]
        public string? AccentColor { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [CascadingParameter]
        public CYRODEXRadioGroup<T>? Parent { get; set; }

        private readonly string _id = Guid.NewGuid().ToString();

        private string Id
        {
            get
            {
                return _id;
            }
        }

        private string? GroupName => Parent?.Id;

        /// <summary>
        /// Uses the default comparer: for int, a SelectedOption of 2 and a Value of 2 give true.
        /// Without a group, this is false.
        /// </summary>
        private bool IsChecked => Parent is not null && EqualityComparer<T>.Default.Equals(Parent.SelectedOption, Value);

        private async Task HandleChangedAsync(ChangeEventArgs e)
        {
            // The change event's data is ignored and this option's own Value is sent instead.
            // Without an enclosing group, this throws.
            await Parent!.HandleChangedAsync(Value!).ConfigureAwait(false);
        }
    }
}
