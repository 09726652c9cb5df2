/*
 * Permission kinds 1 to 13; only the first four have Description labels.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum PermissionType
{
    [Description("All Access")]
    All = 1,
    [Description("View")]
    View = 2,
    [Description("Add & Edit")]
    AddEdit = 3,
    [Description("Delete")]
    Delete = 4,
    Create = 5,
    Edit = 6,
    Print = 7,
    Read = 8,
    Update = 9,
    Upload = 10,
    Write = 11,
    /// <summary>
    /// AddUpdate (12) and AddEdit (3) are distinct values.
    /// </summary>
    AddUpdate = 12,
    MakePayment = 13
}
