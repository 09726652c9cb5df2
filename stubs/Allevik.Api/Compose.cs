using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Answers the real server composes from what other routes keep: a student's ledger, counts by group
/// and a module's counts.
/// </summary>
public partial class Api
{
    /// <summary>The reversals of students' invoices and receipts (the screen's reverse panel), which their ledger shows.</summary>
    private const string Reversals = "scomsbilling/transactions/reverse";

    /// <summary>The answers composed from other stores, named by the route's first word.</summary>
    private JsonNode? Compose(Route route, Dictionary<string, string> q, JsonNode? body)
    {
        lock (store.Gate)
            return route.Words[0] switch
            {
                "multipleexamledger" => MultipleExamLedger(body as JsonObject ?? []),
                "filterevaluations" => FilteredEvaluations(route, q, body as JsonObject ?? []),
                "trialbalance" => LedgerRows(q, _ => true),
                "profitloss" => LedgerRows(q, s => IsIncomeOrExpense(Store.Text(Field(s, "code")))),
                "balancesheet" => LedgerRows(q, s => !IsIncomeOrExpense(Store.Text(Field(s, "code")))),
                "mainledger" => LedgerRows(q, s => Store.Text(Field(s, "mainLedgerId")) == q.GetValueOrDefault("mainLedgerId"), all: true),
                "subledger" => SubLedgerStatement(q),
                "usertransactions" => CashOfDay(q),
                "dashboardcb" => CashAndBankByMonth(q),
                "dashboardplbl" => ProfitLossAndBalanceByMonth(q),
                "dashboardfees" => FeesByMonth(q),
                "feeaccounts" => FeeAccounts(q),
                "billsettings" => BillSettings(q),
                "upcomingmonths" => UpcomingMonths(q),
                "bulkinvoice" => BulkInvoice(body as JsonObject ?? []),
                "bulkinvoicerequests" => BulkInvoiceRequests(q),
                "lastbilledmonths" => LastBilledMonths(q),
                "classesbilledmonths" => ClassesBilledMonths(q),
                "bulkbillsettings" => BulkBillSettings(q),
                "keepbulkbillsettings" => KeepBulkBillSettings(body as JsonObject ?? []),
                "resetbilledmonth" => ResetBilledMonth(route, body as JsonObject ?? []),
                "feepayment" => KeepFeePayment(route, body as JsonObject ?? [], q),
                "reversal" => KeepReversal(route, body as JsonObject ?? [], q),
                "keepfiscalyear" => KeepFiscalYear(route, body as JsonObject ?? []),
                "dues" => DuesList(q),
                "daybook" => DayBook(q, false),
                "intimationdaybook" => DayBook(q, true),
                "feecollection" => FeeCollection(q),
                "deposits" => DepositSummary(),
                "studentdeposits" => StudentDeposits(q),
                "statement" => Statement(q),
                "discountreport" => DiscountReport(q),
                "advanceinvoices" => AdvanceInvoices(q),
                "studentdashboard" => StudentDashboard(q),
                "studentsmatrix" => StudentsMatrix(q),
                "studentrows" => StudentRows(q),
                "keepdsbr" => KeepDsbr(route, body as JsonObject ?? [], q),
                "keepstudentstatus" => KeepStudentStatus(route, body as JsonObject ?? [], q),
                "upgrade" => Upgrade(body),
                "itemswithstock" => ItemsWithStock(),
                "items" => ItemsOf(route, q),
                "proformas" => Proformas(route, q),
                "keepvoucher" => KeepWithVoucher(route, body as JsonObject ?? [], q, route.Words[1]),
                "keepbank" => KeepBank(route, body as JsonObject ?? []),
                "keepnotification" => KeepNotification(route, body as JsonObject ?? [], q),
                "usernotifications" => UserNotifications(q),
                "notificationcount" => NotificationCount(q, route.Words[1] == "read"),
                "keepparticipant" => KeepMeetingParticipant(route, body as JsonObject ?? [], q),
                "endmeeting" => EndMeeting(q),
                "participants" => MeetingParticipants(route, q),
                "salarymonths" => SalaryMonths(q),
                "stocksummary" => StockSummary(q),
                "bulkrates" => BulkRates(),
                "keepbulkrates" => KeepBulkRates(body),
                "salesbills" => SalesBills(q),
                "vendortransactions" => VendorTransactions(q),
                "balanceconfirmation" => BalanceConfirmation(q),
                "issuebook" => IssueBook(body as JsonObject ?? []),
                "returnbook" => ReturnBook(route, q),
                "bookflows" => BookFlowRows(q, route.Words.Contains("open")),
                "bookflowofcopy" => BookFlowOfCopy(q),
                "bookrequests" => BookRequestRows(route, q, route.Words.Contains("member")),
                "trending" => Trending(q, route.Words[1]),
                "todayentries" => TodayBookEntries(),
                "useroverview" => UserOverview(),
                "useractivity" => UserActivity(q),
                "lists" => Lists(route),
                "globalsearch" => GlobalSearch(q),
                "studentsbygroup" => StudentsByGroup(q),
                "totalstudents" => TotalStudents(q),
                "scholarshipdetail" => ScholarshipDetail(q),
                "staffroster" => StaffRoster(route, q),
                "payroll" => Payroll(q),
                "payslip" => PaySlip(q),
                "keepsalarypost" => KeepSalaryPost(route, body as JsonObject ?? []),
                "keepsalaryrun" => KeepSalaryRun(route, body as JsonObject ?? []),
                "taxslabs" => TaxSlabs(route, q),
                "staffenrollment" => StaffEnrollment(q),
                "studentenrollment" => StudentEnrollment(q),
                "birthdays" => Birthdays(route, q),
                "attendancematrix" => AttendanceMatrix(q),
                "conversations" => ConversationsOf(q),
                "messages" => ConversationMessages(q),
                "chapters" => ChaptersOf(q),
                "filelist" => FileList(q),
                "gpsoverview" => GpsOverview(),
                "parentswithstudents" => ParentsWithStudents(q),
                "parents" => ParentRows(route, q),
                "certificates" => Certificates(route, q),
                "documents" => StudentDocuments(q),
                "feerates" => ClassFeeRates(q),
                "busstoprates" => BusStopRates(q),
                "timetable" => Timetable(route, q),
                "subjectsbymarkentry" => SubjectsByMarkEntry(q),
                "deletebyfields" => DeleteByFields(route, q),
                "examroutines" => ExamRoutines(q),
                "admitcards" => AdmitCards(q),
                "symbolnumbers" => SymbolNumbers(q),
                "studentselection" => StudentSelection(q),
                "processmarks" => ProcessMarks(route, body as JsonObject ?? []),
                "studentevaluation" => StudentEvaluation(q),
                "shortevaluation" => ShortEvaluation(q),
                "evaluationoverview" => EvaluationOverview(q),
                "keepexaminationsetup" => KeepExaminationSetup(route, body as JsonObject ?? [], q),
                "evaluationsofclass" => EvaluationsOfClass(route, q),
                "evaluationmarks" => EvaluationMarks(q),
                "derivations" => Derivations(route, q),
                "publish" => MarkResults(route, body as JsonObject ?? [], route.Words[1]),
                "leaverequests" => LeaveRequestRows(q),
                "applicableleaves" => ApplicableLeaves(q),
                "addresses" => Addresses(q),
                "keepentrance" => KeepEntrance(route, body as JsonObject ?? []),
                "entranceforms" => EntranceForms(q),
                "entrance" => EntranceOf(q),
                "approveentrance" => ApproveEntrance(q),
                "entranceoverview" => EntranceOverview(q),
                "applicantforms" => EntranceFormsOfApplicant(q),
                "zoomauthorization" => ZoomAuthorization(q),
                "tickets" => Tickets(route, q, route.Words[1] == "mentioned"),
                _ => null,
            };
    }

