/*
 * Holds three values that a parent Blazor component passes in as attributes when it renders this
 * component.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Accounting.Components.Support
{
    public partial class AccountingSupport
    {
        [Parameter] public Guid SubMenuId { get; set; }
        /// <summary>
        /// Stays null unless the parent sets it, like MenuUrl.
        /// </summary>
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
    }
}
