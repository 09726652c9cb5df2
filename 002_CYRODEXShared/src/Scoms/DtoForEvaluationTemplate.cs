/*
 * Empty class, so an instance carries no data.
 */
namespace CYRODEX.Shared.Scoms;

public class DtoForEvaluationTemplate
{
}
