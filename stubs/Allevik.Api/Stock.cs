using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Inventory as the real server composes it: an item's stock moves with the purchases (less what was returned of
/// them), the sales (less their returns) and the issues kept; its rates are the latest saved for it.
/// </summary>
public partial class Api
{
    private const string Items = "pos/item", ItemRates = "pos/itemsrate/rate", Purchases = "pos/purchase/master", Sales = "pos/sales/master", Issues = "pos/issue/master";

    /// <summary>A line of stock: its day, item, quantity in (+) or out (-), amount and kind (Purchase, Sales, Issue).</summary>
    private record Movement(string Date, string? Item, decimal Quantity, decimal Amount, string Kind);

    /// <summary>The lines of the purchases, sales and issues, and of the returns (kept as their own purchases and sales, their lines negative): each detail's quantity at its rate.</summary>
    private List<Movement> Movements()
    {
        var lines = new List<Movement>();
        foreach (var (key, list, kind, sign) in new[] { (Purchases, "purchaseDetails", "Purchase", 1), (Sales, "salesDetails", "Sales", -1), (Issues, "issueDetails", "Issue", -1) })
            foreach (var master in store.Of(key).Where(m => Store.Text(Field(m, "isDeleted")) != "true"))
            {
                var date = DayOf(master) ?? "";
                foreach (var detail in (Field(master, list) as JsonArray ?? []).OfType<JsonObject>())
                    lines.Add(new(date, Store.Text(Field(detail, "itemsId")), sign * Num(Field(detail, "quantity")), Num(Field(detail, "quantity")) * Num(Field(detail, "rate")), kind));
            }
        return lines;
    }

    /// <summary>The item's latest rate saved up to today (its own rates where none is).</summary>
    private JsonObject RateOf(JsonObject item)
    {
        var today = NepDate.NepaliDate.Now.ToString();
        return store.Of(ItemRates).Where(r => Store.Text(Field(r, "itemsId")) == Store.Text(Field(item, "itemsId")) && string.CompareOrdinal(Store.Text(Field(r, "applicableDate")) ?? "", today) <= 0)
            .OrderBy(r => Store.Text(Field(r, "applicableDate")), StringComparer.Ordinal).LastOrDefault() ?? item;
    }

    /// <summary>An item as the lists read it: its fields, the names of its category, sub category and unit, its rates and stock.</summary>
    private JsonObject ItemRow(JsonObject item, List<Movement> moves)
    {
        var row = (JsonObject)item.DeepClone();
        string? Named(string key, string id, string name) => this.Named(key, id, Store.Text(Field(item, id)), name);
        row["categoryName"] = Named("pos/itemscategory", "categoryId", "categoryName");
        row["subCategoryName"] = Named("pos/itemssubcategory", "subCategoryId", "subCategoryName");
        row["unitName"] = Named("pos/unitstable", "unitId", "unitName");
        var rate = RateOf(item);
        (row["purchaseRate"], row["salesRate"]) = (Num(Field(rate, "purchaseRate")), Num(Field(rate, "salesRate")));
        row["stock"] = moves.Where(m => m.Item == Store.Text(Field(item, "itemsId"))).Sum(m => m.Quantity);
        return row;
    }

    private List<JsonObject> ItemsKept() => [.. store.Of(Items).Where(i => Store.Text(Field(i, "isDeleted")) != "true")];

    /// <summary>The items with their stock and current rates.</summary>
    private JsonArray ItemsWithStock()
    {
        var moves = Movements();
        return new([.. ItemsKept().Select(i => (JsonNode)ItemRow(i, moves))]);
    }

    /// <summary>The items the filters match (a category, a sub category) as the lists read them, with their stock and rates.</summary>
    private JsonNode? ItemsOf(Route route, Dictionary<string, string> q)
    {
        var moves = Movements();
        return List(route, q, [.. Matches(route, q).Select(i => ItemRow(i, moves))]);
    }

