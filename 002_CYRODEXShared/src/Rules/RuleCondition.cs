/*
 * Names the comparison a rule applies between dues and paid amounts, each labelled by a
 * Description attribute. Values run implicitly from None at 0, an unset field's default, to In at
 * 9, so inserting a member renumbers later ones.
 */
using System.ComponentModel;

namespace CYRODEX.Shared.Rules
{
    public enum RuleCondition
    {
        [Description("No condition")]
        None,
        [Description("Dues Amount Equal to Paid Amount")]
        EqualTo,

        [Description("Dues Amount Greater than Paid Amount")]
        GreaterThan,
        [Description("Dues Amount Less than Paid Amount")]
        LessThan,
        [Description("Dues Amount Greater than or equal to Paid Amount")]
        GreaterThanOrEqualTo,
        [Description("Dues Amount Less than or equal to Paid Amount")]
        LessThanOrEqualTo,
        [Description("Dues Amount Not equal to Paid Amount")]
        NotEqualTo,
        [Description("Between Dues Amount And Paid Amount")]
        Between,
        [Description("Not between Dues Amount And Paid Amount")]
        NotBetween,
        [Description("In a Dues Amount And Paid Amount")]
        In
    }
}
