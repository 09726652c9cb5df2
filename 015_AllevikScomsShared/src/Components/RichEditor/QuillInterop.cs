/*
 * Exposes the JavaScript functions under the global QuillFunctions object as typed .NET calls for
 * the rich editor component. Each wrapper passes the editor's ElementReference first and then its
 * own arguments, in the order the script function takes them. No wrapper awaits anything. Each
 * returns the ValueTask from IJSRuntime.InvokeAsync, so awaiting it and handling script errors is
 * up to the caller. In this document, ScomsRichEditor calls CreateQuill once on first render and
 * uses the other calls after that.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.RichEditor;

public static class QuillInterop
{
    /// <summary>
    /// Blazor resolves these identifiers as dotted paths from the browser's window object. Renaming
    /// or moving a script function means changing the matching string here, or the call fails at
    /// run time.
    /// </summary>
    private const string strCreateQuill = "QuillFunctions.createQuill";
    private const string strGetText = "QuillFunctions.getQuillText";
    private const string strGetHTML = "QuillFunctions.getQuillHTML";
    private const string strGetContent = "QuillFunctions.getQuillContent";
    private const string strLoadQuillContent = "QuillFunctions.loadQuillContent";
    private const string strEnableQuillEditor = "QuillFunctions.enableQuillEditor";
    private const string strSetQuillHTML = "QuillFunctions.setQuillHTML";

    /// <summary>
    /// These constants have the same names as the wrapper methods that use them. Each is read only
    /// by its own wrapper.
    /// </summary>
    private const string setSelection = "QuillFunctions.setSelection";
    private const string getSelection = "QuillFunctions.getSelection";
    private const string focus = "QuillFunctions.focus";
    private const string blur = "QuillFunctions.blur";
    private const string insertHtml = "QuillFunctions.insertHtml";

    /// <summary>
    /// The toolbar element and the options are sent as separate positional arguments. Their order
    /// here must match the order of the script function's parameters.
    /// </summary>
    internal static ValueTask<object> CreateQuill(
        IJSRuntime jsRuntime,
        ElementReference quillElement,
        ElementReference toolbar,
        bool readOnly,
        string placeholder,
        string theme,
        string debugLevel)
    {
        // The result is typed as object because the only caller awaits it and discards the value.
        return jsRuntime.InvokeAsync<object>(strCreateQuill, quillElement, toolbar, readOnly, placeholder, theme, debugLevel);
    }

    internal static ValueTask<string> GetText(
        IJSRuntime jsRuntime,
        ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<string>(strGetText, quillElement);
    }

    internal static ValueTask<string> GetHTML(
        IJSRuntime jsRuntime,
        ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<string>(strGetHTML, quillElement);
    }

    /// <summary>
    /// This is typed as string. If the script returns anything that cannot be deserialized as a
    /// JSON string, the awaited call throws.
    /// </summary>
    internal static ValueTask<string> GetContent(
        IJSRuntime jsRuntime,
        ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<string>(strGetContent, quillElement);
    }

    internal static ValueTask<object> LoadQuillContent(IJSRuntime jsRuntime, ElementReference quillElement, string Content)
    {
        return jsRuntime.InvokeAsync<object>(strLoadQuillContent, quillElement, Content);
    }

    internal static ValueTask<object> EnableQuillEditor(IJSRuntime jsRuntime, ElementReference quillElement, bool mode)
    {
        return jsRuntime.InvokeAsync<object>(strEnableQuillEditor, quillElement, mode);
    }

    internal static ValueTask<object> SetHTML(IJSRuntime jsRuntime, ElementReference quillElement, string html)
    {
        return jsRuntime.InvokeAsync<object>(strSetQuillHTML, quillElement, html);
    }
    /// <summary>
    /// The range is serialized to JSON as it is. A null range is sent to the script as null.
    /// </summary>
    internal static ValueTask<object> SetSelection(IJSRuntime jsRuntime, ElementReference quillElement, object? range)
    {
        return jsRuntime.InvokeAsync<object>(setSelection, quillElement, range);
    }
    internal static ValueTask<object> GetSelection(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<object>(getSelection, quillElement);
    }
    internal static ValueTask<object> Focus(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<object>(focus, quillElement);
    }
    internal static ValueTask<object> Blur(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<object>(blur, quillElement);
    }

    /// <summary>
    /// The range comes before the html, matching the order the script function expects.
    /// </summary>
    internal static ValueTask<object> InsertHtml(IJSRuntime jsRuntime, ElementReference quillElement, object? range, string html)
    {
        return jsRuntime.InvokeAsync<object>(insertHtml, quillElement, range, html);
    }
}
