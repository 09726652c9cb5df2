/*
 * Chooses the kind of student summary: GenderSummary, the default 0, or Overall, which is 1.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public enum StudentSummaryType
{
    GenderSummary,
    Overall
}