    /// <summary>
    /// The proformas the filter matches, each with the sale made from it (the sale holding its id as performaId) as its invoiceId;
    /// of PerformaType Billed (1) those a sale was made from, of NotBilled (2) the others.
    /// </summary>
    private JsonNode? Proformas(Route route, Dictionary<string, string> q)
    {
        var rows = Matches(route with { Op = "list" }, q);
        foreach (var row in rows)
            row[Store.Key(row, "invoiceId") ?? "invoiceId"] = Field(store.Of(Sales).FirstOrDefault(s => Store.Text(Field(s, "performaId")) == Store.Text(Field(row, "masterId"))) ?? [], "masterId")?.DeepClone() ?? 0;
        var type = q.GetValueOrDefault("performaType");
        return List(route, q, [.. rows.Where(r => type is not ("1" or "2") || Store.IsBlank(Store.Text(Field(r, "invoiceId"))) == (type == "2"))]);
    }

    /// <summary>The ledger of an item's stock or asset account (its category's): the sub ledger kept for that account, else the account by name.</summary>
    private JsonObject StockLedger(string? itemsId)
    {
        JsonObject Row(string key, string idName, string? id) => store.Of(key).FirstOrDefault(r => !Store.IsBlank(id) && Store.Text(Field(r, idName)) == id) ?? [];
        var account = Row("accounting/acctree", "id", Store.Text(Field(Row("pos/itemscategory", "categoryId", Store.Text(Field(Row(Items, "itemsId", itemsId), "categoryId"))), "assetsId")));
        return store.Of(SubLedgers).FirstOrDefault(s => !Store.IsBlank(Store.Text(Field(account, "accountId"))) && Store.Text(Field(s, "accountId")) == Store.Text(Field(account, "accountId")))
            ?? new JsonObject { ["id"] = 0, ["subLedger"] = Store.Text(Field(account, "name")) };
    }

    /// <summary>A bill's day: its purchaseDate where it holds one, else its saveDate.</summary>
    private static string? DayOf(JsonObject bill) => Store.Text(Field(bill, "purchaseDate")) is { Length: > 0 } d ? d : Store.Text(Field(bill, "saveDate"));

    /// <summary>A voucher's line on a ledger (a sub ledger row: id, code, name), with the voucher's narration and office.</summary>
    private static JsonObject VoucherLine(JsonObject ledger, string? narration, JsonNode? office, decimal drAmount, decimal crAmount) => new()
    {
        ["accountId"] = Field(ledger, "id")?.DeepClone() ?? 0, ["code"] = Store.Text(Field(ledger, "code")), ["subLedger"] = Store.Text(Field(ledger, "subLedger")),
        ["particulars"] = narration, ["officeId"] = office?.DeepClone(), ["drAmount"] = drAmount, ["crAmount"] = crAmount,
    };

    /// <summary>Keeps a voucher the server posts as the voucher form's are kept; answers its id.</summary>
    private JsonNode PostVoucher(JsonObject voucher) => ((JsonObject)Save(routes.Match("POST", "accounting/api/1/Vouchers/submitvoucher", [])!, voucher, [])!)["Id"]!;

