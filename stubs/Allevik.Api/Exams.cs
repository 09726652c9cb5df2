using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Allevik.Api;

/// <summary>
/// Examinations as the real server composes them: a class's subjects (its class subjects, else the subjects of the
/// class) with their full and pass marks, a row per class subject for the routine, per student for symbol numbers,
/// admit cards and optional subjects, and the results processed from the marks entered.
/// </summary>
public partial class Api
{
    private const string ClassSubjects = "examination/classsubject", Marks = "examination/markprocessing/studentsmark", Results = "examination/evaluation";

    /// <summary>The subjects of the class (of the year): its class subjects kept, else the subjects of the class, with their marks as numbers.</summary>
    private List<JsonObject> SubjectsOfClass(string? classId, string? yearId)
    {
        var kept = store.Of(ClassSubjects).Where(c => Store.Text(Field(c, "classId")) == classId && (Store.IsBlank(yearId) || Store.IsBlank(Store.Text(Field(c, "yearId"))) || Store.Text(Field(c, "yearId")) == yearId)).ToList();
        var rows = kept.Count > 0 ? kept : store.Of("examination/subjects").Where(s => Store.Text(Field(s, "classId")) == classId).ToList();
        return [.. rows.Where(r => Store.Text(Field(r, "isDeleted")) != "true").Select(r =>
        {
            var subject = store.Of("examination/subjects").FirstOrDefault(s => Store.Text(Field(s, "subjectId")) == Store.Text(Field(r, "subjectId"))) ?? [];
            var row = new JsonObject();
            foreach (var (name, value) in r) if (value is JsonValue) row[name] = value.DeepClone();
            row["subjectName"] ??= Store.Text(Field(subject, "subjectName"));
            foreach (var mark in new[] { "theoryFm", "theoryPm", "practicalFm", "practicalPm" })
                row[Store.Key(row, mark) ?? mark] = Num(Field(r, mark) is JsonValue own && !string.IsNullOrEmpty(Store.Text(own)) ? own : Field(subject, mark));
            return row;
        })];
    }

    /// <summary>The class's subjects with their full and pass marks, as mark entry reads them.</summary>
    private JsonArray SubjectsByMarkEntry(Dictionary<string, string> q) => new([.. SubjectsOfClass(q.GetValueOrDefault("classId"), q.GetValueOrDefault("yearId")).Select(s => (JsonNode)s)]);

    /// <summary>Removes the items of the route's store whose fields match all the values sent (none when no field applies).</summary>
    private JsonNode DeleteByFields(Route route, Dictionary<string, string> q)
    {
        var gone = store.Filter(store.Of(route.Key), route.Key, q, out var applied);
        if (applied > 0) store.Of(route.Key).RemoveAll(gone.Contains);
        return Result(applied > 0 && gone.Count > 0, applied > 0 && gone.Count > 0 ? "Deleted successfully" : "Not found");
    }

    /// <summary>A row per subject of the class with the routine kept for it of the exam type (its date and times).</summary>
    private JsonArray ExamRoutines(Dictionary<string, string> q) =>
        new([.. SubjectsOfClass(q.GetValueOrDefault("classId"), q.GetValueOrDefault("yearId")).Select(s =>
        {
            var kept = store.Of("examination/examroutine").LastOrDefault(r => Store.Text(Field(r, "subjectId")) == Store.Text(Field(s, "subjectId"))
                && Store.Text(Field(r, "classId")) == q.GetValueOrDefault("classId") && Store.Text(Field(r, "examTypeId")) == q.GetValueOrDefault("examTypeId"));
            var row = new JsonObject
            {
                ["id"] = 0, ["classId"] = int.TryParse(q.GetValueOrDefault("classId"), out var c) ? c : 0, ["examTypeId"] = int.TryParse(q.GetValueOrDefault("examTypeId"), out var e) ? e : 0,
                ["subjectId"] = Field(s, "subjectId")?.DeepClone(), ["subjectName"] = s["subjectName"]?.DeepClone(), ["ayearId"] = int.TryParse(q.GetValueOrDefault("yearId"), out var y) ? y : 0,
                ["officeId"] = int.TryParse(q.GetValueOrDefault("officeId"), out var o) ? o : 0, ["isApplicable"] = true,
            };
            foreach (var (name, value) in kept ?? []) if (value is JsonValue && name != "subjectName") row[Store.Key(row, name) ?? name] = value.DeepClone();
            return (JsonNode)row;
        })]);

    /// <summary>The students of the class (and section) of the year.</summary>
    private List<JsonObject> ClassStudents(Dictionary<string, string> q) => [.. StudentsOf(q, "yearId", "officeId", "classId", "sectionId").Select(StudentRow)];

    /// <summary>The symbol number kept for a student (a student row) of the exam type, matched by its class, section and roll number.</summary>
    private JsonObject? KeptSymbol(JsonObject s, string? examTypeId) =>
        store.Of("examination/symbolno").LastOrDefault(k => Store.Text(Field(k, "classId")) == Store.Text(Field(s, "classId"))
            && Store.Text(Field(k, "examTypeId")) == examTypeId && Store.Text(Field(k, "sectionName")) == Store.Text(Field(s, "sectionName"))
            && Store.Text(Field(k, "rollNo")) == Store.Text(Field(s, "rollNo")));

