using Allevik.Scoms.Shared.Constants;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;
using Bunit;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;
using System.Text.Json;

namespace Allevik.Scoms.Tests;

public class MasterDataServiceTests : BunitContext
{
    /// <summary>
    /// Counts fetches and returns one fixed year; its other members throw, so any unexpected use
    /// fails the test.
    /// </summary>
    private sealed class FiscalYears : IFiscalYearClient
    {
        public int Calls;
        public Task<List<DtoForFiscalYear>> FiscalYearsAsync()
        {
            Calls++;
            return Task.FromResult(new List<DtoForFiscalYear> { new() { FYearId = 2, FBsYear = "2081/82" } });
        }
        public Task<Response> SubmitFiscalYear(DtoForFiscalYear fiscalYear) => throw new NotSupportedException();
        public Task<DtoForFiscalYear> FiscalYearAsync(short Id) => throw new NotSupportedException();
    }

    [Fact]
    public async Task FiscalYearsComeFromTheStoreTheVoucherFormReadsAndAreFetchedAndStoredThereOnlyWhenItIsEmpty()
    {
        Services.AddBlazoredLocalStorage();
        var client = new FiscalYears();
        // Only the fiscal-year client and local storage are real; every other dependency is null
        // because these calls never touch them.
        var service = new MasterDataService(null!, null!, null!, null!, null!, null!, null!, client, null!, null!, null!, null!, null!,
            null!, null!, null!, null!, null!, null!, null!, null!, null!, Services.GetRequiredService<ILocalStorageService>());

        // The stored list is served by matching the getItem call on the fiscal-years key.
        JSInterop.Setup<string>("localStorage.getItem", LocalStorageConstant.FiscalYears).SetResult(JsonSerializer.Serialize(new[] { new DtoForFiscalYear { FYearId = 1, FBsYear = "2080/81" } }));
        Assert.Equal(1, Assert.Single(await service.GetFiscalYearsAsync()).FYearId);
        Assert.Equal(0, client.Calls);

        // An empty stored array counts as nothing cached, so the service must fetch.
        JSInterop.Setup<string>("localStorage.getItem", LocalStorageConstant.FiscalYears).SetResult("[]");
        // The setItem handler accepts any arguments, so the single recorded call shows both the
        // key and the serialized list written.
        var stored = JSInterop.SetupVoid("localStorage.setItem", _ => true);
        stored.SetVoidResult();
        Assert.Equal("2081/82", Assert.Single(await service.GetFiscalYearsAsync()).FBsYear);
        Assert.Equal(1, client.Calls);
        var store = Assert.Single(stored.Invocations);
        Assert.Equal(LocalStorageConstant.FiscalYears, store.Arguments[0]);
        Assert.Contains("2081/82", (string)store.Arguments[1]!);
    }

    [Fact]
    public async Task OfficesAreAnEmptyListWhenNoStaffIdIsStored()
    {
        Services.AddBlazoredLocalStorage();
        var service = new MasterDataService(null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!, null!,
            null!, null!, null!, null!, null!, null!, null!, null!, null!, Services.GetRequiredService<ILocalStorageService>());
        // Loose mode answers getItem with a default, which stands for no staff id being stored.
        JSInterop.Mode = JSRuntimeMode.Loose;

        Assert.Empty(await service.GetUserOfficesAsync());
    }
}
