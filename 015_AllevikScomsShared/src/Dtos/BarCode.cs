using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Shared.Dtos
{
    /// <summary>
    /// What the generateBarCode script draws; the defaults are the usual barcode look (black bars,
    /// 2px wide, 100px high, value printed below).
    /// </summary>
    public class BarCode
    {
        public string? Value { get; set; }
        public BarCodeFormat Format { get; set; } = BarCodeFormat.CODE128;
        public string LineColor { get; set; } = "#000000";
        public int Width { get; set; } = 2;
        public int Height { get; set; } = 100;
        public bool DisplayValue { get; set; } = true;
        public string? CustomText { get; set; }
    }
}