    /// <summary>A row per student of the class with the symbol number kept for it of the exam type.</summary>
    private JsonArray SymbolNumbers(Dictionary<string, string> q) =>
        new([.. ClassStudents(q).Select(s =>
        {
            var kept = KeptSymbol(s, q.GetValueOrDefault("examTypeId"));
            var row = new JsonObject
            {
                ["fullName"] = s["studentName"]?.DeepClone(), ["sectionName"] = s["sectionName"]?.DeepClone(), ["rollNo"] = (int)Num(Field(s, "rollNo")),
                ["classId"] = Field(s, "classId")?.DeepClone(), ["examTypeID"] = int.TryParse(q.GetValueOrDefault("examTypeId"), out var e) ? e : 0,
                ["officeID"] = Field(s, "officeId")?.DeepClone(), ["ayearID"] = Field(s, "yearId")?.DeepClone(), ["symbolNo"] = Store.Text(Field(s, "symbolNo")),
            };
            foreach (var (name, value) in kept ?? []) if (value is JsonValue && !Store.IsBlank(Store.Text(value))) row[Store.Key(row, name) ?? name] = value.DeepClone();
            return (JsonNode)row;
        })]);

    /// <summary>
    /// An admit card per student of the class, with the symbol number given on Symbol No for the exam type (its ch letter beside it),
    /// the parent's name and mobile number and the exam.
    /// </summary>
    private JsonArray AdmitCards(Dictionary<string, string> q)
    {
        var symbols = SymbolNumbers(q).OfType<JsonObject>().ToList();
        var exam = Named("examination/examtypes", "examTypeId", q.GetValueOrDefault("examTypeId"), "examType");
        var office = store.Of("general/office").FirstOrDefault() ?? [];
        return new([.. ClassStudents(q).Zip(symbols, (s, symbol) => (JsonNode)new JsonObject
        {
            ["id"] = Field(s, "studentId")?.DeepClone(), ["studentName"] = s["studentName"]?.DeepClone(), ["className"] = s["className"]?.DeepClone(), ["class"] = s["className"]?.DeepClone(),
            ["sectionName"] = s["sectionName"]?.DeepClone(), ["rollNo"] = (int)Num(Field(s, "rollNo")), ["dob"] = Store.Text(Field(s, "dob")), ["fatherName"] = s["fatherName"]?.DeepClone(),
            ["classID"] = Field(s, "classId")?.DeepClone(), ["levelId"] = Field(s, "levelId")?.DeepClone(), ["uniqueIdentity"] = Store.Text(Field(s, "uniqueIdentity")),
            ["examSymbolNo"] = symbol["symbolNo"]?.DeepClone(), ["ch"] = Field(symbol, "ch")?.DeepClone(), ["parentName"] = s["parentName"]?.DeepClone(), ["mobileNo"] = s["parentPhoneNo"]?.DeepClone(),
            ["examTypeID"] = symbol["examTypeID"]?.DeepClone(), ["examType"] = exam, ["isApplicable"] = true, ["officeName"] = Store.Text(Field(office, "name")), ["printDate"] = NepDate.NepaliDate.Now.ToString(),
        })]);
    }

    /// <summary>
    /// The class's students (of the section) for an optional subject: each marked optional where the last selection
    /// kept for the subject says so, with the other optional subjects selected for it.
    /// </summary>
    private JsonObject StudentSelection(Dictionary<string, string> q)
    {
        var kept = store.Of("examination/subjectselection").Where(k => Store.Text(Field(k, "classId")) == q.GetValueOrDefault("classId")).ToList();
        bool Selected(JsonObject selection, string? student) => (Field(selection, "studentsInfo") as JsonArray ?? []).OfType<JsonObject>()
            .Any(i => Store.Text(Field(i, "studentId")) == student && Store.Text(Field(i, "isOptional")) == "true");
        var subject = q.GetValueOrDefault("subjectId");
        var students = ClassStudents(q).Select(s =>
        {
            var id = Store.Text(Field(s, "studentId"));
            var last = kept.LastOrDefault(k => Store.Text(Field(k, "subjectId")) == subject && (Field(k, "studentsInfo") as JsonArray ?? []).OfType<JsonObject>().Any(i => Store.Text(Field(i, "studentId")) == id));
            return (JsonNode)new JsonObject
            {
                ["studentId"] = Field(s, "studentId")?.DeepClone(), ["studentName"] = s["studentName"]?.DeepClone(), ["rollNo"] = (int)Num(Field(s, "rollNo")),
                ["recNo"] = Field(s, "studentId")?.DeepClone(), ["sectionName"] = s["sectionName"]?.DeepClone(), ["isOptional"] = last is not null && Selected(last, id),
                ["subjectId"] = int.TryParse(subject, out var n) ? n : 0,
                ["subjectName"] = Store.Text(Field(store.Of("examination/subjects").FirstOrDefault(x => Store.Text(Field(x, "subjectId")) == subject) ?? [], "subjectName")),
                ["existingOptionalSubjects"] = new JsonArray([.. kept.Where(k => Store.Text(Field(k, "subjectId")) != subject && Selected(k, id)).Select(k => Store.Text(Field(k, "subjectId"))).Distinct()
                    .Select(x => (JsonNode)new JsonObject { ["subjectId"] = int.Parse(x!), ["subjectName"] = Store.Text(Field(store.Of("examination/subjects").FirstOrDefault(y => Store.Text(Field(y, "subjectId")) == x) ?? [], "subjectName")) })]),
            };
        });
        return new JsonObject
        {
            ["classId"] = int.TryParse(q.GetValueOrDefault("classId"), out var c) ? c : 0, ["sectionId"] = int.TryParse(q.GetValueOrDefault("sectionId"), out var sec) ? sec : 0,
            ["subjectId"] = int.TryParse(subject, out var sub) ? sub : 0, ["yearId"] = int.TryParse(q.GetValueOrDefault("yearId"), out var y) ? y : 0,
            ["officeId"] = int.TryParse(q.GetValueOrDefault("officeId"), out var o) ? o : 0, ["studentsInfo"] = new JsonArray([.. students]),
        };
    }

