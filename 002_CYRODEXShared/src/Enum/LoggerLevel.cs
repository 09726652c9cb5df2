/*
 * Log severities 1 to 7, each with a Display name equal to its member name.
 */
using System.ComponentModel.DataAnnotations;

namespace CYRODEX.Shared.Enum
{
    public enum LoggerLevel
    {
        /// <summary>
        /// Microsoft.Extensions.Logging.LogLevel starts Trace at 0, so each value here is one
        /// higher than its counterpart.
        /// </summary>
        [Display(Name = "Trace")] 
        Trace = 1,
        [Display(Name = "Debug")] 
        Debug = 2,
        [Display(Name = "Information")] 
        Information = 3,
        [Display(Name = "Warning")] 
        Warning = 4,
        [Display(Name = "Error")]
        Error = 5,
        [Display(Name = "Critical")]
        Critical = 6,
        [Display(Name = "None")] 
        None = 7
    }
}
