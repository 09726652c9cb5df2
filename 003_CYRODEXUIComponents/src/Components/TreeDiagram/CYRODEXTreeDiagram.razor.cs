using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Linq;
using System.Reflection;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Components.Persona;

namespace CYRODEX.UI.Components.Components.TreeDiagram
{
    /// <summary>
    /// Renders one level of the chart as a list and nests another instance of itself under each
    /// expanded node, so every level shares the same settings and the same ExpandedNodes list.
    /// </summary>
    public class CYRODEXTreeDiagram<T> : ComponentBase
    {

        /// <summary>
        /// Pass the Items
        /// </summary>
        [Parameter]
        public IEnumerable<T> Nodes { get; set; }

        /// <summary>
        /// Name of the node property that holds the image shown in the persona
        /// </summary>
        [Parameter]
        public string ImageUrl { get; set; }

        /// <summary>
        /// Name of the node property that holds the name shown on the card, also used for the persona initials and title
        /// </summary>
        [Parameter]
        public string Name { get; set; }

        /// <summary>
        /// Background color of each node card
        /// </summary>
        [Parameter]
        public string BackgroundColor { get; set; }

        /// <summary>
        /// Font color of the text below the persona
        /// </summary>
        [Parameter]
        public string FontColor { get; set; }

        /// <summary>
        /// Name of the node property that holds the designation shown below the name
        /// </summary>
        [Parameter]
        public string Designation { get; set; }

        /// <summary>
        /// Identifier of the tree, passed on to the nested trees
        /// </summary>
        [Parameter]
        public string Id { get; set; }

        /// <summary>
        /// Size of the persona
        /// </summary>
        [Parameter]
        public string PersonaSize { get; set; }

        /// <summary>
        /// Gets or sets the font size of the persona. Pass with unit as string i.e "40px"
        /// </summary>
        [Parameter]
        public string PersonaFontSize { get; set; } 

        /// <summary>
        /// Defines if there should be border line around circle, Default is false
        /// </summary>
        [Parameter]
        public bool PersonaShowBorder { get; set; }

        /// <summary>
        /// Background color of the persona
        /// </summary>
        [Parameter]
        public string PersonaBackgroundColor { get; set; }

        /// <summary>
        /// Border color of the persona circle
        /// </summary>
        [Parameter]
        public string PersonaBorderColor { get; set; }

        /// <summary>
        /// Font color of the persona initials
        /// </summary>
        [Parameter]
        public string PersonaFontColor { get; set; }

        /// <summary>
        /// Gets or sets the color used for the connectors when a node is hovered.
        /// </summary>
        [Parameter]
        public string ConnectorColor { get; set; }

        /// <summary>
        /// Get child nodes. Passed on to the nested trees
        /// </summary>
        [Parameter]
        public Func<T, IEnumerable<T>> GetChildNodes { get; set; }

        /// <summary>
        /// Check if child nodes exist. Passed on to the nested trees
        /// </summary>
        [Parameter]
        public Func<T, bool> HasChildNodes { get; set; }

        /// <summary>
        /// Shared by reference with every nested tree, so expanding or collapsing in any level
        /// updates the same list; node lookup relies on the default equality of T.
        /// </summary>
        [Parameter]
        public List<T> ExpandedNodes { get; set; } = new();

        /// <summary>
        /// Read only in OnInitialized, so changing it after the first render has no effect.
        /// </summary>
        [Parameter]
        public bool AutoExpand { get; set; } 


        protected override void OnInitialized()
        {
            // Nested trees never receive AutoExpand, so only the outermost tree fills the list,
            // and it fills it for all levels at once.
            if (AutoExpand)
            {
                ExpandAll();
            }
        }

        /// <summary>
        /// Looks up the property by name through reflection; a null or unknown name gives a null
        /// result, and a null property value gives null text.
        /// </summary>
        private static string? GetPropertyValue(T node, string propName)
        {
            PropertyInfo? prop = propName is null ? null : typeof(T)?.GetProperty(propName);
            return prop?.GetValue(node)?.ToString();
        }

        private void ExpandAllRecursive(IEnumerable<T> nodes)
        {
            foreach (T node in nodes)
            {
                // Skipping nodes already in the list stops the walk on a repeated node, so a node
                // reachable twice, or a cycle, does not recurse forever.
                if (HasChildNodes(node) && !ExpandedNodes.Contains(node))
                {
                    ExpandedNodes.Add(node);
                    IEnumerable<T> childNodes = GetChildNodes(node);
                    ExpandAllRecursive(childNodes);
                }
            }
        }
        /// <summary>
        /// Clears the shared list, so every nested tree collapses on its next render.
        /// </summary>
        public void CollapseAll()
        {
            ExpandedNodes.Clear();
        }

        /// <summary>
        /// Makes tree Expandable or Collapsable
        /// </summary>
        private void ToggleExpansion(T item)
        {
            // Leaf nodes never enter the list, so clicking a leaf does nothing.
            if (!HasChildNodes(item)) return;

            // Remove returns false when the node was not expanded, so one call both collapses and
            // expands.
            if (!ExpandedNodes.Remove(item))
                ExpandedNodes.Add(item);
        }

        /// <summary>
        /// Trigger ExpandAllRecursive programatically
        /// </summary>
        private void ExpandAll()
        {
            // Clearing first drops nodes that are no longer in the tree before the list is filled
            // again.
            ExpandedNodes?.Clear();
            ExpandAllRecursive(Nodes);
        }