    /// <summary>
    /// A student's transactions (of their entry date, else the day they were saved): each invoice kept in the route's first store (Dr: its details' amounts,
    /// Discount: their discounts) and each payment the stores hold for the student (Cr: the amount paid,
    /// Discount: its payment accounts' discounts), with the running balance Dr - Cr - Discount; an invoice or receipt reversed
    /// (<see cref="Reversals"/>) is followed, on the day of its reversal, by its reverse (Ir, Rr) undoing it; a row not reversed
    /// carries the action reversing it for a caller whose menus allow deleting on the transactions screen.
    /// </summary>
    private JsonNode? Ledger(Route route, Dictionary<string, string> values, string? caller = null)
    {
        lock (store.Gate)
        {
            var keys = route.Key.Split(',');
            var mayReverse = Permits(caller, "StudentProfileTransactionComponent", 4);
            var student = values.GetValueOrDefault("studentId");
            decimal Sum(JsonObject row, string list, string field) => (Field(row, list) as JsonArray ?? []).OfType<JsonObject>()
                .Sum(d => decimal.TryParse(Store.Text(Field(d, field)), out var n) ? n : 0);
            var entries = new List<(string Date, JsonObject Row)>();
            foreach (var key in keys)
                foreach (var row in store.Of(key).Where(r => !Store.IsBlank(student) && Store.Text(Field(r, "studentId")) == student))
                {
                    var id = row[store.IdName(row, key)]?.DeepClone();
                    var date = Store.Text(Field(row, "dateTime")) is { Length: > 0 } day ? day : Store.Text(Field(row, "saveDate")) ?? "";
                    JsonObject Entry(string reference, int type, decimal dr, decimal cr, decimal discount) => new()
                    {
                        ["ref"] = reference, ["refNo"] = $"{reference}-{Store.Text(id)}", ["masterId"] = id?.DeepClone(), ["id"] = id?.DeepClone(),
                        ["intimationType"] = type, ["saveDate"] = date, ["monthName"] = Store.Text(Field(row, "monthName")),
                        ["remarks"] = Store.Text(Field(row, "remarks")), ["classId"] = Field(row, "classId")?.DeepClone() ?? 0,
                        ["accountName"] = string.Join(", ", (Field(row, "invoiceDetails") as JsonArray ?? []).OfType<JsonObject>()
                            .Select(d => Store.Text(Field(d, "title")) ?? Store.Text(Field(d, "accountHead"))).Where(t => !string.IsNullOrEmpty(t))),
                        ["drAmount"] = dr, ["crAmount"] = cr, ["discount"] = discount, ["transactionAmount"] = dr + cr,
                    };
                    void Add(string reference, int type, decimal dr, decimal cr, decimal discount)
                    {
                        var entry = Entry(reference, type, dr, cr, discount);
                        // The screen's reverse panel names an invoice (B) a book invoice (9), a receipt a monthly invoice (19).
                        var reversal = store.Of(Reversals).LastOrDefault(r => Store.Text(Field(r, "masterId")) == Store.Text(id)
                            && Store.Text(Field(r, "intimationType")) == (reference == "B" ? "9" : "19"));
                        // The row's Action button: reversing the invoice or receipt (the screen's own reverse panel and icon).
                        if (reversal is null && mayReverse)
                            (entry["function"], entry["functionName"], entry["icon"]) = ("Reverse", "OpenReverseTransactionPanel", "fa fa-rotate-left");
                        entries.Add((date, entry));
                        if (reversal is null) return;
                        var undo = Entry(reference == "B" ? "Ir" : "Rr", reference == "B" ? 16 : 24, cr, dr, -discount);
                        (undo["saveDate"], undo["remarks"]) = (Store.Text(Field(reversal, "saveDate")) ?? date, Store.Text(Field(reversal, "remarks")));
                        entries.Add((Store.Text(undo["saveDate"])!, undo));
                    }
                    if (key == keys[0])
                        Add("B", 15, Sum(row, "invoiceDetails", "amount"), 0, Sum(row, "invoiceDetails", "discount"));
                    var paid = Paid(row);
                    var rebate = Sum(row, "paymentAccounts", "discountAmount");
                    if (paid != 0 || rebate != 0)
                        Add("P", 23, 0, paid, rebate);
                }
            decimal balance = 0;
            var transactions = new JsonArray();
            foreach (var (_, entry) in entries.OrderBy(e => e.Date, StringComparer.Ordinal))
            {
                entry["particulars"] = entry["accountName"]?.DeepClone();
                entry["accountName"] = entry["accountName"]?.GetValue<string>() is { Length: > 0 } name ? name : entry["remarks"]?.DeepClone();
                balance += entry["drAmount"]!.GetValue<decimal>() - entry["crAmount"]!.GetValue<decimal>() - entry["discount"]!.GetValue<decimal>();
                entry["balance"] = balance;
                transactions.Add(entry);
            }
            var lastInvoice = transactions.OfType<JsonObject>().LastOrDefault(t => Store.Text(t["ref"]) == "B");
            return new JsonObject { ["balance"] = balance, ["remarks"] = lastInvoice?["remarks"]?.DeepClone(), ["transactions"] = transactions };
        }
    }

