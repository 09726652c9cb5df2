namespace CYRODEX.Shared.General;

public class TemplateData
{
}
