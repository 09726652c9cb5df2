using System.Text.Json;
using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Answers a request by its route: the operation works on the route's store, the shape says what the
/// calling client reads.
/// </summary>
public partial class Api(RouteTable routes, Store store)
{
    /// <summary>The files uploaded, by the path they are served under (files/{number}/{name}).</summary>
    private readonly Dictionary<string, (byte[] Content, string Type)> files = [];

    public async Task HandleAsync(HttpContext ctx)
    {
        if (ctx.Request.Method == "GET" && ctx.Request.Path.Value?.StartsWith("/files/") == true)
        {
            lock (files)
                if (!files.TryGetValue(ctx.Request.Path.Value[1..], out var file)) ctx.Response.StatusCode = 404;
                else (ctx.Response.ContentType, ctx.Response.ContentLength) = (file.Type, file.Content.Length);
            if (ctx.Response.StatusCode != 404) await ctx.Response.Body.WriteAsync(files[ctx.Request.Path.Value[1..]].Content);
            return;
        }
        var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var (k, v) in ctx.Request.Query) values[k] = v.ToString();
        var route = routes.Match(ctx.Request.Method, ctx.Request.Path.Value ?? "", values);
        if (route is null)
        {
            await WriteAsync(ctx, 404, Result(false, $"No such path: {ctx.Request.Method} {ctx.Request.Path}"));
            return;
        }
        // A library member's type is named in some queries (MemberType: Staff, Student, Employee); items hold its number.
        if (values.TryGetValue("memberType", out var memberType) && Array.IndexOf(["Staff", "Student", "Employee"], memberType) is var type and >= 0)
            values["memberType"] = $"{type + 1}";
        var body = await ReadBodyAsync(ctx.Request);
        var (status, answer) = route.Op switch
        {
            "list" => (200, List(route, Filters(values, body))),
            "roster" => (200, Roster(route, Filters(values, body))),
            "get" when route.Words.Contains("404") && Matches(route, Filters(values, body)).Count == 0 => (404, Result(false, "Not found")),
            "get" => (200, Get(route, Filters(values, body))),
            "ledger" => (200, Ledger(route, values, UserOfToken(ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", "")))),
            "groups" => (200, Groups(route)),
            "counts" => (200, Counts(route)),
            "monthly" => (200, Monthly(route, values)),
            "compose" => Compose(route, Filters(values, body), body) is var composed && (composed is not null || !route.Words.Contains("404")) ? (200, composed) : (404, Result(false, "Not found")),
            "save" => (200, Save(route, body, values)),
            "saverows" => (200, Save(route, Rows(body), values)),
            "copies" => (200, Copies(route, body as JsonObject ?? [])),
            "delete" => (200, Delete(route, Filters(values, body))),
            "return" => (200, Return(route, values)),
            "register" => (200, Register(route, body as JsonObject ?? [])),
            "rollno" => (200, RollNo(route, values)),
            "bill" => (200, Bill(route, body as JsonObject ?? [], values)),
            "ok" => (200, Result(true, "Done")),
            "tree" => (200, Tree(route.Shape, values)),
            _ => Auth(route, body as JsonObject ?? [], ctx.Request.Headers.Authorization.ToString(), values),
        };
        if (ctx.Request.Method is "POST" or "PUT" or "DELETE") Audit(ctx, status, answer, body, values);
        await WriteAsync(ctx, status, answer, route.Shape == "X");
    }

    /// <summary>
    /// Keeps a change the app asked for in the audit trail User Activities lists: its time (UTC, as the screen asks by),
    /// method, path, user, status, message and the values sent (the body, else the query's; a user's secrets left out).
    /// </summary>
    private void Audit(HttpContext ctx, int status, JsonNode? answer, JsonNode? body, Dictionary<string, string> values)
    {
        var sent = body?.DeepClone() ?? new JsonObject(values.Select(v => KeyValuePair.Create(v.Key, (JsonNode?)v.Value)));
        foreach (var secret in new[] { "password", "comparePassword", "pin" })
            if (sent is JsonObject fields && Store.Key(fields, secret) is { } name) fields.Remove(name);
        var now = DateTime.UtcNow.ToString("s");
        lock (store.Gate)
            store.Put("communication/audittrial", new JsonObject
            {
                ["id"] = Guid.NewGuid().ToString(), ["timeStamp"] = now, ["requestedDate"] = now, ["methodName"] = ctx.Request.Method, ["path"] = ctx.Request.Path.Value,
                ["requestedBy"] = UserOfToken(ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", "")) ?? Store.Text(Field(sent as JsonObject ?? [], "userName")),
                ["statusCode"] = status.ToString(), ["userAgent"] = ctx.Request.Headers.UserAgent.ToString(), ["values"] = sent,
                ["responseMessage"] = Store.Text(Field(answer as JsonObject ?? [], "Message")) ?? Microsoft.AspNetCore.WebUtilities.ReasonPhrases.GetReasonPhrase(status),
            });
    }

    private static async Task WriteAsync(HttpContext ctx, int status, JsonNode? answer, bool plain = false)
    {
        ctx.Response.StatusCode = status;
        ctx.Response.ContentType = plain ? "text/plain" : "application/json";
        await ctx.Response.WriteAsync(plain ? Store.Text(answer) ?? "" : answer?.ToJsonString() ?? "null");
    }

    private async Task<JsonNode?> ReadBodyAsync(HttpRequest request)
    {
        if (request.HasFormContentType)
        {
            var form = await request.ReadFormAsync();
            var fields = new JsonObject();
            var item = false;
            // A part holding a JSON object (the item sent beside its files) gives the item's fields.
            foreach (var (k, v) in form)
                if (Parse(v.ToString()) is JsonObject part) { item = true; foreach (var (n, x) in part) fields[n] = x?.DeepClone(); }
                else fields[k] = v.ToString();
            var urls = new JsonArray([.. (Field(fields, "imageUrls") as JsonArray ?? []).Select(u => u?.DeepClone())]);
            // A file is kept and served back: the item holds its name and the address it is served at.
            foreach (var file in form.Files)
            {
                fields[file.Name] = file.FileName;
                using var content = new MemoryStream();
                await file.CopyToAsync(content);
                lock (files)
                {
                    var path = $"files/{files.Count + 1}/{Uri.EscapeDataString(file.FileName)}";
                    files[path] = (content.ToArray(), file.ContentType ?? "application/octet-stream");
                    fields["fileUrl"] = $"{request.Scheme}://{request.Host}/{path}";
                    urls.Add(fields["fileUrl"]!.DeepClone());
                }
            }
            // The item lists the addresses of the files it held and of those sent with it.
            if (item) fields[Store.Key(fields, "imageUrls") ?? "imageUrls"] = urls;
            return fields;
        }
        var text = await new StreamReader(request.Body).ReadToEndAsync();
        try { return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text); }
        catch (JsonException) { return JsonValue.Create(text); }
    }

    private static JsonNode? Parse(string text)
    {
        try { return text.TrimStart().StartsWith('{') ? JsonNode.Parse(text) : null; }
        catch (JsonException) { return null; }
    }

    /// <summary>The query values and, for reads and deletes sent with a body, its plain fields but false.</summary>
    private static Dictionary<string, string> Filters(Dictionary<string, string> values, JsonNode? body)
    {
        var filters = new Dictionary<string, string>(values, StringComparer.OrdinalIgnoreCase);
        foreach (var (k, v) in body as JsonObject ?? [])
            if (v is JsonValue value && value.GetValueKind() != JsonValueKind.False && Store.Text(v) is { } text) filters.TryAdd(k, text);
        return filters;
    }

    public static JsonObject Result(bool success, string message, JsonNode? id = null)
    {
        var result = new JsonObject { ["IsSuccess"] = success, ["Message"] = message };
        if (id is JsonValue v && v.GetValueKind() == JsonValueKind.Number) result["Id"] = v.DeepClone();
        return result;
    }

    private List<JsonObject> Matches(Route route, Dictionary<string, string> filters)
    {
        lock (store.Gate)
        {
            // A date range is no field to match: items kept with their save date are asked for by it (Nepali dates;
            // a range of one date holds none; one of no dates asks for no range), items kept for a period of their own by
            // the periods it overlaps.
            var range = new[] { "fromDate", "toDate" };
            var items = store.Filter(store.Of(route.Key), route.Key, filters.Where(f => !range.Contains(f.Key, StringComparer.OrdinalIgnoreCase)).ToDictionary(), out _);
            if ((filters.TryGetValue("fromDate", out var from) | filters.TryGetValue("toDate", out var to)) && !(Store.IsBlank(from) && Store.IsBlank(to)))
                items = items.Where(i => Store.Text(Field(i, "saveDate")) is not { } day
                    || (!Store.IsBlank(from) && !Store.IsBlank(to) && Within(day, from, to))).ToList();
            if (!Store.IsBlank(from) && !Store.IsBlank(to))
                items = items.Where(i => Store.Text(Field(i, "fromDate")) is not { } first || Store.Text(Field(i, "toDate")) is not { } last
                    || (string.CompareOrdinal(first, to) <= 0 && string.CompareOrdinal(last, from) >= 0)).ToList();
            // Items kept with their time stamp are asked for by a range of English date-times.
            if (DateTime.TryParse(from, out var start) && DateTime.TryParse(to, out var end))
                items = items.Where(i => !DateTime.TryParse(Store.Text(Field(i, "timeStamp")), out var at) || (at >= start && at <= end)).ToList();
            // Rows marked deleted leave the lists.
            items = items.Where(i => Store.Text(Field(i, "isDeleted")) != "true").ToList();
            // A value that names no field may still be the id or the barcode the caller asks for.
            var byId = items.Where(i => filters.Values.Contains(Store.Text(i[store.IdName(i, route.Key)]), StringComparer.OrdinalIgnoreCase)
                || filters.Values.Contains(Store.Text(Field(i, "barCode")), StringComparer.OrdinalIgnoreCase)).ToList();
            // A lookup (word 404) finds only those.
            var found = (route.Op == "get" && (byId.Count > 0 || route.Words.Contains("404")) ? byId : items).Select(i => Fill((JsonObject)i.DeepClone(), route)).ToList();
            // Users are read without their secrets.
            if (route.Key == Store.Users) found.ForEach(u => { u.Remove("password"); u.Remove("comparePassword"); u.Remove("pin"); });
            return found;
        }
    }

    /// <summary>The items the filters match (or the matches given), in the route's shape.</summary>
    private JsonNode? List(Route route, Dictionary<string, string> filters, List<JsonObject>? matches = null)
    {
        var items = matches ?? Matches(route, filters);
        if (route.Shape == "I" && items.FirstOrDefault()?.FirstOrDefault(p => p.Value is JsonArray && p.Key.EndsWith("details", StringComparison.OrdinalIgnoreCase)).Value is JsonArray details)
        {
            // The details the first match was saved with, numbered where they came without an id.
            var rows = details.OfType<JsonObject>().ToList();
            for (int i = 0; i < rows.Count; i++)
                if (Store.IsBlank(Store.Text(rows[i]["detailId"]))) rows[i]["detailId"] = i + 1;
            return new JsonArray([.. rows.Select(r => r.DeepClone())]);
        }
        // Rows that carry the count of all matches (paged lists): the count, and the page the query asks for.
        if (items.FirstOrDefault() is { } row && Store.Key(row, "totalCount") is { } total)
        {
            items.ForEach(i => i[total] = items.Count);
            if (int.TryParse(filters.GetValueOrDefault("pageSize"), out var size) && size > 0 && int.TryParse(filters.GetValueOrDefault("pageNumber"), out var page) && page > 0)
                items = items.Skip((page - 1) * size).Take(size).ToList();
        }
        // A page: the row count with the rows, named by the action ("getcertificates" gives certificates).
        if (route.Shape == "G") return new JsonObject { ["rowCount"] = items.Count, [route.Segments[^1][3..]] = new JsonArray([.. items]) };
        if (route.Shape != "D") return new JsonArray([.. items]);
        // A dictionary of lists, grouped by the items' first field.
        var groups = new JsonObject();
        foreach (var group in items.GroupBy(i => Store.Text(i.FirstOrDefault().Value) ?? ""))
            groups[group.Key] = new JsonArray([.. group]);
        return groups;
    }

    /// <summary>
    /// The students the query's class, section, year and office name, each with the query's other values and
    /// the fields of the last row the route keeps for that student (of the query's date, which rows keep as bsDate;
    /// of its fromDate-toDate range, with the student's school days, present days and percentage).
    /// The route's words after the shape: a store (the fields of its first match join the query's values, as a
    /// subject's full marks do), name=store (each student's list of that store's matches, each with the fields of
    /// the student's last kept row of its ids), active (only the students active in the query's year) and, for shape O,
    /// the name the students are listed under beside the query's values.
    /// </summary>
    private JsonNode? Roster(Route route, Dictionary<string, string> filters)
    {
        lock (store.Gate)
        {
            if (filters.TryGetValue("date", out var date)) filters["bsDate"] = date;
            var values = new JsonObject();
            foreach (var (name, value) in filters) values[name] = bool.TryParse(value, out var flag) ? flag : value;
            foreach (var key in route.Words.Where(w => w.Contains('/') && !w.Contains('=')))
                foreach (var (name, value) in store.Filter(store.Of(key), key, filters, out _).FirstOrDefault() ?? [])
                    if (value is JsonValue && Field(values, name) is null) values[name] = value.DeepClone();
            // A row kept without a section or group (the scanner's) is of its student's section and group.
            var kept = store.Filter(store.Of(route.Key).Select(r => StudentOf(Store.Text(Field(r, "studentId"))) is { } of
                ? new JsonObject(r.Select(p => KeyValuePair.Create(p.Key, (p.Key.ToLowerInvariant() is "sectionid" or "groupid" && Store.IsBlank(Store.Text(p.Value)) ? Field(of, p.Key) : p.Value)?.DeepClone()))) : r), route.Key, filters, out _);
            // Of a date range (Nepali dates, which rows keep as bsDate): the rows of its days, counted for each student.
            var range = filters.TryGetValue("fromDate", out var from) & filters.TryGetValue("toDate", out var to);
            if (range) kept = kept.Where(r => Within(Store.Text(Field(r, "bsDate")), from, to)).ToList();
            // The school days: those the rows were kept on.
            var schoolDays = range ? kept.Select(r => Store.Text(Field(r, "bsDate"))).Distinct().Count() : 0;
            var rows = new JsonArray();
            // Active in the year: her detail row of the year, where Update Status keeps her status, holds none but C (current).
            foreach (var student in store.Filter(store.Of(Students), Students, filters, out _).Where(s => !route.Words.Contains("active") || DetailsOf(s, filters.GetValueOrDefault("yearId"))
                         .All(d => Store.Text(Field(d, "isActive")) is null or "" or "C")))
            {
                // The student's plain values, numbers as text (the lists read a roll number as text or as a number).
                var row = new JsonObject();
                foreach (var (name, value) in student)
                    if (value is JsonValue v) row[name] = v.GetValueKind() == JsonValueKind.Number ? v.ToString() : v.DeepClone();
                row.TryAdd("studentName", $"{Store.Text(Field(student, "firstName"))} {Store.Text(Field(student, "lastName"))}");
                row.TryAdd("fullName", row["studentName"]?.DeepClone());
                // Of the group, exam and date the query names.
                foreach (var (name, value) in values)
                    if (Field(row, name) is null) row[name] = value?.DeepClone();
                Merge(row, kept, route.Key);
                if (range)
                {
                    // The present days: the student's days with an in time.
                    var presentDays = kept.Where(r => Store.Text(Field(r, "studentId")) == Store.Text(Field(row, "studentId")) && !Store.IsBlank(Store.Text(Field(r, "inTime"))))
                        .Select(r => Store.Text(Field(r, "bsDate"))).Distinct().Count();
                    (row["schoolDays"], row["presentDays"]) = (schoolDays, presentDays);
                    row["percentage"] = schoolDays > 0 ? Math.Round(100m * presentDays / schoolDays, 2) : 0;
                }
                foreach (var (name, key) in route.Words.Where(w => w.Contains('=')).Select(w => (w[..w.IndexOf('=')], w[(w.IndexOf('=') + 1)..])))
                    row[name] = new JsonArray([.. store.Filter(store.Of(key), key, filters, out _).Select(match =>
                    {
                        var detail = (JsonObject)match.DeepClone();
                        var ids = detail.Select(p => p.Key).Where(n => n.EndsWith("Id", StringComparison.Ordinal)).ToArray();
                        foreach (var (n, value) in values)
                            if (Field(detail, n) is null) detail[n] = value?.DeepClone();
                        detail["studentId"] = row["studentId"]?.DeepClone();
                        return Merge(detail, kept, route.Key, ids);
                    })]);
                rows.Add(row);
            }
            if (route.Shape != "O") return rows;
            values[route.Words.First(w => !w.Contains('/'))] = rows;
            return values;
        }
    }

    /// <summary>A row with the fields of the last kept row of its student that agrees with it on the ids named (a null one keeps the row's).</summary>
    private JsonObject Merge(JsonObject row, List<JsonObject> kept, string key, params string[] ids)
    {
        var id = Store.Text(Field(row, "studentId"));
        var same = ids.ToDictionary(n => n, n => Store.Text(Field(row, n)) ?? "");
        foreach (var (name, value) in store.Filter(kept, key, same, out _).LastOrDefault(r => Store.Text(Field(r, "studentId")) == id)?.Where(p => p.Value is not null) ?? [])
        {
            row.Remove(Store.Key(row, name) ?? name);
            row[name] = value?.DeepClone();
        }
        return row;
    }

    /// <summary>The body's items, an item that holds lists giving their entries instead, each with the item's plain values.</summary>
    private static JsonArray Rows(JsonNode? body)
    {
        var rows = new JsonArray();
        foreach (var item in body is JsonArray items ? items.OfType<JsonObject>() : body is JsonObject o ? [o] : [])
        {
            var lists = item.Select(p => p.Value).OfType<JsonArray>().ToList();
            if (lists.Count == 0) rows.Add(item.DeepClone());
            foreach (var entry in lists.SelectMany(l => l.OfType<JsonObject>()))
            {
                var row = (JsonObject)entry.DeepClone();
                foreach (var (name, value) in item)
                    if (value is JsonValue && Field(row, name) is null) row[name] = value.DeepClone();
                rows.Add(row);
            }
        }
        return rows;
    }

    private const string Students = "scomsinfo/studentinfoes/studentinfo";

    /// <summary>Whether a Nepali date (yyyy/MM/dd, ordered as text) lies within the range.</summary>
    private static bool Within(string? day, string? from, string? to) =>
        day is not null && string.CompareOrdinal(day, from) >= 0 && string.CompareOrdinal(day, to) <= 0;

    private JsonNode? Get(Route route, Dictionary<string, string> filters)
    {
        var items = Matches(route, filters);
        var first = items.FirstOrDefault();
        var action = route.Segments[^1].ToLowerInvariant();
        return route.Shape switch
        {
            // Nothing kept: the object with the lists the route's words name, empty.
            "O" => first ?? (route.Words.Any(w => !w.Contains('=')) ? new JsonObject(route.Words.Where(w => !w.Contains('=')).Select(w => KeyValuePair.Create(w, (JsonNode?)new JsonArray()))) : null),
            "R" => Result(first is not null, first is not null ? "Found" : "Not found", first?[store.IdName(first, route.Key)]),
            "B" => first is not null,
            "S" or "X" => first?.Select(p => p.Value).OfType<JsonValue>().FirstOrDefault(v => v.GetValueKind() == JsonValueKind.String)?.DeepClone() ?? "",
            // A number: an id where the action names one, a sum where the items hold the named amount, else a count.
            _ when action.EndsWith("id") => first?[store.IdName(first, route.Key)]?.DeepClone() ?? 0,
            _ => Sum(items, action),
        };
    }

    private static JsonNode Sum(List<JsonObject> items, string action)
    {
        var amounts = items.SelectMany(i => i)
            .Where(p => p.Key.Length > 3 && !p.Key.EndsWith("id", StringComparison.OrdinalIgnoreCase) && action.Contains(p.Key.ToLowerInvariant())
                && p.Value is JsonValue v && v.GetValueKind() == JsonValueKind.Number)
            .Select(p => p.Value!.GetValue<double>()).ToList();
        return amounts.Count > 0 ? amounts.Sum() : items.Count;
    }

    private JsonNode? Save(Route route, JsonNode? body, Dictionary<string, string> values)
    {
        var items = body switch
        {
            JsonArray a => a.OfType<JsonObject>().ToList(),
            JsonObject o => [o],
            _ => [],
        };
        var saved = new List<JsonObject>();
        lock (store.Gate)
        {
            foreach (var item in items)
            {
                // once:a+b: an item agreeing on a and b with one kept leaves that one as it was and is not kept.
                if (route.Words.FirstOrDefault(w => w.StartsWith("once:")) is { } once
                    && store.Of(route.Key).Any(i => Agree(i, item, once[5..]))) continue;
                // The server records the day an item that carries a save date was saved.
                if (Store.Key(item, "saveDate") is { } saveDate
                    && Store.IsBlank(Store.Text(item[saveDate]))) item[saveDate] = NepDate.NepaliDate.Now.ToString();
                // The values the server gives a new item (the route's words name=value): now, today (its Nepali date), the next number
                // among the items agreeing on the fields after "next:" (as text where the item sends the field as text or null, as a
                // text field of its DTO comes), or the value written (true or false as a flag, unless the item's field, or else the store's items', holds it as text); +name=value gives it to a new item (none kept under its id yet) whatever it holds.
                var sent = Store.Text(item[store.IdName(item, route.Key)]);
                var isNew = Store.IsBlank(sent) || store.Held(route.Key, sent) is null;
                foreach (var (name, value, always) in route.Words.Where(w => w.Contains('=')).Select(w => (w[..w.IndexOf('=')].TrimStart('+'), w[(w.IndexOf('=') + 1)..], w[0] == '+')))
                    if (Field(item, name) is not JsonValue held || Store.IsBlank(Store.Text(held)) || always && isNew)
                        item[Store.Key(item, name) ?? name] = value == "now" ? (JsonNode)DateTime.Now.ToString("s") : value == "today" ? NepDate.NepaliDate.Now.ToString()
                            : value.StartsWith("next") ? Next(item, name, store.Of(route.Key).Where(i => Agree(i, item, value[4..].TrimStart(':')))
                                .Select(i => long.TryParse(Store.Text(Field(i, name)), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1)
                            : long.TryParse(value, out var number) ? number
                            : bool.TryParse(value, out var flag) && (Field(item, name) ?? store.Of(route.Key).Select(i => Field(i, name)).FirstOrDefault(f => f is not null))?.GetValueKind() is not JsonValueKind.String ? flag : (JsonNode)value;
                saved.Add(store.Put(route.Key, (JsonObject)item.DeepClone(), route.Words.Contains("keep")));
            }
            if (items.Count == 0)
            {
                // No body: the query names the item by an id value and sets the other fields.
                foreach (var item in store.Of(route.Key).Where(i => values.Any(v => v.Key.EndsWith("id", StringComparison.OrdinalIgnoreCase)
                             && string.Equals(Store.Text(i[store.IdName(i, route.Key)]), v.Value, StringComparison.OrdinalIgnoreCase))))
                {
                    var idName = store.IdName(item, route.Key);
                    foreach (var (k, v) in values)
                        if (Store.Key(item, k) is { } name && name != idName)
                            item[name] = v;
                    saved.Add(item);
                }
            }
            saved = saved.Select(i => (JsonObject)i.DeepClone()).ToList();
        }
        var last = saved.LastOrDefault();
        var id = last?[store.IdName(last, route.Key)];
        switch (route.Shape)
        {
            case "L": return new JsonArray([.. saved]);
            case "N": return id?.DeepClone() ?? saved.Count;
            case "S" or "X": return Store.Text(id) ?? "";
            case "B": return saved.Count > 0;
            case "V":
                var result = Result(saved.Count > 0, saved.Count > 0 ? "Saved successfully" : "Nothing to save", id);
                result["Values"] = new JsonObject { ["VoucherId"] = id?.DeepClone() };
                return result;
            case "K": return saved.Count;
            case "C": return new JsonObject { ["IsCreateSuccessful"] = saved.Count > 0, ["Message"] = saved.Count > 0 ? "Saved successfully" : "Nothing to save" };
            case "O" when last is not null:
                last.TryAdd("IsSuccess", true);
                last.TryAdd("Message", "Saved successfully");
                return last;
            default:
                var answer = Result(saved.Count > 0, saved.Count > 0 ? "Saved successfully" : "Nothing to save", id);
                // An uploaded file: the address it is served at.
                if (last?["fileUrl"] is { } url) answer["MediaUrl"] = url.DeepClone();
                return answer;
        }
    }

    private static JsonNode Next(JsonObject item, string name, long next) =>
        Store.Key(item, name) is { } key && item[key]?.GetValueKind() is null or JsonValueKind.String ? next.ToString() : next;

    /// <summary>Marks the open items that the query names (no returnedDate yet) as returned today (its Nepali date, as issues are dated).</summary>
    private JsonNode? Return(Route route, Dictionary<string, string> values)
    {
        lock (store.Gate)
        {
            var items = store.Filter(store.Of(route.Key), route.Key, values, out var applied);
            var open = applied > 0 ? items.Where(i => Store.IsBlank(Store.Text(i["returnedDate"]))).ToList() : [];
            open.ForEach(i => i["returnedDate"] = NepDate.NepaliDate.Now.ToString());
            return Result(open.Count > 0, open.Count > 0 ? "Returned successfully" : "Not found");
        }
    }

    /// <summary>
    /// Removes the items named by id among the values, within the items the field filters match; with
    /// no id match, the items the filters match, if any filter applied.
    /// </summary>
    private JsonNode? Delete(Route route, Dictionary<string, string> filters)
    {
        lock (store.Gate)
        {
            var list = store.Of(route.Key);
            var items = store.Filter(list, route.Key, filters, out var applied);
            var byId = items.Where(i => filters.Values.Contains(Store.Text(i[store.IdName(i, route.Key)]), StringComparer.OrdinalIgnoreCase)).ToList();
            var gone = byId.Count > 0 ? byId : applied > 0 ? items : [];
            list.RemoveAll(gone.Contains);
            return Result(gone.Count > 0, gone.Count > 0 ? "Deleted successfully" : "Not found");
        }
    }

    /// <summary>
    /// A new student: its own fields and its academic details as one student row (the next student id; a blank
    /// detail does not replace a field the student has, the details' status (Active) is none of the student's own
    /// (the lists read a student's status as her attendance), the year is the academic year of the details), with the
    /// names of its class and section and the academic history of that class; its parent kept with the student's
    /// id, a parent sent without id found by its mobile number or else added to the parents (of the student's office and year), and the student linked
    /// to it; answers the id.
    /// </summary>
    private JsonNode? Register(Route route, JsonObject body)
    {
        lock (store.Gate)
        {
            var student = new JsonObject { ["studentId"] = 0 };
            foreach (var part in new[] { "studentInfoes", "studentDetails" })
                if (Field(body, part) is JsonObject fields)
                    foreach (var (name, value) in fields)
                        if (!new[] { "studentId", "status" }.Contains(name, StringComparer.OrdinalIgnoreCase) && (Field(student, name) is null || !Store.IsBlank(Store.Text(value))))
                            student[Store.Key(student, name) ?? name] = value?.DeepClone();
            if (Store.IsBlank(Store.Text(Field(student, "yearId")))) student["yearId"] = Field(student, "aYearId")?.DeepClone();
            JsonObject? Row(string key, string idName) => store.Of(key).FirstOrDefault(r => Store.Text(Field(r, idName)) == Store.Text(Field(student, idName)));
            (student["className"], student["sectionName"]) = (Row("general/studentclasses", "classId")?["className"]?.DeepClone(), Row("general/studentsections", "sectionId")?["sectionName"]?.DeepClone());
            student["academicHistories"] = new JsonArray(new JsonObject
            {
                ["aYearId"] = student["yearId"]?.DeepClone(), ["classID"] = Field(student, "classId")?.DeepClone(), ["officeId"] = Field(student, "officeId")?.DeepClone(),
                ["className"] = student["className"]?.DeepClone(), ["sectionName"] = student["sectionName"]?.DeepClone(), ["isActive"] = "C",
            });
            var kept = store.Put(route.Key, student);
            var id = kept["studentId"]!.DeepClone();
            kept["academicHistories"]![0]!["studentID"] = id.DeepClone();
            // Her ID card's barcode: a 13-digit EAN number of her id, as the seed's students have.
            var code = $"400638{Store.Text(id)!.PadLeft(6, '0')}";
            kept["uniqueIdentity"] = code + (10 - code.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10) % 10;
            // The profile reads the details as a list and the parent beside them.
            if (Field(body, "studentDetails") is JsonObject details)
            {
                var row = (JsonObject)details.DeepClone();
                row["studentId"] = id.DeepClone();
                kept["studentDetails"] = new JsonArray(row);
            }
            if (Field(body, "studentParent") is JsonObject parent)
            {
                var parentId = Store.Text(Field(parent, "parentId"));
                // The form sends no parent id: the parent holding the father's mobile number, else a new one of the student's office and year.
                foreach (var name in new[] { "officeId", "yearId" })
                    if (Store.IsBlank(Store.Text(Field(parent, name)))) parent[Store.Key(parent, name) ?? name] = Field(student, name)?.DeepClone();
                var mobile = Store.Text(Field(parent, "mobileNo"));
                if (Store.IsBlank(parentId)) parentId = Store.Text((store.Of("scomsinfo/parents").FirstOrDefault(p => !Store.IsBlank(mobile) && Store.Text(Field(p, "mobileNo")) == mobile)
                    ?? store.Put("scomsinfo/parents", (JsonObject)parent.DeepClone()))["parentId"]);
                kept["parentId"] = int.Parse(parentId!);
                var row = (JsonObject)parent.DeepClone();
                (row["studentId"], row["parentId"]) = (id.DeepClone(), kept["parentId"]!.DeepClone());
                // The edit form reads the parent's address lists (none kept here).
                (row["district"], row["zone"], row["tZone"]) = (new JsonArray(), new JsonArray(), new JsonArray());
                kept["parent"] = row.DeepClone();
                store.Put("scomsinfo/studentinfoes/parent", row);
            }
            return id;
        }
    }

    /// <summary>
    /// New copies of a book: as many items as the request names (noOfCopies; none for 0), each numbered by the store's id and
    /// kept with a barcode of its number (digits, as the Issue/Return box takes them), the status Available (4) and the day it was entered, as the copy lists and
    /// the lookup read them.
    /// </summary>
    private JsonNode? Copies(Route route, JsonObject request)
    {
        lock (store.Gate)
        {
            var count = int.TryParse(Store.Text(Field(request, "noOfCopies")), out var n) ? Math.Max(n, 0) : 1;
            (request["bookStatus"], request["saveDate"]) = (4, NepDate.NepaliDate.Now.ToString());
            request.Remove(Store.Key(request, "noOfCopies") ?? "");
            for (var i = 0; i < count; i++)
            {
                var copy = store.Put(route.Key, (JsonObject)request.DeepClone());
                copy["barCode"] = Store.Text(copy[store.IdName(copy, route.Key)])?.PadLeft(8, '0');
            }
            return Result(count > 0, count > 1 ? $"{count} copies saved" : count == 1 ? "Saved successfully" : "Nothing to save");
        }
    }

    /// <summary>The next roll number and exam roll number among the class's students.</summary>
    private JsonNode? RollNo(Route route, Dictionary<string, string> values)
    {
        lock (store.Gate)
        {
            var students = store.Of(route.Key).Where(s => Store.Text(Field(s, "classId")) == values.GetValueOrDefault("classId")).ToList();
            int Next(string field) => students.Select(s => int.TryParse(Store.Text(Field(s, field)), out var n) ? n : 0).DefaultIfEmpty(0).Max() + 1;
            return new JsonObject { ["twoFirstInt"] = Next("rollNo"), ["twoSecondInt"] = Next("examRollNo") };
        }
    }

    /// <summary>
    /// A student's bill for a month: 1 (already generated) when one of that student, year and month is kept,
    /// else it is kept and the answer is 2 (generated).
    /// </summary>
    private JsonNode? Bill(Route route, JsonObject body, Dictionary<string, string> values)
    {
        lock (store.Gate)
        {
            string?[] Of(JsonObject bill) => [Store.Text(Field(bill, "studentId")), Store.Text(Field(bill, "yearId")), Store.Text(Field(bill, "monthName"))];
            if (store.Of(route.Key).Any(b => Of(b).SequenceEqual(Of(body)))) return 1;
            Save(route, body, values);
            return 2;
        }
    }

    /// <summary>
    /// The item (of a list, get or parent route) with the fields the route's words name (name=source) filled where they hold no plain value: from the
    /// item's own fields (a path a.b; several joined by '+' with a space between), or where the source names a store
    /// (idField:store.field, idField by default the name of the store's ids; field * the whole row), from the row of
    /// that store whose id the item holds in idField; #idField:store (.field=value) counts the store's rows holding the
    /// item's idField (and that value), @idField:store lists them. A name list.name fills each entry of the item's list (or the item's object).
    /// </summary>
    private JsonObject Fill(JsonObject item, Route route)
    {
        if (route.Op is not ("list" or "get" or "parent")) return item;
        foreach (var word in route.Words.Where(w => w.Contains('=')))
            Fill(item, word[..word.IndexOf('=')], word[(word.IndexOf('=') + 1)..]);
        return item;
    }

    private void Fill(JsonObject item, string name, string source)
    {
        if (name.Contains('.'))
        {
            var under = Field(item, name[..name.IndexOf('.')]);
            foreach (var entry in under is JsonObject one ? [one] : (under as JsonArray ?? []).OfType<JsonObject>())
                Fill(entry, name[(name.IndexOf('.') + 1)..], source);
            return;
        }
        // A value the item holds stands, unless it names another store's row: that row's value is
        // the current one (a record saved again under another id names the new row).
        if (!source.Contains('/') && Field(item, name) is JsonValue held && !Store.IsBlank(Store.Text(held))) return;
        var target = Store.Key(item, name) ?? name;
        JsonObject? from = item;
        if (source.Contains('/'))
        {
            var (mark, colon, dot) = (source[0], source.IndexOf(':'), source.IndexOf('.', source.LastIndexOf('/')));
            var key = source[(colon + 1)..(dot < 0 ? source.Length : dot)].TrimStart('#', '@');
            var idField = colon > 0 ? source[..colon].TrimStart('#', '@') : store.Of(key).Select(r => store.IdName(r, key)).FirstOrDefault() ?? "";
            var id = Store.Text(Field(item, idField));
            source = dot < 0 ? "" : source[(dot + 1)..];
            if (mark is '#' or '@')
            {
                var (field, value) = source.Contains('=') ? (source[..source.IndexOf('=')], source[(source.IndexOf('=') + 1)..]) : ("", "");
                var rows = store.Of(key).Where(r => !Store.IsBlank(id) && Store.Text(Field(r, idField)) == id && (field == "" || Store.Text(Field(r, field)) == value)).ToList();
                item[target] = mark == '#' ? rows.Count : new JsonArray([.. rows.Select(r => r.DeepClone())]);
                return;
            }
            from = store.Of(key).FirstOrDefault(r => !Store.IsBlank(id) && Store.Text(r[store.IdName(r, key)]) == id);
            // The whole row.
            if (source == "*" && from is not null) { item[target] = from.DeepClone(); return; }
        }
        if (from is null) return;
        var nodes = source.Split('+').Select(path => path.Split('.').Aggregate((JsonNode?)from, (node, part) => node is JsonObject o ? Field(o, part) : null)).ToList();
        // One value is kept as it is (a number, a list); several are joined as text.
        if (nodes is [{ } node] && (node is not JsonValue || !string.IsNullOrEmpty(Store.Text(node)))) item[target] = node.DeepClone();
        else if (nodes.Select(Store.Text).Where(t => !string.IsNullOrEmpty(t)).ToList() is { Count: > 0 } parts) item[target] = string.Join(' ', parts);
    }

    private static JsonNode? Field(JsonObject item, string name) => Store.Key(item, name) is { } key ? item[key] : null;

    /// <summary>Whether two items hold the same values in the fields named (joined by +; none: they agree).</summary>
    private static bool Agree(JsonObject kept, JsonObject item, string fields) =>
        fields.Split('+', StringSplitOptions.RemoveEmptyEntries).All(f => Store.Text(Field(kept, f)) == Store.Text(Field(item, f)));

    /// <summary>A field of the row of a store whose id field holds the value (the name an id stands for).</summary>
    private string? Named(string key, string id, string? value, string name) => Store.Text(Field(store.Of(key).FirstOrDefault(r => Store.Text(Field(r, id)) == value) ?? [], name));
}
