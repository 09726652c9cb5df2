/*
 * Two message kinds: UserRegistration as 1, ForgotPassword as 2.
 */
namespace CYRODEX.Shared.Enum
{
    public enum MessageType
    {
        UserRegistration = 1,
        ForgotPassword = 2
    }
}
