using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Rosters the real server composes: the office's staff each merged with what was kept for them (a day's attendance,
/// base salary, a month's overtime and extra classes, an account's fund or allowance), the staff and students counted for the enrollment reports,
/// birthdays of a date range and a day's attendance of the students.
/// </summary>
public partial class Api
{
    private const string Staff = "allevikhrm/employeeinfo/employeeinfo";

    /// <summary>
    /// The staff of the query's office, each with its names, position and department, the query's values, and the
    /// fields of its last row the route keeps that agrees with it on the words' fields: "field:query" (the row's
    /// field holds the query's value of that name, which the row takes), "field=value" (the value of a staff member
    /// without such a row).
    /// </summary>
    private JsonArray StaffRoster(Route route, Dictionary<string, string> q)
    {
        var matched = route.Words.Skip(1).Where(w => w.Contains(':')).Select(w => (Field: w[..w.IndexOf(':')], Query: w[(w.IndexOf(':') + 1)..])).ToList();
        var defaults = route.Words.Skip(1).Where(w => w.Contains('=')).Select(w => (w[..w.IndexOf('=')], w[(w.IndexOf('=') + 1)..])).ToList();
        var rows = new JsonArray();
        foreach (var staff in store.Filter(store.Of(Staff), Staff, new Dictionary<string, string> { ["officeId"] = q.GetValueOrDefault("officeId") ?? "" }, out _))
        {
            var name = StaffName(Store.Text(Field(staff, "staffId")));
            var row = new JsonObject
            {
                ["id"] = 0, ["staffId"] = Field(staff, "staffId")?.DeepClone(), ["firstName"] = Store.Text(Field(staff, "firstName")), ["lastName"] = Store.Text(Field(staff, "lastName")),
                ["staffName"] = name, ["displayName"] = name, ["positionName"] = StaffPart(staff, "position"), ["departmentName"] = StaffPart(staff, "department"),
                ["enrollNo"] = Field(staff, "enrollNo")?.DeepClone() ?? 0, ["officeId"] = Field(staff, "officeId")?.DeepClone(),
            };
            foreach (var (field, query) in matched) row[field] = q.GetValueOrDefault(query);
            foreach (var (field, value) in defaults) row[field] = long.TryParse(value, out var n) ? n : value;
            var kept = store.Of(route.Key).LastOrDefault(r => Store.Text(Field(r, "staffId")) == Store.Text(row["staffId"])
                && matched.All(m => Store.Text(Field(r, m.Field)) == q.GetValueOrDefault(m.Query)));
            foreach (var (field, value) in kept ?? [])
                if (value is JsonValue) row[Store.Key(row, field) ?? field] = value.DeepClone();
            rows.Add(row);
        }
        return rows;
    }

    /// <summary>
    /// The office's staff counted per group and position, by gender (GenderSummary) or by department (GroupWise),
    /// as the staff enrollment report reads them.
    /// </summary>
    private JsonArray StaffEnrollment(Dictionary<string, string> q)
    {
        var byGender = q.GetValueOrDefault("staffSummaryType") is null or "GenderSummary" or "0";
        var office = store.Of("general/office").FirstOrDefault(o => Store.Text(Field(o, "officeId")) == q.GetValueOrDefault("officeId")) ?? [];
        return new([.. store.Filter(store.Of(Staff), Staff, new Dictionary<string, string> { ["officeId"] = q.GetValueOrDefault("officeId") ?? "" }, out _)
            .GroupBy(s => (Group: Store.Text(Field(store.Of("allevikhrm/groups").FirstOrDefault(g => Store.Text(Field(g, "groupId")) == Store.Text(Field(s, "groupId"))) ?? [], "groupName")) ?? "Staff",
                Position: StaffPart(s, "position") ?? ""))
            .Select(g => (JsonNode)new JsonObject
            {
                ["groupName"] = g.Key.Group, ["positionName"] = g.Key.Position, ["officeId"] = Field(office, "officeId")?.DeepClone() ?? 0, ["officeName"] = Store.Text(Field(office, "name")),
                ["key"] = $"{g.Key.Group}/{g.Key.Position}",
                ["staffSummaries"] = new JsonArray([.. g.GroupBy(s => (byGender ? GenderName(Store.Text(Field(s, "gender"))) : StaffPart(s, "department")) ?? "Not given")
                    .Select(n => (JsonNode)new JsonObject { ["name"] = n.Key, ["nos"] = n.Count() })]),
            })]);
    }

