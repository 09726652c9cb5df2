/*
 * Builds the list parts of a user screen: a ScomsGrid<T> and two ScomsListViewComponent<TItem>
 * instances. The grid takes a data source, pointer, striping and pagination flags, a page size, a
 * header fragment and a row template that receives a T. Each list view takes a data source and an
 * item template. The item type is inferred from those arguments at each call site.
 */
#pragma warning disable 1591

namespace __Blazor.Allevik.Scoms.Auth.Components.Users.UserComponent
{
    internal static class TypeInference
    {
        /// <summary>
        /// DataSource is IEnumerable&lt;T&gt; and GridRow is RenderFragment&lt;T&gt;, so the
        /// collection and the row template must agree on the item type.
        /// </summary>
        public static void CreateScomsGrid_0<T>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, System.Collections.Generic.IEnumerable<T> __arg0, int __seq1, bool __arg1, int __seq2, int __arg2, int __seq3, bool __arg3, int __seq4, bool __arg4, int __seq5, Microsoft.AspNetCore.Components.RenderFragment __arg5, int __seq6, Microsoft.AspNetCore.Components.RenderFragment<T> __arg6)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.Grid.ScomsGrid<T>>(seq);
            __builder.AddComponentParameter(__seq0, "DataSource", __arg0);
            __builder.AddComponentParameter(__seq1, "PointerEnable", __arg1);
            // PageSize is a plain int with no checks here. Zero or negative values reach the grid
            // as given.
            __builder.AddComponentParameter(__seq2, "PageSize", __arg2);
            __builder.AddComponentParameter(__seq3, "StripedEnable", __arg3);
            __builder.AddComponentParameter(__seq4, "ShowPagination", __arg4);
            __builder.AddComponentParameter(__seq5, "GridHeader", __arg5);
            __builder.AddComponentParameter(__seq6, "GridRow", __arg6);
            __builder.CloseComponent();
        }
        /// <summary>
        /// TItem is fixed by both DataSource and Template. It is inferred separately for this
        /// helper and the next, so the two list views may show different item types.
        /// </summary>
        public static void CreateScomsListViewComponent_1<TItem>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, System.Collections.Generic.IEnumerable<TItem> __arg0, int __seq1, Microsoft.AspNetCore.Components.RenderFragment<TItem> __arg1)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.ListView.ScomsListViewComponent<TItem>>(seq);
            __builder.AddComponentParameter(__seq0, "DataSource", __arg0);
            __builder.AddComponentParameter(__seq1, "Template", __arg1);
            __builder.CloseComponent();
        }
        public static void CreateScomsListViewComponent_2<TItem>(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder, int seq, int __seq0, System.Collections.Generic.IEnumerable<TItem> __arg0, int __seq1, Microsoft.AspNetCore.Components.RenderFragment<TItem> __arg1)
        {
            __builder.OpenComponent<global::Allevik.Scoms.Shared.Components.ListView.ScomsListViewComponent<TItem>>(seq);
            __builder.AddComponentParameter(__seq0, "DataSource", __arg0);
            __builder.AddComponentParameter(__seq1, "Template", __arg1);
            __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
