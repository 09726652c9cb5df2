using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Students and their parents as the real server lists them: the parents with their address, the certificates with
/// the student each is for, and a student's documents from the files uploaded for her.
/// </summary>
public partial class Api
{
    /// <summary>
    /// A parent's address as the app writes one (tole, municipality-ward, district, province), the names of its area
    /// ids where it holds none.
    /// </summary>
    private string ParentAddress(JsonObject parent)
    {
        string? Named(string name, string id, string key, string idOfRow, string nameOfRow) => Store.Text(Field(parent, name)) is { Length: > 0 } held ? held
            : Store.Text(Field(store.Of(key).FirstOrDefault(r => !Store.IsBlank(Store.Text(Field(parent, id))) && Store.Text(Field(r, idOfRow)) == Store.Text(Field(parent, id))) ?? [], nameOfRow));
        var (vdc, ward) = (Named("vdcName", "vdcId", "general/address/municipality", "vdcId", "vdcName"), Store.Text(Field(parent, "wardNo")));
        return string.Join(", ", new[] { Store.Text(Field(parent, "tole")), vdc is null || Store.IsBlank(ward) ? vdc : $"{vdc}-{ward}",
            Named("districtName", "districtId", "general/address/district", "districtId", "districtName"),
            Named("zoneName", "zoneId", "general/address/state", "stateId", "stateName") }.Where(p => !string.IsNullOrWhiteSpace(p)));
    }

    /// <summary>The parents the query names, each with its address.</summary>
    private JsonNode? ParentRows(Route route, Dictionary<string, string> q) =>
        List(route, q, [.. Matches(route with { Op = "list" }, q).Select(p =>
        {
            if (Store.IsBlank(Store.Text(Field(p, "address")))) p["address"] = ParentAddress(p);
            return p;
        })]);

    /// <summary>The certificates the filter matches, each with the student it is for: her name, gender, her father's and mother's names and their address.</summary>
    private JsonNode? Certificates(Route route, Dictionary<string, string> q)
    {
        var rows = Matches(route with { Op = "list" }, q);
        foreach (var row in rows)
            if (StudentOf(Store.Text(Field(row, "studentId"))) is { } student)
            {
                var of = StudentRow(student);
                var parent = store.Of("scomsinfo/parents").FirstOrDefault(p => Store.Text(Field(p, "parentId")) == Store.Text(Field(student, "parentId"))) ?? Field(student, "parent") as JsonObject ?? [];
                (row["studentName"], row["fatherName"]) = (of["studentName"]?.DeepClone(), of["fatherName"]?.DeepClone());
                row["motherName"] = $"{Store.Text(of["motherFirstName"])} {Store.Text(of["motherLastName"])}".Trim();
                if (ParentAddress(parent) is { Length: > 0 } address) row[Store.Key(row, "address") ?? "address"] = address;
                // Her gender as the app numbers it (GenderTypes, whose names the student form keeps), which the print reads.
                if (Store.IsBlank(Store.Text(Field(row, "gender")))) row[Store.Key(row, "gender") ?? "gender"] = Math.Max(0, Array.IndexOf(["Unknown", "Male", "Female", "Others", "None", "Other"], Store.Text(Field(student, "gender"))));
            }
        return List(route, q, rows);
    }

    /// <summary>
    /// A student's documents: the files uploaded for her as her documents (Student, StudentDocuments) and the certificates
    /// generated for her (Student_Document), each with its number, day, description, address and uploader's name.
    /// </summary>
    private JsonArray StudentDocuments(Dictionary<string, string> q) =>
        new([.. store.Of("general/storage").Where(f => !Store.IsBlank(q.GetValueOrDefault("studentId")) && Store.Text(Field(f, "value")) == q["studentId"]
                && (Store.Text(Field(f, "requestFor")), Store.Text(Field(f, "subRequestType"))) is ("1", "8") or ("26", _))
            .Select(f => (JsonNode)new JsonObject
            {
                ["sno"] = f[store.IdName(f, "general/storage")]?.DeepClone(), ["studentId"] = (int)Num(Field(f, "value")), ["saveDate"] = Store.Text(Field(f, "saveDate")),
                ["description"] = Store.Text(Field(f, "description")), ["docUrl"] = Store.Text(Field(f, "fileUrl")), ["updatedBy"] = StaffName(Store.Text(Field(f, "updatedBy"))),
                ["updatedDateTime"] = Field(f, "lastUpdatedDateTime")?.DeepClone(), ["showStudentProfile"] = Field(f, "showStudentProfile")?.DeepClone(),
                ["isGeneratedDoc"] = Store.Text(Field(f, "requestFor")) == "26",
            })]);

    /// <summary>
    /// A student's scholar type reset (Dsbr Reset), kept on her, and first in her DSBR history: from the day of the change, by the staff member
    /// who made it, the period of the entry before it, where still open, closing that day.
    /// </summary>
    private JsonNode? KeepDsbr(Route route, JsonObject body, Dictionary<string, string> q)
    {
        var answer = Save(route, body, q);
        var (history, student, today) = (store.Of("scomsinfo/studentinfoes/dsbrhistory"), Store.Text(Field(body, "studentId")), NepDate.NepaliDate.Now);
        if (history.FirstOrDefault(h => Store.Text(Field(h, "studentId")) == student) is { } last && Store.IsBlank(Store.Text(Field(last, "toDate")))
            && NepDate.NepaliDate.TryParse(Store.Text(Field(last, "fromDate")) ?? "", out var from))
            (last["toDate"], last["noOfDays"]) = (today.ToString(), (today - from).Days + 1);
        history.Insert(0, new JsonObject
        {
            ["studentId"] = Field(body, "studentId")?.DeepClone(), ["fromDate"] = today.ToString(), ["toDate"] = "", ["noOfDays"] = 0, ["dsBr"] = Store.Text(Field(body, "dsBr")),
            ["updatedBy"] = StaffName(Store.Text(Field(body, "lastUpdatedBy"))), ["lastUpdatedDateTime"] = Field(body, "lastUpdatedDateTime")?.DeepClone(),
        });
        return answer;
    }

    /// <summary>A student's status (Update Status), kept on her and on her detail row of the request's year, which the profile and the day's attendance roster read: status, reason and drop date.</summary>
    private JsonNode? KeepStudentStatus(Route route, JsonObject body, Dictionary<string, string> q)
    {
        var answer = Save(route, body, q);
        foreach (var detail in DetailsOf(StudentOf(Store.Text(Field(body, "studentId"))) ?? [], Store.Text(Field(body, "yearId"))))
            foreach (var name in new[] { "isActive", "reason", "dropDate" })
                detail[Store.Key(detail, name) ?? name] = Field(body, name)?.DeepClone();
        return answer;
    }

    /// <summary>A student's detail rows of a year.</summary>
    private static IEnumerable<JsonObject> DetailsOf(JsonObject student, string? yearId) =>
        (Field(student, "studentDetails") as JsonArray ?? []).OfType<JsonObject>().Where(d => Store.Text(Field(d, "aYearId")) == yearId);
}
