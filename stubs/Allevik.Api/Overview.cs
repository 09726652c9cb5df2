using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Overviews the real server counts from what it holds: its users by type and device, their sign-ins, the students
/// by class, section and gender, the search across students and staff, the master lists and a class's scholarships.
/// </summary>
public partial class Api
{
    /// <summary>The users counted: parents (type 3), staff (2, 8, 9, 10), staff who are parents too (4), students, new this month, by device.</summary>
    private JsonObject UserOverview()
    {
        var types = Users.Select(u => (int)Num(Field(u, "userType"))).ToList();
        return new JsonObject
        {
            ["noOfParents"] = types.Count(t => t == 3), ["noOfStaffs"] = types.Count(t => t is 2 or 8 or 9 or 10), ["noOfStaffAndParents"] = types.Count(t => t == 4),
            ["noOfStudents"] = store.Of(Students).Count, ["noOfUsers"] = Users.Count,
            ["newOnboardedUsers"] = Users.Count(u => DateTime.TryParse(Store.Text(Field(u, "createdDateTime")), out var at) && at > DateTime.Now.AddDays(-30)),
            ["androidUsers"] = Users.Count(u => Store.Text(Field(u, "deviceType")) is "1" or "Android"), ["iosUsers"] = Users.Count(u => Store.Text(Field(u, "deviceType")) is "2" or "IOS" or "iOS"),
        };
    }

    /// <summary>The sign-ins of the user the query names (by user name or mobile number).</summary>
    private JsonArray UserActivity(Dictionary<string, string> q)
    {
        var name = q.GetValueOrDefault("userName");
        var user = User(name) ?? UserBy("mobileNo", name);
        return [new JsonObject { ["userActivities"] = new JsonArray([.. store.Of("authorization/reports/activity").Where(a => user is not null && Store.Text(Field(a, "userId")) == Store.Text(Field(user, "userId"))).Select(a => a.DeepClone())]) }];
    }

    /// <summary>The lists the route's words name (name=store), each the store's items.</summary>
    private JsonObject Lists(Route route) =>
        new(route.Words.Where(w => w.Contains('=')).Select(w => KeyValuePair.Create(w[..w.IndexOf('=')], (JsonNode?)new JsonArray([.. store.Of(w[(w.IndexOf('=') + 1)..]).Select(i => i.DeepClone())]))));

    /// <summary>The students (of the year and office) and staff whose names hold the search value.</summary>
    private JsonArray GlobalSearch(Dictionary<string, string> q)
    {
        var value = q.GetValueOrDefault("searchValue") ?? "";
        bool Found(JsonObject p) => $"{Store.Text(Field(p, "firstName"))} {Store.Text(Field(p, "lastName"))}".Contains(value, StringComparison.OrdinalIgnoreCase);
        return new([
            .. StudentsOf(q, "yearId", "officeId").Where(Found).Select(s => (JsonNode)new JsonObject
                { ["type"] = "Student", ["id"] = Field(s, "studentId")?.DeepClone(), ["fullName"] = StudentName(Store.Text(Field(s, "studentId"))), ["photoUrl"] = Store.Text(Field(s, "profilePicture")) }),
            .. store.Of("allevikhrm/employeeinfo/employeeinfo").Where(Found).Select(s => (JsonNode)new JsonObject
                { ["type"] = "Staff", ["id"] = Field(s, "staffId")?.DeepClone(), ["fullName"] = StaffName(Store.Text(Field(s, "staffId"))), ["photoUrl"] = Store.Text(Field(s, "photo")) }),
        ]);
    }

    /// <summary>The students of the year and office counted by class, section, gender and house (caption "{X} Wise Count").</summary>
    private JsonArray StudentsByGroup(Dictionary<string, string> q)
    {
        var rows = StudentsOf(q, "yearId", "officeId").Select(StudentRow).ToList();
        foreach (var row in rows)
            row["houseName"] = Store.Text(Field(store.Of("general/houses").FirstOrDefault(h => Store.Text(Field(h, "id")) == Store.Text(Field(row, "houseId"))) ?? [], "houseName"));
        return new([.. new[] { ("Class", "className"), ("Section", "sectionName"), ("Gender", "gender"), ("House", "houseName") }.SelectMany(g => rows
            .Where(r => !Store.IsBlank(Store.Text(Field(r, g.Item2)))).GroupBy(r => Store.Text(Field(r, g.Item2)))
            .Select(n => (JsonNode)new JsonObject { ["caption"] = $"{g.Item1} Wise Count", ["name"] = n.Key, ["nos"] = n.Count() }))]);
    }

    /// <summary>The students of each year (of the one the query names, their count).</summary>
    private JsonNode TotalStudents(Dictionary<string, string> q) => q.TryGetValue("yearId", out var year)
        ? StudentsOf(q, "yearId").Count
        : new JsonArray([.. store.Of("general/years").Select(y => (JsonNode)new JsonObject
        {
            ["yearId"] = Field(y, "ayearId")?.DeepClone(), ["year"] = Store.Text(Field(y, "sYear")),
            ["noOfStudents"] = StudentsOf(new() { ["yearId"] = Store.Text(Field(y, "ayearId")) ?? "" }, "yearId").Count,
        })]);

    /// <summary>A class's fee heads and its students (of the section) holding a scholarship or a discount, each with its bill settings and scholarship.</summary>
    private JsonObject ScholarshipDetail(Dictionary<string, string> q)
    {
        var heads = BillSettings(new(q) { ["studentId"] = "" }).OfType<JsonObject>().Select(r => (JsonNode)new JsonObject { ["incomeTypeId"] = r["incomeTypeId"]?.DeepClone(), ["accountName"] = r["accountName"]?.DeepClone() });
        var students = StudentsOf(q, "yearId", "officeId", "classId", "sectionId").Where(s => Num(Field(s, "scholarshipTypeId")) > 0
            || BillSettings(new(q) { ["studentId"] = Store.Text(Field(s, "studentId")) ?? "" }).OfType<JsonObject>().Any(r => Num(r["discount"]) > 0 || Num(r["discountPercent"]) > 0)).Select(s =>
        {
            var row = StudentRow(s);
            var id = Store.Text(Field(s, "studentId"))!;
            return (JsonNode)new JsonObject
            {
                ["studentId"] = Field(s, "studentId")?.DeepClone(), ["name"] = row["studentName"]?.DeepClone(), ["className"] = row["className"]?.DeepClone(),
                ["sectionName"] = row["sectionName"]?.DeepClone(), ["parentName"] = row["parentName"]?.DeepClone(), ["mobileNo"] = row["parentPhoneNo"]?.DeepClone(),
                ["rollNo"] = Store.Text(Field(s, "rollNo")), ["status"] = row["isActive"]?.DeepClone(),
                ["scholarshipType"] = Store.Text(Field(store.Of("general/scholarshiptype").FirstOrDefault(t => Store.Text(Field(t, "id")) == Store.Text(Field(s, "scholarshipTypeId"))) ?? [], "type")),
                ["studentAccountSetups"] = BillSettings(new(q) { ["studentId"] = id }),
            };
        });
        return new JsonObject { ["incomeHeads"] = new JsonArray([.. heads]), ["studentWrappers"] = new JsonArray([.. students]) };
    }
}
