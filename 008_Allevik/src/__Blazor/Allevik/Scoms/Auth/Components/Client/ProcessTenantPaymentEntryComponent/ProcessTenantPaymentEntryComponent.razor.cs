/*
 * Builds the pieces of a payment-entry form: a ScomsRadioGroup<T>, ScomsRadio<T> options and two
 * kinds of ScomsNumericTextBox<T>. The group takes the selected option, a callback for changes and
 * its options as ChildContent. Each radio carries a Value and a content fragment. One text box is
 * a display-style box that has ReadOnly and no change callback. The other is editable, reports
 * changes through ValueChanged and can show a required marker.
 */
#pragma warning disable 1591

namespace __Blazor.Allevik.Scoms.Auth.Components.Client.ProcessTenantPaymentEntryComponent
{
    internal static class TypeInference
    {
        /// <summary>
        /// SelectedOption and SelectedOptionChanged share T, so the selected value and the update
        /// callback have the same type. The radio options reach the group only through the
        /// ChildContent fragment.
        /// </summary>
        public static void CreateScomsRadioGroup_0<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, Microsoft.AspNetCore.Components.EventCallback<T> __arg1, int __seq2, Microsoft.AspNetCore.Components.RenderFragment __arg2)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.Radio.ScomsRadioGroup<T>>(seq);
            __builder.AddComponentParameter(__seq0, "SelectedOption", __arg0);
            __builder.AddComponentParameter(__seq1, "SelectedOptionChanged", __arg1);
            __builder.AddComponentParameter(__seq2, "ChildContent", __arg2);
            __builder.CloseComponent();
        }
        /// <summary>
        /// An option receives just its Value and a content fragment. Which option is selected is
        /// held by the enclosing group, not passed here.
        /// </summary>
        public static void CreateScomsRadio_1<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, Microsoft.AspNetCore.Components.RenderFragment __arg1)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.Radio.ScomsRadio<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
            __builder.CloseComponent();
        }
        public static void CreateScomsRadio_2<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, T __arg0, int __seq1, Microsoft.AspNetCore.Components.RenderFragment __arg1)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.Radio.ScomsRadio<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Value", __arg0);
            __builder.AddComponentParameter(__seq1, "ChildContent", __arg1);
            __builder.CloseComponent();
        }
        /// <summary>
        /// No ValueChanged is passed, so this box has no callback for reporting edits back. T is
        /// inferred from Value alone, and ReadOnly is set by the caller.
        /// </summary>
        public static void CreateScomsNumericTextBox_3<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, bool __arg1, int __seq2, string __arg2, int __seq3, T __arg3)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "ReadOnly", __arg1);
            __builder.AddComponentParameter(__seq2, "Placeholder", __arg2);
            __builder.AddComponentParameter(__seq3, "Value", __arg3);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Unlike CreateScomsNumericTextBox_3, this box takes EnableRequiredSymbol and a
        /// ValueChanged callback. Its parameter order differs from the other boxes, but parameters
        /// bind by the name strings, not by position.
        /// </summary>
        public static void CreateScomsNumericTextBox_4<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, bool __arg0, int __seq1, string __arg1, int __seq2, string __arg2, int __seq3, T __arg3, int __seq4, Microsoft.AspNetCore.Components.EventCallback<T> __arg4)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "EnableRequiredSymbol", __arg0);
            __builder.AddComponentParameter(__seq1, "Label", __arg1);
            __builder.AddComponentParameter(__seq2, "Placeholder", __arg2);
            __builder.AddComponentParameter(__seq3, "Value", __arg3);
            __builder.AddComponentParameter(__seq4, "ValueChanged", __arg4);
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
