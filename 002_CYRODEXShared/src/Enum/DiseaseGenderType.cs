/*
 * Implicit values: Male 0, Female 1, Both 2, so the default is Male.
 */
namespace CYRODEX.Shared.Enum;

public enum DiseaseGenderType
{
    Male,
    Female,
    Both
}
