/*
 * Keys for sorting rules, numbered implicitly from Condition at 0.
 */
namespace CYRODEX.Shared.Rules
{
    public enum RuleSortBy
    {
        Condition,
        RemarksText,
        PriorityOrder,
        RuleFor,
        NameOfUpdatedBy,
        UpdatedOn
    }
}