    /// <summary>A letter grade and its point for a percentage (90 A+ 4.0, 80 A 3.6, 70 B+ 3.2, 60 B 2.8, 50 C+ 2.4, 40 C 2.0, 35 D 1.6, else NG).</summary>
    private static (string Grade, decimal Point) GradeOf(decimal percent) => percent switch
    {
        >= 90 => ("A+", 4.0m), >= 80 => ("A", 3.6m), >= 70 => ("B+", 3.2m), >= 60 => ("B", 2.8m), >= 50 => ("C+", 2.4m), >= 40 => ("C", 2.0m), >= 35 => ("D", 1.6m), _ => ("NG", 0m),
    };

    /// <summary>
    /// Processes the marks of an exam type for the class's students (of the sections, or the one student, asked): per
    /// subject with marks entered, the theory and practical marks against the full and pass marks (the entry's, else
    /// the subject's), its grade; per student the total, percentage, GPA, failed subjects, result and ranks in class
    /// and section, school and present days (counted from the daily attendance where the request says attendance derived, else
    /// those the exam attendance keeps for the student of the exam type), and what it owes; kept as its result (one per student and exam type)
    /// beside the processing request, completed.
    /// </summary>
    private JsonNode ProcessMarks(Route route, JsonObject request)
    {
        var q = request.Where(p => p.Value is JsonValue).ToDictionary(p => p.Key, p => Store.Text(p.Value) ?? "", StringComparer.OrdinalIgnoreCase);
        var (classId, examTypeId, yearId) = (q.GetValueOrDefault("classId"), q.GetValueOrDefault("examTypeId"), q.GetValueOrDefault("ayearId"));
        var sections = (q.GetValueOrDefault("sectionIds") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).Append(q.GetValueOrDefault("sectionId")).Where(s => !Store.IsBlank(s)).ToHashSet();
        var students = StudentsOf(new() { ["classId"] = classId ?? "", ["yearId"] = yearId ?? "" }, "classId", "yearId")
            .Where(s => sections.Count == 0 || sections.Contains(Store.Text(Field(s, "sectionId"))))
            .Where(s => Store.IsBlank(q.GetValueOrDefault("studentId")) || Store.Text(Field(s, "studentId")) == q["studentId"]).Select(StudentRow).ToList();
        var subjects = SubjectsOfClass(classId, yearId);
        var attendance = store.Of("scomsinfo/attendance").Where(a => Store.Text(Field(a, "classId")) == classId || students.Any(s => Store.Text(Field(s, "studentId")) == Store.Text(Field(a, "studentId")))).ToList();
        var schoolDays = attendance.Select(a => Store.Text(Field(a, "bsDate"))).Distinct().Count();
        var derived = q.GetValueOrDefault("attendanceDerived") == "true";
        var results = new List<JsonObject>();
        foreach (var student in students)
        {
            var id = Store.Text(Field(student, "studentId"));
            var details = new JsonArray();
            foreach (var subject in subjects)
            {
                var mark = store.Of(Marks).LastOrDefault(m => Store.Text(Field(m, "studentId")) == id && Store.Text(Field(m, "subjectId")) == Store.Text(Field(subject, "subjectId"))
                    && Store.Text(Field(m, "examTypeId")) == examTypeId);
                if (mark is null) continue;
                decimal Of(string name) => Num(Field(mark, name)) is > 0 and var own ? own : Num(Field(subject, name));
                var (thFm, thPm, prFm, prPm) = (Of("theoryFm"), Of("theoryPm"), Of("practicalFm"), Of("practicalPm"));
                var (thAbsent, prAbsent) = (Store.Text(Field(mark, "thAbsent")) == "true", Store.Text(Field(mark, "prAbsent")) == "true");
                var (th, pr) = (thAbsent ? 0 : Num(Field(mark, "theoryMark")), prAbsent ? 0 : Num(Field(mark, "practicalMark")));
                var passed = !thAbsent && th >= thPm && (prFm == 0 || !prAbsent && pr >= prPm);
                var full = thFm + prFm;
                var (grade, point) = GradeOf(full > 0 ? 100 * (th + pr) / full : 0);
                var (thGrade, _) = GradeOf(thFm > 0 ? 100 * th / thFm : 0);
                var (prGrade, _) = GradeOf(prFm > 0 ? 100 * pr / prFm : 0);
                details.Add(new JsonObject
                {
                    ["subjectId"] = Field(subject, "subjectId")?.DeepClone(), ["subjectName"] = subject["subjectName"]?.DeepClone(), ["fullMark"] = full, ["passMark"] = thPm + prPm,
                    ["thFm"] = thFm, ["thPm"] = thPm, ["prFm"] = prFm, ["prPm"] = prPm, ["th"] = th, ["pr"] = pr, ["total"] = th + pr, ["thAbsent"] = thAbsent, ["prAbsent"] = prAbsent,
                    ["thGrade"] = thGrade, ["prGrade"] = prFm > 0 ? prGrade : "", ["grade"] = passed ? grade : "NG", ["gradePoint"] = passed ? point : 0, ["result"] = passed ? "Pass" : "Fail",
                    ["isGrade"] = Field(subject, "isGrade")?.DeepClone() ?? false,
                });
            }
            if (details.Count == 0) continue;
            var rows = details.OfType<JsonObject>().ToList();
            var (total, fullMarks) = (rows.Sum(d => d["total"]!.GetValue<decimal>()), rows.Sum(d => d["fullMark"]!.GetValue<decimal>()));
            var failNo = rows.Count(d => Store.Text(d["result"]) == "Fail");
            var kept = store.Of(Results).FirstOrDefault(r => Store.Text(Field(r, "studentId")) == id && Store.Text(Field(r, "examTypeId")) == examTypeId && Store.Text(Field(r, "yearId")) == yearId);
            var manual = store.Of("examination/attendance").LastOrDefault(a => Store.Text(Field(a, "studentId")) == id && Store.Text(Field(a, "examTypeId")) == examTypeId && Store.Text(Field(a, "ayearId")) == yearId) ?? [];
            results.Add(store.Put(Results, new JsonObject
            {
                ["masterId"] = kept?["masterId"]?.DeepClone() ?? 0, ["studentId"] = student["studentId"]?.DeepClone(), ["studentName"] = student["studentName"]?.DeepClone(),
                ["classId"] = int.TryParse(classId, out var c) ? c : 0, ["className"] = student["className"]?.DeepClone(), ["sectionId"] = student["sectionId"]?.DeepClone(),
                ["sectionName"] = student["sectionName"]?.DeepClone(), ["examTypeId"] = int.TryParse(examTypeId, out var e) ? e : 0, ["yearId"] = int.TryParse(yearId, out var y) ? y : 0,
                ["officeId"] = student["officeId"]?.DeepClone(), ["rollNo"] = Store.Text(Field(student, "rollNo")), ["parentId"] = student["parentId"]?.DeepClone(),
                ["parentName"] = student["parentName"]?.DeepClone(), ["mobileNo"] = student["parentPhoneNo"]?.DeepClone(), ["dob"] = Store.Text(Field(student, "dob")),
                ["totalMarks"] = total, ["percentage"] = fullMarks > 0 ? Math.Round(100 * total / fullMarks, 2) : 0, ["aGpa"] = failNo > 0 ? 0 : Math.Round(rows.Average(d => d["gradePoint"]!.GetValue<decimal>()), 2),
                ["failNo"] = failNo, ["result"] = failNo > 0 ? "Fail" : "Pass", ["dueAmount"] = Due(id), ["thresholdAmount"] = 0,
                ["schoolDays"] = derived ? schoolDays : (int)Num(Field(manual, "schoolDays")), ["presentDays"] = !derived ? (int)Num(Field(manual, "presentDays")) : attendance.Where(a => Store.Text(Field(a, "studentId")) == id && (Store.Text(Field(a, "status")) is "0" or "Present"
                    || Store.Text(Field(a, "status")) is null && !Store.IsBlank(Store.Text(Field(a, "inTime"))))).Select(a => Store.Text(Field(a, "bsDate"))).Distinct().Count(),
                ["isPublished"] = kept?["isPublished"]?.DeepClone() ?? false, ["isIssued"] = kept?["isIssued"]?.DeepClone() ?? false, ["details"] = details,
            }));
        }
        // The ranks by total marks among the exam type's results of the class, and of the section.
        var ofClass = store.Of(Results).Where(r => Store.Text(Field(r, "classId")) == classId && Store.Text(Field(r, "examTypeId")) == examTypeId && Store.Text(Field(r, "yearId")) == yearId).ToList();
        foreach (var r in ofClass)
        {
            r["rankClass"] = ofClass.Count(o => Num(o["totalMarks"]) > Num(r["totalMarks"])) + 1;
            r["rankSec"] = ofClass.Count(o => Store.Text(o["sectionId"]) == Store.Text(r["sectionId"]) && Num(o["totalMarks"]) > Num(r["totalMarks"])) + 1;
        }
        request["requestId"] = Guid.NewGuid().ToString();
        (request["requestStatus"], request["completionPercentage"], request["processedDate"], request["processCompletedDate"]) = (3, 100, DateTime.Now.ToString("s"), DateTime.Now.ToString("s"));
        store.Put(route.Key, request);
        return Result(results.Count > 0, results.Count > 0 ? $"{results.Count} results processed" : "No marks entered for this exam", results.LastOrDefault()?["masterId"]);
    }

