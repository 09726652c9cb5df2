/*
 * Checks ScomsAutoComplete over addresses with no item list loaded: a value and text bound
 * beforehand stay as bound, and arrow and Enter keys select nothing and draw no list. The change
 * callbacks write into locals, so anything the component writes back shows in the asserts.
 */
using Allevik.Scoms.Shared.Components.AutoComplete;
using Bunit;
using CYRODEX.Shared.Dtos.Address;
using Microsoft.AspNetCore.Components.Web;

namespace Allevik.Scoms.Tests;

public class ScomsAutoCompleteTests : BunitContext
{
    [Fact]
    public void AnAddressBoundBeforeItsListLoadsIsKept()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        var saved = new DtoFoGetAddress { ZoneId = 3, DistrictId = 27, VdcId = 1, Address = "Kathmandu" };
        var selected = saved;
        var text = "Kathmandu";

        Render<ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(p => p
            .Add(x => x.GetItemValue, item => item)
            .Add(x => x.GetItemText, item => item.Address)
            .Add(x => x.SelectedValue, selected)
            .Add(x => x.SelectedValueChanged, (DtoFoGetAddress address) => selected = address)
            .Add(x => x.Value, text)
            .Add(x => x.ValueChanged, (string value) => text = value));

        // Same checks the reference: even an equal address written back would fail.
        Assert.Same(saved, selected);
        Assert.Equal("Kathmandu", text);
    }

    [Fact]
    public void ArrowDownAndEnterBeforeTheAddressListLoadsLeaveTheBoxWorking()
    {
        JSInterop.Mode = JSRuntimeMode.Loose;
        // It stays null only if Enter never picked an item.
        DtoFoGetAddress? selected = null;
        var box = Render<ScomsAutoComplete<DtoFoGetAddress, DtoFoGetAddress>>(p => p
            .Add(x => x.GetItemValue, item => item)
            .Add(x => x.GetItemText, item => item.Address)
            .Add(x => x.SelectedValueChanged, (DtoFoGetAddress address) => selected = address));

        // Typed text, then ArrowDown and Enter, all while the list is still empty.
        box.Find("input").Input("Ka");
        box.Find("input").KeyUp(new KeyboardEventArgs { Key = "ArrowDown" });
        box.Find("input").KeyUp(new KeyboardEventArgs { Key = "Enter" });

        Assert.Null(selected);
        Assert.Empty(box.FindAll("li"));
    }
}