    /// <summary>
    /// A return as its own master beside the sale or purchase it returns: that bill's fields with the body's (remarks, who saved it, fiscal
    /// year, office), dated today, holding the details returned (by their id, else their place in the list from 1) at the quantities returned
    /// and their share of the details' amounts, all negative, and their totals.
    /// </summary>
    private static JsonObject ReturnOf(JsonObject bill, JsonObject body, bool sales)
    {
        var (list, returns) = sales ? ("salesDetails", "salesReturnDetails") : ("purchaseDetails", "purchaseReturnDetails");
        var details = (Field(bill, list) as JsonArray ?? []).OfType<JsonObject>().ToList();
        string[] amounts = ["subTotal", "discount", "tax", "netAmount", "taxableAmount", "nonTaxableAmount"];
        var lines = new List<JsonObject>();
        foreach (var r in (Field(body, returns) as JsonArray ?? []).OfType<JsonObject>())
            if (details.Where((d, i) => (Store.IsBlank(Store.Text(Field(d, "detailId"))) ? $"{i + 1}" : Store.Text(Field(d, "detailId"))) == Store.Text(Field(r, "detailId"))).FirstOrDefault()?.DeepClone() is JsonObject line)
            {
                var (quantity, back) = (Num(Field(line, "quantity")), Num(Field(r, "returnedQuantity")));
                foreach (var field in amounts.Where(f => Store.Key(line, f) is not null))
                    line[Store.Key(line, field)!] = quantity == 0 ? 0 : -Num(Field(line, field)) * back / quantity;
                line[Store.Key(line, "quantity") ?? "quantity"] = -back;
                lines.Add(line);
            }
        var master = (JsonObject)bill.DeepClone();
        foreach (var field in new[] { "masterId", "voucherId" }) master[Store.Key(master, field) ?? field] = 0;
        foreach (var (field, value) in body.Where(p => !p.Key.Equals(returns, StringComparison.OrdinalIgnoreCase) && !p.Key.Equals("masterId", StringComparison.OrdinalIgnoreCase)))
            master[Store.Key(master, field) ?? field] = value?.DeepClone();
        master[Store.Key(master, list) ?? list] = new JsonArray([.. lines]);
        foreach (var field in amounts) master[Store.Key(master, field) ?? field] = lines.Sum(l => Num(Field(l, field)));
        master[Store.Key(master, sales ? "saveDate" : "purchaseDate") ?? (sales ? "saveDate" : "purchaseDate")] = NepDate.NepaliDate.Now.ToString();
        return master;
    }

    /// <summary>
    /// A purchase, a sale, an issue or a return kept as a save keeps it, with the voucher the real server posts for it, kept as the voucher form's
    /// are (numbered per type and fiscal year, made by the one who saved it) and system generated; its id is answered as the VoucherId and
    /// kept on the purchase, sale, issue or return (its own bill, ReturnOf), whose edit updates it. A purchase (Purchase) Dr the items' stock ledger, Cr the supplier or, bought in
    /// cash, cash; its return (DebitNote) the other way, of the quantities returned at their rates; a sale (Sales) Dr the customer or, sold in
    /// cash, cash, Cr stock; its return (CreditNote) the other way; an issue (Journal) Dr the department or student it went to, Cr stock.
    /// </summary>
    private JsonNode? KeepWithVoucher(Route route, JsonObject body, Dictionary<string, string> q, string kind)
    {
        var (returned, sales) = (kind.EndsWith("return"), kind.StartsWith("sales"));
        JsonObject? Kept(string? id) => store.Of(route.Key).FirstOrDefault(m => !Store.IsBlank(id) && Store.Text(Field(m, "masterId")) == id);
        var voucherId = returned ? null : Store.Text(Field(Kept(Store.Text(Field(body, "masterId"))) ?? [], "voucherId"));
        var held = store.Of(Vouchers).FirstOrDefault(v => !Store.IsBlank(voucherId) && Store.Text(Field(v, "masterId")) == voucherId);
        var sold = returned ? Kept(Store.Text(Field(body, "masterId"))) : null;
        if (returned && sold is null) return Result(false, "No such bill to return");
        var answer = (JsonObject)Save(route, returned ? ReturnOf(sold!, body, sales) : body, q)!;
        if (Kept(Store.Text(answer["Id"])) is not { } master) return answer;
        var details = (Field(master, kind == "issue" ? "issueDetails" : sales ? "salesDetails" : "purchaseDetails") as JsonArray ?? []).OfType<JsonObject>().ToList();
        var amount = returned ? -details.Sum(d => Num(Field(d, "quantity")) * Num(Field(d, "rate")))
            : kind == "issue" ? details.Sum(d => Num(Field(d, "quantity")) * Num(Field(d, "rate"))) : Num(Field(master, "netAmount"));
        string? Name(string key, string idName, string field) => Named(key, idName, Store.Text(Field(master, idName)), field);
        // The other party: the student or department an issue went to; cash where paid in cash, else the supplier or customer.
        var party = kind == "issue" ? new JsonObject { ["id"] = 0, ["subLedger"] = StudentName(Store.Text(Field(master, "studentId"))) ?? Name("allevikhrm/departments", "departmentId", "departmentName") }
            : Store.Text(Field(master, sales ? "salesType" : "purchaseType")) == "1" ? CashAndBank(true).FirstOrDefault() ?? []
            : new JsonObject { ["id"] = Field(master, "accountId")?.DeepClone(), ["subLedger"] = Name("accounting/customers", "accountId", "name") ?? Store.Text(Field(master, "accountName")) };
        var stock = StockLedger(Store.Text(Field(details.FirstOrDefault() ?? [], "itemsId")));
        var (dr, cr) = kind is "purchase" or "salesreturn" ? (stock, party) : (party, stock);
        var (narration, office) = (Store.Text(Field(master, "remarks")), Store.IsBlank(Store.Text(Field(master, "vOfficeId"))) ? Field(master, "officeId") : Field(master, "vOfficeId"));
        var day = returned ? NepDate.NepaliDate.Now.ToString() : DayOf(master);
        // A purchase is saved as of the date its form picked (its purchaseDate), as its voucher and the lists date it.
        if (kind == "purchase") master[Store.Key(master, "saveDate") ?? "saveDate"] = day;
        var voucher = new JsonObject
        {
            ["masterId"] = Field(held ?? [], "masterId")?.DeepClone() ?? 0, ["vno"] = Field(held ?? [], "vno")?.DeepClone() ?? 0,
            // VoucherTypes: Journal 2, Sales 5, Purchase 6, DebitNote 7, CreditNote 8.
            ["vType"] = kind switch { "sales" => 5, "purchase" => 6, "purchasereturn" => 7, "salesreturn" => 8, _ => 2 }, ["fYearId"] = Field(master, "fYearId")?.DeepClone(),
            ["officeId"] = office?.DeepClone(), ["saveDate"] = day, ["cUserId"] = Field(master, "createdBy")?.DeepClone(), ["amount"] = amount, ["narration"] = narration,
            ["isSystemGenerated"] = true, ["ledgers"] = new JsonArray(VoucherLine(dr, narration, office, amount, 0), VoucherLine(cr, narration, office, 0, amount)),
        };
        var id = PostVoucher(voucher);
        master[Store.Key(master, "voucherId") ?? "voucherId"] = id.DeepClone();
        answer["Values"] = new JsonObject { ["VoucherId"] = id.DeepClone() };
        return answer;
    }

