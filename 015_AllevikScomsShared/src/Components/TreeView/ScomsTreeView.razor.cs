/*
 * Renders a generic tree whose shape comes from caller-supplied delegates, and tracks which nodes
 * are expanded and which are selected. Expansion state lives in ExpandedNodes and selection state
 * in SelectedNodes. Both lists are changed in place, and each change is reported through its
 * matching callback. Parent lookups take one of two routes. In hierarchical mode they walk
 * GetChildNodes down from DataSource. In flat mode they match the node's ParentId property to
 * another item's Id property in Data, using reflection. Checkbox cascading, ancestor expansion and
 * node removal are all built on these lookups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Shared.Components.TreeView;

public partial class ScomsTreeView<TNode>
{
    #region Parameters
    [Parameter]
    public bool AutoExpandAll { get; set; } = false;
    
    [Parameter]
    public EventCallback<List<TNode>> ExpandedNodesChanged { get; set; }
    
    [Parameter]
    public EventCallback<TNode> ExpandedNodeChanged { get; set; }

    /// <summary>
    /// A node counts as expanded when this list contains it. Contains and Remove compare nodes with
    /// Equals.
    /// </summary>
    [Parameter]
    public List<TNode> ExpandedNodes { get; set; } = new();

    [Parameter]
    public List<TNode> ExpandedNode { get; set; } = new();
    
    [Parameter]
    public Func<TNode, IEnumerable<TNode>> GetChildNodes { get; set; }
    
    [Parameter]
    public Func<TNode, Task<IEnumerable<TNode>>> GetChildNodesAsync { get; set; }
    
    [Parameter]
    public Func<TNode, bool> HasChildNodes { get; set; }
    
    [Parameter]
    public Func<TNode, Task<bool>> HasChildNodesAsync { get; set; }
    
    [Parameter]
    public Func<TNode, bool> IsDisabled { get; set; }
    
    [Parameter]
    public RenderFragment<TNode> NodeContent { get; set; }
    
    [Parameter]
    public IEnumerable<TNode> DataSource { get; set; }

    [Parameter]
    public TNode SelectedNode { get; set; }
    
    [Parameter]
    public EventCallback<TNode> SelectedNodeChanged { get; set; }

    /// <summary>
    /// Used in Multiple mode. CheckboxChangedAsync adds and removes entries in place, then passes
    /// this same list instance to SelectedNodesChanged.
    /// </summary>
    [Parameter]
    public List<TNode> SelectedNodes { get; set; } = new();

    [Parameter]
    public EventCallback<List<TNode>> SelectedNodesChanged { get; set; }
    
    [Parameter]
    public ScomsTreeViewSelectionMode SelectionMode { get; set; } = ScomsTreeViewSelectionMode.Single;
    
    [Parameter]
    public string CheckBoxColor { get; set; } = "#002a5c";
    
    /// <summary>
    /// Sets whether parents are found by walking GetChildNodes from DataSource, or by matching the
    /// ParentId and Id properties across Data.
    /// </summary>
    [Parameter]
    public ScomsTreeDataSourceType DataSourceType { get; set; } = ScomsTreeDataSourceType.Hierarchical;
    
    /// <summary>
    /// Names the property read by reflection in flat mode. Its value, converted to a string, is
    /// compared with the Id property of other items.
    /// </summary>
    [Parameter]
    public string ParentId { get; set; }
    
    [Parameter]
    public string Id { get; set; }
    
    [Parameter]
    public string MinWidth { get; set; } = "auto";
    
    [Parameter]
    public string MaxWidth { get; set; } = "auto";
    
    [Parameter]
    public bool EnableHover { get; set; } = false;
    
    [Parameter]
    public EventCallback<TNode> OnAdd { get; set; }
    
    [Parameter]
    public EventCallback<TNode> OnEdit { get; set; }
    
    [Parameter]
    public EventCallback<TNode> OnDelete { get; set; }
    
    [Parameter]
    public bool ShowAddButton { get; set; }
    
    [Parameter]
    public bool ShowEditButton { get; set; }
    
    [Parameter]
    public bool ShowDeleteButton { get; set; }
    
    [Parameter]
    public string BackgroundColor { get; set; } = "#ffffff";
    
    [Parameter]
    public string ExpandIcon { get; set; } = "fa fa-angle-right";
    
    [Parameter]
    public string CollapseIcon { get; set; } = "fa fa-angle-down";
    
    [Parameter]
    public string NoChildIcon { get; set; }
    
    [Parameter]
    public bool ShowLines { get; set; } = true;
    
    /// <summary>
    /// Starting set for ExpandAll in flat mode. In hierarchical mode DataSource is used instead.
    /// </summary>
    [Parameter]
    public IEnumerable<TNode> RootNodes { get; set; }
    #endregion

    /// <summary>
    /// Flat-mode list searched for a node's parent by comparing Id property strings.
    /// </summary>
    [Parameter]
    public List<TNode> Data { get; set; }
    
    public List<TNode> FilteredData { get; set; }
    /// <summary>
    /// Scratch list filled by GetAllParentNodes. It is cleared before each use, so it holds only
    /// the ancestors from the latest call.
    /// </summary>
    private List<TNode> ParentNodes = new();
    
    protected override void OnInitialized()
    {
        // DataSource is replaced with an empty list here so that ExpandAll and the hierarchical
        // lookups can enumerate it without a null check.
        if (DataSource == null)
        {
            DataSource = new List<TNode>();
        }
        if (AutoExpandAll)
            ExpandAll();
    }
    
    private async Task ToggleExpansionAsync(TNode item)
    {
        // Nodes without children are never added to ExpandedNodes, so clicking a leaf does
        // nothing.
        if (!HasChildNodes(item)) return;
        
        if (ExpandedNodes.Contains(item))
            ExpandedNodes.Remove(item);
        else
            ExpandedNodes.Add(item);

        if (ExpandedNodesChanged.HasDelegate)
            await ExpandedNodesChanged.InvokeAsync(ExpandedNodes).ConfigureAwait(false);
    }
    
    private async Task HandleNodeSelectionAsync(TNode item)
    {
        // Row clicks change SelectedNode only in Single mode. In Multiple mode, selection goes
        // through the checkboxes.
        if(SelectionMode == ScomsTreeViewSelectionMode.Multiple) return;
        
        SelectedNode = item;
        
        if(SelectedNodeChanged.HasDelegate)
            await SelectedNodeChanged.InvokeAsync(item).ConfigureAwait(false);
    }

    private async Task CheckboxChangedAsync(TNode item, bool selected)
    {
        // Runs in Multiple mode and recurses into every descendant. When the outermost call ends,
        // SelectedNodesChanged is raised with the whole list.
        if(SelectionMode == ScomsTreeViewSelectionMode.Single) return;

        if (DataSourceType == ScomsTreeDataSourceType.Hierarchical)
        {
            // In hierarchical mode only leaves are stored. A node that has children is never added
            // itself; it only passes the change down. For example, checking A, with children B (a
            // leaf) and C (with child D), adds B and D only.
            if (HasChildNodes(item))
            {
                foreach (var childItem in GetChildNodes(item))
                {
                    if (!selected) // remove all childs
                    {
                        if (SelectedNodes.Contains(childItem))
                            SelectedNodes.Remove(childItem);
                    }
                    else
                    {
                        if(!SelectedNodes.Contains(childItem) && !HasChildNodes(childItem))
                            SelectedNodes.Add(childItem);
                    }

                    // This recursion is what reaches grandchildren. Each nested call also raises
                    // SelectedNodesChanged at its own end.
                    await CheckboxChangedAsync(childItem, selected).ConfigureAwait(false);
                }
            }
            else
            {
                if (!selected)
                {
                    if (SelectedNodes.Contains(item))
                        SelectedNodes.Remove(item);
                }
                else
                {
                    if(!SelectedNodes.Contains(item))
                        SelectedNodes.Add(item);
                }
            }
        }

        else
        {
            if (!selected)
            {
                if (SelectedNodes.Contains(item))
                    SelectedNodes.Remove(item);
            }
            else
            {
                if(!SelectedNodes.Contains(item))
                {
                    // In flat mode, checking a node also checks its parent and every further
                    // ancestor. It does this whether or not those ancestors have children.
                    SelectedNodes.Add(item);

                    var parent = GetParentNode(item);
                    if (parent != null && !SelectedNodes.Contains(parent))
                        SelectedNodes.Add(parent);
                    
                    // GetAllParentNodes adds only ancestors not already in SelectedNodes. Calling
                    // it after the direct parent was added here keeps that parent from being added
                    // twice.
                    ParentNodes.Clear();
                    GetAllParentNodes(item);
                    SelectedNodes.AddRange(ParentNodes);
                }
            }
            
            // Unchecking a node clears its descendants but not its ancestors. Checking it checks
            // all of them, including descendants that have children of their own.
            if (HasChildNodes(item))
            {
                foreach (var childItem in GetChildNodes(item))
                {
                    if (!selected)
                    {
                        if (SelectedNodes.Contains(childItem))
                            SelectedNodes.Remove(childItem);
                    }
                    else
                    {
                        if(!SelectedNodes.Contains(childItem))
                            SelectedNodes.Add(childItem);
                    }
                    
                    await CheckboxChangedAsync(childItem, selected).ConfigureAwait(false);
                }
            }
        }
        
        if (SelectedNodesChanged.HasDelegate)
            await InvokeAsync(() => SelectedNodesChanged.InvokeAsync(SelectedNodes)).ConfigureAwait(false);
    }
    
    private void ExpandAllRecursive(IEnumerable<TNode> nodes)
    {
        foreach (TNode node in nodes)
        {
            // A node already in ExpandedNodes is skipped together with its whole subtree. This
            // also stops the walk from visiting the same node twice.
            if (!HasChildNodes(node)) continue;
            if (ExpandedNodes.Contains(node)) continue;
            ExpandedNodes.Add(node);
            
            var childNodes = GetChildNodes(node);
            ExpandAllRecursive(childNodes);
        }
    }

    private bool HasParent(TNode node)
    {
        if (DataSourceType == ScomsTreeDataSourceType.Hierarchical)
        {
            foreach (var treeNode in DataSource)
            {
                if (HasParentRecursive(treeNode, node))
                    return true;
            }

            return false;
        }
        else
        {
            var parentId = GetParentId(node);
            // Matches by string form. For example, if ParentId is "ParentKey" and a node's
            // ParentKey is 5, any item in Data whose Id property gives "5" counts as its parent.
            // If the node has a null parent value, the search can match an item whose Id property
            // is null or missing.
            return Data.Any(x => x.GetType().GetProperty(Id)?.GetValue(x)?.ToString() == parentId);
        }
    }
    
    private bool HasParentRecursive(TNode currentNode, TNode targetNode)
    {
        var childNodes = GetChildNodes(currentNode);

        if (childNodes == null) return false;

        // Depth-first search that returns true as soon as targetNode appears anywhere below
        // currentNode.
        return childNodes.Any(childNode =>
            childNode.Equals(targetNode) || HasParentRecursive(childNode, targetNode));
    }
    
    private string GetParentId(TNode node)
    {
        // Hierarchical nodes have no parent id, so this returns null. Only flat mode reads the
        // ParentId property.
        if (DataSourceType == ScomsTreeDataSourceType.Hierarchical) return null;
        var result = node.GetType().GetProperty(ParentId)?.GetValue(node);
        return result?.ToString();
    }

    private TNode GetParentNode(TNode node)
    {
        if (DataSourceType == ScomsTreeDataSourceType.Hierarchical)
        {
            foreach (var treeNode in DataSource)
            {
                var parent = GetParentNodeRecursive(treeNode, node);
                if(parent != null)
                    return parent;
            }

            // Returns default when the node is a root or is not found under any DataSource item.
            return default;
        }

        else
        {
            var parentId = GetParentId(node);
            return Data.FirstOrDefault(x => x.GetType().GetProperty(Id)?.GetValue(x)?.ToString() == parentId);
        }
    }
    
    private TNode GetParentNodeRecursive(TNode currentNode, TNode targetNode)
    {
        var childNodes = GetChildNodes(currentNode);

        if (childNodes == null) return default;

        foreach (var childNode in childNodes)
        {
            // Returns the node whose own children contain the target, which is its immediate
            // parent, not the root the search started from.
            if (childNode.Equals(targetNode)) return currentNode;
            var parent = GetParentNodeRecursive(childNode, targetNode);
            if (parent != null) return parent;
        }

        return default;
    }

    private void GetAllParentNodes(TNode node)
    {
        while (true)
        {
            if (DataSourceType == ScomsTreeDataSourceType.Hierarchical)
            {
                // In hierarchical mode this looks for the parent only among top-level DataSource
                // items. The walk stops as soon as no top-level item lists the current node as a
                // child.
                var parent = DataSource.FirstOrDefault(x => HasChildNodes(x) && GetChildNodes(x).Contains(node)); 
                
                if (parent == null) return;
                if (!SelectedNodes.Contains(parent))
                {
                    ParentNodes.Add(parent);
                }
                node = parent;
            }
            else
            {
                // Walks up one parent per loop, using the same lookup as GetParentNode, until a
                // root returns null.
                var parent = GetParentNode(node);
                
                if (parent == null) break;
                if (!SelectedNodes.Contains(parent))
                {
                    ParentNodes.Add(parent);
                }
                node = parent;
            }
        }
    }
    
    //Methods for user can call and do some logic
    public void CollapseAll()
    {
        // Only clears the list. No ExpandedNodesChanged callback is raised and no re-render is
        // requested.
        ExpandedNodes.Clear();
    }
    
    public void ExpandAll()
    {
        // Rebuilds the list from scratch. Without the Clear, nodes already expanded would be
        // skipped, and so would their subtrees.
        ExpandedNodes.Clear();
        var rootNodes = DataSourceType == ScomsTreeDataSourceType.Hierarchical ? DataSource : RootNodes;
        ExpandAllRecursive(rootNodes);
    }

    public void RemoveNode(TNode node)
    {
        if (DataSourceType == ScomsTreeDataSourceType.Hierarchical)
        {
            // Looks for the parent only among top-level DataSource items. If none is found, the
            // node is removed from DataSource itself.
            var parent = DataSource.FirstOrDefault(x => HasChildNodes(x) && GetChildNodes(x).Contains(node));

            if (parent != null)
            {
                var childNodes = GetChildNodes(parent).ToList();
                childNodes.Remove(node);
                // Writes the shortened child list back through a property literally named
                // "DataSource" on the parent. If the parent has no such property, nothing changes.
                parent.GetType().GetProperty("DataSource")?.SetValue(parent, childNodes);
            }
            else
            {
                var dataSource = DataSource.ToList();
                dataSource.Remove(node);
                DataSource = dataSource;
            }
        }
        else
        {
            // In flat mode the node is removed only from DataSource. Data is left unchanged.
            var dataSource = DataSource.ToList();
            dataSource.Remove(node);
            DataSource = dataSource;
        }
    }

    public void ExpandAllParentNodesOfSelectedNode(TNode selectedNode)
    {
        while (true)
        {
            var parent = GetParentNode(selectedNode);

            if (parent == null) return;

            // Adds each ancestor, from the nearest up to the root, so the selected node becomes
            // visible once the tree renders.
            ExpandedNodes.Add(parent);
            selectedNode = parent;
        }
    }
}
