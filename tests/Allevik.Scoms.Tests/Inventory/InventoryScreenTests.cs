/*
 * Drives the inventory screens through a signed-in test host: screens are rendered either by type
 * through a DynamicComponent, as the app's menus open them, or directly as entry components, and
 * then used through clicks and inputs. Records are first seeded with POSTs to the API and
 * afterwards read back with GETs, so each test checks both the markup and the stored data.
 * Assertions lean on the base class's log of sent requests (text such as "GET /path?query"), its
 * success and error toasts, and WaitForAssertion, which retries until a later render makes the
 * check pass. The constructor's static permissions must hold before any screen renders.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Shared.Services.Pos;
using Allevik.Scoms.Inventory.Components.Issue;
using Allevik.Scoms.Inventory.Components.Items;
using Allevik.Scoms.Inventory.Components.Performa;
using Allevik.Scoms.Inventory.Components.Purchase;
using Allevik.Scoms.Inventory.Components.Reports;
using Allevik.Scoms.Inventory.Components.Sales;
using Allevik.Scoms.Inventory.Components.Setup;
using Allevik.Scoms.Inventory.Components.Stock;
using Allevik.Scoms.Inventory.Components.Support;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.ScomsInventory;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>
/// Each test calls SignInAsync before rendering, except the report test, which talks to the API
/// clients directly. The class shares the base's Api, Sent, Toasts and Login members.
/// </summary>
public class InventoryScreenTests : SignedInScreenTest
{
    /// <summary>
    /// Static, so every test in the class gets the same id; Open passes it as the SubMenuId
    /// parameter, and the permissions built in the constructor are keyed by it, so a screen finds
    /// its sub-menu's actions.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    /// <summary>
    /// Runs before each test and rewrites the static ScomsConfig, so whatever one test assigns
    /// there is replaced here for the next.
    /// </summary>
    public InventoryScreenTests()
    {
        // Uses ??= so a palette that is already set survives; only a null one is filled.
        ScomsConfig.ColorPalette ??= new ColorPalette();
        // One application with one active menu and one sub-menu that can read and update. Its two
        // actions give the screens the buttons "btn-add" and "btn-new" that the tests click.
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                // The urls and keys here match the ApplicationUrl "inventory" and MenuUrl "setup"
                // that Open passes in.
                Application = new ApplicationDto { Url = "/inventory", Key = "inventory" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/setup", Key = "setup", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Add", Function = "OnAddBtnClickedAsync", ButtonClass = "btn-add" },
                            new DtoForActions { Title = "New", Function = "OnAddBtnClicked", ButtonClass = "btn-new" }],
                        OperationPermissions = [PermissionType.Read, PermissionType.Update] }] }]
            }
        ];
    }

    /// <summary>Opens a screen as the app's menus do: by type, with the sub-menu's parameters.</summary>
    private IRenderedComponent<DynamicComponent> Open(Type screen) =>
        Render<DynamicComponent>(p => p.Add(x => x.Type, screen).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "inventory", ["MenuUrl"] = "setup" }));

    /// <summary>
    /// EnsureSuccessStatusCode throws on any non-success answer, so a seed the API refuses fails
    /// the test at this point and not later, at an assertion far from the cause.
    /// </summary>
    private async Task SeedAsync(string path, object record) =>
        (await Api.CreateClient().PostAsJsonAsync(path, record)).EnsureSuccessStatusCode();

    /// <summary>Clicks the item in the stock list and waits until the screen has added its line.</summary>
    private static async Task PickAsync<T>(IRenderedComponent<T> cut, string item) where T : IComponent
    {
        // Assert.Single with a predicate passes only when exactly one row holds the item's text,
        // so a list still loading, or the item shown twice, keeps the wait going until it times
        // out.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tr"), r => r.TextContent.Contains(item)));
        // The click goes through InvokeAsync so that it runs on the renderer's dispatcher, and it
        // is awaited so that the line the screen adds is rendered before the caller reads it.
        await cut.InvokeAsync(() => cut.FindAll("tr").Single(r => r.TextContent.Contains(item)).ClickAsync(new MouseEventArgs()));
    }

    /// <summary>The number boxes of the entered line of that item (the stock list beside it has none).</summary>
    private static AngleSharp.Dom.IElement[] Line<T>(IRenderedComponent<T> cut, string item) where T : IComponent =>
        [.. cut.FindAll("tr").Single(r => r.TextContent.Contains(item) && r.QuerySelector("input[type=number]") is not null).QuerySelectorAll("input[type=number]")];

    /// <summary>
    /// Each row pairs a screen with the start of the request it must send on first load. StartsWith
    /// is used because some requests end in date queries, such as "?startDate=", whose values
    /// change from day to day.
    /// </summary>
    [Theory]
    [InlineData(typeof(ItemsComponent), "POST /pos/api/1/Item/getitems")]
    [InlineData(typeof(ItemsCategoryComponent), "GET /pos/api/1/ItemsCategory/getcategories")]
    [InlineData(typeof(ItemCategoryComponent), "GET /pos/api/1/Categories/GetAllCategories")]
    [InlineData(typeof(ItemsSubCategoryComponent), "GET /pos/api/1/ItemsSubCategory/getsubcategoriesbycategory")]
    [InlineData(typeof(ItemsTypeComponent), "GET /pos/api/1/ItemsType/gettypes")]
    [InlineData(typeof(UnitsComponent), "GET /pos/api/1/UnitsTable/unit")]
    [InlineData(typeof(ItemsRateComponent), "GET /pos/api/1/ItemsRate/getrates")]
    [InlineData(typeof(ItemsBulkRateComponent), "GET /pos/api/1/ItemsRate/getbulkrates")]
    [InlineData(typeof(StockComponent), "GET /pos/api/1/Stock/getstockssummary?startDate=")]
    [InlineData(typeof(PerformaComponent), "POST /pos/api/1/Performa/getperformamasters")]
    [InlineData(typeof(PurchaseComponent), "POST /pos/api/1/Purchase/getpurchasemasters")]
    [InlineData(typeof(SalesComponent), "POST /pos/api/1/Sales/getsalesmasters")]
    [InlineData(typeof(IssueComponent), "GET /pos/api/1/Issue/getissuemasters?fromDate=")]
    [InlineData(typeof(InventoryMaterializedViewReportComponent), "POST /pos/api/1/InventoryReport/getmaterializedviews")]
    [InlineData(typeof(InventorySupportComponent), "GET /communication/api/1/IssueReports/getissues")]
    public async Task EachScreenOpensFromItsMenuAndLoadsFromTheApi(Type screen, string request)
    {
        await SignInAsync("admin", "Admin@123");

        var cut = Open(screen);

        // Sent holds every request as "METHOD path"; the wait lasts until the screen's load
        // request shows up there.
        cut.WaitForAssertion(() => Assert.Contains(Sent, s => s.StartsWith(request)));
        // A "spinner" left anywhere in the markup means loading has not finished, so the check for
        // error toasts below only runs once it is gone.
        cut.WaitForAssertion(() => Assert.DoesNotContain("spinner", cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>
    /// Both setup panels must keep the save button disabled while the name is empty, and then save
    /// "Dozen", show the given toast and list the new entry.
    /// </summary>
    [Theory]
    [InlineData(typeof(UnitsComponent), "Name", "POST /pos/api/1/UnitsTable/unit", "New unit added successfully")]
    [InlineData(typeof(ItemsTypeComponent), "Type Name", "POST /pos/api/1/ItemsType/submittype", "Items type submitted successfully")]
    public async Task SetupPanelsSaveOnlyOnceTheNameIsGiven(Type screen, string field, string request, string message)
    {
        await SignInAsync("admin", "Admin@123");
        var cut = Open(screen);
        // The add button comes from the sub-menu's "Add" action; the wait retries Find until the
        // screen has rendered the button.
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());

        cut.WaitForAssertion(() => Assert.True(cut.Find("button.btn-primary").HasAttribute("disabled")));
        // The selector covers both a textarea and an input with that placeholder, so either kind
        // of field works.
        cut.Find($"textarea[placeholder='{field}'], input[placeholder='{field}']").Input("Dozen");
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains(message, Toasts.Successes));
        Assert.Contains(request, Sent);
        cut.WaitForAssertion(() => Assert.Contains("Dozen", cut.Markup));
    }

    [Fact]
    public async Task UnitEditOpensTheUnitAndSavesItsNewName()
    {
        await SignInAsync("admin", "Admin@123");
        var cut = Open(typeof(UnitsComponent));
        // A unit named Piece, with code "pcs", is expected to exist without being seeded. The
        // first button in its row opens it for editing.
        cut.WaitForAssertion(() => cut.FindAll("tr").Single(r => r.TextContent.Contains("Piece")).QuerySelector("button")!.Click());

        // The Code field showing "pcs" proves the panel was filled from the fetched unit before
        // the name is changed.
        cut.WaitForAssertion(() => Assert.Equal("pcs", cut.Find("input[placeholder='Code']").GetAttribute("value")));
        cut.Find("textarea[placeholder='Name'], input[placeholder='Name']").Input("Pieces");
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains("Unit updated successfully", Toasts.Successes));
        cut.WaitForAssertion(() => Assert.Contains("Pieces", cut.Markup));
        Assert.Empty(Toasts.Errors);
    }

    /// <summary>A unit the server fails to send for editing opens no panel, and the unit typed into a cancelled add is not offered for saving.</summary>
    [Fact]
    public async Task UnitEditWhoseFetchFailsLeavesNoPanelOpen()
    {
        await SignInAsync("admin", "Admin@123");
        // Registered before Open, so the screen resolves this HttpClient, whose handler answers
        // 500 to every request that carries "unitId=" and passes all other requests on.
        Services.AddScoped(_ => Api.CreateDefaultClient(new FailsUnitFetch()));
        var cut = Open(typeof(UnitsComponent));
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Name'], textarea[placeholder='Name']").Input("Dozen"));
        // Cancelling the add first means that, if the failed fetch below left the add panel's
        // state in place, the "Dozen" name field would still be on screen.
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Cancel").Click();

        cut.WaitForAssertion(() => cut.FindAll("tr").Single(r => r.TextContent.Contains("Piece")).QuerySelector("button")!.Click());

        // Exactly one error toast, with the server-failure text, must appear; Assert.Equal on the
        // list also rules out a second toast.
        cut.WaitForAssertion(() => Assert.Equal(["Something went wrong on the server. Please try again later."], Toasts.Errors));
        // No "Edit Unit" title and no Name field remain, so the failed fetch opened nothing and
        // the cancelled add did not come back.
        Assert.DoesNotContain("Edit Unit", cut.Markup);
        Assert.Empty(cut.FindAll("input[placeholder='Name'], textarea[placeholder='Name']"));
    }

    /// <summary>The server fails every fetch of one unit; the list and saves reach the stand-in.</summary>
    private sealed class FailsUnitFetch : DelegatingHandler
    {
        /// <summary>
        /// Only the query string is checked. List and save requests carry no "unitId=", so they go
        /// through to the inner handler unchanged.
        /// </summary>
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            request.RequestUri!.Query.Contains("unitId=")
                ? Task.FromResult(new HttpResponseMessage(System.Net.HttpStatusCode.InternalServerError))
                : base.SendAsync(request, cancellationToken);
    }

    [Fact]
    public async Task StockReloadsForTheRangeAppliedInItsDatePicker()
    {
        await SignInAsync("admin", "Admin@123");
        var cut = Open(typeof(StockComponent));

        cut.WaitForAssertion(() => cut.Find(".datepicker input").Click());
        cut.FindAll("button").Single(b => b.TextContent.Trim() == "Apply").Click();

        // Two summary requests: one from the first load and one after Apply, which shows the
        // picker's range is sent again.
        cut.WaitForAssertion(() => Assert.Equal(2, Sent.Count(s => s.StartsWith("GET /pos/api/1/Stock/getstockssummary?startDate="))));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task IssueTotalsQuantityTimesPurchaseRateAndSavesToTheDepartment()
    {
        await SignInAsync("admin", "Admin@123");
        // Department 4 and item 9 come with the purchase of 10 below, which gives the item stock
        // to issue from.
        await SeedAsync("allevikhrm/api/1/Departments/submitdepartment", new { DepartmentID = 4, DepartmentName = "Science" });
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", PurchaseRate = 40, SalesRate = 50 });
        await SeedAsync("pos/api/1/Purchase/submitpurchase", new { PurchaseType = 3, PurchaseDetails = new[] { new { ItemsId = 9, Quantity = 10, Rate = 40 } } });

        var cut = Render<CreateIssueComponent>();
        await PickAsync(cut, "Chalk");
        // A picked line starts with quantity 1 at the purchase rate: 1 × 40 = 40.
        cut.WaitForAssertion(() => Assert.Contains("Net Amount: 40", cut.Markup));
        Line(cut, "Chalk")[0].Input("3");
        // The quantity changed to 3 gives 3 × 40 = 120, and saving stays disabled until a
        // department is chosen.
        Assert.Contains("Net Amount: 120", cut.Markup);
        Assert.True(cut.Find("button.btn-primary").HasAttribute("disabled"));

        cut.Find("input[placeholder='Department']").Click();
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Contains("Science")).Click());
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains("Issue submitted successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForIssueMasters>>("pos/api/1/Issue/getissuemasters");
        // The stored issue carries the department, the amount of 120 and remarks built from the
        // department name.
        Assert.Contains(saved!, x => x.DepartmentId == 4 && x.Amount == 120 && x.Remarks == "Issue to Science");
    }

    [Fact]
    public async Task ProformaTakesDiscountBeforeThirteenPercentVatAndRefusesDiscountsAboveTheAmount()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", SalesRate = 50, IsTaxable = true });

        var cut = Render<PerformaEntryComponent>();
        await PickAsync(cut, "Chalk");
        // A taxable item at rate 50 shows 56.5 for one unit, which is 50 plus 13 percent.
        cut.WaitForAssertion(() => Assert.Contains("56.5", cut.Markup));
        // Box 0 is the quantity and box 2 the discount: 2 × 50 = 100 gross, and 100 − 10 = 90, on
        // which 13 percent VAT is 11.7, giving a net of 101.7.
        Line(cut, "Chalk")[0].Input("2");
        Line(cut, "Chalk")[2].Input("10");
        string Total(string label) => cut.Find($"input[placeholder='{label}']").GetAttribute("value")!;
        cut.WaitForAssertion(() => Assert.Equal(("100", "10", "11.7", "101.7"), (Total("Gross Total"), Total("Discount"), Total("VAT"), Total("Net Total"))));

        // A discount of 150 exceeds the gross of 100, so it must be refused with an error toast.
        Line(cut, "Chalk")[2].Input("150");
        cut.WaitForAssertion(() => Assert.Contains("Discount can't be greater than sub total", Toasts.Errors));
        // 113 is 100 plus 13 percent with no discount at all, so the refused discount is dropped
        // and not kept at its old 10.
        cut.WaitForAssertion(() => Assert.Equal("113", Total("Net Total")));
    }

    [Fact]
    public async Task ItemEntrySavesTheEditedItemAndNeedsAName()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", CategoryId = 2 });
        var closed = new List<bool>();

        // OnClose records the flag the entry passes when it closes; after the save it must be
        // exactly one true.
        var cut = Render<ItemEntryComponent>(p => p.Add(x => x.ItemId, 9).Add(x => x.OnClose, (bool saved) => closed.Add(saved)));
        cut.WaitForAssertion(() => Assert.Equal("Update", cut.Find("button.btn-primary").TextContent));
        var name = cut.Find("input[placeholder='Item Name'], textarea[placeholder='Item Name']");
        // A name of only a space counts as empty, so the Update button is disabled.
        name.Input(" ");
        Assert.True(cut.Find("button.btn-primary").HasAttribute("disabled"));
        cut.Find("input[placeholder='Item Name'], textarea[placeholder='Item Name']").Input("White chalk");
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Equal([true], closed));
        cut.WaitForAssertion(() => Assert.Contains("Item updated successfully", Toasts.Successes));
        // Reading item 9 back shows the name change was stored and not only shown.
        var saved = await Api.CreateClient().GetFromJsonAsync<DtoForItems>("pos/api/1/Item/getitem?itemId=9");
        Assert.Equal("White chalk", saved!.ItemsName);
    }

    [Fact]
    public async Task SalesReturnCapsTheReturnedQuantityAtTheSoldQuantityAndIsKeptAsItsOwnBill()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Sales/submitsales", new DtoForSalesMaster { MasterId = 7, Remarks = "Sold", NetAmount = 50, SalesDetails = [new() { ItemName = "Chalk", Quantity = 5, Rate = 10, NetAmount = 50 }] });

        // MasterId 7 loads the sale seeded above, with its single line of 5 items at rate 10.
        var cut = Render<SalesReturnEntryComponent>(p => p.Add(x => x.MasterId, 7));
        cut.WaitForAssertion(() => Assert.NotEmpty(Line(cut, "Chalk")));
        // Awaited, so the cap has been rendered before the value is read: 8 exceeds the 5 sold and
        // is set back to 5, with an error toast.
        await Line(cut, "Chalk")[0].InputAsync(new ChangeEventArgs { Value = "8" });
        Assert.Equal("5", Line(cut, "Chalk")[0].GetAttribute("value"));
        Assert.Contains("Returned quantity can not be greater than sold quantity", Toasts.Errors);
        Line(cut, "Chalk")[0].Input("2");
        // Saving needs remarks as well as a quantity, so the button is still disabled.
        Assert.True(cut.Find("button.btn-primary").HasAttribute("disabled"));
        cut.Find("input[placeholder='Remarks'], textarea[placeholder='Remarks']").Input("Broken");
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains("Sales return submitted successfully", Toasts.Successes));
        // The return is a bill of its own beside the sale, which keeps its remarks.
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForSalesMaster>>("pos/api/1/Sales/getsalesmasters");
        // The sale keeps Ref "SAL", its remarks and its positive figures. The return is a second
        // bill with Ref "SRT", where 2 returned at rate 10 give −20 and quantity −2.
        Assert.Equal([("SAL", "Sold", 50m, 5m), ("SRT", "Broken", -20m, -2m)], saved!.Select(x => (x.Ref, x.Remarks, x.NetAmount, x.SalesDetails.Single().Quantity)));
    }

    [Fact]
    public async Task APurchaseReturnIsListedAsItsOwnTintedRowBesideThePurchase()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Purchase/submitpurchase", new DtoForPurchaseMaster { Remarks = "Stationery", NetAmount = 400, PurchaseDetails = [new() { ItemsId = 9, Quantity = 10, Rate = 40, NetAmount = 400 }] });
        // The return goes through the client directly. MasterId 1 and DetailId 1 point at the
        // purchase just seeded and its one line.
        await new PurchaseClient(Api.CreateClient()).PurchaseReturnAsync(new DtoForPurchaseReturn { MasterId = 1, Remarks = "Damaged", PurchaseReturnDetails = [new() { DetailId = 1, ReturnedQuantity = 2 }] });

        var cut = Open(typeof(PurchaseComponent));
        AngleSharp.Dom.IElement Row(string remarks) => cut.FindAll("tr").Single(r => r.TextContent.Contains(remarks));
        // The return row carries the tint colour in its style, and its amount is 2 × 40 = 80 taken
        // off, shown as −80.
        cut.WaitForAssertion(() => Assert.Contains("#FFEBEB", Row("Damaged").GetAttribute("style")));
        Assert.Contains("-80", Row("Damaged").TextContent);
        // The purchase itself keeps the white background, so only return rows are tinted.
        Assert.Contains("background-color:#fff;", Row("Stationery").GetAttribute("style"));
    }

    [Fact]
    public async Task TheInventoryReportGivesABillItsFiscalYearAndListsItsReturn()
    {
        var sales = new SalesClient(Api.CreateClient());
        // 3 at rate 50 gives 150. The return of 1 from detail 1 below gives −50.
        await sales.SubmitSalesAsync(new DtoForSalesMaster { SaveDate = "2083/05/10", NetAmount = 150, SalesDetails = [new() { ItemsId = 9, Quantity = 3, Rate = 50, NetAmount = 150 }] });
        await sales.SalesReturnAsync(new DtoForSalesReturn { MasterId = 1, SalesReturnDetails = [new() { DetailId = 1, ReturnedQuantity = 1 }] });

        // The range runs from just before the bill's save date to today, so both the bill and its
        // return fall inside it.
        var bills = (await new InventoryReportClient(Api.CreateClient()).GetMaterializedViewsAsync(new MaterializedViewsFilter { FromDate = "2083/05/01", ToDate = NepDate.NepaliDate.Now.ToString() }))!.ToList();
        // The sale comes first with Ref "Sales", then its return with Ref "SRT", each with its own
        // total.
        Assert.Equal([("Sales", 150m), ("SRT", -50m)], bills.Select(b => (b.Ref, b.TotalAmount)));
        // The fiscal year is taken from the year of the bill's save date.
        Assert.Equal(2083, bills[0].FiscalYear);
    }

    [Fact]
    public async Task ASuppliersProfileOpensItsTransactionsTab()
    {
        await SignInAsync("admin", "Admin@123");
        // The tenant and permissions are replaced with what the server gives the signed-in user,
        // so the profile sees real menus and not the constructor's test ones.
        ScomsConfig.DevTenantId = Guid.Empty.ToString();
        ScomsConfig.OfficeApplicationsPermissions = await new CYRODEX.Client.Services.Auth.PermissionClient(Api.CreateClient())
            .GetUserPermissionsAsync((string)Login["UserId"]!, "", Guid.Empty);
        await SeedAsync("accounting/api/1/Customers/submitcustomer", new { AccountId = 7, Name = "Himal Traders", Type = "4" });

        var profile = Render<Allevik.Scoms.Accounting.Components.VendorProfile.VendorProfileComponent>(p => p.Add(c => c.Id, 7).Add(c => c.ApplicationUrl, "accounting").Add(c => c.MenuUrl, "vendorprofile"));

        // Exactly one tab, "Transactions", must be listed for a supplier.
        profile.WaitForAssertion(() => Assert.Equal(["Transactions"], profile.FindAll("button.scoms-tab").Select(b => b.TextContent)));
    }

    [Fact]
    public async Task SalesAddFreightAfterVatAndRefuseMoreThanTheStock()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("accounting/api/1/Customers/submitcustomer", new { AccountId = 3, Name = "Ram", Address = "Kathmandu", Type = "3" });
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", SalesRate = 50, IsTaxable = true });
        await SeedAsync("pos/api/1/Purchase/submitpurchase", new { PurchaseType = 3, PurchaseDetails = new[] { new { ItemsId = 9, Quantity = 2, Rate = 40 } } });

        var cut = Render<SalesEntryComponent>();
        await PickAsync(cut, "Chalk");
        // Only 2 are in stock, yet 3 are entered so that the save is refused below. Box 3 gets 10.
        cut.WaitForAssertion(() => Line(cut, "Chalk")[0].Input("3"));
        Line(cut, "Chalk")[3].Input("10");
        cut.Find("input[placeholder='Freight']").Input("20");
        // 172.55 fits 3 × 50 = 150 less a discount of 15, which is 135; 13 percent VAT brings that
        // to 152.55, and the freight of 20 is added after the VAT.
        Assert.Equal("172.55", cut.Find("input[placeholder='Net Total']").GetAttribute("value"));
        cut.Find("input[placeholder='Customer']").Click();
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Contains("Ram")).Click());
        cut.Find("input[placeholder='Remarks'], textarea[placeholder='Remarks']").Input("Cash sale");

        // The ":not(.scoms-button)" part skips primary buttons that carry that class, so only the
        // form's own submit button is clicked.
        cut.Find("button.btn-primary:not(.scoms-button)").Click();
        // The save is checked against stock: 3 asked for, only 2 held.
        cut.WaitForAssertion(() => Assert.Contains("Insufficient stock for Chalk", Toasts.Errors));
        Line(cut, "Chalk")[0].Input("2");
        cut.Find("button.btn-primary:not(.scoms-button)").Click();

        cut.WaitForAssertion(() => Assert.Contains("Sales submitted successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForSalesMaster>>("pos/api/1/Sales/getsalesmasters");
        // 116.05 fits 2 × 50 = 100 less the same 15, which is 85; plus 13 percent that is 96.05,
        // plus the 20 freight. So the discount amount stays fixed when the quantity changes.
        Assert.Contains(saved!, x => x.AccountId == 3 && x.NetAmount == 116.05m && x.SalesDetails.Single().Quantity == 2);
    }

    [Fact]
    public async Task ASalesLineAtRateZeroTakesADiscountOfZero()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", SalesRate = 0 });
        await SeedAsync("pos/api/1/Purchase/submitpurchase", new { PurchaseType = 3, PurchaseDetails = new[] { new { ItemsId = 9, Quantity = 2, Rate = 40 } } });

        var cut = Render<SalesEntryComponent>();
        await PickAsync(cut, "Chalk");
        // With the item's rate at 0 and box 2 set to 0, the discount in box 3 must read 0.
        cut.WaitForAssertion(() => Line(cut, "Chalk")[2].Input("0"));

        Assert.Equal("0", Line(cut, "Chalk")[3].GetAttribute("value"));
    }

    [Fact]
    public async Task PurchaseNetIsSubtotalLessDiscountPlusVatAndFreight()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("accounting/api/1/Customers/submitcustomer", new { AccountId = 5, Name = "Sita Traders", Type = "4" });
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", PurchaseRate = 200, IsTaxable = true });

        var cut = Render<CreatePurchaseComponent>();
        await PickAsync(cut, "Chalk");
        cut.WaitForAssertion(() => Line(cut, "Chalk")[0].Input("5"));
        // 5 × 200 = 1000; box 2 takes 100 off, leaving 900; 13 percent VAT is 117; the freight of
        // 50 brings the net to 1067.
        Line(cut, "Chalk")[2].Input("100");
        cut.Find("input[placeholder='Freight']").Input("50");
        // The value is parsed as a decimal, so "1067" and "1067.00" both pass.
        Assert.Equal(1067m, decimal.Parse(cut.Find("input[placeholder='Net Total']").GetAttribute("value")!));
        cut.Find("input[placeholder='Supplier']").Click();
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Contains("Sita Traders")).Click());
        cut.Find("input[placeholder='Purchase Bill No'], textarea[placeholder='Purchase Bill No']").Input("B-12");
        // Supplier and bill number are given, but without remarks saving stays disabled.
        Assert.True(cut.Find("button.btn-primary:not(.scoms-button)").HasAttribute("disabled"));
        cut.Find("input[placeholder='Remarks'], textarea[placeholder='Remarks']").Input("Stationery");
        cut.Find("button.btn-primary:not(.scoms-button)").Click();

        cut.WaitForAssertion(() => Assert.Contains("Purchase submitted successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForPurchaseMaster>>("pos/api/1/Purchase/getpurchasemasters");
        // The stored purchase must carry the supplier, the net of 1067, the tax of 117 and the
        // bill number.
        Assert.Contains(saved!, x => x.AccountId == 5 && x.NetAmount == 1067 && x.Tax == 117 && x.PurchaseBillNo == "B-12");
    }

    [Fact]
    public async Task APurchaseSavedFromPurchasesClosesItsDialogAndIsListedWhenTheAnswerComesLater()
    {
        // AnswerLater is turned on before the first request of this test.
        AnswerLater = true;
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("accounting/api/1/Customers/submitcustomer", new { AccountId = 5, Name = "Sita Traders", Type = "4" });
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk", PurchaseRate = 200 });

        var cut = Open(typeof(PurchaseComponent));
        // "btn-new" is the button the constructor's "New" action gives, and it opens the purchase
        // entry inside the list screen.
        cut.WaitForAssertion(() => cut.Find("button.btn-new").Click());
        await PickAsync(cut, "Chalk");
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Supplier']").Click());
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Contains("Sita Traders")).Click());
        cut.Find("input[placeholder='Purchase Bill No'], textarea[placeholder='Purchase Bill No']").Input("B-12");
        cut.Find("input[placeholder='Remarks'], textarea[placeholder='Remarks']").Input("Stationery");
        cut.Find("button.btn-primary:not(.scoms-button)").Click();

        cut.WaitForAssertion(() => Assert.Contains("Purchase submitted successfully", Toasts.Successes));
        // The dialog's title is gone, so the dialog closed after the save.
        cut.WaitForAssertion(() => Assert.DoesNotContain("Create Purchase", cut.Markup));
        // The new bill shows up exactly once in the list.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tr"), r => r.TextContent.Contains("B-12")));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task ItemsListTheSavedItemsOnEveryVisit()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk" });

        var cut = Open(typeof(ItemsComponent));

        // The seeded item must show up in exactly one row of the list.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("tr"), r => r.TextContent.Contains("Chalk")));
        Assert.Empty(Toasts.Errors);
    }

    [Fact]
    public async Task RatesOfferTheSavedItemsAndSaveARateForTheOneChosen()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk" });

        var cut = Open(typeof(ItemsRateComponent));
        cut.WaitForAssertion(() => cut.Find("button.btn-add").Click());
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Item']").Click());
        // The item dropdown must offer the seeded item.
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").Single(li => li.TextContent.Contains("Chalk")).Click());
        cut.Find("input[placeholder='Purchase Rate']").Input("40");
        cut.Find("input[placeholder='Sales Rate']").Input("50");
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains("Items rate submitted successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<List<DtoForItemsRate>>("pos/api/1/ItemsRate/getrates");
        // The stored rate is tied to item 9 with both rates as typed.
        Assert.Contains(saved!, x => x.ItemsId == 9 && x.PurchaseRate == 40 && x.SalesRate == 50);
    }

    [Fact]
    public async Task AnEditedRateKeepsTheStaffWhoCreatedIt()
    {
        await SignInAsync("admin", "Admin@123");
        await SeedAsync("pos/api/1/Item/submititem", new DtoForItems { ItemsId = 9, ItemsName = "Chalk" });
        // The rate is seeded with CreatedBy 77, a value that differs from the signed-in user.
        await SeedAsync("pos/api/1/ItemsRate/submitrate", new DtoForItemsRate { RateId = 3, ItemsId = 9, PurchaseRate = 40, SalesRate = 50, CreatedBy = 77 });

        var cut = Open(typeof(ItemsRateComponent));
        // The first button in the item's row opens the rate for editing.
        cut.WaitForAssertion(() => cut.FindAll("tr").Single(r => r.TextContent.Contains("Chalk")).QuerySelector("button")!.Click());
        cut.WaitForAssertion(() => cut.Find("input[placeholder='Sales Rate']").Input("55"));
        cut.Find("button.btn-primary").Click();

        cut.WaitForAssertion(() => Assert.Contains("Items rate submitted successfully", Toasts.Successes));
        var saved = await Api.CreateClient().GetFromJsonAsync<DtoForItemsRate>("pos/api/1/ItemsRate/getrate?rateId=3");
        // The new sales rate is saved while CreatedBy stays 77.
        Assert.Equal((55m, 77), (saved!.SalesRate, saved.CreatedBy));
    }
}
