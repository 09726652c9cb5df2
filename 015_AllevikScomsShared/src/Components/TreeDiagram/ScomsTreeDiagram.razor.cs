/*
 * Holds the parameters and expansion state for a generic tree of nodes of type T. A node is open
 * while it is in ExpandedNodes; ToggleExpansion, ExpandAll and CollapseAll change that list. The
 * caller-supplied HasChildNodes and GetChildNodes walk the tree. With AutoExpand set,
 * initialization opens every node reachable from Nodes. Static helpers read a named property by
 * reflection and build initials from a name.
 */
using System.Reflection;
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Components.Persona;

namespace Allevik.Scoms.Shared.Components.TreeDiagram
{
    public partial class ScomsTreeDiagram<T> : ComponentBase
    {
        [Parameter]
        public IEnumerable<T> Nodes { get; set; }

        [Parameter]
        public string ImageUrl { get; set; }

        [Parameter]
        public string Name { get; set; }

        [Parameter]
        public string BackgroundColor { get; set; }

        [Parameter]
        public string FontColor { get; set; }

        [Parameter]
        public string Designation { get; set; }

        [Parameter]
        public string Id { get; set; }

        [Parameter]
        public string PersonaSize { get; set; }
        [Parameter]
        public string PersonaFontSize { get; set; }
        [Parameter]
        public bool PersonaShowBorder { get; set; }
        [Parameter]
        public string PersonaBackgroundColor { get; set; }
        [Parameter]
        public string PersonaBorderColor { get; set; }
        [Parameter]
        public string PersonaFontColor { get; set; }
        [Parameter]
        public string ConnectorColor { get; set; }

        /// <summary>
        /// Membership is checked with List.Contains, so for a T without value equality the same
        /// instance must be passed in.
        /// </summary>
        [Parameter]
        public List<T> ExpandedNodes { get; set; } = new List<T>();

        [Parameter]
        public Func<T, IEnumerable<T>> GetChildNodes { get; set; }


        [Parameter]
        public Func<T, bool> HasChildNodes { get; set; }

        [Parameter]
        public bool AutoExpand { get; set; }

        protected override void OnInitialized()
        {
            if (AutoExpand)
                ExpandAll();
        }

        private static string GetPropertyValue(T node, string propName)
        {
            PropertyInfo? prop = typeof(T)?.GetProperty(propName);
            var result = prop?.GetValue(node);
            // Returns null when T has no public property of that name or when its value is null.
            return result != null ? result.ToString() : null;
        }

        private void ExpandAllRecursive(IEnumerable<T> nodes)
        {
            foreach (var node in nodes)
            {
                // Leaves are never added, and an already expanded node is skipped with its
                // subtree, so a repeated node is walked once.
                if (!HasChildNodes(node) || ExpandedNodes.Contains(node))
                    continue;

                ExpandedNodes.Add(node);
                IEnumerable<T> childNodes = GetChildNodes(node);
                ExpandAllRecursive(childNodes);
            }
        }

        public void CollapseAll()
        {
            ExpandedNodes.Clear();
        }

        private void ToggleExpansion(T item)
        {
            if (!HasChildNodes(item))
                return;

            // Remove returns false when the node was not expanded, so one call either collapses or
            // expands it.
            if (!ExpandedNodes.Remove(item))
                ExpandedNodes.Add(item);
        }

        private void ExpandAll()
        {
            ExpandedNodes?.Clear();
            ExpandAllRecursive(Nodes);
        }

        private static string GetInitials(string name)
        {
            // For "ada  lovelace", the double space yields an empty entry that is dropped, giving
            // "AL".
            return String.Concat(name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(w => Char.ToUpper(w[0])));
        }
    }

    public partial class ScomsTreeDiagramWrapper : ComponentBase
    {
        [Parameter]
        public RenderFragment ChildContent { get; set; }
    }
}
