using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// The library's book flows as the real server keeps and reports them: an issue lends a copy (its status Loan, due
/// after the days left), a return gives it back (Available), and the flows list and rank the members, books,
/// categories, sectors and sub sectors.
/// </summary>
public partial class Api
{
    private const string BookFlows = "library/bookflow", BookCopies = "library/individualbook";

    private static readonly string[] MemberTypes = ["", "Staff", "Student", "Employee"];

    /// <summary>A book request's status as kept (the admin's words: Pending, Queue, Approve, Reject) in the member's words (Requested, Queued, Issued, NotFound); Cancelled is both's.</summary>
    private static readonly Dictionary<int, int> MemberRequestStatus = new() { [1] = 8, [10] = 2, [9] = 6, [11] = 7 };

    private void SetCopyStatus(string? bookId, int status)
    {
        foreach (var copy in store.Of(BookCopies).Where(c => Store.Text(Field(c, "bookId")) == bookId))
            copy[Store.Key(copy, "bookStatus") ?? "bookStatus"] = status;
    }

    /// <summary>
    /// Keeps the issue with today's date and its due date (the days left after today) and lends the copy; refuses a copy
    /// that is not Available (4), a member not found and a member whose open issues reached the borrowing limit of their member type. The member's
    /// approved request for the copy's purchase is issued by it.
    /// </summary>
    private JsonNode IssueBook(JsonObject flow)
    {
        string? Of(JsonObject row, string name) => Store.Text(Field(row, name));
        var copy = store.Of(BookCopies).FirstOrDefault(c => Of(c, "bookId") == Of(flow, "bookId")) ?? [];
        if (Num(Field(copy, "bookStatus")) != 4)
            return Result(false, "The book is not available for issue");
        if ((MemberTypes.ElementAtOrDefault((int)Num(Field(flow, "memberType"))) is "" or "Student" ? StudentName(Of(flow, "memberId")) : StaffName(Of(flow, "memberId"))) is null)
            return Result(false, "The member is not found");
        var limit = store.Of("library/borrowinglimits").FirstOrDefault(l => Of(l, "memberType") == Of(flow, "memberType"));
        if (limit is not null && store.Of(BookFlows).Count(f => Store.IsBlank(Of(f, "returnedDate")) && Of(f, "memberId") == Of(flow, "memberId")
                && Of(f, "memberType") == Of(flow, "memberType")) >= Num(Field(limit, "maxBorrowLimit")))
            return Result(false, $"The member has reached the borrowing limit of {Num(Field(limit, "maxBorrowLimit"))} books");
        var today = NepDate.NepaliDate.Now;
        (flow["dateOfFlow"], flow["dueDate"]) = (today.ToString(), new NepDate.NepaliDate(today.EnglishDate.AddDays((double)Num(Field(flow, "daysLeft")))).ToString());
        store.Put(BookFlows, flow);
        SetCopyStatus(Store.Text(Field(flow, "bookId")), 1);
        if (store.Of("library/bookrequest").FirstOrDefault(r => Num(Field(r, "requestStatus")) == 9 && Of(r, "issued") != "true" && Of(r, "memberId") == Of(flow, "memberId")
                && Of(r, "memberType") == Of(flow, "memberType") && Of(r, "detailId") == Of(copy, "detailId")) is { } request)
            (request[Store.Key(request, "issued") ?? "issued"], request[Store.Key(request, "bookId") ?? "bookId"]) = (true, Field(flow, "bookId")?.DeepClone());
        return Result(true, "Book issued successfully");
    }

    /// <summary>Marks the copy's open issue returned and the copy available again.</summary>
    private JsonNode? ReturnBook(Route route, Dictionary<string, string> q)
    {
        var answer = Return(route, q);
        if (answer?["IsSuccess"]?.GetValue<bool>() == true) SetCopyStatus(q.GetValueOrDefault("bookId"), 4);
        return answer;
    }

