/*
 * Holds a from and to DateTime pair; nothing checks their order.
 */
using System;

namespace CYRODEX.UI.Components.Dtos
{
    public class DateRange
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }
    }
}