    /// <summary>
    /// The grade sheet of a result (or of the class's results of the exam type): a list holding one entry whose
    /// ResultData is the text of {data: [...]}, each student's result (with the symbol number given on Symbol No for its exam type) with a line
    /// per subject, as the Results screen reads it.
    /// </summary>
    private JsonArray StudentEvaluation(Dictionary<string, string> q)
    {
        var master = q.GetValueOrDefault("masterId");
        var exam = Named("examination/examtypes", "examTypeId", q.GetValueOrDefault("examTypeId"), "examType");
        var results = store.Of(Results).Where(r => !Store.IsBlank(master) ? Store.Text(Field(r, "masterId")) == master
            : Store.Text(Field(r, "classId")) == q.GetValueOrDefault("classId") && Store.Text(Field(r, "examTypeId")) == q.GetValueOrDefault("examTypeId")
                && (Store.IsBlank(q.GetValueOrDefault("sectionId")) || Store.Text(Field(r, "sectionId")) == q["sectionId"])).ToList();
        if (results.Count == 0) return [new JsonObject { ["ResultData"] = null }];
        var data = results.Select(r =>
        {
            var student = StudentOf(Store.Text(Field(r, "studentId"))) is { } s ? StudentRow(s) : [];
            return new JsonObject
            {
                ["StudentId"] = Field(r, "studentId")?.DeepClone(), ["Name"] = Store.Text(Field(r, "studentName")), ["ClassName"] = Store.Text(Field(r, "className")),
                ["SectionName"] = Store.Text(Field(r, "sectionName")), ["RollNo"] = (int)Num(Field(r, "rollNo")), ["Dob"] = Store.Text(Field(r, "dob")), ["ExamType"] = exam,
                ["RegistrationNo"] = Store.Text(Field(student, "regNo")), ["ExamSymbolNo"] = Store.Text(Field(KeptSymbol(student, Store.Text(Field(r, "examTypeId"))) ?? student, "symbolNo")),
                ["TotalMarks"] = Num(Field(r, "totalMarks")), ["Percentage"] = Num(Field(r, "percentage")), ["Rank_Class"] = (int)Num(Field(r, "rankClass")), ["Rank_Sec"] = (int)Num(Field(r, "rankSec")),
                ["Gpa"] = Num(Field(r, "aGpa")), ["Result"] = Store.Text(Field(r, "result")), ["FailCount"] = (int)Num(Field(r, "failNo")),
                ["Ngcount"] = (Field(r, "details") as JsonArray ?? []).OfType<JsonObject>().Count(d => Store.Text(d["grade"]) == "NG"),
                ["Sdays"] = (int)Num(Field(r, "schoolDays")), ["Pdays"] = (int)Num(Field(r, "presentDays")),
                ["FatherName"] = Store.Text(Field(student, "fatherName")), ["MotherName"] = $"{Store.Text(Field(student, "motherFirstName"))} {Store.Text(Field(student, "motherLastName"))}".Trim(),
                ["DetailData"] = new JsonArray([.. (Field(r, "details") as JsonArray ?? []).OfType<JsonObject>().Select(d => (JsonNode)new JsonObject
                {
                    ["SubjectId"] = d["subjectId"]?.DeepClone(), ["SubjectName"] = Store.Text(d["subjectName"]), ["FullMark"] = Num(d["fullMark"]), ["PassMark"] = Num(d["passMark"]),
                    ["ThFM"] = Num(d["thFm"]), ["ThPM"] = Num(d["thPm"]), ["PrFM"] = Num(d["prFm"]), ["PrPM"] = Num(d["prPm"]), ["CreditHour"] = 0,
                    ["ThAbsent"] = d["thAbsent"]?.DeepClone(), ["PrAbsent"] = d["prAbsent"]?.DeepClone(), ["IsGrade"] = d["isGrade"]?.DeepClone(),
                    ["Th_1"] = Num(d["th"]), ["Pr_1"] = Num(d["pr"]), ["Total_1"] = Num(d["total"]), ["ThG_1"] = Store.Text(d["thGrade"]), ["PrG_1"] = Store.Text(d["prGrade"]),
                    ["G_1"] = Store.Text(d["grade"]), ["TG_1"] = Store.Text(d["grade"]), ["TP_1"] = Num(d["gradePoint"]),
                    ["TotalTh"] = Num(d["th"]), ["TotalPr"] = Num(d["pr"]), ["Total"] = Num(d["total"]), ["TG"] = Store.Text(d["grade"]), ["TP"] = Num(d["gradePoint"]),
                    ["Result"] = Store.Text(d["result"]),
                })]),
            };
        });
        return [new JsonObject { ["ResultData"] = new JsonObject { ["data"] = new JsonArray([.. data]) }.ToJsonString() }];
    }

