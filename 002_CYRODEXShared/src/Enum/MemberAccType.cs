/*
 * Member account kinds: Founder as 1, General as 2.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MemberAccType
    {
        Founder = 1,
        General = 2,
    }
}
