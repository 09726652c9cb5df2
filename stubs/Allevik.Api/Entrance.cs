using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// On-boarding as the real server answers it: an applicant's entrance form is numbered, dated and becomes its own
/// student id, is listed with the names of its class, institution and address, is found by the mobile number and date
/// of birth it was made with, is admitted when approved, and the applicants are counted per institution.
/// </summary>
public partial class Api
{
    private const string Entrances = "scomsinfo/entrance", Institutions = "scomsinfo/entrance/institution";

    /// <summary>The addresses holding the text searched (all for none), each with its zone, district and municipality.</summary>
    private JsonArray Addresses(Dictionary<string, string> q)
    {
        var text = q.GetValueOrDefault("searchText") ?? "";
        return new([.. store.Of("general/address").Where(a => (Store.Text(Field(a, "address")) ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)).Select(a => a.DeepClone())]);
    }

    /// <summary>An entrance form as the lists read it: with the names of its class, its institution (kept, or the new one it names) and its address.</summary>
    private JsonObject EntranceRow(JsonObject form)
    {
        var row = (JsonObject)form.DeepClone();
        string? Named(string key, string id, string idOfRow, string name) => this.Named(key, idOfRow, Store.Text(Field(form, id)), name);
        void Fill(string name, string? value) { if (Store.IsBlank(Store.Text(Field(row, name)))) row[Store.Key(row, name) ?? name] = value; }
        Fill("className", Named("general/studentclasses", "classId", "classId", "className"));
        Fill("institutionName", Named(Institutions, "institutionId", "iId", "name") ?? Store.Text(Field(Field(form, "institution") as JsonObject ?? [], "name")));
        Fill("vdcName", Named("general/address/municipality", "vdcId", "vdcId", "vdcName"));
        Fill("districtName", Named("general/address/district", "districtId", "districtId", "districtName"));
        Fill("zoneName", Named("general/address/state", "zoneId", "stateId", "stateName"));
        if (Field(row, "institution") is not JsonObject && store.Of(Institutions).FirstOrDefault(i => Store.Text(Field(i, "iId")) == Store.Text(Field(form, "institutionId"))) is { } kept)
            row["institution"] = kept.DeepClone();
        return row;
    }

    /// <summary>
    /// Keeps an entrance form: a new one gets the next form number, today's date and its own id as its student id; a new
    /// institution it names (no institutionId, an institution with a name) is kept among the institutions and the form gets its id.
    /// </summary>
    private JsonNode KeepEntrance(Route route, JsonObject form)
    {
        if (Store.IsBlank(Store.Text(Field(form, "institutionId"))) && Field(form, "institution") is JsonObject institution && !Store.IsBlank(Store.Text(Field(institution, "name"))))
        {
            var added = store.Put(Institutions, (JsonObject)institution.DeepClone());
            (form[Store.Key(form, "institutionId") ?? "institutionId"], form[Store.Key(form, "institution")!]) = (added[store.IdName(added, Institutions)]?.DeepClone(), added.DeepClone());
        }
        if (Store.IsBlank(Store.Text(Field(form, "formNo"))))
            form[Store.Key(form, "formNo") ?? "formNo"] = store.Of(route.Key).Select(f => (int)Num(Field(f, "formNo"))).DefaultIfEmpty(0).Max() + 1;
        if (Store.IsBlank(Store.Text(Field(form, "admDate")))) form[Store.Key(form, "admDate") ?? "admDate"] = NepDate.NepaliDate.Now.ToString();
        var kept = store.Put(route.Key, form);
        if (Store.IsBlank(Store.Text(Field(kept, "studentId")))) kept[Store.Key(kept, "studentId") ?? "studentId"] = kept[store.IdName(kept, route.Key)]?.DeepClone();
        return Result(true, "Saved successfully", kept[store.IdName(kept, route.Key)]);
    }

    /// <summary>The entrance forms of the year (only the admitted for filterBy Admitted or Approved, those not yet admitted for Pending, New or Student), with their names.</summary>
    private JsonArray EntranceForms(Dictionary<string, string> q)
    {
        var admitted = q.GetValueOrDefault("filterBy")?.ToLowerInvariant() switch { "admitted" or "approved" => true, "pending" or "new" or "student" => false, _ => (bool?)null };
        return new([.. store.Of(Entrances).Where(f => (Store.IsBlank(q.GetValueOrDefault("yearId")) || Store.Text(Field(f, "aYearId") ?? Field(f, "yearId")) is not { } y || Store.IsBlank(y) || y == q["yearId"])
                && (admitted is null || (Store.Text(Field(f, "isAdmitted")) == "true") == admitted))
            .Select(f => (JsonNode)EntranceRow(f))]);
    }

    /// <summary>The applicant's form by its student id, with its names.</summary>
    private JsonObject? EntranceOf(Dictionary<string, string> q) =>
        store.Of(Entrances).FirstOrDefault(f => Store.Text(Field(f, "studentId")) == q.GetValueOrDefault("studentId")) is { } form ? EntranceRow(form) : null;

    /// <summary>Approving an applicant (status 3) admits it.</summary>
    private JsonNode ApproveEntrance(Dictionary<string, string> q)
    {
        var form = store.Held(Entrances, q.GetValueOrDefault("id"));
        if (form is null) return Result(false, "Not found");
        form[Store.Key(form, "isAdmitted") ?? "isAdmitted"] = q.GetValueOrDefault("status") == "3";
        return Result(true, "Updated successfully", form[store.IdName(form, Entrances)]);
    }

    /// <summary>The applicants of the year counted: all, admitted, pending, and so per institution.</summary>
    private JsonObject EntranceOverview(Dictionary<string, string> q)
    {
        var forms = EntranceForms(new() { ["yearId"] = q.GetValueOrDefault("yearId") ?? "" }).OfType<JsonObject>().ToList();
        static bool Admitted(JsonObject f) => Store.Text(Field(f, "isAdmitted")) == "true";
        return new JsonObject
        {
            ["totalRequest"] = forms.Count, ["admitted"] = forms.Count(Admitted), ["pending"] = forms.Count(f => !Admitted(f)),
            ["institutionWiseEntranceOverviews"] = new JsonArray([.. forms.GroupBy(f => Store.Text(Field(f, "institutionName")) ?? "").Select(g => (JsonNode)new JsonObject
            {
                ["institutionName"] = g.Key, ["totalStudents"] = g.Count(), ["admitted"] = g.Count(Admitted), ["pending"] = g.Count(f => !Admitted(f)),
            })]),
        };
    }

    /// <summary>The entrance forms made with the mobile number and date of birth given, null when none.</summary>
    private JsonObject? EntranceFormsOfApplicant(Dictionary<string, string> q)
    {
        var forms = store.Of(Entrances).Where(f => !Store.IsBlank(q.GetValueOrDefault("mobileNo")) && Store.Text(Field(f, "contactNo")) == q["mobileNo"]
            && Store.Text(Field(f, "dob")) == q.GetValueOrDefault("dob")).Select(f => (JsonNode)EntranceRow(f)).ToList();
        return forms.Count == 0 ? null : new JsonObject { ["studentEntranceForms"] = new JsonArray([.. forms]) };
    }
}