    /// <summary>
    /// The marks ledger of the exam types asked (examTypeIds, in order) for the class (and section) of the year: a list holding one entry whose
    /// resultdata is the text of {data: [...]}, a row per student with results processed, summed up by its result of the last exam type asked,
    /// with a cell per class subject (as the screen heads its columns) and a detail per exam type with its subject lines.
    /// </summary>
    private JsonArray MultipleExamLedger(JsonObject request)
    {
        var q = request.Where(p => p.Value is JsonValue).ToDictionary(p => p.Key, p => Store.Text(p.Value) ?? "", StringComparer.OrdinalIgnoreCase);
        var exams = (Field(request, "examTypeIds") as JsonArray ?? []).Select(Store.Text).ToList();
        var results = store.Of(Results).Where(r => exams.Contains(Store.Text(Field(r, "examTypeId"))) && Store.Text(Field(r, "classId")) == q.GetValueOrDefault("classId")
            && Store.Text(Field(r, "yearId")) == q.GetValueOrDefault("yearId") && (Store.IsBlank(q.GetValueOrDefault("sectionId")) || Store.Text(Field(r, "sectionId")) == q["sectionId"]))
            .OrderBy(r => exams.IndexOf(Store.Text(Field(r, "examTypeId")))).ToList();
        if (results.Count == 0) return [new JsonObject { ["ResultData"] = null }];
        var columns = store.Filter(store.Of(ClassSubjects), ClassSubjects, new[] { "classId", "yearId", "officeId" }.ToDictionary(f => f, f => q.GetValueOrDefault(f) ?? ""), out _)
            .Where(c => Store.Text(Field(c, "isDeleted")) != "true").ToList();
        string? Exam(JsonObject r) => Named("examination/examtypes", "examTypeId", Store.Text(Field(r, "examTypeId")), "examType");
        List<JsonObject> Lines(JsonObject r) => [.. (Field(r, "details") as JsonArray ?? []).OfType<JsonObject>()];
        var data = results.GroupBy(r => Store.Text(Field(r, "studentId"))).Select(g =>
        {
            var (r, student) = (g.Last(), StudentOf(g.Key) is { } s ? StudentRow(s) : []);
            string? Symbol(JsonObject e) => Store.Text(Field(KeptSymbol(student, Store.Text(Field(e, "examTypeId"))) ?? student, "symbolNo"));
            return (JsonNode)new JsonObject
            {
                ["StudentID"] = (int)Num(Field(r, "studentId")), ["StudentName"] = Store.Text(Field(r, "studentName")), ["RollNo"] = (int)Num(Field(r, "rollNo")),
                ["ClassName"] = Store.Text(Field(r, "className")), ["SectionName"] = Store.Text(Field(r, "sectionName")), ["BoardReg"] = Store.Text(Field(student, "regNo")),
                ["BoardSym"] = Store.Text(Field(student, "symbolNo")), ["ExamTypeName"] = Exam(r), ["ExamSyml"] = Symbol(r),
                ["SchoolDays"] = (int)Num(Field(r, "schoolDays")), ["PresentDays"] = (int)Num(Field(r, "presentDays")), ["TotalMarks"] = Num(Field(r, "totalMarks")),
                ["Percentage"] = Num(Field(r, "percentage")), ["AGpa"] = Num(Field(r, "aGpa")), ["RankClass"] = (int)Num(Field(r, "rankClass")), ["RankSec"] = (int)Num(Field(r, "rankSec")),
                ["Result"] = Store.Text(Field(r, "result")), ["FailSubjects"] = string.Join(", ", Lines(r).Where(d => Store.Text(d["result"]) == "Fail").Select(d => Store.Text(d["subjectName"]))), ["Remark"] = "",
                ["Students"] = new JsonArray([.. columns.Select(c => (Column: c, Line: Lines(r).FirstOrDefault(d => Store.Text(d["subjectId"]) == Store.Text(Field(c, "subjectId"))) ?? [])).Select(x => (JsonNode)new JsonObject
                {
                    ["IsGrade"] = Store.Text(Field(x.Column, "isGrade")) == "true", ["GradeOrm"] = Store.Text(x.Line["grade"]),
                    ["ExamMarkObt"] = Num(x.Line["th"]), ["InternalMarkObt"] = Num(x.Line["pr"]), ["SubjectTotMarks"] = Num(x.Line["total"]),
                })]),
                ["Details"] = new JsonArray([.. g.Select(e => (JsonNode)new JsonObject
                {
                    ["ExamTypeId"] = (int)Num(Field(e, "examTypeId")), ["ExamTypeName"] = Exam(e), ["ExamSymbolNo"] = Symbol(e), ["Sdays"] = (int)Num(Field(e, "schoolDays")),
                    ["Pdays"] = (int)Num(Field(e, "presentDays")), ["TotalMarks"] = Num(Field(e, "totalMarks")), ["Percentage"] = Num(Field(e, "percentage")), ["Gpa"] = Num(Field(e, "aGpa")),
                    ["RankClass"] = (int)Num(Field(e, "rankClass")), ["RankSec"] = (int)Num(Field(e, "rankSec")), ["Result"] = Store.Text(Field(e, "result")), ["FailCount"] = (int)Num(Field(e, "failNo")),
                    ["Ngcount"] = Lines(e).Count(d => Store.Text(d["grade"]) == "NG"),
                    ["SubjectMarks"] = new JsonArray([.. Lines(e).Select(d => (JsonNode)new JsonObject
                    {
                        ["SubjectId"] = (int)Num(d["subjectId"]), ["IsGrade"] = Store.Text(d["isGrade"]) == "true" ? 1 : 0, ["Grade"] = Store.Text(d["grade"]), ["FullMark"] = Num(d["fullMark"]),
                        ["PassMark"] = Num(d["passMark"]), ["ThPM"] = Num(d["thPm"]), ["ThG"] = Store.Text(d["thGrade"]), ["PrPM"] = Num(d["prPm"]), ["PrG"] = Store.Text(d["prGrade"]),
                        ["TotalTh"] = Num(d["th"]), ["TotalPr"] = Num(d["pr"]), ["Total"] = Num(d["total"]), ["TG"] = Store.Text(d["grade"]),
                    })]),
                })]),
            };
        });
        return [new JsonObject { ["resultdata"] = new JsonObject { ["data"] = new JsonArray([.. data]) }.ToJsonString() }];
    }