    /// <summary>
    /// The stock of a date range (startDate-endDate): per item moved, its stock before the range, the range's purchases,
    /// issues and sales, and the stock after, valued at its purchase rate.
    /// </summary>
    private JsonArray StockSummary(Dictionary<string, string> q)
    {
        var (from, to) = (q.GetValueOrDefault("startDate") ?? "", q.GetValueOrDefault("endDate") ?? "");
        var moves = Movements();
        var rows = new JsonArray();
        foreach (var item in ItemsKept())
        {
            var mine = moves.Where(m => m.Item == Store.Text(Field(item, "itemsId"))).ToList();
            if (mine.Count == 0) continue;
            var rate = Num(Field(RateOf(item), "purchaseRate"));
            var opening = mine.Where(m => string.CompareOrdinal(m.Date, from) < 0).Sum(m => m.Quantity);
            var within = mine.Where(m => Within(m.Date, from, to)).ToList();
            decimal Qty(string kind) => Math.Abs(within.Where(m => m.Kind == kind).Sum(m => m.Quantity));
            decimal Amt(string kind) => within.Where(m => m.Kind == kind).Sum(m => m.Amount);
            var net = opening + within.Sum(m => m.Quantity);
            rows.Add(new JsonObject
            {
                ["itemsId"] = Field(item, "itemsId")?.DeepClone(), ["code"] = Store.Text(Field(item, "itemsCode")), ["items"] = Store.Text(Field(item, "itemsName")),
                ["openingStock"] = opening, ["openingValue"] = opening * rate, ["purchaseQty"] = Qty("Purchase"), ["purchaseAmt"] = Amt("Purchase"),
                ["issueQty"] = Qty("Issue"), ["issueAmt"] = Amt("Issue"), ["salesQty"] = Qty("Sales"), ["salesAmt"] = Amt("Sales"),
                ["netStock"] = net, ["netValue"] = net * rate,
            });
        }
        return rows;
    }

