/*
 * Sort choices for marks, numbered 1 to 4; every member has a Description with spaced display
 * text.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum MarksSortType
    {
        [Description("Student Name")]
        StudentName = 1,
        [Description("Student ID")]
        StudentId,
        [Description("Roll No")]
        RollNo,
        [Description("Symbol No")]
        SymbolNo
    }
}
