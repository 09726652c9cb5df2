/*
 * Holds one Caption string alongside a CaptionName string, and no link between the two is
 * enforced.
 */
namespace CYRODEX.Shared.General;

public class TemplateData
{
    public string CaptionName { get; set; }
    public string Caption { get; set; }
}