    /// <summary>
    /// The flows (only those still out where asked) of the member and the date range the query names, each with its
    /// copy's book, purchase and category, the member's names and its member type by name.
    /// </summary>
    private JsonArray BookFlowRows(Dictionary<string, string> q, bool open)
    {
        var type = q.GetValueOrDefault("memberType");
        var rows = new JsonArray();
        foreach (var flow in store.Of(BookFlows).Where(f => (!open || Store.IsBlank(Store.Text(Field(f, "returnedDate"))))
                     && (Store.IsBlank(q.GetValueOrDefault("memberId")) || Store.Text(Field(f, "memberId")) == q["memberId"])
                     && (Store.IsBlank(type) || MemberTypes.ElementAtOrDefault((int)Num(Field(f, "memberType"))) == type || Store.Text(Field(f, "memberType")) == type)
                     && (Store.IsBlank(q.GetValueOrDefault("fromDate")) || Within(Store.Text(Field(f, "dateOfFlow")), q["fromDate"], q.GetValueOrDefault("toDate")))))
        {
            var copy = store.Of(BookCopies).FirstOrDefault(c => Store.Text(Field(c, "bookId")) == Store.Text(Field(flow, "bookId"))) ?? [];
            var detail = store.Of("library/bookdetail").FirstOrDefault(d => Store.Text(Field(d, "detailId")) == Store.Text(Field(copy, "detailId"))) ?? [];
            var book = store.Of("library/book").FirstOrDefault(b => Store.Text(Field(b, "nameId")) == Store.Text(Field(copy, "nameId"))) ?? [];
            var memberType = MemberTypes.ElementAtOrDefault((int)Num(Field(flow, "memberType"))) is { Length: > 0 } name ? name : "Student";
            var member = memberType == "Student" ? StudentOf(Store.Text(Field(flow, "memberId")))
                : store.Of("allevikhrm/employeeinfo/employeeinfo").FirstOrDefault(s => Store.Text(Field(s, "staffId")) == Store.Text(Field(flow, "memberId")));
            rows.Add(new JsonObject
            {
                ["bookId"] = Field(flow, "bookId")?.DeepClone(), ["bookTitle"] = Store.Text(Field(book, "title")), ["edition"] = Store.Text(Field(detail, "edition")),
                ["location"] = Store.Text(Field(detail, "location")), ["bookVolume"] = (int)Num(Field(detail, "volume")), ["publishedYear"] = Store.Text(Field(detail, "publishedYear")),
                ["placeOfPublication"] = Store.Text(Field(detail, "placeOfPublication")), ["memberType"] = memberType, ["memberId"] = Field(flow, "memberId")?.DeepClone(),
                ["memberFirstName"] = Store.Text(Field(member ?? [], "firstName")) ?? Store.Text(Field(flow, "memberFirstName")),
                ["memberLastName"] = Store.Text(Field(member ?? [], "lastName")) ?? Store.Text(Field(flow, "memberLastName")),
                ["email"] = Store.Text(Field(member ?? [], "email")), ["dateOfFlow"] = Store.Text(Field(flow, "dateOfFlow")), ["dueDate"] = Store.Text(Field(flow, "dueDate")),
                ["returnedDate"] = Store.Text(Field(flow, "returnedDate")), ["nameId"] = Field(copy, "nameId")?.DeepClone(),
                ["categoryName"] = Store.Text(Field(store.Of("library/bookscategory").FirstOrDefault(c => Store.Text(Field(c, "categoryId")) == Store.Text(Field(book, "categoryId"))) ?? [], "bookCategory")),
                ["sectorName"] = Store.Text(Field(store.Of("library/sector").FirstOrDefault(c => Store.Text(Field(c, "sectorId")) == Store.Text(Field(book, "sectorId"))) ?? [], "sectorName")),
                ["subSectorName"] = Store.Text(Field(store.Of("library/subsector").FirstOrDefault(c => Store.Text(Field(c, "subSectorId")) == Store.Text(Field(book, "subSectorId"))) ?? [], "subSectorName")),
            });
        }
        return rows;
    }

    /// <summary>The open issue of a copy (by its id or barcode), with its book and the days left until it is due; none for a copy not out.</summary>
    private JsonObject? BookFlowOfCopy(Dictionary<string, string> q)
    {
        var copy = store.Of(BookCopies).FirstOrDefault(c => Store.Text(Field(c, "bookId")) == q.GetValueOrDefault("bookId") || Store.Text(Field(c, "barCode")) == q.GetValueOrDefault("identifier")
            || Store.Text(Field(c, "bookId")) == q.GetValueOrDefault("identifier"));
        var row = BookFlowRows(new() { ["memberId"] = "" }, true).OfType<JsonObject>().LastOrDefault(f => copy is not null && Store.Text(f["bookId"]) == Store.Text(Field(copy, "bookId")));
        if (row is null) return null;
        var flow = store.Of(BookFlows).Last(f => Store.Text(Field(f, "bookId")) == Store.Text(row["bookId"]) && Store.IsBlank(Store.Text(Field(f, "returnedDate"))));
        (row["memberType"], row["volume"]) = (Field(flow, "memberType")?.DeepClone(), Store.Text(row["bookVolume"]));
        row["daysLeft"] = NepDate.NepaliDate.TryParse(Store.Text(row["dueDate"]), out var due) ? (int)(due.EnglishDate - DateTime.Today).TotalDays : 0;
        return row;
    }

