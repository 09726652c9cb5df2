/*
 * Delete scope for a message: ForSender is 1, ForEveryOne 2; 0 is unnamed.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum MessageDeleteType
    {
        ForSender = 1,
        ForEveryOne
    }
}
