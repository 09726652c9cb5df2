/*
 * Parses JsonString into a Newtonsoft token tree and shows it as indented, color-coded and
 * collapsible text inside a pre/code block. It also draws a line-number gutter and a button that
 * copies the raw string to the clipboard. OnInitialized builds one expanded flag for each nesting
 * depth. RenderJson walks the tree recursively and reads those flags, and its toggle buttons flip
 * one depth's flag and replace RefreshKey so the keyed outer div is rebuilt. A style element at
 * the end carries the layout and token colors, switching some colors by Theme.
 */
using System.Net;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Components.JsonViewer
{
    /// <summary>
    /// A component to display JSON data in a formatted Manner and copy the JSON content to clipboard
    /// </summary>
    public class ScomsJsonViewer : ComponentBase
    {
        /// <summary>
        /// JS Interop Runtime service injection 
        /// </summary>
        [Inject] public IJSRuntime? JSRuntime { get; set; }

        /// <summary>
        /// Notification service injection 
        /// </summary>
        [Inject] public IToastService ToastService { get; set; }

        /// <summary>
        /// String content of the JSON 
        /// </summary>
        [Parameter]
        public string? JsonString { get; set; }

        /// <summary>
        /// Theme of the JSON viewer 
        /// </summary>
        [Parameter]
        public JsonViewerTheme Theme { get; set; } = JsonViewerTheme.Light;

        /// <summary>
        /// Boolean value of whether a particular object or array has been expanded 
        /// </summary>
        private Dictionary<int, bool> VisibilityStates = new();

        /// <summary>
        /// The JSON object from the JSON string 
        /// </summary>
        private JToken? JsonObject => JToken.Parse(JsonString);

        /// <summary>
        /// Key to use when re-rendering the JSON component after toggling its visibility 
        /// </summary>
        public string RefreshKey { get; set; } = Guid.NewGuid().ToString();

        public bool ShowRenderJson { get; set; } = true;

        public List<int> LineNumbers { get; set; } = new List<int>();
        private int lineNumbersCount = 0;

        protected override void OnInitialized()
        {
            // Every depth from 0 to the deepest one gets a true flag, so the tree starts fully
            // expanded; for {"a":[1,2]} maxDepth is 2 and keys 0, 1 and 2 are set.
            int maxDepth = GetMaxDepth(JsonObject, 0);
            VisibilityStates = Enumerable.Range(0, maxDepth + 1)
                .ToDictionary(x => x, _ => true);
        }

        /// <summary>
        /// Returns the greatest depth reached by any leaf, counting an empty object or array as a
        /// leaf at its own depth; in {"a":[1,2]} the root is 0, the array is 1 and its numbers are
        /// 2, giving 2.
        /// </summary>
        private static int GetMaxDepth(JToken token, int depth = 0) => token switch
        {
            JObject objToken => objToken.Properties().Any()
                ? objToken.Properties().Max(p => GetMaxDepth(p.Value, depth + 1))
                : depth,
            JArray arrayToken => arrayToken.Any()
                ? arrayToken.Max(t => GetMaxDepth(t, depth + 1))
                : depth,
            _ => depth
        };

        /// <summary>
        /// Each nested value is added as its own child fragment, so the reused sequence numbers 0
        /// to 11 belong to separate scopes and do not clash during diffing.
        /// </summary>
        private RenderFragment RenderJson(JToken token, int depth = 0) => builder =>
        {
            // Four spaces per level, so at depth 2 the closing bracket gets 8 spaces and each
            // child line gets 12.
            string indent = new string(' ', depth * 4);
            switch (token.Type)
            {
                case JTokenType.Object:
                    // Flags are keyed by depth, not by node, so every object and array at the same
                    // depth expands or collapses together; a depth with no entry counts as
                    // collapsed.
                    var isObjExpanded = VisibilityStates.ContainsKey(depth) && VisibilityStates[depth];
                    builder.OpenElement(0, "button");
                    builder.AddAttribute(1, "class", "toggle-btn");
                    // The lambda captures this call's depth, so the button toggles the flag of the
                    // level it sits on.
                    builder.AddAttribute(2, "onclick",
                        EventCallback.Factory.Create(this, () => ToggleExpansionAsync(depth)));
                    builder.AddMarkupContent(3, isObjExpanded ? "<i class=\"fa fa-angle-down\"></i>" : "<i class=\"fa fa-angle-right\"></i>");
                    builder.CloseElement();
                    builder.AddContent(4, "{\n");
                    if (VisibilityStates.ContainsKey(depth) && VisibilityStates[depth])
                    {
                        var props = ((JObject)token).Properties().ToList();
                        for (int i = 0; i < props.Count; i++)
                        {
                            var prop = props[i];
                            // Names go through HtmlEncode because AddMarkupContent inserts raw
                            // markup; the value follows on the same line, so a nested container's
                            // button and opening bracket come right after the colon.
                            builder.AddMarkupContent(5, indent + "    <span class=\"property\">\"" + WebUtility.HtmlEncode(prop.Name) + "\"</span>: ");
                            builder.AddContent(6, RenderJson(prop.Value, depth + 1));
                            // A comma follows every entry except the last, matching JSON syntax.
                            if (i < props.Count - 1) builder.AddContent(7, ",");
                            builder.AddContent(8, "\n");
                        }
                        builder.AddContent(9, indent + "}");
                    }
                    else
                    {
                        // A collapsed container shows an ellipsis line between its brackets in
                        // place of its children.
                        builder.AddMarkupContent(10, indent + "    <span class=\"property\">...</span>\n");
                        builder.AddContent(11, indent + "}");
                    }
                    break;
                case JTokenType.Array:
                    var isArrayExpanded = VisibilityStates.ContainsKey(depth) && VisibilityStates[depth];
                    builder.OpenElement(0, "button");
                    builder.AddAttribute(1, "class", "toggle-btn");
                    builder.AddAttribute(2, "onclick",
                        EventCallback.Factory.Create(this, () => ToggleExpansionAsync(depth)));
                    builder.AddMarkupContent(3, isArrayExpanded ? "<i class=\"fa fa-angle-down\"></i>" : "<i class=\"fa fa-angle-right\"></i>");
                    builder.CloseElement();
                    builder.AddContent(4, "[\n");
                    if (VisibilityStates.ContainsKey(depth) && VisibilityStates[depth])
                    {
                        for (int i = 0; i < ((JArray)token).Count(); i++)
                        {
                            builder.AddContent(5, indent + "    ");
                            // Array elements get the child indent as plain text, then their own
                            // recursive fragment one level deeper.
                            builder.AddContent(6, RenderJson(token[i], depth + 1));
                            if (i < ((JArray)token).Count() - 1) builder.AddContent(7, ",");
                            builder.AddContent(8, "\n");
                        }
                        builder.AddContent(9, indent + "]");
                    }
                    else
                    {
                        builder.AddMarkupContent(10, indent + "    <span class=\"property\">...</span>\n");
                        builder.AddContent(11, indent + "]");
                    }
                    break;
                case JTokenType.String:
                    // ToString on a string value returns its raw text without quotes, so the
                    // quotes are added here and the text is encoded first because it goes into
                    // markup.
                    builder.AddMarkupContent(0, $"<span class=\"string\">\"{WebUtility.HtmlEncode(token.ToString())}\"</span>");
                    break;
                case JTokenType.Integer:
                case JTokenType.Float:
                    builder.AddMarkupContent(0, $"<span class=\"number\">{token}</span>");
                    break;
                case JTokenType.Boolean:
                    // Formatting.None writes the JSON form, true or false in lower case.
                    builder.AddMarkupContent(0, $"<span class=\"bool\">{token.ToString(Formatting.None)}</span>");
                    break;
                case JTokenType.Null:
                    builder.AddMarkupContent(0, "<span class=\"null\">null</span>");
                    break;
                default:
                    // Any other token type is added as text, which Blazor encodes, with no color
                    // class.
                    builder.AddContent(0, token.ToString());
                    break;
            }
        };

        /// <summary>
        /// A depth with no flag is added as false and at once flipped to true. Flipping a true
        /// depth-1 flag collapses every container at depth 1. A new RefreshKey changes the outer
        /// div's key, so Blazor discards and rebuilds that subtree.
        /// </summary>
        private void ToggleExpansionAsync(int depth)
        {
            if (!VisibilityStates.ContainsKey(depth)) VisibilityStates.Add(depth, false);
            VisibilityStates[depth] = !VisibilityStates[depth];
            RefreshKey = Guid.NewGuid().ToString();
            // The render request is queued on the component's dispatcher, and the returned task is
            // not awaited.
            InvokeAsync(StateHasChanged);
        }

        private async Task CopyJson()
        {
            // The clipboard receives JsonString exactly as supplied, not the indented text on
            // screen. The toast follows only after the browser call completes, so an exception
            // from that call skips it.
            await JSRuntime!.InvokeVoidAsync("navigator.clipboard.writeText", JsonString).ConfigureAwait(false);
            ToastService.ShowSuccess("JSON Copied to Clipboard");
        }

        /// <summary>
        /// Counts one line for each opening and each closing bracket, plus one line for each scalar
        /// value. It reads the whole tree and not the expansion flags. For {"a":[1,2],"b":3} the
        /// total is 2 for the object, 4 for the array with its two numbers, and 1 for 3, giving 7.
        /// </summary>
        private static int GetLineNumbers(JToken token, int depth = 0)
        {
            int countNumbers = 0;
            switch (token.Type)
            {
                case JTokenType.Object:
                    // Start of object
                    countNumbers++;//{\n

                    // Iterate through properties
                    var properties = ((JObject)token).Properties().ToList();
                    countNumbers += properties.Sum(prop => GetLineNumbers(prop.Value, depth + 1));

                    // End of object
                    countNumbers++;//}\n

                    break;
                case JTokenType.Array:
                    // Start of array
                    countNumbers ++; //[\n

                    // Iterate through elements
                    for (int i = 0; i < ((JArray)token).Count(); i++)
                    {
                        countNumbers += GetLineNumbers(token[i], depth + 1);
                    }

                    // End of array
                    countNumbers++; //]\n

                    break;
                default:
                    // For non-array/object tokens
                    countNumbers++; //the item itself
                    break;
            }
            return countNumbers;
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            var isDark = Theme == JsonViewerTheme.Dark;

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "json-viewer position-relative");
            // Keying the outer div by RefreshKey is what makes a toggle rebuild the whole viewer
            // instead of patching it.
            builder.SetKey(RefreshKey);

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex gap-1");

            // Line number gutter
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "line-numbers");
            // One paragraph per counted line, numbered from 1; a tree with just one scalar gives a
            // single number.
            foreach (var lineNumber in Enumerable.Range(1, GetLineNumbers(JsonObject)))
            {
                builder.OpenElement(6, "p");
                builder.AddAttribute(7, "class", "d-flex gap-1");
                builder.AddAttribute(8, "style", "font-size: 14px!important; padding-right: 5px!important; text-align: right!important; color: #75715e!important;user-select: none!important;");
                builder.AddContent(9, lineNumber);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(10, "\n        ");

            // Formatted JSON
            builder.OpenElement(11, "pre");
            builder.AddAttribute(12, "class", "json-container flex-grow-1");
            builder.OpenElement(13, "code");
            builder.AddAttribute(14, "style", "font-size: 14px!important;");
            // ShowRenderJson starts true; when it is false the code element stays empty while the
            // gutter and copy button still render.
            if (ShowRenderJson)
            {
                builder.AddContent(15, RenderJson(JsonObject));
            }
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(16, "\n    ");

            // Copy button
            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "position-absolute");
            builder.AddAttribute(19, "style", "top: 5px; right: 5px;");
            builder.OpenElement(20, "span");
            builder.AddAttribute(21, "class", "text-white p-1 copy-btn");
            builder.AddAttribute(22, "style", "cursor: pointer;");
            // A click runs CopyJson through an event callback, which re-renders the component
            // after the copy completes.
            builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CopyJson));
            builder.AddMarkupContent(24, "<i class=\"fa fa-clipboard\"></i>");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.AddMarkupContent(25, "\n\n");

            // Theme dependent styles
            builder.OpenElement(26, "style");
            builder.AddMarkupContent(27, "\n    .json-viewer {\n        background-color: ");
            // In the Dark theme the background, text, copy icon and toggle buttons switch colors.
            // The token colors and the gutter rule stay fixed in both themes.
            builder.AddContent(28, isDark ? "#272822" : "white");
            builder.AddMarkupContent(29, ";\n        color: ");
            builder.AddContent(30, isDark ? "white" : "black");
            builder.AddMarkupContent(31, ";\n        border-radius: 5px;\n        padding: 10px;\n        overflow-x: auto;\n        scroll-behavior: smooth;\n    }\n    \n    .copy-btn i{\n        color: ");
            builder.AddContent(32, isDark ? "white" : "black");
            builder.AddMarkupContent(33, ";\n    }\n    \n    .toggle-btn{\n        color: ");
            builder.AddContent(34, isDark ? "white" : "black");
            builder.AddMarkupContent(35,
                ";\n        border: none!important;\n        outline: none!important;\n        padding: 0;\n        margin: 0;\n        padding-right: 5px;\n    }\n    \n" +
                "    .json-viewer .json-container {\n        margin: 0;\n        font-family: Consolas, Monaco, 'Andale Mono', 'Ubuntu Mono', monospace;\n    }\n   \n" +
                "    .json-viewer .json-container .property {\n        color: #f92672;\n    }\n    \n" +
                "    .json-viewer .json-container .string {\n        color: orange;\n    }\n    \n" +
                "    .json-viewer .json-container .number {\n        color: #ae81ff;\n    }\n    \n" +
                "    .json-viewer .json-container .bool {\n        color: #66d9ef;\n    }\n    \n" +
                "    .json-viewer .json-container .null {\n        color: #75715e;\n    }\n    \n" +
                "    .json-viewer .json-container {\n        counter-reset: line;\n    }\n    \n" +
                "    .line-numbers{\n    border-right: 1px solid #75715e;\n    }\n");
            builder.CloseElement();
        }
    }
}
