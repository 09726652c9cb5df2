/*
 * Board number filters: All is 0, then SymNo 1, RegNo 2 and IemisNo 3, each of the last three with
 * Description text.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum StudentBoardNoFilter
    {
        All = 0,
        [Description("Sym No.")]
        SymNo=1,
        [Description("Reg No.")]
        RegNo,
        [Description("IEMIS No.")]
        IemisNo
    }
}
