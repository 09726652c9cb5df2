/*
 * Ticket filters: All (0), FilterByMe (1, with Description text) and Mentioned (2).
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum TicketFilterType
    {
        All,
        [Description("Filter By Me")]
        FilterByMe,
        Mentioned
    }
}
