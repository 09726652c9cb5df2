/*
 * Names the two deletion scopes with the values 1 and 2, so an unset value of 0 matches neither.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MessageDeleteType
    {
        MessageDeletedForMe = 1,
        MessageDeletedForEveryOne = 2
    }
}
