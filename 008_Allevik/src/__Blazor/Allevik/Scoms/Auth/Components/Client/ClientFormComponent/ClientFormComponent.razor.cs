/*
 * Holds two generic helpers that place a ScomsNumericTextBox<T> into a render tree, with T
 * inferred from the Value and ValueChanged arguments at each call site. The caller supplies one
 * sequence number for the component and one for each parameter. Each helper opens the component,
 * sets Label, Placeholder, Value and ValueChanged in that order, then closes it.
 */
#pragma warning disable 1591

namespace __Blazor.Allevik.Scoms.Auth.Components.Client.ClientFormComponent
{
    internal static class TypeInference
    {
        /// <summary>
        /// Value and ValueChanged share T, so the bound value and the change callback must carry
        /// the same type, or the call will not compile.
        /// </summary>
        public static void CreateScomsNumericTextBox_0<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, string __arg1, int __seq2, T __arg2, int __seq3, Microsoft.AspNetCore.Components.EventCallback<T> __arg3)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<T>>(seq);
            // Sequence numbers are passed in rather than fixed here, so the render-tree diff
            // matches these frames by the positions the caller assigns.
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Placeholder", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "ValueChanged", __arg3);
            __builder.CloseComponent();
        }
        /// <summary>
        /// Same body as CreateScomsNumericTextBox_0. T is inferred separately for each generic
        /// method, so the two boxes may bind different numeric types, such as int and decimal.
        /// </summary>
        public static void CreateScomsNumericTextBox_1<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, string __arg0, int __seq1, string __arg1, int __seq2, T __arg2, int __seq3, Microsoft.AspNetCore.Components.EventCallback<T> __arg3)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.NumericTextBox.ScomsNumericTextBox<T>>(seq);
            __builder.AddComponentParameter(__seq0, "Label", __arg0);
            __builder.AddComponentParameter(__seq1, "Placeholder", __arg1);
            __builder.AddComponentParameter(__seq2, "Value", __arg2);
            __builder.AddComponentParameter(__seq3, "ValueChanged", __arg3);
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
