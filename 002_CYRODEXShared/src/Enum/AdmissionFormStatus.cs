/*
 * Defines only Pending = 1, so an unset value of 0 is not Pending.
 */
namespace CYRODEX.Shared.Enum
{
    public enum AdmissionFormStatus
    {
        Pending = 1
    }
}
