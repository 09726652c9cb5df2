/*
 * Publish states with Draft as default 0, up to Production 7.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Enum;

public enum PublishMode
{
    Draft =0,
    Preview = 1,
    /// <summary>
    /// Its Description marks it as published on all, beside web-only 3 and mobile-only 4.
    /// </summary>
    [Description("Published On All")]
    Published = 2,
    [Description("Published On Web Only")]
    PublishedOnWebOnly = 3,
    [Description("Published On Mobile Only")]
    PublishedOnMobileOnly = 4,
    Beta = 5,
    NotPublished = 6,
    Production = 7
}