    /// <summary>Every item with its current rates, as the bulk rate screen edits them.</summary>
    private JsonArray BulkRates()
    {
        var moves = Movements();
        return new([.. ItemsKept().Select(i =>
        {
            var row = ItemRow(i, moves);
            var rate = RateOf(i);
            return (JsonNode)new JsonObject
            {
                ["rateId"] = rate == i ? 0 : Field(rate, "rateId")?.DeepClone(), ["itemsId"] = Field(i, "itemsId")?.DeepClone(), ["applicableDate"] = Store.Text(Field(rate, "applicableDate")),
                ["itemsName"] = Store.Text(Field(i, "itemsName")), ["itemsCode"] = Store.Text(Field(i, "itemsCode")),
                ["categoryName"] = row["categoryName"]?.DeepClone(), ["subCategoryName"] = row["subCategoryName"]?.DeepClone(),
                ["salesRate"] = row["salesRate"]?.DeepClone(), ["purchaseRate"] = row["purchaseRate"]?.DeepClone(),
                ["newSalesRate"] = row["salesRate"]?.DeepClone(), ["newPurchaseRate"] = row["purchaseRate"]?.DeepClone(),
            };
        })]);
    }

    /// <summary>The bulk rates sent kept as each item's new rates, applicable from their date (today where none).</summary>
    private JsonNode KeepBulkRates(JsonNode? body)
    {
        var rates = (body as JsonArray ?? []).OfType<JsonObject>().ToList();
        foreach (var rate in rates)
            store.Put(ItemRates, new JsonObject
            {
                ["rateId"] = 0, ["itemsId"] = Field(rate, "itemsId")?.DeepClone(),
                ["applicableDate"] = Store.Text(Field(rate, "applicableDate")) is { Length: > 0 } day ? day : NepDate.NepaliDate.Now.ToString(),
                ["purchaseRate"] = Field(rate, "newPurchaseRate")?.DeepClone(), ["salesRate"] = Field(rate, "newSalesRate")?.DeepClone(), ["itemsName"] = Store.Text(Field(rate, "itemsName")),
            });
        return Result(rates.Count > 0, rates.Count > 0 ? "Rates updated successfully" : "Nothing to save");
    }

    /// <summary>The sales bills and their returns (SRT) of a date range (a page of them where asked), each of its day's fiscal year, as the inventory report lists them.</summary>
    private JsonArray SalesBills(Dictionary<string, string> q)
    {
        string? Customer(JsonObject sale, string field) => Named("accounting/customers", "accountId", Store.Text(Field(sale, "accountId")), field);
        var bills = store.Of(Sales).Where(s => Store.Text(Field(s, "isDeleted")) != "true" && Within(Store.Text(Field(s, "saveDate")), q.GetValueOrDefault("fromDate"), q.GetValueOrDefault("toDate")))
            .Select(s => new JsonObject
            {
                ["ref"] = Store.Text(Field(s, "ref")) == "SRT" ? "SRT" : "Sales", ["refNo"] = Field(s, "masterId")?.DeepClone(), ["transactionId"] = Field(s, "masterId")?.DeepClone(), ["isBillActive"] = true,
                ["fiscalYear"] = NepDate.NepaliDate.TryParse(Store.Text(Field(s, "saveDate")), out var saved) ? saved.FiscalYearStartDate().Year : 0,
                ["billDate"] = NepDate.NepaliDate.TryParse(Store.Text(Field(s, "saveDate")), out var day) ? day.EnglishDate.ToString("s") : null,
                ["customerName"] = Store.Text(Field(s, "accountName")) ?? Customer(s, "name"),
                ["customerPan"] = Customer(s, "panNo"), ["amount"] = Num(Field(s, "subTotal")), ["discount"] = Num(Field(s, "discount")),
                ["taxableAmount"] = Num(Field(s, "taxableAmount")), ["nonTaxableAmount"] = Num(Field(s, "nonTaxableAmount")), ["taxAmount"] = Num(Field(s, "tax")),
                ["totalAmount"] = Num(Field(s, "netAmount")), ["enteredBy"] = StaffName(Store.Text(Field(s, "createdBy"))),
                ["paymentType"] = Store.Text(Field(s, "salesType")) == "2" ? "Credit" : "Cash", ["officeId"] = Field(s, "officeId")?.DeepClone() ?? 0,
            }).ToList();
        bills.ForEach(b => b["totalCount"] = bills.Count);
        if (int.TryParse(q.GetValueOrDefault("pageSize"), out var size) && size > 0 && int.TryParse(q.GetValueOrDefault("pageNumber"), out var page) && page > 0)
            bills = [.. bills.Skip((page - 1) * size).Take(size)];
        return new([.. bills]);
    }

