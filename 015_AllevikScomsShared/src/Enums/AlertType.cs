/*
 * Alert levels, Error (0) through Success (3); Error is the default value.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum AlertType
    {
        Error,
        Warning,
        Info,
        Success
    }
}
