/*
 * Makes a bar code by passing a BarCode's settings to the browser-side JavaScript function
 * generateBarCode and returning the string it produces, unchanged.
 */
using System.Threading.Tasks;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Dtos;

namespace Allevik.Scoms.Shared.Services
{
    public class BarCodeService
    {
        private IJSRuntime jsRuntime { get; set; }

        public BarCodeService(IJSRuntime jsRuntime)
        {
            this.jsRuntime = jsRuntime;
        }

        public async Task<string> GenerateBarCodeAsync(BarCode barCode)
        {
            // The arguments are positional, so their order must match the JavaScript function's
            // parameters; the format enum is sent as its name text rather than its number.
            var result = await jsRuntime.InvokeAsync<string>(
                "generateBarCode", 
                barCode.Value, 
                barCode.Format.ToString(), 
                barCode.LineColor, 
                barCode.Width, 
                barCode.Height, 
                barCode.DisplayValue,
                barCode.CustomText);
            return result;
        }
    }
}
