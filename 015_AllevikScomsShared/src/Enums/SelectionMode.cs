/*
 * Single (0) or Multiple (1) selection, in a file-scoped namespace.
 */
using System;

namespace Allevik.Scoms.Shared.Enums;

public enum SelectionMode
{
    Single,
    Multiple
}
