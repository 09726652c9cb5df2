using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Utilities as the real server answers them: conversations of the signed-in person with their messages, chapters
/// nested under their parents, the uploaded files of a route (kept and served back), GPS counts, the parents of each
/// student, the bus stops with their rates and the tickets of a user.
/// </summary>
public partial class Api
{
    private const string Conversations = "communication/conversation/conversation", Messages = "communication/conversation/message";

    /// <summary>The user types as the clients number them (UserType).</summary>
    private static readonly Dictionary<string, string> UserTypes = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Student"] = "1", ["Employee"] = "2", ["Parent"] = "3", ["EmployeeAndParent"] = "4", ["Member"] = "5", ["ContactPerson"] = "6", ["All"] = "0",
        ["EmployeeApprover"] = "8", ["Staff"] = "9", ["Teacher"] = "10",
    };

    private static string? TypeNumber(string? type) => type is not null && UserTypes.TryGetValue(type, out var n) ? n : type;

    /// <summary>A person's name by its user type: a parent's (3), a student's (1), else a staff member's.</summary>
    private string? PersonName(string? id, string? type) => TypeNumber(type) switch
    {
        "3" => store.Of("scomsinfo/parents").FirstOrDefault(p => Store.Text(Field(p, "parentId")) == id) is { } p ? $"{Store.Text(Field(p, "pFirstName"))} {Store.Text(Field(p, "pLastName"))}" : null,
        "1" => StudentName(id),
        _ => StaffName(id),
    };

    /// <summary>A conversation's messages (newest last), a page of them from the offset where asked, with their senders' names.</summary>
    private JsonObject ConversationMessages(Dictionary<string, string> q)
    {
        var all = store.Of(Messages).Where(m => Store.Text(Field(m, "conversationId")) == q.GetValueOrDefault("conversationId") && Store.Text(Field(m, "isDeleted")) != "true")
            .OrderBy(m => Store.Text(Field(m, "sentAt")), StringComparer.Ordinal).Select(m =>
            {
                var message = (JsonObject)m.DeepClone();
                message["msgSenderName"] = PersonName(Store.Text(Field(m, "msgSenderId")), Store.Text(Field(m, "msgSenderType")));
                return message;
            }).ToList();
        var page = int.TryParse(q.GetValueOrDefault("limit"), out var limit) && limit > 0
            ? all.SkipLast(int.TryParse(q.GetValueOrDefault("offSet"), out var skip) ? skip : 0).TakeLast(limit) : all;
        return new JsonObject { ["messages"] = new JsonArray([.. page]), ["totalRows"] = all.Count };
    }

    /// <summary>
    /// The signed-in person's conversations (as sender or receiver) of the status asked, newest first, each named by the
    /// other person and the student it is about, with its messages, last message and its time.
    /// </summary>
    private JsonArray ConversationsOf(Dictionary<string, string> q)
    {
        var (me, type) = (q.GetValueOrDefault("loggedInId"), TypeNumber(q.GetValueOrDefault("userType")));
        var status = q.GetValueOrDefault("conversationStatus") ?? "Active";
        return new([.. store.Of(Conversations).Where(c => (Store.Text(Field(c, "senderId")) == me && Store.Text(Field(c, "senderType")) == type
                || Store.Text(Field(c, "receiverId")) == me && Store.Text(Field(c, "receiverType")) == type)
                && (Store.Text(Field(c, "conversationStatus")) ?? "Active") is var s && (s == status || s == "0" && status == "Active" || s == "1" && status == "Archived"))
            .Select(c =>
            {
                var row = (JsonObject)c.DeepClone();
                var mine = Store.Text(Field(c, "senderId")) == me && Store.Text(Field(c, "senderType")) == type;
                row["name"] = PersonName(Store.Text(Field(c, mine ? "receiverId" : "senderId")), Store.Text(Field(c, mine ? "receiverType" : "senderType")));
                row["referenceName"] = StudentName(Store.Text(Field(c, "referenceId")));
                var messages = ConversationMessages(new() { ["conversationId"] = Store.Text(Field(c, "conversationId")) ?? "" });
                var last = (messages["messages"] as JsonArray)!.OfType<JsonObject>().LastOrDefault();
                row["conversationMessages"] = messages;
                row["lastContent"] = Store.Text(Field(last ?? [], "content"));
                row["lastMessageAt"] = Store.Text(Field(last ?? [], "sentAt")) ?? Store.Text(Field(c, "createdDateTime")) ?? DateTime.UtcNow.ToString("s");
                return row;
            }).OrderByDescending(r => Store.Text(r["lastMessageAt"]), StringComparer.Ordinal).Select(r => (JsonNode)r)]);
    }

    /// <summary>The chapters of the class (LMS or not), each holding the chapters under it (parentChapterId), top ones first.</summary>
    private JsonArray ChaptersOf(Dictionary<string, string> q)
    {
        var chapters = store.Filter(store.Of("documents/documentchapters"), "documents/documentchapters", q, out _).ToList();
        JsonArray Under(string? parent) => new([.. chapters.Where(c => (Store.IsBlank(Store.Text(Field(c, "parentChapterId"))) ? null : Store.Text(Field(c, "parentChapterId"))) == parent)
            .OrderBy(c => Num(Field(c, "orderNo"))).Select(c =>
            {
                var row = (JsonObject)c.DeepClone();
                row[Store.Key(row, "chapter") ?? "chapter"] = Under(Store.Text(Field(c, "id")));
                return (JsonNode)row;
            })]);
        return Under(null);
    }

    /// <summary>The file requests as the clients number them (FileRequestFor), for the route names asked.</summary>
    private static readonly string[] FileRoutes = ["", "Student", "Staff", "Parent", "Banner", "IdCard", "GradeSheetA4", "GradeSheetA5", "HomeWork", "Notice", "Logo", "TempFile",
        "Documentations", "Lms", "Communication", "Vouchers", "Aims", "Subscription", "SubscriptionDocument", "Conversation", "Documentation", "ExportImageSetting", "Homework",
        "OrganizationAssets", "StudentPicture"];

    /// <summary>The addresses of the files uploaded for the route asked (by its name or number).</summary>
    private JsonArray FileList(Dictionary<string, string> q)
    {
        var route = q.GetValueOrDefault("routeName") ?? "";
        var number = Array.FindIndex(FileRoutes, r => r.Equals(route, StringComparison.OrdinalIgnoreCase));
        return new([.. store.Of("general/storage").Where(f => Store.Text(Field(f, "requestFor")) is { } r && (r.Equals(route, StringComparison.OrdinalIgnoreCase) || r == $"{number}"))
            .Select(f => Store.Text(Field(f, "fileUrl"))).Where(u => u is not null).Select(u => (JsonNode)u!)]);
    }

    /// <summary>The GPS devices counted: active (heard from: a date kept), running (at speed), stopped, inactive.</summary>
    private JsonObject GpsOverview()
    {
        var devices = store.Of("bustracker/gpsdevice");
        var active = devices.Where(d => !Store.IsBlank(Store.Text(Field(d, "date")))).ToList();
        var running = active.Count(d => Num(Field(d, "speed")) > 0);
        return new JsonObject { ["activeDevices"] = active.Count, ["inActiveDevices"] = devices.Count - active.Count, ["runningDevices"] = running, ["stoppedDevices"] = active.Count - running };
    }

    /// <summary>One row per student (of the year, office, class and section) with its roll number, its parents' names and numbers and which of them is the primary contact.</summary>
    private JsonArray ParentsWithStudents(Dictionary<string, string> q) =>
        new([.. StudentsOf(q, "yearId", "officeId", "classId", "sectionId").Select(s =>
        {
            var row = StudentRow(s);
            var primary = (int)Num(Field(store.Of("scomsinfo/parents").FirstOrDefault(p => Store.Text(Field(p, "parentId")) == Store.Text(Field(s, "parentId"))) ?? [], "primaryContact"));
            return (JsonNode)new JsonObject
            {
                ["studentId"] = Field(s, "studentId")?.DeepClone(), ["parentId"] = Field(s, "parentId")?.DeepClone(), ["classID"] = Field(s, "classId")?.DeepClone(),
                ["levelId"] = Field(s, "levelId")?.DeepClone(), ["typeId"] = Field(s, "typeId")?.DeepClone() ?? 0, ["busStopId"] = Field(s, "busStopId")?.DeepClone() ?? 0,
                ["studentName"] = row["studentName"]?.DeepClone(), ["fatherMobileNo"] = row["fatherMobileNo"]?.DeepClone(), ["motherMobileNo"] = row["motherMobileNo"]?.DeepClone(),
                ["primaryContact"] = primary == 2 ? 2 : 1, ["mobileNo"] = primary == 2 ? row["motherMobileNo"]?.DeepClone() : row["fatherMobileNo"]?.DeepClone(),
                ["phoneNumber"] = primary == 2 ? row["motherMobileNo"]?.DeepClone() : row["fatherMobileNo"]?.DeepClone(),
                ["rollNo"] = Store.Text(Field(s, "rollNo")), ["fatherName"] = row["fatherName"]?.DeepClone(),
                ["motherName"] = $"{Store.Text(row["motherFirstName"])} {Store.Text(row["motherLastName"])}".Trim(),
            };
        })]);

    /// <summary>The class fee rates the query names, without the bus stops' rates.</summary>
    private JsonArray ClassFeeRates(Dictionary<string, string> q) =>
        new([.. store.Filter(store.Of(FeeRates), FeeRates, q, out _).Where(r => Store.Text(Field(r, "isTransportation")) != "true").Select(r => r.DeepClone())]);

    /// <summary>One row per bus stop with the rate kept for it this year (matched by its stop, else its heading), monthly.</summary>
    private JsonArray BusStopRates(Dictionary<string, string> q) =>
        new([.. store.Of("general/busstop").Select(stop =>
        {
            var name = Store.Text(Field(stop, "busStopName")) ?? Store.Text(Field(stop, "stopName")) ?? Store.Text(Field(stop, "name"));
            var kept = store.Of(FeeRates).LastOrDefault(r => Store.Text(Field(r, "isTransportation")) == "true" && (Store.IsBlank(q.GetValueOrDefault("yearId")) || Store.Text(Field(r, "yearId")) == q["yearId"])
                && (Store.Text(Field(r, "busStopId")) is { } id && !Store.IsBlank(id) ? id == Store.Text(Field(stop, "busStopId")) : Store.Text(Field(r, "heading")) == name));
            return (JsonNode)new JsonObject
            {
                ["rateId"] = Field(kept ?? [], "rateId")?.DeepClone() ?? 0, ["busStopId"] = Field(stop, "busStopId")?.DeepClone(), ["heading"] = name, ["accountName"] = name,
                ["rate"] = Num(Field(kept ?? [], "rate")), ["period"] = "Monthly", ["isTransportation"] = true, ["isActive"] = true,
                ["yearId"] = int.TryParse(q.GetValueOrDefault("yearId"), out var y) ? y : 0, ["officeId"] = Field(stop, "officeId")?.DeepClone() ?? 0,
            };
        })]);

    /// <summary>The address at which the staff member authorizes its Zoom app (the app's client id and redirect address), empty without an app.</summary>
    private JsonNode ZoomAuthorization(Dictionary<string, string> q) =>
        store.Of("communication/zoom/zoomapp").LastOrDefault(a => Store.Text(Field(a, "staffId")) == q.GetValueOrDefault("staffId")) is { } app
            ? $"https://zoom.us/oauth/authorize?response_type=code&client_id={Uri.EscapeDataString(Store.Text(Field(app, "clientId")) ?? "")}&redirect_uri={Uri.EscapeDataString(Store.Text(Field(app, "redirectUri")) ?? "")}"
            : "";

    private const string Meetings = "communication/zoom/meeting";

    private JsonObject? Meeting(string? id) => store.Of(Meetings).FirstOrDefault(m => !Store.IsBlank(id) && Store.Text(Field(m, "meetingId")) == id);

    /// <summary>A participant kept; the host's Start (a Teacher participant, UserType 10) marks its meeting started.</summary>
    private JsonNode? KeepMeetingParticipant(Route route, JsonObject participant, Dictionary<string, string> q)
    {
        var answer = Save(route, participant, q);
        if (TypeNumber(Store.Text(Field(participant, "user"))) == "10" && Meeting(Store.Text(Field(participant, "meetingId"))) is { } meeting)
            meeting[Store.Key(meeting, "isStarted") ?? "isStarted"] = true;
        return answer;
    }

    /// <summary>Ending a meeting marks it ended (a past meeting).</summary>
    private JsonNode EndMeeting(Dictionary<string, string> q)
    {
        var meeting = Meeting(q.GetValueOrDefault("meetingId"));
        if (meeting is not null) meeting[Store.Key(meeting, "isEnded") ?? "isEnded"] = true;
        return Result(meeting is not null, meeting is not null ? "Meeting ended" : "Not found");
    }

    /// <summary>A meeting's participants, each with its name (a student's or a staff member's, by its user type).</summary>
    private JsonArray MeetingParticipants(Route route, Dictionary<string, string> q) =>
        new([.. store.Filter(store.Of(route.Key), route.Key, q, out _).Select(p =>
        {
            var row = (JsonObject)p.DeepClone();
            row["participantName"] = PersonName(Store.Text(Field(p, "participantId")), Store.Text(Field(p, "user")));
            return (JsonNode)row;
        })]);

    /// <summary>
    /// The tickets of the query's user (userId): those it reported (issueReporter.id), or ("mentioned") those with a
    /// response mentioning it (mentionUserIds), each filled as the route's words name.
    /// </summary>
    private JsonArray Tickets(Route route, Dictionary<string, string> q, bool mentioned)
    {
        var user = q.GetValueOrDefault("userId");
        var mentioning = store.Of("communication/issuereports/issueresponse")
            .Where(r => (Field(r, "mentionUserIds") as JsonArray ?? []).Any(u => string.Equals(Store.Text(u), user, StringComparison.OrdinalIgnoreCase)))
            .Select(r => Store.Text(Field(r, "issueId"))).ToHashSet(StringComparer.OrdinalIgnoreCase);
        return new([.. store.Of(route.Key).Where(i => !Store.IsBlank(user) && (mentioned ? mentioning.Contains(Store.Text(i[store.IdName(i, route.Key)]) ?? "")
                : string.Equals(Store.Text(Field(Field(i, "issueReporter") as JsonObject ?? [], "id")), user, StringComparison.OrdinalIgnoreCase)))
            .Select(i =>
            {
                var ticket = (JsonObject)i.DeepClone();
                foreach (var word in route.Words.Where(w => w.Contains('=')))
                    Fill(ticket, word[..word.IndexOf('=')], word[(word.IndexOf('=') + 1)..]);
                return (JsonNode)ticket;
            })]);
    }

    /// <summary>
    /// A user's notifications: those naming the parent or the staff member asked for, and those naming nobody (for all); each
    /// viewed (isViewd) once a user of that parent or staff member opened it (updatenotification, which the audit trail keeps
    /// with the signed-in user and the notification's id).
    /// </summary>
    private JsonArray UserNotifications(Dictionary<string, string> q)
    {
        bool Names(JsonObject n, string list, string id) => Field(n, list) is JsonArray a && a.Any(e => Store.Text(e) == q.GetValueOrDefault(id));
        bool Mine(JsonObject user, string field, string id) => !Store.IsBlank(q.GetValueOrDefault(id)) && Store.Text(Field(user, field)) == q[id];
        var users = Users.Where(u => Mine(u, "parentId", "parentId") || Mine(u, "scomsStaffId", "staffId")).Select(u => Store.Text(u["userName"])).ToHashSet(StringComparer.OrdinalIgnoreCase);
        var viewed = store.Of("communication/audittrial").Where(a => Store.Text(a["path"])?.EndsWith("/updatenotification", StringComparison.OrdinalIgnoreCase) == true
            && Store.Text(a["statusCode"]) == "200" && users.Contains(Store.Text(a["requestedBy"]) ?? "")).Select(a => Store.Text(a["values"])).ToHashSet();
        return new([.. store.Of("general/notifications/notification")
            .Where(n => Field(n, "parentIds") is not JsonArray { Count: > 0 } && Field(n, "staffIds") is not JsonArray { Count: > 0 } || Names(n, "parentIds", "parentId") || Names(n, "staffIds", "staffId"))
            .Select(n =>
            {
                var row = (JsonObject)n.DeepClone();
                row[Store.Key(row, "isViewd") ?? "isViewd"] = viewed.Contains(Store.Text(row[store.IdName(row, "general/notifications/notification")]));
                return (JsonNode)row;
            })]);
    }

    /// <summary>How many of a user's notifications it has viewed (read), or not.</summary>
    private JsonNode NotificationCount(Dictionary<string, string> q, bool read) => UserNotifications(q).Count(n => (Store.Text(Field((JsonObject)n!, "isViewd")) == "true") == read);

    /// <summary>A notification kept; one of a notice (type 2) publishes the notice it refers to, which the notice views then list.</summary>
    private JsonNode? KeepNotification(Route route, JsonObject notification, Dictionary<string, string> q)
    {
        var answer = Save(route, notification, q);
        lock (store.Gate)
            if (Store.Text(Field(notification, "notificationType")) == "2"
                && store.Of("general/notifications/notice").FirstOrDefault(n => Store.Text(Field(n, "noticeId")) == Store.Text(Field(notification, "refId"))) is { } notice)
                notice[Store.Key(notice, "isPublished") ?? "isPublished"] = true;
        return answer;
    }
}
