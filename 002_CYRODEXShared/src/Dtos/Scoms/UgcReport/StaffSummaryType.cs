/*
 * Chooses how staff are summarised: GenderSummary is 0 and the default, GroupWise is 1.
 */
namespace CYRODEX.Shared.Dtos.Scoms.UgcReport;

public enum StaffSummaryType
{
    GenderSummary,
    GroupWise
}