    /// <summary>A staff member's position or department name: its own, else that of the designation or department its id names.</summary>
    private string? StaffPart(JsonObject staff, string part) => Store.Text(Field(staff, part + "Name")) is { Length: > 0 } name ? name
        : Store.Text(Field(store.Of(part == "position" ? "allevikhrm/designations" : "allevikhrm/departments")
            .FirstOrDefault(r => !Store.IsBlank(Store.Text(Field(staff, part + "Id"))) && Store.Text(Field(r, part + "Id")) == Store.Text(Field(staff, part + "Id"))) ?? [], part + "Name"));

    /// <summary>A gender as the app numbers it (GenderTypes: 1 Male, 2 Female, 3 Others), or as it is given.</summary>
    private static string? GenderName(string? gender) => gender switch { "1" => "Male", "2" => "Female", "3" => "Others", "0" or "" => null, _ => gender };

    /// <summary>The year's students (of the office and class) counted per class, by gender or in all (Overall).</summary>
    private JsonArray StudentEnrollment(Dictionary<string, string> q)
    {
        var byGender = q.GetValueOrDefault("studentSummaryType") is null or "GenderSummary" or "0";
        return new([.. StudentsOf(q, "yearId", "officeId", "classId").Select(StudentRow).GroupBy(s => Store.Text(Field(s, "className")) ?? "")
            .Select(g => (JsonNode)new JsonObject
            {
                ["className"] = g.Key, ["program"] = Store.Text(Field(store.Of("general/levels").FirstOrDefault(l => Store.Text(Field(l, "levelId")) == Store.Text(Field(g.First(), "levelId"))) ?? [], "levelName")),
                ["studentSummaries"] = new JsonArray([.. g.GroupBy(s => byGender ? Store.Text(Field(s, "gender")) ?? "Not given" : "Total")
                    .Select(n => (JsonNode)new JsonObject { ["name"] = n.Key, ["nos"] = n.Count(), ["typeId"] = 0 })]),
            })]);
    }

    /// <summary>The people of the route's store (of the query's year and office; staff with their position's name) whose birthday (the month and day of dob) falls in the date range.</summary>
    private JsonArray Birthdays(Route route, Dictionary<string, string> q)
    {
        var (from, to) = ((q.GetValueOrDefault("fromDate") ?? "").PadRight(10)[5..], (q.GetValueOrDefault("toDate") ?? "").PadRight(10)[5..]);
        bool Falls(string? dob) => dob is { Length: >= 10 } && (string.CompareOrdinal(from, to) <= 0
            ? string.CompareOrdinal(dob[5..10], from) >= 0 && string.CompareOrdinal(dob[5..10], to) <= 0
            : string.CompareOrdinal(dob[5..10], from) >= 0 || string.CompareOrdinal(dob[5..10], to) <= 0);
        var people = route.Key == Students ? StudentsOf(q, "yearId", "officeId").Select(StudentRow) : store.Of(route.Key).Select(s =>
        {
            var person = (JsonObject)s.DeepClone();
            person[Store.Key(person, "positionName") ?? "positionName"] = StaffPart(s, "position");
            return person;
        });
        return new([.. people.Where(p => Falls(Store.Text(Field(p, "dob")))).Select(p => (JsonNode)p)]);
    }

