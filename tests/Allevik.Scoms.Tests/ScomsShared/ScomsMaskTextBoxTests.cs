/*
 * Checks ScomsMaskTextBox: typed text keeps only digits in the mask's 0 places, the bound value is
 * masked, and change events report both forms. ValueChanged fires before OnInput.
 */
using Allevik.Scoms.Shared.Components.MaskTextBox;
using Bunit;

namespace Allevik.Scoms.Tests;

public class ScomsMaskTextBoxTests : BunitContext
{
    [Fact]
    public void KeepsDigitsInTheMaskPlacesAndReportsTheUnmaskedValue()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        string? bound = null;
        InputChanged? changed = null;
        var box = Render<ScomsMaskTextBox>(p => p
            .Add(x => x.Mask, "000-0000")
            .Add(x => x.ValueChanged, (string value) => bound = value)
            .Add(x => x.OnChanged, (InputChanged value) => changed = value));

        box.Find("input").Input("12a3456789");
        // The letter is dropped and digits fill the seven 0 places around the dash, so the last
        // two typed digits are discarded.
        Assert.Equal("123-4567", bound);

        box.Find("input").Change("98 76");
        // The space is dropped, so the four digits fill 987-6 while the unmasked value keeps just
        // 9876.
        Assert.Equal("987-6", changed!.Value);
        Assert.Equal("9876", changed.UnMaskedValue);
    }

    [Fact]
    public void TakesTheTValueItsCallersPassAndBindsTheValueBeforeOnInput()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        string? bound = null, boundAtOnInput = null;
        var box = Render<ScomsMaskTextBox>(p => p
            .Add(x => x.TValue, "string")
            .Add(x => x.Mask, "0000000000")
            .Add(x => x.ValueChanged, (string value) => bound = value)
            .Add(x => x.OnInput, (string _) => boundAtOnInput = bound));

        box.Find("input").Input("9841000000");
        // OnInput sees the full value already bound, which proves ValueChanged ran first.
        Assert.Equal("9841000000", boundAtOnInput);
    }
}
