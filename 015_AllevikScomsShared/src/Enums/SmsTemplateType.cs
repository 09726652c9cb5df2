/*
 * SMS template kinds: Dues (0) or Invoice (1).
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum SmsTemplateType
    {
        Dues,
        Invoice
    }
}
