/*
 * Two payment transaction states, Success and PreInviceSave, numbered from 1, so a default zero
 * matches neither.
 */
namespace CYRODEX.Shared.Enum;

public enum EnumPaymentTransaction
{
    Success = 1,
    PreInviceSave = 2
}
