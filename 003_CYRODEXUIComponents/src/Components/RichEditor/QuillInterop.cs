/*
 * Thin static wrappers that let Blazor components drive a JavaScript rich-text editor through
 * IJSRuntime. Each method passes a rendered element reference, plus any extra arguments, to one
 * fixed JavaScript function named by the constants below. It returns the interop ValueTask as is,
 * without awaiting, catching or converting anything. An ElementReference is only filled in after
 * its element has rendered, so callers belong in OnAfterRenderAsync or later.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace CYRODEX.UI.Components.Components.RichEditor;
public static class QuillInterop
{
    /// <summary>
    /// Interop resolves these dotted identifiers from the browser's global window scope, so the
    /// QuillFunctions object must exist there when a call runs. If it does not, the failure shows
    /// up as a JSException when the returned ValueTask is awaited.
    /// </summary>
    const string strCreateQuill = "QuillFunctions.createQuill";
    const string strGetText = "QuillFunctions.getQuillText";
    const string strGetHTML = "QuillFunctions.getQuillHTML";
    const string strGetContent = "QuillFunctions.getQuillContent";
    const string strLoadQuillContent = "QuillFunctions.loadQuillContent";
    const string strEnableQuillEditor = "QuillFunctions.enableQuillEditor";
    const string strSetQuillHTML = "QuillFunctions.setQuillHTML";
    const string setSelection = "QuillFunctions.setSelection";
    const string getSelection = "QuillFunctions.getSelection";
    const string focus = "QuillFunctions.focus";
    const string blur = "QuillFunctions.blur";
    const string insertHtml = "QuillFunctions.insertHtml";
    
    /// <summary>
    /// Arguments go over as a positional JSON array, so their order here must match the parameter
    /// order of the JavaScript function.
    /// </summary>
    internal static ValueTask<object> CreateQuill(IJSRuntime jsRuntime, ElementReference quillElement, ElementReference toolbar, bool readOnly, string placeholder, string theme, string debugLevel)
     {
         return jsRuntime.InvokeAsync<object>(
                strCreateQuill, quillElement, toolbar, readOnly, placeholder, theme, debugLevel);
     }
    internal static ValueTask<string> GetText(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<string>(
           strGetText, quillElement);

    }

    internal static ValueTask<string> GetHTML(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<string>(
           strGetHTML, quillElement);

    }

    internal static ValueTask<string> GetContent(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<string>(
           strGetContent, quillElement);

    }

    internal static ValueTask<object> LoadQuillContent(IJSRuntime jsRuntime, ElementReference quillElement, string Content)
    {
        return jsRuntime.InvokeAsync<object>(
           strLoadQuillContent, quillElement, Content);

    }

    internal static ValueTask<object> EnableQuillEditor(IJSRuntime jsRuntime, ElementReference quillElement, bool mode)
    {
        return jsRuntime.InvokeAsync<object>(
            strEnableQuillEditor, quillElement, mode);

    }

    internal static ValueTask<object> SetHTML(IJSRuntime jsRuntime, ElementReference quillElement, string html)
    {
        return jsRuntime.InvokeAsync<object>(
            strSetQuillHTML, quillElement, html);

    }

    /// <summary>
    /// The range object is serialized with System.Text.Json, so its public properties become the
    /// fields the script receives.
    /// </summary>
    internal static ValueTask<object> SetSelection(IJSRuntime jsRuntime, ElementReference quillElement, object range)
    {
        return jsRuntime.InvokeAsync<object>(
            setSelection, quillElement, range);

    }

    /// <summary>
    /// With object as the result type, the returned selection arrives as a JsonElement rather than
    /// as a typed value.
    /// </summary>
    internal static ValueTask<object> GetSelection(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<object>(
            getSelection, quillElement);

    }

    internal static ValueTask<object> Focus(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<object>(
            focus, quillElement);

    }

    internal static ValueTask<object> Blur(IJSRuntime jsRuntime, ElementReference quillElement)
    {
        return jsRuntime.InvokeAsync<object>(
            blur, quillElement);

    }

    internal static ValueTask<object> InsertHtml(IJSRuntime jsRuntime, ElementReference quillElement, object range, string html)
    {
        return jsRuntime.InvokeAsync<object>(
            insertHtml, quillElement, range, html);

    }
}
