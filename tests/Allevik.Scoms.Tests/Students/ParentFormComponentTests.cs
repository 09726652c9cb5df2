/*
 * Checks the parent form's Update against recording stubs. The stubbed IParentClient returns a
 * single parent object, and the test edits that object between clicks. Each Update therefore stops
 * on the next broken rule, shown through IToastService.ShowError, until every rule passes and the
 * form saves title-cased names and closes with true.
 */
using System.Reflection;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Students.Components.ParentProfile;
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Interface.General;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Extensions;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class ParentFormComponentTests : BunitContext
{
    [Fact]
    public async Task SavingAParentShowsTheFirstRuleBrokenAndSavesTitleCasedNamesOnceAllPass()
    {
        Services.AddNEAPESUI();
        // Loose mode lets JS calls with no planned result return defaults instead of failing.
        JSInterop.Mode = JSRuntimeMode.Loose;
        var parent = new DtoForParent { PFirstName = "ram", PLastName = "thapa", MobileNo = "98", OccupationID = 1, MFirstName = "sita", MLastName = "thapa", MMobileNo = "9812345678" };
        var toast = RecordingStub.Add<CYRODEX.UI.Components.Interface.IToastService>(Services);
        RecordingStub.Add<IMasterDataService>(Services);
        RecordingStub.Add<IAddressClient>(Services);
        RecordingStub.Add<ILocalStorageService>(Services);
        // Results maps method names to what the stub returns; Calls records every call with its
        // arguments.
        var client = RecordingStub.Add<IParentClient>(Services, s =>
        {
            s.Results["ParentProfileAsync"] = parent;
            s.Results["UpdateParentProfileAsync"] = new Response { IsSuccess = true, Message = "Updated" };
        });
        var closed = new List<bool>();

        var cut = Render<ParentFormComponent>(p => p.Add(x => x.ParentId, 5).Add(x => x.DialogClose, (bool status) => closed.Add(status)));
        // Waits for the loaded parent's lowercase first name, so Update runs on loaded data.
        cut.WaitForAssertion(() => Assert.Contains("value=\"ram\"", cut.Markup));
        // The click runs through InvokeAsync on the renderer's dispatcher.
        await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent == "Update").Click());

        // MobileNo "98" is not a valid number, so the father's phone is the first rule broken and
        // nothing is sent.
        Assert.Equal(("ShowError", "Father's Phone Number is not valid"), (toast.Calls.Last().Name, toast.Calls.Last().Args[0]));
        Assert.DoesNotContain(client.Calls, c => c.Name == "UpdateParentProfileAsync");

        parent.MobileNo = "9801234567";
        // Zero ids count as no permanent address, which is the next rule checked.
        parent.ZoneID = parent.DistrictID = parent.VdcID = 0;
        await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent == "Update").Click());
        Assert.Equal("Permanent Address is required", toast.Calls.Last().Args[0]);

        (parent.ZoneID, parent.DistrictID, parent.VdcID) = (1, 2, 3);
        await cut.InvokeAsync(() => cut.FindAll("button").First(b => b.TextContent == "Update").Click());
        // With every rule met, the form saves and closes with true.
        cut.WaitForAssertion(() => Assert.Equal([true], closed));
        var saved = (DtoForParent)client.Calls.Single(c => c.Name == "UpdateParentProfileAsync").Args[0]!;
        // Lowercase input is saved title-cased.
        Assert.Equal(("Ram", "Thapa", "Sita"), (saved.PFirstName, saved.PLastName, saved.MFirstName));
    }
}
