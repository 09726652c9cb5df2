/*
 * Top-N choices whose numeric value is N, e.g. Top50 is 50; Custom is 0 and so the default.
 */
using System.ComponentModel;

namespace Allevik.Scoms.Shared.Enums
{
    public enum TopType
    {
        Custom = 0,
        [Description("Top 10")]
        Top10 = 10,
        [Description("Top 50")]
        Top50 = 50,
        [Description("Top 100")]
        Top100 = 100
    }
}
