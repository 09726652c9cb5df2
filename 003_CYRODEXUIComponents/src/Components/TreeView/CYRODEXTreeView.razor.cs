/*
 * Renders a generic tree of TNode items whose children, child checks and disabled state come from
 * caller-supplied delegates, and which is fed either as nested nodes (Hierarchical) or as a flat
 * list linked by id and parent-id properties read through reflection. Expansion lives in
 * ExpandedNodes, and single selection in SelectedNode. Checkbox selection lives in SelectedNodes.
 * Each change is reported through the matching EventCallback. Parent lookup (GetParentNode) is
 * shared by checkbox propagation, node removal and revealing a selected node. HasChildNodes and
 * GetChildNodes must be supplied before interaction, since most paths invoke them without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.UI.Components.Enums;

namespace CYRODEX.UI.Components.Components.TreeView
{
    public partial class CYRODEXTreeView<TNode> : ComponentBase
    {
        #region Parameters
#nullable disable
        [Parameter] public bool AutoExpandAll { get; set; }
        [Parameter] public EventCallback<List<TNode>> ExpandedNodesChanged { get; set; }
        [Parameter] public EventCallback<TNode> ExpandedNodeChanged { get; set; }
        [Parameter] public Func<TNode, IEnumerable<TNode>> GetChildNodes { get; set; }
        [Parameter] public Func<TNode, Task<IEnumerable<TNode>>> GetChildNodesAsync { get; set; }
        [Parameter] public Func<TNode, bool> HasChildNodes { get; set; }
        [Parameter] public Func<TNode, Task<bool>> HasChildNodesAsync { get; set; }
        [Parameter] public Func<TNode, bool> IsDisabled { get; set; }
        [Parameter] public RenderFragment<TNode> NodeContent { get; set; }
        [Parameter] public IEnumerable<TNode> DataSource { get; set; }
        [Parameter] public TNode SelectedNode { get; set; }
        [Parameter] public EventCallback<TNode> SelectedNodeChanged { get; set; }
        [Parameter] public EventCallback<List<TNode>> SelectedNodesChanged { get; set; }
        [Parameter] public TreeViewSelectionMode SelectionMode { get; set; }
        /// <summary>
        /// Name of the property on each node that holds its parent's id; read by reflection in the
        /// flat mode only.
        /// </summary>
        [Parameter] public string ParentId { get; set; }
        /// <summary>
        /// Name of the property on each node that holds its own id; parent lookups compare its
        /// string value with the child's parent id.
        /// </summary>
        [Parameter] public string Id { get; set; }
        [Parameter] public List<TNode> ExpandedNodes { get; set; } = new();
        [Parameter] public List<TNode> ExpandedNode { get; set; } = new();
        [Parameter] public List<TNode> SelectedNodes { get; set; } = new();
    [Parameter] public bool EnableHover { get; set; }
    [Parameter] public EventCallback<TNode> OnAdd { get; set; }
    [Parameter] public EventCallback<TNode> OnEdit { get; set; }
    [Parameter] public EventCallback<TNode> OnDelete { get; set; }
    [Parameter] public bool ShowAddButton { get; set; } = false;
    [Parameter] public bool ShowEditButton { get; set; } = false;
    [Parameter] public bool ShowDeleteButton { get; set; } = false;
    [Parameter] public string CheckBoxColor { get; set; } = "#002a5c";
        [Parameter] public TreeDataSourceType DataSourceType { get; set; } = TreeDataSourceType.Hierarchical;
        [Parameter] public string MinWidth { get; set; } = "auto";
        [Parameter] public string MaxWidth { get; set; } = "auto";
        [Parameter] public string BackgroundColor { get; set; } = "#ffffff"; // Default background color
    [Parameter] public bool ShowLines { get; set; } = true;
    [Parameter] public string ExpandIcon { get; set; } = "fa fa-angle-right"; // Default expand icon
    [Parameter] public string CollapseIcon { get; set; } = "fa fa-angle-down"; // Default collapse icon
    [Parameter] public string NoChildIcon { get; set; }
        /// <summary>
        /// Starting set for ExpandAll in the flat mode; the hierarchical mode starts from
        /// DataSource instead.
        /// </summary>
        [Parameter] public IEnumerable<TNode> RootNodes { get; set; }
        // flat data store used to resolve parents in non-hierarchical mode
        [Parameter] public List<TNode> Data { get; set; }
        public List<TNode> FilteredData { get; set; }
#nullable enable
        #endregion

        #region Private Variables
        /// <summary>
        /// Scratch buffer filled by GetAllParentNodes and read straight afterwards by
        /// CheckboxChangedAsync; its contents are replaced on every fill.
        /// </summary>
        private readonly List<TNode> ParentNodes = new();
        
        #endregion

        #region Lifecycle
        protected override void OnInitialized()
        {
            // Replacing a null DataSource with an empty list lets the parent searches and
            // ExpandAll enumerate it without a null check.
            if (DataSource == null)
            {
                DataSource = new List<TNode>();
            }

            // Only applied once at initialization; later DataSource changes are not expanded
            // automatically.
            if (AutoExpandAll)
            {
                ExpandAll();
            }
        }
        #endregion

        #region Node Interaction Methods
        private async Task ToggleExpansionAsync(TNode item)
        {
            // Leaf nodes ignore the toggle, so ExpandedNodes only ever gains nodes that report
            // children.
            if (!HasChildNodes(item))
                return;

            if (ExpandedNodes.Contains(item))
            {
                ExpandedNodes.Remove(item);
            }
            else
            {
                ExpandedNodes.Add(item);
            }

            if (ExpandedNodesChanged.HasDelegate)
                await ExpandedNodesChanged.InvokeAsync(ExpandedNodes).ConfigureAwait(false);
        }

        /// <summary>
        /// Sets the single selected node; in Multiple mode clicks are ignored here and selection
        /// goes through the checkboxes instead.
        /// </summary>
        private async Task HandleNodeSelectionAsync(TNode item)
        {
            if(SelectionMode == TreeViewSelectionMode.Multiple)
                return;
            SelectedNode = item;
            if (SelectedNodeChanged.HasDelegate)
                await SelectedNodeChanged.InvokeAsync(item).ConfigureAwait(false);
        }

        /// <summary>
        /// Applies a checkbox change to SelectedNodes and spreads it to descendants, recursing once
        /// per child. Because every recursive call ends by raising SelectedNodesChanged, one click
        /// can raise it several times.
        /// </summary>
        private async Task CheckboxChangedAsync(TNode item, bool selected)
        {
            if (SelectionMode == TreeViewSelectionMode.Single)
                return;

            // Hierarchical rule: checking a parent adds only leaf descendants, never a node that
            // has children, and unchecking removes every descendant. Example: A holds leaf B and
            // C, and C holds D; checking A adds B, skips C, then the recursion into C adds D.
            if (DataSourceType == TreeDataSourceType.Hierarchical)
            {
                if (HasChildNodes(item))
                {
                    foreach (var childNode in GetChildNodes(item))
                    {
                        if (selected)
                        {
                            if (!SelectedNodes.Contains(childNode) && !HasChildNodes(childNode))
                            {
                                SelectedNodes.Add(childNode);
                            }
                        }
                        else
                        {
                            if (SelectedNodes.Contains(childNode))
                            {
                                SelectedNodes.Remove(childNode);
                            }
                        }

                        await CheckboxChangedAsync(childNode, selected);
                    }
                }
                else
                {
                    // A leaf handles itself here, which is also how each child lands in
                    // SelectedNodes when reached by the recursion above.
                    if (selected)
                    {
                        if (!SelectedNodes.Contains(item))
                        {
                            SelectedNodes.Add(item);
                        }
                    }
                    else
                    {
                        if (SelectedNodes.Contains(item))
                        {
                            SelectedNodes.Remove(item);
                        }
                    }
                }
            }
            else
            {
                // Flat rule: checking a node also selects its direct parent and every further
                // ancestor, then all descendants; unchecking removes the node and its descendants
                // but leaves ancestors selected.
                if (selected)
                {
                    if (!SelectedNodes.Contains(item))
                    {
                        SelectedNodes.Add(item);
                        var parentNode = GetParentNode(item);
                        if (parentNode != null && !SelectedNodes.Contains(parentNode))
                        {
                            SelectedNodes.Add(parentNode);
                        }

                        // Runs after the direct parent was added, so the ancestor walk skips that
                        // parent and appends only ancestors not yet in SelectedNodes.
                        GetAllParentNodes(item);
                        SelectedNodes.AddRange(ParentNodes);
                    }
                }
                else
                {
                    if (SelectedNodes.Contains(item))
                    {
                        SelectedNodes.Remove(item);
                    }
                }

                    if (HasChildNodes(item))
                {
                    foreach (var childNode in GetChildNodes(item))
                    {
                        if (selected)
                        {
                            if (!SelectedNodes.Contains(childNode))
                            {
                                SelectedNodes.Add(childNode);
                            }
                        }
                        else
                        {
                            if (SelectedNodes.Contains(childNode))
                            {
                                SelectedNodes.Remove(childNode);
                            }
                        }

                        await CheckboxChangedAsync(childNode, selected);
                    }
                }
            }

            if (SelectedNodesChanged.HasDelegate)
                await SelectedNodesChanged.InvokeAsync(SelectedNodes).ConfigureAwait(false);
        }
        #endregion

        #region Helper Methods
        /// <summary>
        /// Depth-first walk that marks every node with children as expanded. The Contains check
        /// stops descent into a node already in ExpandedNodes, so a node reached twice is expanded
        /// and walked only once.
        /// </summary>
        private void ExpandAllRecursive(IEnumerable<TNode> nodes)
        {
            foreach (var node in nodes)
            {
                if (HasChildNodes(node) && !ExpandedNodes.Contains(node))
                {
                    ExpandedNodes.Add(node);
                    var childNodes = GetChildNodes(node);
                    ExpandAllRecursive(childNodes);
                }
            }
        }

        /// <summary>
        /// In hierarchical mode the result is true when the node appears at any depth under some
        /// top-level DataSource item. In flat mode it is true when any Data item's id string equals
        /// the node's parent id.
        /// </summary>
        private bool HasParent(TNode node)
        {
            if (DataSourceType == TreeDataSourceType.Hierarchical)
            {
                foreach (var rootNode in DataSource)
                {
                    if (HasParentRecursive(rootNode, node))
                        return true;
                }
                return false;
            }
            else
            {
                var parentId = GetParentId(node);
                // Ids are compared as strings, so a parent-id value of 5 matches an Id value of
                // "5". A null parent id matches any item whose Id property is missing or null.
                return Data.Any(x => x.GetType().GetProperty(Id)?.GetValue(x)?.ToString() == parentId);
            }
        }

        private bool HasParentRecursive(TNode currentNode, TNode targetNode)
        {
            var childNodes = GetChildNodes(currentNode);
            return childNodes != null && childNodes.Any(childNode => childNode.Equals(targetNode) || HasParentRecursive(childNode, targetNode));
        }

        /// <summary>
        /// Returns null in hierarchical mode, and also when the ParentId property is missing or its
        /// value is null. Otherwise it returns the value's string form.
        /// </summary>
        private string GetParentId(TNode node)
        {
            if (DataSourceType == TreeDataSourceType.Hierarchical)
            {
                return null; // No parent ID in hierarchical mode
            }
            else
            {
                var parentIdProperty = node.GetType().GetProperty(ParentId);
                if (parentIdProperty == null)
                    return null;

                var parentIdValue = parentIdProperty.GetValue(node);
                if (parentIdValue == null)
                    return null;

                return parentIdValue.ToString();
            }
        }

        /// <summary>
        /// Finds the direct parent or default. Hierarchical search runs through DataSource at every
        /// depth. The flat mode matches the node's parent id against Data using the same string
        /// comparison as HasParent.
        /// </summary>
        private TNode GetParentNode(TNode node)
        {
            if (DataSourceType == TreeDataSourceType.Hierarchical)
            {
                foreach (var rootNode in DataSource)
                {
                    var parent = GetParentNodeRecursive(rootNode, node);
                    if (parent != null)
                        return parent;
                }
                return default;
            }
            else
            {
                var parentId = GetParentId(node);
                return Data.FirstOrDefault(x => x.GetType().GetProperty(Id)?.GetValue(x)?.ToString() == parentId);
            }
        }

        /// <summary>
        /// Returns currentNode as soon as one of its children equals the target, else searches each
        /// child's subtree in order. Matching uses Equals, so TNode's equality decides which node
        /// counts as the target.
        /// </summary>
        private TNode GetParentNodeRecursive(TNode currentNode, TNode targetNode)
        {
            var childNodes = GetChildNodes(currentNode);
            if (childNodes is null) return default;

            foreach (var childNode in childNodes)
            {
                if (childNode.Equals(targetNode))
                {
                    return currentNode;
                }

                var parent = GetParentNodeRecursive(childNode, targetNode);
                if (parent != null)
                {
                    return parent;
                }
            }
            return default;
        }

        /// <summary>
        /// Collects into ParentNodes the chain of ancestors not already selected, moving one level
        /// up on each loop until no parent is found. The hierarchical branch only examines
        /// top-level DataSource items as candidate parents.
        /// </summary>
        private void GetAllParentNodes(TNode node)
        {
            ParentNodes.Clear();
            while (true)
            {
                if (DataSourceType == TreeDataSourceType.Hierarchical)
                {
                    // find the parent node for a child node
                    var parentNode = DataSource.FirstOrDefault(x => HasChildNodes(x) && GetChildNodes(x).Contains(node));
                    if (parentNode == null)
                        break;
                    if(!SelectedNodes.Contains(parentNode))
                        ParentNodes.Add(parentNode);
                    node = parentNode;
                }
                else
                {
                    var parentNode = GetParentNode(node);
                    if (parentNode == null)
                        break;
                    if(!SelectedNodes.Contains(parentNode))
                        ParentNodes.Add(parentNode);
                    node = parentNode;
                }
            }
        }
        #endregion

        #region ExposedMethods Methods
        /// <summary>
        /// Only clears the expansion state; ExpandedNodesChanged is not raised.
        /// </summary>
        public void CollapseAll()
        {
            ExpandedNodes.Clear();
        }

        public void ExpandAll()
        {
            // Cleared first so nodes from an earlier state don't stay expanded and so the Contains
            // guard in ExpandAllRecursive doesn't skip any subtree.
            ExpandedNodes.Clear();
            if (DataSourceType == TreeDataSourceType.Hierarchical)
                ExpandAllRecursive(DataSource);
            else
                ExpandAllRecursive(RootNodes);
        }

        /// <summary>
        /// Hierarchical removal rewrites the parent's children through a property literally named
        /// "DataSource" on the node type. If that property is absent, the copied list is discarded
        /// and nothing changes.
        /// </summary>
        public void RemoveNode(TNode node)
        {
            if (DataSourceType == TreeDataSourceType.Hierarchical)
            {
                // The parent is searched for at every depth of this component's DataSource. A node
                // with no parent is treated as root-level here.
                var parentNode = GetParentNode(node);
                if (parentNode != null)
                {
                    // remove node from parent's children list
                    var children = GetChildNodes(parentNode).ToList();
                    children.Remove(node);
                    // set property "DataSource" to new list if exists
                    var dataProp = parentNode.GetType().GetProperty("DataSource");
                    if (dataProp != null)
                    {
                        dataProp.SetValue(parentNode, children);
                    }
                }
                else
                {
                    // root level
                    var list = DataSource.ToList();
                    list.Remove(node);
                    DataSource = list;
                }
            }
            else
            {
                // remove from the data source
                var list = DataSource.ToList();
                list.Remove(node);
                DataSource = list;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Climbs from the given node through GetParentNode and adds each ancestor to
        /// ExpandedNodes. Example: with A over B over C, passing C adds B and then A, and stops
        /// when A has no parent.
        /// </summary>
        public void ExpandAllParentNodesOfSelectedNode(TNode selectedNode)
        {
            while (true)
            {
                var parent = GetParentNode(selectedNode);
                if (parent == null)
                    break;

                if (!ExpandedNodes.Contains(parent))
                    ExpandedNodes.Add(parent);
                selectedNode = parent;
            }
        }
        #endregion
    }
}
