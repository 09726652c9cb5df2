/*
 * Two choices: Fund (0, the default) or Allowance (1).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum FundAllowance
    {
        Fund,
        Allowance
    }
}