    /// <summary>
    /// The results the filter's class, section, exam type, year and office match, narrowed by its result (Pass, Fail), publish state
    /// (Published, Unpublished) and GPA and dues, each compared as its filter type says (more, less, equal, not equal, at least, at most, between, none).
    /// </summary>
    private JsonArray FilteredEvaluations(Route route, Dictionary<string, string> q, JsonObject filter)
    {
        var result = (int)Num(Field(filter, "resultFilter")) switch { 2 or 7 => "Pass", 3 or 6 => "Fail", _ => null };
        var published = (int)Num(Field(filter, "publishFilter")) switch { 1 => "true", 2 or 3 => "false", _ => null };
        static bool Holds(JsonNode? type, decimal value, decimal from, decimal to) => (int)Num(type) switch
        {
            1 or 14 => value > from, 2 => value < from, 3 => value == from, 4 => value != from, 5 => value >= from, 6 => value <= from, 10 => value >= from && value <= to, 13 or 17 => value == 0, _ => true,
        };
        JsonObject Range(string name) => Field(filter, name) as JsonObject ?? [];
        return new([.. Matches(route, q).Where(r => (result is null || Store.Text(Field(r, "result")) == result) && (published is null || (Store.Text(Field(r, "isPublished")) ?? "false") == published)
            && Holds(Field(filter, "gpaFilterType"), Num(Field(r, "aGpa")), Num(Field(Range("gpaFilter"), "fromGpa")), Num(Field(Range("gpaFilter"), "toGpa")))
            && Holds(Field(filter, "dueFilterType"), Num(Field(r, "dueAmount")), Num(Field(Range("dueFilter"), "startAmount")), Num(Field(Range("dueFilter"), "endAmount"))))]);
    }