        /// <summary>
        /// Takes the first letter of each word in upper case, for example "ada king lovelace" gives
        /// "AKL"; a null or blank name gives an empty string.
        /// </summary>
        private static string GetInitials(string? name) => new((name ?? string.Empty).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => char.ToUpper(w[0])).ToArray());

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Fixed sequence numbers inside the loop are allowed because each item is wrapped in
            // its own regions, which keeps the diffing stable from one node to the next.
            builder.OpenElement(0, "ul");
            foreach (T childNode in Nodes)
            {
                builder.OpenElement(1, "li");

                builder.OpenRegion(2);
                RenderNodeCard(builder, childNode);
                builder.CloseRegion();

                // The nested tree is created only while the node is expanded, so collapsing
                // discards the child component and its state.
                if (HasChildNodes(childNode) && ExpandedNodes.Contains(childNode))
                {
                    builder.OpenRegion(3);
                    RenderChildTree(builder, childNode);
                    builder.CloseRegion();
                }

                builder.CloseElement();
            }
            builder.CloseElement();

            // Every level writes its own copy of the connector style, and every copy targets the
            // same .genealogy-tree selectors.
            builder.OpenRegion(4);
            RenderConnectorStyle(builder);
            builder.CloseRegion();
        }

        /// <summary>
        /// Renders the clickable card of a single node
        /// </summary>
        private void RenderNodeCard(RenderTreeBuilder builder, T node)
        {
            // Read once and used for the initials, the persona title and the visible name.
            string? name = GetPropertyValue(node, Name);

            builder.OpenElement(0, "a");
            // The click handler is bound to this instance, so ToggleExpansion runs against the
            // shared list and causes this level to render again.
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleExpansion(node)));
            builder.AddAttribute(2, "style", "cursor: pointer;");

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "card rounded-3 border-0 p-2");
            builder.AddAttribute(5, "style", $"background-color:{BackgroundColor}; height: 160px; width: 100%; font-size:40px;");

            builder.OpenElement(6, "center");
            builder.AddAttribute(7, "class", "font");
            builder.OpenComponent<CYRODEXPersona>(8);
            builder.AddComponentParameter(9, "ImageUrl", GetPropertyValue(node, ImageUrl));
            builder.AddComponentParameter(10, "Initials", GetInitials(name));
            builder.AddComponentParameter(11, "Size", PersonaSize);
            // Falls back to 40px when no persona font size is set.
            builder.AddComponentParameter(12, "FontSize", PersonaFontSize ?? "40px");
            builder.AddComponentParameter(13, "ShowBorder", PersonaShowBorder);
            builder.AddComponentParameter(14, "BackgroundColor", PersonaBackgroundColor);
            builder.AddComponentParameter(15, "BorderColor", PersonaBorderColor);
            builder.AddComponentParameter(16, "Color", PersonaFontColor);
            builder.AddComponentParameter(17, "Title", name);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "card-body text-center");
            builder.AddAttribute(20, "style", "padding:0; color:" + FontColor);

            builder.OpenElement(21, "p");
            builder.AddAttribute(22, "class", "mb-0 fw-bold");
            builder.AddAttribute(23, "style", "padding-left:5px; padding-right:2px; padding-top:2px; font-size:12px !important");
            builder.AddContent(24, name);
            builder.CloseElement();

            builder.OpenElement(25, "p");
            builder.AddAttribute(26, "class", "mb-0 fw-bold");
            builder.AddAttribute(27, "style", "padding-left:2px; padding-right:2px; padding-top:2px; font-size:12px !important");
            builder.AddContent(28, GetPropertyValue(node, Designation));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Renders a nested tree for the children of an expanded node
        /// </summary>
        private void RenderChildTree(RenderTreeBuilder builder, T node)
        {
            builder.OpenComponent<CYRODEXTreeDiagram<T>>(0);
            // Called again on each render of this level, so the delegate decides whether the child
            // collection is new or reused.
            builder.AddComponentParameter(1, "Nodes", GetChildNodes(node));
            builder.AddComponentParameter(2, "GetChildNodes", GetChildNodes);
            builder.AddComponentParameter(3, "HasChildNodes", HasChildNodes);
            // The same list instance is passed down, not a copy.
            builder.AddComponentParameter(4, "ExpandedNodes", ExpandedNodes);
            builder.AddComponentParameter(5, "Id", Id);
            builder.AddComponentParameter(6, "Name", Name);
            builder.AddComponentParameter(7, "BackgroundColor", BackgroundColor);
            builder.AddComponentParameter(8, "FontColor", FontColor);
            builder.AddComponentParameter(9, "Designation", Designation);
            builder.AddComponentParameter(10, "ImageUrl", ImageUrl);
            builder.AddComponentParameter(11, "PersonaSize", PersonaSize);
            builder.AddComponentParameter(12, "PersonaFontSize", PersonaFontSize);
            builder.AddComponentParameter(13, "PersonaShowBorder", PersonaShowBorder);
            builder.AddComponentParameter(14, "PersonaBackgroundColor", PersonaBackgroundColor);
            builder.AddComponentParameter(15, "PersonaBorderColor", PersonaBorderColor);
            builder.AddComponentParameter(16, "ConnectorColor", ConnectorColor);
            builder.AddComponentParameter(17, "PersonaFontColor", PersonaFontColor);
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the style that colors the connectors below a hovered node
        /// </summary>
        private void RenderConnectorStyle(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "style");
            builder.AddMarkupContent(1,
                "\n    .genealogy-tree li a:hover + ul li::after,"
                + "\n    .genealogy-tree li a:hover + ul li::before,"
                + "\n    .genealogy-tree li a:hover + ul::before,"
                + "\n    .genealogy-tree li a:hover + ul ul::before {"
                + "\n        border-color: ");
            // Added as content, not markup, so the color value is encoded as text within the style
            // element.
            builder.AddContent(2, ConnectorColor);
            builder.AddMarkupContent(3, ";\n    }\n");
            builder.CloseElement();
        }
    }
}