    /// <summary>Whether the menus the user of the name signs in to hold the operation (PermissionType) on a screen of the component.</summary>
    private bool Permits(string? userName, string component, int operation) =>
        User(userName) is { } user && Tree("P", new() { ["userId"] = Store.Text(user["userId"]) ?? "" }).AsArray().OfType<JsonObject>()
            .SelectMany(app => (Field(app, "ApplicationMenus") as JsonArray ?? []).OfType<JsonObject>())
            .SelectMany(menu => (Field(menu, "ApplicationSubMenus") as JsonArray ?? []).OfType<JsonObject>())
            .Any(sub => (Field(sub, "components") as JsonArray ?? []).Any(c => Store.Text(Field(c as JsonObject ?? [], "componentName")) == component)
                && (Field(sub, "OperationPermissions") as JsonArray ?? []).Any(p => Store.Text(p) == $"{operation}"));

    /// <summary>
    /// The route store's items counted by each field that names a row of another store of the same
    /// module (a "{x}Name" given, or a "{x}Id" whose row there has that name): caption "{X} Wise Count".
    /// </summary>
    private JsonNode? Groups(Route route)
    {
        lock (store.Gate)
        {
            var module = route.Key[..(route.Key.IndexOf('/') + 1)];
            var others = store.Keys.Where(k => k.StartsWith(module, StringComparison.OrdinalIgnoreCase) && k != route.Key).SelectMany(k => store.Of(k)).ToList();
            var counts = new List<(string Caption, string Name)>();
            foreach (var item in store.Of(route.Key))
                foreach (var x in item.Select(p => p.Key).Where(k => k.EndsWith("Name", StringComparison.OrdinalIgnoreCase) || k.EndsWith("Id", StringComparison.OrdinalIgnoreCase))
                             .Select(k => k[..^(k.EndsWith("Id", StringComparison.OrdinalIgnoreCase) ? 2 : 4)]).Where(x => x.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase))
                {
                    var named = others.Where(o => !Store.IsBlank(Store.Text(Field(o, x + "Name")))).ToList();
                    if (named.Count == 0) continue;
                    var id = Store.Text(Field(item, x + "Id"));
                    var name = Store.Text(Field(item, x + "Name"));
                    if (Store.IsBlank(name) && !Store.IsBlank(id)) name = Store.Text(Field(named.FirstOrDefault(o => Store.Text(Field(o, x + "Id")) == id) ?? [], x + "Name"));
                    if (!Store.IsBlank(name)) counts.Add(($"{char.ToUpperInvariant(x[0])}{x[1..]} Wise Count", name!));
                }
            return new JsonArray([.. counts.GroupBy(c => c).Select(g => new JsonObject { ["caption"] = g.Key.Caption, ["name"] = g.Key.Name, ["nos"] = g.Count() })]);
        }
    }