    /// <summary>
    /// The evaluation overview of a class and exam type: the level's classes, exams, sections and groups counted, and
    /// of the results processed the pass-fail ratio, the GPA bands and each subject's grades.
    /// </summary>
    private JsonObject EvaluationOverview(Dictionary<string, string> q)
    {
        var (classId, examTypeId) = (q.GetValueOrDefault("classId"), q.GetValueOrDefault("examTypeId"));
        var results = store.Of(Results).Where(r => Store.Text(Field(r, "classId")) == classId && Store.Text(Field(r, "examTypeId")) == examTypeId
            && (Store.IsBlank(q.GetValueOrDefault("yearId")) || Store.Text(Field(r, "yearId")) == q["yearId"])).ToList();
        JsonObject Count(string caption, int nos) => new() { ["caption"] = caption, ["nos"] = nos };
        JsonObject Report(string type, string remarks, int nos, string? subject = null) => new() { ["subjectName"] = subject, ["type"] = type, ["remarks"] = remarks, ["nos"] = nos };
        var reports = new List<JsonObject>
        {
            Report("Pass-Fail Ratio", "Pass", results.Count(r => Store.Text(Field(r, "result")) == "Pass")), Report("Pass-Fail Ratio", "Fail", results.Count(r => Store.Text(Field(r, "result")) == "Fail")),
        };
        foreach (var (low, high) in new[] { (3.6m, 4.0m), (2.8m, 3.6m), (2.0m, 2.8m), (1.6m, 2.0m), (0m, 1.6m) })
            reports.Add(Report("GPA-Wise Ratio", $"{low.ToString(CultureInfo.InvariantCulture)}-{high.ToString(CultureInfo.InvariantCulture)}",
                results.Count(r => Num(Field(r, "aGpa")) >= low && (Num(Field(r, "aGpa")) < high || high == 4.0m))));
        foreach (var subject in results.SelectMany(r => (Field(r, "details") as JsonArray ?? []).OfType<JsonObject>()).GroupBy(d => Store.Text(d["subjectName"])))
            foreach (var grade in subject.GroupBy(d => Store.Text(d["grade"])))
                reports.Add(Report("Grade", grade.Key ?? "", grade.Count(), subject.Key));
        var level = Store.Text(Field(store.Of("general/studentclasses").FirstOrDefault(c => Store.Text(Field(c, "classId")) == classId) ?? [], "levelId"));
        return new JsonObject
        {
            ["academicOverViews"] = new JsonArray(
                Count("Total Class", store.Of("general/studentclasses").Count(c => Store.Text(Field(c, "levelId")) == level)),
                Count("Total Exam", store.Of("examination/examtypes").Count(t => Store.Text(Field(t, "levelId")) == level)),
                Count("Total Section", store.Of("general/studentsections").Count(s => Store.Text(Field(s, "classId")) == classId)),
                Count("Total Group", store.Of("general/groups").Count(g => Store.Text(Field(g, "classID")) == classId))),
            ["academicReports"] = new JsonArray([.. reports]),
        };
    }

    /// <summary>The subjects of a result with their totals and results (all, or those passed or failed: resultFilter P, F).</summary>
    private JsonArray ShortEvaluation(Dictionary<string, string> q)
    {
        var filter = q.GetValueOrDefault("resultFilter");
        var result = store.Of(Results).FirstOrDefault(r => Store.Text(Field(r, "masterId")) == q.GetValueOrDefault("masterId")) ?? [];
        return new([.. (Field(result, "details") as JsonArray ?? []).OfType<JsonObject>().Where(d => filter is not ("P" or "F") || Store.Text(d["result"])?[0].ToString() == filter)
            .Select(d => (JsonNode)new JsonObject { ["subjectId"] = d["subjectId"]?.DeepClone(), ["subjectName"] = d["subjectName"]?.DeepClone(), ["total"] = d["total"]?.DeepClone(), ["result"] = d["result"]?.DeepClone() })]);
    }

    /// <summary>The results named (by their master ids, else by class, section, exam type and year) marked published or issued as the request says.</summary>
    private JsonNode MarkResults(Route route, JsonObject request, string flag)
    {
        var q = request.Where(p => p.Value is JsonValue).ToDictionary(p => p.Key, p => Store.Text(p.Value) ?? "", StringComparer.OrdinalIgnoreCase);
        if (q.TryGetValue("ayearId", out var year)) q.TryAdd("yearId", year);
        var masters = (Field(request, "masterIds") as JsonArray ?? []).Select(Store.Text).ToHashSet();
        var marked = store.Filter(store.Of(Results), Results, q.Where(p => p.Key is not ("isPublished" or "isIssued")).ToDictionary(), out var applied)
            .Where(r => masters.Count == 0 || masters.Contains(Store.Text(Field(r, "masterId")))).ToList();
        if (applied == 0 && masters.Count == 0) marked = [];
        var value = Field(request, flag) is JsonValue given && given.GetValueKind() is JsonValueKind.True or JsonValueKind.False ? given.GetValue<bool>() : true;
        marked.ForEach(r => r[flag] = value);
        store.Put(route.Key, (JsonObject)request.DeepClone());
        return Result(marked.Count > 0, marked.Count > 0 ? $"{marked.Count} results updated" : "No result processed for this class");
    }

