/*
 * Names three office levels numbered 1 to 3, so default(AcademicOfficeType), which is 0, matches
 * no member.
 */
namespace CYRODEX.Shared.Enum
{
    public enum AcademicOfficeType
    {
        School = 1,
        HighSchoolOffice = 2,
        Provincial = 3
    }
}