    /// <summary>A vendor's purchases and sales (of the account), newest first, each named by its kind and bill.</summary>
    private JsonArray VendorTransactions(Dictionary<string, string> q)
    {
        var rows = new[] { (Purchases, "Purchase", 1), (Sales, "Sales", 2) }.SelectMany(k => store.Of(k.Item1).Where(m => Store.Text(Field(m, "accountId")) == q.GetValueOrDefault("vendorId"))
            .Select(m => new JsonObject
            {
                ["id"] = new Guid((int)Num(Field(m, "masterId")), (short)k.Item3, 0, new byte[8]).ToString(),
                ["transactionDate"] = DayOf(m),
                ["refName"] = $"{k.Item2} {Store.Text(Field(m, "purchaseBillNo")) ?? Store.Text(Field(m, "masterId"))}",
            })).OrderByDescending(r => Store.Text(r["transactionDate"]), StringComparer.Ordinal).ToList();
        rows.ForEach(r => r["totalCount"] = rows.Count);
        return new([.. rows]);
    }

    /// <summary>An account's sales, proformas and purchases of a date range, and its balance before (opening) and after it.</summary>
    private JsonObject BalanceConfirmation(Dictionary<string, string> q)
    {
        var (from, to, account) = (q.GetValueOrDefault("fromDate") ?? "", q.GetValueOrDefault("toDate") ?? "", q.GetValueOrDefault("accountId"));
        List<JsonObject> Of(string key, Func<string, bool> when) => [.. store.Of(key).Where(m => Store.Text(Field(m, "accountId")) == account
            && when(DayOf(m) ?? ""))];
        decimal Sum(List<JsonObject> rows, string field) => rows.Sum(r => Num(Field(r, field)));
        var (sales, proformas, purchases) = (Of(Sales, d => Within(d, from, to)), Of("pos/performa/master", d => Within(d, from, to)), Of(Purchases, d => Within(d, from, to)));
        var opening = Sum(Of(Sales, d => string.CompareOrdinal(d, from) < 0), "netAmount") - Sum(Of(Purchases, d => string.CompareOrdinal(d, from) < 0), "netAmount");
        return new JsonObject
        {
            ["salesSubTotal"] = Sum(sales, "subTotal"), ["salesDiscount"] = Sum(sales, "discount"), ["salesTax"] = Sum(sales, "tax"),
            ["taxableSalesAmount"] = Sum(sales, "taxableAmount"), ["salesNetAmount"] = Sum(sales, "netAmount"),
            ["proformaSubTotal"] = Sum(proformas, "subTotal"), ["proformaDiscount"] = Sum(proformas, "discount"), ["proformaTax"] = Sum(proformas, "tax"),
            ["taxableProformaAmount"] = Sum(proformas, "taxableAmount"), ["proformaNetAmount"] = Sum(proformas, "netAmount"),
            ["purchaseSubTotal"] = Sum(purchases, "subTotal"), ["purchaseDiscount"] = Sum(purchases, "discount"), ["purchaseTax"] = Sum(purchases, "tax"),
            ["purchaseNetAmount"] = Sum(purchases, "netAmount"), ["openingBalance"] = opening,
            ["ledgerBalance"] = opening + Sum(sales, "netAmount") - Sum(purchases, "netAmount"),
        };
    }
}
