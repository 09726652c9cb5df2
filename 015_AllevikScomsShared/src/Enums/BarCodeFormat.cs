/*
 * Barcode formats by standard name; CODE128, the first, is the default value.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum BarCodeFormat
    {
        CODE128,
        EAN13,
        EAN8,
        EAN5,
        EAN2,
        UPC,
        CODE39,
        ITF14,
        MSI,
        PHARMACODE
    }
}
