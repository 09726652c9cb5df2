/*
 * Blazor component that hosts a Quill editor through the QuillInterop wrappers. Markup references
 * fill QuillElement and ToolBar during rendering, so the editor is created in OnAfterRenderAsync
 * on the first render only. Every public method then forwards to one wrapper using the same
 * QuillElement. This means those methods only act on a live editor once that first render has
 * finished.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;

namespace Allevik.Scoms.Shared.Components.RichEditor
{
    public partial class ScomsRichEditor() : ComponentBase
    {
        private ElementReference QuillElement;
        private ElementReference ToolBar;

        [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

        /// <summary>
        /// In this code-behind, ReadOnly, Placeholder, Theme and DebugLevel are sent to the script
        /// only once, at creation. Changing them later does not reconfigure the editor. Use
        /// EnableEditor to switch editing on or off afterwards.
        /// </summary>
        [Parameter] public bool ReadOnly { get; set; } = false;
        [Parameter] public string Placeholder { get; set; } = "Insert text here...";
        [Parameter] public string Theme { get; set; } = "snow";
        [Parameter] public string DebugLevel { get; set; } = "info";
        [Parameter] public string MinHeight { get; set; } = "200px";
        [Parameter] public string MaxHeight { get; set; } = "auto";

        [Parameter] public RenderFragment? EditorContent { get; set; }
        [Parameter] public RenderFragment? ToolbarContent { get; set; }
        /// <summary>
        /// The editor is created only on the first render because element references are not
        /// populated until after rendering. Creating it again on later renders would run
        /// createQuill on the same element again.
        /// </summary>
        protected async override Task OnAfterRenderAsync(bool firstRender)
        {
            if (firstRender)
            {
                await QuillInterop.CreateQuill(JSRuntime, QuillElement, ToolBar, ReadOnly, Placeholder, Theme, DebugLevel);
            }
        }

        public async Task<string> GetText()
        {
            // ConfigureAwait(false) can resume away from the renderer's context. A caller that
            // updates component state after awaiting this should use InvokeAsync to get back onto
            // it.
            return await QuillInterop.GetText(JSRuntime, QuillElement).ConfigureAwait(false);
        }

        public async Task<string> GetHTML()
        {
            return await QuillInterop.GetHTML(JSRuntime, QuillElement).ConfigureAwait(false);
        }

        public async Task<string> GetContent()
        {
            return await QuillInterop.GetContent(JSRuntime, QuillElement).ConfigureAwait(false);
        }

        public async Task LoadContent(string content)
        {
            await QuillInterop.LoadQuillContent(JSRuntime, QuillElement, content).ConfigureAwait(false);
        }

        public async Task EnableEditor(bool mode)
        {
            await QuillInterop.EnableQuillEditor(JSRuntime, QuillElement, mode).ConfigureAwait(false);
        }

        public async Task SetHtmlAsync(string html)
        {
            await QuillInterop.SetHTML(JSRuntime, QuillElement, html).ConfigureAwait(false);
        }

        /// <summary>
        /// With object as the type argument, System.Text.Json returns a JsonElement. That value can
        /// be passed straight back to SetSelection or InsertHtmlAsync.
        /// </summary>
        public async Task<object> GetSelection()
        {
            return await QuillInterop.GetSelection(JSRuntime, QuillElement).ConfigureAwait(false);
        }
        public async Task SetSelection(object range)
        {
            await QuillInterop.SetSelection(JSRuntime, QuillElement, range).ConfigureAwait(false);
        }

        public async Task FocusAsync()
        {
            await QuillInterop.Focus(JSRuntime, QuillElement).ConfigureAwait(false);
        }

        public async Task BlurAsync()
        {
            await QuillInterop.Blur(JSRuntime, QuillElement).ConfigureAwait(false);
        }

        /// <summary>
        /// Despite its name, the text argument is sent to the script as the html parameter of
        /// insertHtml.
        /// </summary>
        public async Task InsertHtmlAsync(object range, string text)
        {
            await QuillInterop.InsertHtml(JSRuntime, QuillElement, range, text).ConfigureAwait(false);
        }
    }
}
