/*
 * Holds the parameters for the library support view, a sub-menu id plus application and menu URL
 * strings, with no behaviour of its own.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Ticket.Components;
using System;

namespace Allevik.Scoms.Library.Components.Support;

public partial class LibrarySupportComponent : ComponentBase
{
    #region Params
    [Parameter]
    public Guid SubMenuId { get; set; }

    [Parameter]
    public string? ApplicationUrl { get; set; }

    [Parameter]
    public string? MenuUrl { get; set; }

    #endregion
}
