/*
 * Book movement filter; All (0) comes first, then issued and returned.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum BookFlowType
    {
        All,
        [Description("Book Issued")]
        BookIssued,
        [Description("Book Returned")]
        BookReturned,
    }
}
