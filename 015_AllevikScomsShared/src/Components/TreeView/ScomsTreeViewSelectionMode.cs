/*
 * Tree view selection mode, Single (0) or Multiple (1), with the same members as
 * Enums.SelectionMode.
 */
using System;

namespace Allevik.Scoms.Shared.Components.TreeView
{
    public enum ScomsTreeViewSelectionMode
    {
        Single,
        Multiple
    }

}