    /// <summary>
    /// A day's attendance of the year's students (of the office): each student with its status of the day (Present
    /// when its kept row says so or holds an in time, else Absent), and per class and section the presents and absents.
    /// </summary>
    private JsonObject AttendanceMatrix(Dictionary<string, string> q)
    {
        var day = q.GetValueOrDefault("date");
        var rows = store.Of("scomsinfo/attendance").Where(r => Store.Text(Field(r, "bsDate")) == day).ToList();
        var students = StudentsOf(q, "yearId", "officeId").Select(s =>
        {
            var row = StudentRow(s);
            var kept = rows.LastOrDefault(r => Store.Text(Field(r, "studentId")) == Store.Text(Field(s, "studentId")));
            var present = kept is not null && (Store.Text(Field(kept, "status")) is "0" or "Present" || Store.Text(Field(kept, "status")) is null && !Store.IsBlank(Store.Text(Field(kept, "inTime"))));
            return new JsonObject
            {
                ["attendanceId"] = kept?[store.IdName(kept, "scomsinfo/attendance")]?.DeepClone() ?? 0, ["studentId"] = row["studentId"]?.DeepClone(),
                ["studentName"] = row["studentName"]?.DeepClone(), ["className"] = row["className"]?.DeepClone(), ["sectionName"] = row["sectionName"]?.DeepClone(),
                ["classId"] = row["classId"]?.DeepClone(), ["sectionId"] = row["sectionId"]?.DeepClone(), ["rollNo"] = (int)Num(row["rollNo"]),
                ["inTime"] = Store.Text(Field(kept ?? [], "inTime")), ["outTime"] = Store.Text(Field(kept ?? [], "outTime")),
                ["isPresent"] = present, ["status"] = present ? 0 : 1, ["parentName"] = row["parentName"]?.DeepClone(), ["mobileNo"] = row["parentPhoneNo"]?.DeepClone(),
            };
        }).ToList();
        return new JsonObject
        {
            ["studentInfoes"] = new JsonArray([.. students]),
            ["matrix"] = new JsonArray([.. students.GroupBy(s => (Store.Text(s["classId"]), Store.Text(s["sectionId"]))).Select(g => (JsonNode)new JsonObject
            {
                ["classId"] = g.First()["classId"]?.DeepClone(), ["sectionId"] = g.First()["sectionId"]?.DeepClone(), ["className"] = $"{Store.Text(g.First()["className"])} {Store.Text(g.First()["sectionName"])}".Trim(),
                ["totalPresents"] = g.Count(s => s["isPresent"]!.GetValue<bool>()), ["totalAbsents"] = g.Count(s => !s["isPresent"]!.GetValue<bool>()),
            })]),
        };
    }

    private static readonly string[] DayNames = ["", "sun", "mon", "tue", "wed", "thu", "fri", "sat"];

    /// <summary>
    /// The timetable of the teacher subjects kept (of the class and section, or of a teacher): a row per period with,
    /// for each day, the subjects taught then, named with their subject and teacher.
    /// </summary>
    private JsonArray Timetable(Route route, Dictionary<string, string> q)
    {
        var subjects = store.Filter(store.Of(route.Key), route.Key, new[] { "classId", "sectionId", "officeId", "staffId", "yearId" }.Where(q.ContainsKey).ToDictionary(f => f, f => q[f]), out _)
            .Where(s => Num(Field(s, "periodId")) > 0 && Num(Field(s, "dayId")) is > 0 and < 8).ToList();
        return new([.. subjects.GroupBy(s => (int)Num(Field(s, "periodId"))).OrderBy(g => g.Key).Select(g =>
        {
            var row = new JsonObject { ["period"] = $"Period {g.Key}", ["periodId"] = g.Key };
            for (var day = 1; day < 8; day++)
                row[DayNames[day]] = new JsonArray([.. g.Where(s => (int)Num(Field(s, "dayId")) == day).Select(s => (JsonNode)new JsonObject
                {
                    ["id"] = Field(s, "id")?.DeepClone(), ["subjectId"] = Field(s, "subjectId")?.DeepClone(), ["staffId"] = Field(s, "staffId")?.DeepClone(),
                    ["fromTime"] = Store.Text(Field(s, "fromTime")), ["toTime"] = Store.Text(Field(s, "toTime")), ["dayId"] = day, ["periodId"] = g.Key,
                    ["isClassTeacher"] = Field(s, "isClassTeacher")?.DeepClone() ?? false, ["parentCommunication"] = Field(s, "parentCommunication")?.DeepClone() ?? false,
                    ["subjectName"] = Store.Text(Field(s, "subjectName")) ?? Store.Text(Field(store.Of("examination/subjects").FirstOrDefault(x => Store.Text(Field(x, "subjectId")) == Store.Text(Field(s, "subjectId"))) ?? [], "subjectName")),
                    ["staffName"] = StaffName(Store.Text(Field(s, "staffId"))),
                })]);
            return (JsonNode)row;
        })]);
    }
}