    /// <summary>
    /// A module's counts: "{noun}Count" for each of its stores, a row kept for several copies
    /// ("noOfCopies") counting as many (also without a leading noun of another of its stores:
    /// "bookeditor" gives "editorCount" too), and of the issues the route's store keeps (a return marks
    /// them returned): issued and on loan; and the copies available (status Available, 4, as the Books list counts them).
    /// </summary>
    private JsonNode? Counts(Route route)
    {
        lock (store.Gate)
        {
            var module = route.Key[..(route.Key.IndexOf('/') + 1)];
            var nouns = store.Keys.Where(k => k.StartsWith(module, StringComparison.OrdinalIgnoreCase) && !k[module.Length..].Contains('/'))
                .ToDictionary(k => k[module.Length..].ToLowerInvariant(), k => store.Of(k).Sum(i => int.TryParse(Store.Text(Field(i, "noOfCopies")), out var n) && n > 0 ? n : 1));
            var answer = new JsonObject();
            foreach (var (noun, count) in nouns)
            {
                answer[noun + "Count"] = count;
                foreach (var other in nouns.Keys.Where(o => o != noun))
                    foreach (var prefix in new[] { other + "s", other })
                        if (noun.Length > prefix.Length && noun.StartsWith(prefix)) { answer.TryAdd(noun[prefix.Length..] + "Count", count); break; }
            }
            var issues = store.Of(route.Key);
            var onLoan = issues.Count(i => Store.IsBlank(Store.Text(i["returnedDate"])));
            answer["bookIssuedCount"] = issues.Count;
            answer["bookOnLoanCount"] = onLoan;
            answer["availableBooksCount"] = store.Of(BookCopies).Count(c => Num(Field(c, "bookStatus")) == 4);
            return answer;
        }
    }

    /// <summary>The months as the clients name them (1 to 12), the month of a monthly report being asked for by name.</summary>
    private static readonly string[] MonthNames = ["Baishak", "Jestha", "Asar", "Sharawan", "Bhadra", "Aswin", "Kartik", "Mangsir", "Poush", "Magh", "Falgun", "Chaitra"];

