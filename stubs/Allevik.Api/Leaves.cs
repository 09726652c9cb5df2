using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Leave as the real server answers it: a request goes to its requester's office approver, is found by its status
/// name, carries its leave type's and people's names, and the leave a staff member may still take follows from the
/// leave configurations of the year less the leave already requested.
/// </summary>
public partial class Api
{
    private const string LeaveRequests = "general/leaverequest";

    /// <summary>The leave statuses as the clients number them (LeaveStatus).</summary>
    private static readonly string[] LeaveStatuses = ["None", "Submitted", "OnHold", "InProgress", "Approved", "Rejected", "Cancelled", "Completed", "Accepted", "Hold", "Pending",
        "Proposed", "UnderReview", "Verified", "Reviewed"];

    private static readonly string[] RequesterTypes = ["", "Staff", "Student", "Employee", "Teacher"];

    private static string? Numbered(string? value, string[] names) => Array.FindIndex(names, n => n.Equals(value, StringComparison.OrdinalIgnoreCase)) is >= 0 and var i ? $"{i}" : value;

    /// <summary>The days a request covers, its first and last day counted (Nepali dates).</summary>
    private static int DaysOf(JsonObject request) =>
        NepDate.NepaliDate.TryParse(Store.Text(Field(request, "fromDate")), out var from) && NepDate.NepaliDate.TryParse(Store.Text(Field(request, "toDate")), out var to)
            ? Math.Max(0, (int)(to.EnglishDate - from.EnglishDate).TotalDays + 1) : 0;

    /// <summary>The approver of a staff member: its office's approver.</summary>
    private string? ApproverOf(string? staffId) =>
        Store.Text(Field(store.Of("general/office").FirstOrDefault(o => Store.Text(Field(o, "officeId")) == Store.Text(Field(store.Of(Staff).FirstOrDefault(s => Store.Text(Field(s, "staffId")) == staffId) ?? [], "officeId"))) ?? [], "approvedBy"));

    /// <summary>
    /// The leave requests the query names: of a requester (and its type), of an approver (the requests of the staff whose
    /// office it approves), of a status (by name or number), requested in a date range (the Nepali day of their requested
    /// date); each with its leave type's name
    /// and its requester's and reviewer's names and contacts.
    /// </summary>
    private JsonArray LeaveRequestRows(Dictionary<string, string> q)
    {
        var (from, to) = (q.GetValueOrDefault("fromDate"), q.GetValueOrDefault("toDate"));
        return new([.. store.Of(LeaveRequests).Where(r => Store.Text(Field(r, "isDeleted")) != "true"
                && (Store.IsBlank(q.GetValueOrDefault("requesterId")) || Store.Text(Field(r, "requesterId")) == q["requesterId"])
                && (Store.IsBlank(q.GetValueOrDefault("requesterType")) || Store.Text(Field(r, "requester")) == Numbered(q["requesterType"], RequesterTypes))
                && (Store.IsBlank(q.GetValueOrDefault("approverId")) || ApproverOf(Store.Text(Field(r, "requesterId"))) == q["approverId"])
                && (Store.IsBlank(q.GetValueOrDefault("status")) || Numbered(Store.Text(Field(r, "requestStatus")), LeaveStatuses) == Numbered(q["status"], LeaveStatuses))
                && (Store.IsBlank(from) || Store.IsBlank(to) || DateTime.TryParse(Store.Text(Field(r, "requestedDate")), out var day) && Within(new NepDate.NepaliDate(day.Date).ToString(), from, to)))
            .Select(r =>
            {
                var row = (JsonObject)r.DeepClone();
                var requester = store.Of(Staff).FirstOrDefault(s => Store.Text(Field(s, "staffId")) == Store.Text(Field(r, "requesterId"))) ?? [];
                var reviewer = store.Of(Staff).FirstOrDefault(s => Store.Text(Field(s, "staffId")) == Store.Text(Field(r, "reviewedBy"))) ?? [];
                void Fill(string name, string? value) { if (Store.IsBlank(Store.Text(Field(row, name)))) row[Store.Key(row, name) ?? name] = value; }
                Fill("leaveType", Store.Text(Field(store.Of("general/leavetype").FirstOrDefault(t => Store.Text(Field(t, "leaveTypeId")) == Store.Text(Field(r, "leaveTypeId"))) ?? [], "type")));
                Fill("requesterName", StaffName(Store.Text(Field(r, "requesterId"))));
                Fill("requesterContact", Store.Text(Field(requester, "mobileNo")));
                Fill("requesterEmail", Store.Text(Field(requester, "email")));
                Fill("reviewerName", StaffName(Store.Text(Field(r, "reviewedBy"))));
                Fill("reviewerContact", Store.Text(Field(reviewer, "mobileNo")));
                Fill("reviewerEmail", Store.Text(Field(reviewer, "email")));
                return (JsonNode)row;
            })]);
    }

    /// <summary>
    /// The leave a staff member may take this year: per leave configuration of its office (of the current year) the
    /// days configured, those already requested of its type (not rejected nor cancelled) and the balance.
    /// </summary>
    private JsonArray ApplicableLeaves(Dictionary<string, string> q)
    {
        var staffId = q.GetValueOrDefault("userId");
        var staff = store.Of(Staff).FirstOrDefault(s => Store.Text(Field(s, "staffId")) == staffId) ?? [];
        var year = store.Of("general/years").LastOrDefault() ?? [];
        var configurations = store.Of("general/leaveconfigurations").Where(c => Store.Text(Field(c, "isActive")) != "false"
            && (Store.IsBlank(Store.Text(Field(c, "officeId"))) || Store.Text(Field(c, "officeId")) == Store.Text(Field(staff, "officeId")))
            && (Store.IsBlank(Store.Text(Field(c, "yearId"))) || Store.Text(Field(c, "yearId")) == Store.Text(Field(year, "ayearId"))));
        var taken = store.Of(LeaveRequests).Where(r => Store.Text(Field(r, "requesterId")) == staffId && Numbered(Store.Text(Field(r, "requestStatus")), LeaveStatuses) is not ("5" or "6")).ToList();
        return new([.. configurations.GroupBy(c => Store.Text(Field(c, "typeId"))).Select(g =>
        {
            var configuration = g.Last();
            var days = (int)Num(Field(configuration, "leaveDays"));
            var used = taken.Where(r => Store.Text(Field(r, "leaveTypeId")) == g.Key).Sum(DaysOf);
            return (JsonNode)new JsonObject
            {
                ["typeId"] = Field(configuration, "typeId")?.DeepClone(), ["applicableDays"] = days, ["usedDays"] = used, ["balance"] = days - used,
                ["leaveType"] = Store.Text(Field(store.Of("general/leavetype").FirstOrDefault(t => Store.Text(Field(t, "leaveTypeId")) == g.Key) ?? [], "type")),
                // The period by its name (Applicable: 1 Monthly, 2 Yearly), as the list reads it.
                ["applicable"] = Store.Text(Field(configuration, "applicable")) switch { "1" => "Monthly", "2" => "Yearly", var a => a },
                ["fromDate"] = $"{Store.Text(Field(year, "sYear"))}/01/01", ["toDate"] = $"{Store.Text(Field(year, "sYear"))}/12/30",
            };
        })]);
    }
}