    /// <summary>
    /// The book requests the query names (with their book, by the route's words), each with the name of its member and, while approved
    /// and not issued, a copy of its purchase on the shelf to issue; the member's list reads their status in the member's words.
    /// </summary>
    private JsonArray BookRequestRows(Route route, Dictionary<string, string> q, bool member)
    {
        var rows = List(route with { Op = "list" }, q) as JsonArray ?? [];
        foreach (var row in rows.OfType<JsonObject>())
        {
            var (memberId, status) = (Store.Text(Field(row, "memberId")), (int)Num(Field(row, "requestStatus")));
            row[Store.Key(row, "memberName") ?? "memberName"] = MemberTypes.ElementAtOrDefault((int)Num(Field(row, "memberType"))) == "Student" ? StudentName(memberId) : StaffName(memberId);
            if (status == 9 && Store.IsBlank(Store.Text(Field(row, "bookId"))))
                row[Store.Key(row, "bookId") ?? "bookId"] = Field(store.Of(BookCopies).FirstOrDefault(c => Store.Text(Field(c, "detailId")) == Store.Text(Field(row, "detailId"))
                    && Num(Field(c, "bookStatus")) == 4) ?? [], "bookId")?.DeepClone() ?? 0;
            if (member) row[Store.Key(row, "requestStatus") ?? "requestStatus"] = MemberRequestStatus.GetValueOrDefault(status, status);
        }
        return rows;
    }

    /// <summary>The copies entered today, by their purchase: the book's title, the purchase's edition, location, place and year of publication, and the count.</summary>
    private JsonArray TodayBookEntries() => new([.. store.Of(BookCopies).Where(c => Store.Text(Field(c, "saveDate")) == NepDate.NepaliDate.Now.ToString())
        .GroupBy(c => Store.Text(Field(c, "detailId"))).Select(g =>
        {
            var detail = store.Of("library/bookdetail").FirstOrDefault(d => Store.Text(Field(d, "detailId")) == g.Key) ?? [];
            var book = store.Of("library/book").FirstOrDefault(b => Store.Text(Field(b, "nameId")) == Store.Text(Field(g.First(), "nameId"))) ?? [];
            return (JsonNode)new JsonObject
            {
                ["bookTitle"] = Store.Text(Field(book, "title")), ["edition"] = Store.Text(Field(detail, "edition")), ["location"] = Store.Text(Field(detail, "location")),
                ["placeOfPublication"] = Store.Text(Field(detail, "placeOfPublication")), ["publishedYear"] = Store.Text(Field(detail, "publishedYear")), ["totalCount"] = g.Count(),
            };
        })]);

    /// <summary>The flows of the date range counted by what the word names (member, book, category, sector, sub sector), most first, the top asked for.</summary>
    private JsonArray Trending(Dictionary<string, string> q, string by)
    {
        var flows = BookFlowRows(new() { ["fromDate"] = q.GetValueOrDefault("fromDate") ?? "", ["toDate"] = q.GetValueOrDefault("toDate") ?? "" }, false).OfType<JsonObject>();
        var top = int.TryParse(q.GetValueOrDefault("top"), out var n) && n > 0 ? n : int.MaxValue;
        return new([.. flows.GroupBy(f => by == "member" ? $"{Store.Text(f["memberType"])}/{Store.Text(f["memberId"])}" : Store.Text(f[by == "book" ? "nameId" : by]) ?? "")
            .OrderByDescending(g => g.Count()).Take(top).Select(g =>
            {
                var f = g.First();
                if (by == "member")
                    return (JsonNode)new JsonObject
                    {
                        ["memberId"] = f["memberId"]?.DeepClone(), ["memberType"] = f["memberType"]?.DeepClone(), ["email"] = f["email"]?.DeepClone(),
                        ["memberName"] = $"{Store.Text(f["memberFirstName"])} {Store.Text(f["memberLastName"])}", ["issueCount"] = g.Count(),
                    };
                var row = new JsonObject { ["issueCount"] = g.Count(), ["categoryName"] = f["categoryName"]?.DeepClone(), ["sectorName"] = f["sectorName"]?.DeepClone(), ["subSectorName"] = f["subSectorName"]?.DeepClone() };
                if (by == "book")
                {
                    var book = store.Of("library/book").FirstOrDefault(b => Store.Text(Field(b, "nameId")) == Store.Text(f["nameId"])) ?? [];
                    var detail = store.Of("library/bookdetail").LastOrDefault(d => Store.Text(Field(d, "nameId")) == Store.Text(f["nameId"])) ?? [];
                    row["bookTitle"] = f["bookTitle"]?.DeepClone();
                    row["languageName"] = Store.Text(Field(store.Of("library/language").FirstOrDefault(l => Store.Text(Field(l, "languageId")) == Store.Text(Field(book, "languageId"))) ?? [], "language"));
                    row["publisherName"] = Store.Text(Field(store.Of("library/publisher").FirstOrDefault(p => Store.Text(Field(p, "publisherId")) == Store.Text(Field(detail, "publisherId"))) ?? [], "name"));
                    row["authors"] = new JsonArray([.. (Field(detail, "authors") as JsonArray ?? []).OfType<JsonObject>().Select(a => (JsonNode)new JsonObject
                    {
                        ["authorId"] = Field(a, "authorId")?.DeepClone(),
                        ["authorName"] = Store.Text(Field(store.Of("library/author").FirstOrDefault(x => Store.Text(Field(x, "authorId")) == Store.Text(Field(a, "authorId"))) ?? [], "authorName")),
                    })]);
                }
                return row;
            })]);
    }
}
