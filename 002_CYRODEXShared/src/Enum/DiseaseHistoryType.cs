/*
 * Implicit values 0 to 3; an unset field reads as Medical.
 */
namespace CYRODEX.Shared.Enum;

public enum DiseaseHistoryType
{
    Medical,
    Social,
    Family,
    Surgical
}