    /// <summary>The attendance statuses as the clients number them.</summary>
    private static readonly string[] StatusNames = ["Present", "Absent", "Leave"];

    /// <summary>
    /// A month's attendance (the query's month and Nepali year): the people of the route's word store (staff, or
    /// students) the query's other values name (office; class, section), each with a status for each day of the month
    /// from their last row the route keeps of that day (the words name the person's id, the day, in and out fields;
    /// its status, Present where it has only an in time, the hours between), a day without one being a Saturday, an
    /// office closed day (general/officecalendar) or Absent; with their present and absent days, and the month's
    /// office days, people count, presents, closed days and Saturdays.
    /// </summary>
    private JsonNode? Monthly(Route route, Dictionary<string, string> values)
    {
        lock (store.Gate)
        {
            var name = values.GetValueOrDefault("month");
            var month = int.TryParse(name, out var m) ? m : Array.FindIndex(MonthNames, n => n.Equals(name, StringComparison.OrdinalIgnoreCase)) + 1;
            var prefix = $"{values.GetValueOrDefault("year")}/{month:00}/";
            var days = NepDate.NepaliDate.TryParse(prefix + "01", out var first) ? first.MonthEndDay : 0;
            var dates = Enumerable.Range(1, days).Select(d => $"{prefix}{d:00}").ToList();
            var saturdays = dates.Where(d => NepDate.NepaliDate.Parse(d).DayOfWeek == DayOfWeek.Saturday).ToHashSet();
            var closed = store.Of("general/officecalendar").Where(c => Store.Text(Field(c, "isClosed")) == "true")
                .Select(c => Store.Text(Field(c, "dateVS"))).Where(d => d is not null && dates.Contains(d) && !saturdays.Contains(d)).ToHashSet();
            var (peopleKey, idField, dayField, inField, outField) = (route.Words[0], route.Words[1], route.Words[2], route.Words[3], route.Words[4]);
            var kept = store.Of(route.Key).Where(r => Store.Text(Field(r, dayField))?.StartsWith(prefix) == true).ToList();
            var attendances = new JsonArray();
            var people = store.Filter(store.Of(peopleKey), peopleKey, values.Where(v => v.Key is not ("month" or "year")).ToDictionary(), out _);
            foreach (var staff in people)
            {
                var statuses = new JsonArray();
                foreach (var date in dates)
                {
                    var row = kept.LastOrDefault(r => Store.Text(Field(r, idField)) == Store.Text(Field(staff, idField)) && Store.Text(Field(r, dayField)) == date);
                    var status = Store.Text(Field(row ?? [], "status")) is { } s ? int.TryParse(s, out var n) && n >= 0 && n < StatusNames.Length ? StatusNames[n] : s
                        : row is not null && !Store.IsBlank(Store.Text(Field(row, inField))) ? "Present"
                        : saturdays.Contains(date) ? "Saturday" : closed.Contains(date) ? "Closed" : "Absent";
                    var (inTime, outTime) = (Store.Text(Field(row ?? [], inField)) ?? "", Store.Text(Field(row ?? [], outField)) ?? "");
                    var hours = TimeSpan.TryParse(inTime, out var i) && TimeSpan.TryParse(outTime, out var o) && o > i ? Math.Round((o - i).TotalHours, 2) : 0;
                    statuses.Add(new JsonObject { ["status"] = status, ["inTime"] = inTime, ["outTime"] = outTime, ["totalHours"] = hours });
                }
                int Count(string status) => statuses.Count(x => Store.Text(x!["status"]) == status);
                attendances.Add(new JsonObject
                {
                    ["fullName"] = $"{Store.Text(Field(staff, "firstName"))} {Store.Text(Field(staff, "lastName"))}",
                    ["attendanceStatus"] = statuses, ["presentDays"] = Count("Present"), ["absentDays"] = Count("Absent"),
                });
            }
            // The summary values are read as text.
            return new JsonObject
            {
                ["attendanceReport"] = new JsonObject { ["date"] = new JsonArray([.. dates.Select(d => JsonValue.Create(d))]), ["attendances"] = attendances },
                ["officeDays"] = $"{days - saturdays.Count - closed.Count}", ["totalRecords"] = $"{attendances.Count}",
                ["noOfPresent"] = $"{attendances.Sum(a => a!["presentDays"]!.GetValue<int>())}",
                ["totalOfficeClosedDays"] = $"{closed.Count}", ["totalSaturdays"] = $"{saturdays.Count}",
            };
        }
    }
}
