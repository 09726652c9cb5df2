/*
 * Calls the app's own client classes against an API host started in memory by
 * WebApplicationFactory, and checks that what the examination screens save can be read back. xUnit
 * makes a new instance per test, so each test gets its own factory, which is disposed at the end.
 * Every read of Http creates a new client on that factory. ProcessAsync is the shared setup for
 * the result tests: it saves one student's English marks of theory 63 and practical 20 and runs
 * mark processing. The ledger, dashboard and filter assertions follow from that total of 83.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Allevik.Scoms.Shared.Dtos;
using Allevik.Scoms.Shared.Services.UgcReport;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Shared.Dtos.Scoms.UgcReport;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.Examinations;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Allevik.Scoms.Tests;

/// <summary>What the examination screens save and read back through the app's clients, against the API stand-in.</summary>
public class ExaminationApiTests : IDisposable
{
    private readonly WebApplicationFactory<Program> factory = new();
    private HttpClient Http => factory.CreateClient();

    public void Dispose() => factory.Dispose();

    [Fact]
    public async Task AClassPeriodEditedByItsPeriodIdIsRenamedInPlace()
    {
        // Saving a list with a period that has no PeriodId creates it, and the API assigns a
        // positive id, which is checked below.
        var periods = new ClassSubjectService(Http);
        await periods.SaveClassPeriodAsync([new StudentClassPeriodDto { PeriodName = "First Period", ClassId = 1 }]);
        var first = Assert.Single(await periods.GetClassPeriodListAsync(1));
        Assert.True(first.PeriodId > 0);

        first.PeriodName = "Period One";
        // Saved again through the single-item overload with its id set, the period is renamed, and
        // the list still holds one entry rather than a copy.
        await periods.SaveClassPeriodAsync(first);
        Assert.Equal("Period One", Assert.Single(await periods.GetClassPeriodListAsync(1)).PeriodName);
    }

    [Fact]
    public async Task AMarksDerivationIsListedForTheYearItWasSavedFor()
    {
        var derivations = new MarkDerivationClient(Http);
        // Theory percentage 25 for exam type 2 derived from exam type 1, for office 1, year 1 and
        // class 1.
        await derivations.SubmitMarkDerivationAsync([new DtoForMarkDerivation { ExamTypeId = 2, DExamTypeId = 1, ThPc = 25, OfficeId = 1, YearId = 1, ClassIds = [1] }]);

        Assert.Equal(25f, Assert.Single(await derivations.GetMarkDerivationAsync(1, 2, 1, 1)).ThPc);
        // Only the third argument changes from 1 to 2, and then nothing is listed; per the test
        // name, that argument selects the year.
        Assert.Empty(await derivations.GetMarkDerivationAsync(1, 2, 2, 1));
    }

    [Fact]
    public async Task TheEvaluationReportListsTheEvaluationMarksTheTeacherEntered()
    {
        var entry = new EvaluationSubjectService(Http);
        // The entry list for the seeded class holds one student, whose first two evaluations get 8
        // and 17 before saving.
        var sita = Assert.Single(await entry.GetEvaluationEntryAsync(2, 1, 1, 1, 1, 1));
        (sita.EvaluationDetails[0].EvalNo, sita.EvaluationDetails[1].EvalNo) = (8, 17);
        await entry.SubmitEvaluationEntryAsync([sita]);

        var report = Assert.Single((await new EvaluationService(Http).GetStudentEvaluationMarksAsync(1, 1, 2, 1, 1)).Data);
        Assert.Equal(("Sita Parent", "1", "Final Examination"), (report.StudentName, report.RollNo, report.ExamType));
        // DetailData is a JSON string with one object per subject, keyed by evaluation name and
        // holding the marks as strings, so the exact text is compared.
        Assert.Equal("""[{"SubjectName":"English","Class Test":"8","Project Work":"17"}]""", report.DetailData);
    }

    [Fact]
    public async Task BoardMarksListTheClassesStudentsAndKeepTheMarksEntered()
    {
        var board = new UgcReportClient(Http);
        var english = await board.GetBoardStudentMarksAsync(1, 1, 1, 2, 1);
        var sita = Assert.Single(english.BoardStudentMarks);
        // The English sheet lists one student for subject 1, and the sheet itself carries a theory
        // full mark of 75.
        Assert.Equal(("Sita Parent", 1, 75m), (sita.StudentName, sita.SubjectId, english.TheoryFm));

        (sita.TheoryMark, sita.PracticalMark) = (60, 20);
        Assert.True((await board.SubmitBoardStudentMarksAsync(english)).IsSuccess);
        Assert.Equal((60m, 20m), (await board.GetBoardStudentMarksAsync(1, 1, 1, 2, 1)).BoardStudentMarks.Select(m => (m.TheoryMark, m.PracticalMark)).Single());
        // Asking with 2 as the last argument returns the student with a theory mark of 0, so the
        // marks saved above belong only to the selection made with 1.
        Assert.Equal(0m, Assert.Single((await board.GetBoardStudentMarksAsync(1, 1, 1, 2, 2)).BoardStudentMarks).TheoryMark);
    }

    /// <summary>Sita's English marks of the Final Examination entered and her result processed (attendance derived or manual).</summary>
    private async Task ProcessAsync(bool attendanceDerived)
    {
        var marks = new MarkProcessingClient(Http);
        // Theory 63 plus practical 20 gives the total of 83 that the ledger tests expect.
        await marks.SubmitMarkAsync(new DtoForStudentMarkEntry { ClassId = 1, SectionId = 1, SubjectId = 1, ExamTypeId = 2, StudentsMarks = [new() { StudentId = 1, TheoryMark = 63, PracticalMark = 20 }] });
        // AttendanceDerived switches where the result's attendance comes from; the attendance test
        // below shows both cases.
        Assert.True((await marks.MarkProcessingAsync(new DtoForMarkProcessing { OfficeId = 1, ClassId = 1, SectionId = 1, ExamTypeId = 2, AyearId = 1, AttendanceDerived = attendanceDerived })).IsSuccess);
    }

    [Fact]
    public async Task AManualResultTakesTheExamAttendanceSaved()
    {
        await new SchoolAttendanceClient(Http).SubmitAttendanceAsync([new DtoForSchoolAttendance { StudentId = 1, ClassId = 1, ExamTypeId = 2, AyearId = 1, OfficeId = 1, SchoolDays = 60, PresentDays = 55 }]);
        var evaluations = new EvaluationService(Http);

        await ProcessAsync(attendanceDerived: false);
        // With attendance not derived, the result keeps the 60 school days and 55 present days
        // saved above.
        Assert.Equal((60, 55), (await evaluations.GetEvaluationDashAsync(1, 1, 2, 1, 1)).Select(r => (r.SchoolDays, r.PresentDays)).Single());
        await ProcessAsync(attendanceDerived: true);
        // Reprocessed with attendance derived, the same single row shows 0 and 0 instead of the
        // saved figures, and processing twice still leaves one row.
        Assert.Equal((0, 0), (await evaluations.GetEvaluationDashAsync(1, 1, 2, 1, 1)).Select(r => (r.SchoolDays, r.PresentDays)).Single());
    }

    [Fact]
    public async Task AdmitCardsAreOnePerStudentAndTheyAndTheGradeSheetCarryTheSymbolNumberGiven()
    {
        var symbols = new SymbolNoClient(Http);
        var sita = Assert.Single((await symbols.GetSymbolNoAsync(1, 1, 2, 1, 1))!);
        (sita.SymbolNo, sita.CH) = ("20810026", "P");
        await symbols.SubmitSymbolNoAsync([sita]);

        var routines = new ExamRoutineService(Http);
        // The routine for the class must hold more than one entry before the admit cards are read.
        Assert.True((await routines.ExamRoutineListAsync(1, 1, 2, 1)).Count > 1);
        var card = Assert.Single(await routines.AdmitCardsAsync(1, 1, 2, 1, 1));
        // The admit card pairs the saved symbol number and CH with the student's parent name and
        // mobile number.
        Assert.Equal(("Sita Parent", "20810026", "P", "Pawan Parent", "9800000003"), (card.StudentName, card.ExamSymbolNo, card.Ch, card.ParentName, card.MobileNo));

        await ProcessAsync(attendanceDerived: true);
        // The grade sheet is serialised and reparsed as JSON. Its first item's ResultData is
        // itself a JSON string, which is parsed again to reach the data array and its
        // ExamSymbolNo.
        var sheet = JsonNode.Parse(System.Text.Json.JsonSerializer.Serialize(await new EvaluationService(Http).GetStudentEvaluationAsync(2, 1, 1, 1, 1, true, 0)))![0]!["ResultData"]!.GetValue<string>();
        Assert.Equal("20810026", (string?)JsonNode.Parse(sheet)!["data"]![0]!["ExamSymbolNo"]);
    }

    [Fact]
    public async Task TheLedgerOfTheExamTypesAskedHasARowPerStudentProcessedAndAddsNoResult()
    {
        await ProcessAsync(attendanceDerived: true);
        var evaluations = new EvaluationService(Http);
        // The client returns the raw response typed as object, so it is cast to
        // HttpResponseMessage to read its body.
        var answer = (HttpResponseMessage)await evaluations.GetStudentEvaluationLedgerAsync(new DtoForMultipleExamLedgerRequest { ExamTypeIds = [2], ClassId = 1, SectionId = 1, OfficeId = 1, YearId = 1 });

        // Read as the Results screen reads it.
        var ledger = JsonSerializer.Deserialize<List<BulkResultJsonObject>>(await answer.Content.ReadAsStringAsync())![0].ResultData;
        var sita = Assert.Single(JsonSerializer.Deserialize<MarkLedgersWrapperDto>(ledger)!.Data);
        // 83 is 63 plus 20; the expected average GPA is 3.6 and the result is Pass.
        Assert.Equal(("Sita Parent", 83d, 3.6d, "Pass"), (sita.StudentName, sita.TotalMarks, sita.AGpa, sita.Result));
        Assert.Equal(83d, Assert.Single(Assert.Single(sita.Details).SubjectMarks).Total);
        // Reading the ledger leaves the dashboard with its one processed row.
        Assert.Single(await evaluations.GetEvaluationDashAsync(1, 1, 2, 1, 1));
    }

    [Fact]
    public async Task TheResultFilterNarrowsByResultPublishGpaAndDues()
    {
        await ProcessAsync(attendanceDerived: true);
        // Each call starts from a new base filter for the processed class and exam type and
        // applies one change, so no setting carries over between assertions.
        Task<List<DtoForEvaluationDash>> FilterAsync(Action<DtoForEvaluationFilter> set)
        {
            var filter = new DtoForEvaluationFilter { YearId = 1, OfficeId = 1, ClassId = 1, SectionId = 1, ExamTypeId = 2 };
            set(filter);
            return new EvaluationService(Http).StudentsEvaluationsFilterAsync(filter);
        }

        // All the filters together still match the processed student: passed, unpublished, GPA at
        // least 3.6 and no dues.
        Assert.Single(await FilterAsync(f => (f.ResultFilter, f.PublishFilter, f.GpaFilterType, f.GpaFilter.FromGpa, f.DueFilterType) = (ResultFilter.Pass, PublishFilterType.Unpublished, FilterType.GreaterThanOrEqualTo, 3.6m, FilterType.DueAmountZero)));
        Assert.Empty(await FilterAsync(f => f.ResultFilter = ResultFilter.Fail));
        Assert.Empty(await FilterAsync(f => f.PublishFilter = PublishFilterType.Published));
        // GPA strictly greater than 3.6 excludes a student whose GPA is exactly 3.6, while the
        // at-least filter above keeps her.
        Assert.Empty(await FilterAsync(f => (f.GpaFilterType, f.GpaFilter.FromGpa) = (FilterType.GreaterThan, 3.6m)));
        // Any due above 0 excludes the student, who has none.
        Assert.Empty(await FilterAsync(f => (f.DueFilterType, f.DueFilter.StartAmount) = (FilterType.GreaterThan, 0)));
    }
}