    /// <summary>
    /// An examination setup kept as a row per class of its classIds, each with that class as its classId, its only classId
    /// and its name, as the class's setup is asked for and the edit reads it.
    /// </summary>
    private JsonNode? KeepExaminationSetup(Route route, JsonObject setup, Dictionary<string, string> q) =>
        Save(route, new JsonArray([.. (Field(setup, "classIds") as JsonArray ?? []).Select(c => (int)Num(c)).Distinct().Select(classId =>
        {
            var row = (JsonObject)setup.DeepClone();
            (row[Store.Key(row, "classId") ?? "classId"], row[Store.Key(row, "classIds") ?? "classIds"]) = (classId, new JsonArray(classId));
            row[Store.Key(row, "className") ?? "className"] = Store.Text(Field(store.Of("general/studentclasses").FirstOrDefault(c => Store.Text(Field(c, "classId")) == $"{classId}") ?? [], "className"));
            return (JsonNode)row;
        })]), q);

    /// <summary>
    /// Each evaluation of the office with what the route keeps for it of the query's class, exam type and year, one with
    /// nothing kept being new (id 0, no full mark, not active) of that class, exam type, office and year.
    /// </summary>
    private JsonArray EvaluationsOfClass(Route route, Dictionary<string, string> q)
    {
        int Query(string name) => int.TryParse(q.GetValueOrDefault(name), out var n) ? n : 0;
        var kept = store.Filter(store.Of(route.Key), route.Key, new[] { "classId", "examTypeId", "officeId", "yearId" }.ToDictionary(f => f, f => q.GetValueOrDefault(f) ?? ""), out _);
        return new([.. store.Filter(store.Of("examination/evaluationsubject/evaluation"), "examination/evaluationsubject/evaluation", new Dictionary<string, string> { ["officeId"] = q.GetValueOrDefault("officeId") ?? "" }, out _)
            .Select(e => (JsonNode)(kept.LastOrDefault(k => Store.Text(Field(k, "evaluationId")) == Store.Text(Field(e, "evaluationId")))?.DeepClone() ?? new JsonObject
            {
                ["id"] = 0, ["evaluationId"] = Field(e, "evaluationId")?.DeepClone(), ["evaluationName"] = Store.Text(Field(e, "evaluationName")), ["classId"] = Query("classId"),
                ["examTypeId"] = Query("examTypeId"), ["officeId"] = Query("officeId"), ["yearId"] = Query("yearId"), ["fullMark"] = 0, ["isActive"] = false,
            }))]);
    }

    /// <summary>
    /// The evaluation marks the teacher entered for the class's students (of the section): per student with marks entered, a line per
    /// subject with its name and the last mark entered of each evaluation the class has set up for the exam type, as the text DetailData.
    /// </summary>
    private JsonObject EvaluationMarks(Dictionary<string, string> q)
    {
        const string entries = "examination/evaluationsubject/evaluationdetail";
        var setups = store.Filter(store.Of("examination/evaluationsubject"), "examination/evaluationsubject", new[] { "classId", "examTypeId", "officeId", "yearId" }.ToDictionary(f => f, f => q.GetValueOrDefault(f) ?? ""), out _);
        var exam = Named("examination/examtypes", "examTypeId", q.GetValueOrDefault("examTypeId"), "examType");
        var data = ClassStudents(q).Select(s => (Student: s, Marks: store.Filter(store.Of(entries), entries, new Dictionary<string, string>
            { ["studentId"] = Store.Text(Field(s, "studentId")) ?? "", ["officeId"] = q.GetValueOrDefault("officeId") ?? "", ["yearId"] = q.GetValueOrDefault("yearId") ?? "" }, out _)))
            .Where(m => m.Marks.Count > 0).Select(m => (JsonNode)new JsonObject
            {
                ["studentId"] = Field(m.Student, "studentId")?.DeepClone(), ["studentName"] = m.Student["studentName"]?.DeepClone(), ["className"] = m.Student["className"]?.DeepClone(),
                ["sectionName"] = m.Student["sectionName"]?.DeepClone(), ["rollNo"] = Store.Text(Field(m.Student, "rollNo")), ["examType"] = exam,
                ["detailData"] = new JsonArray([.. m.Marks.GroupBy(e => Store.Text(Field(e, "subjectId"))).Select(subject =>
                {
                    var line = new JsonObject { ["SubjectName"] = Store.Text(Field(store.Of("examination/subjects").FirstOrDefault(x => Store.Text(Field(x, "subjectId")) == subject.Key) ?? [], "subjectName")) };
                    foreach (var setup in setups)
                        line[Store.Text(Field(setup, "evaluationName")) ?? ""] = Store.Text(Field(subject.LastOrDefault(e => Store.Text(Field(e, "evaluationId")) == Store.Text(Field(setup, "evaluationId"))) ?? [], "evalNo"));
                    return (JsonNode)line;
                })]).ToJsonString(),
            });
        return new JsonObject { ["data"] = new JsonArray([.. data]) };
    }

    /// <summary>The derivations kept of the query's class, exam type and office for the year asked (aYearId), which a derivation keeps as its yearId.</summary>
    private JsonNode? Derivations(Route route, Dictionary<string, string> q) =>
        List(route, q.ToDictionary(p => p.Key.Equals("aYearId", StringComparison.OrdinalIgnoreCase) ? "yearId" : p.Key, p => p.Value, StringComparer.OrdinalIgnoreCase));
}
