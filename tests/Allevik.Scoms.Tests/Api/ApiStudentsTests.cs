/*
 * Tests that the host composes the student and parent screens' answers from what the app saved:
 * parents with addresses built from their area ids, attendance, bus stops, documents, day scholar
 * or boarder history and status changes. Each test saves through an app client or raw JSON, then
 * reads through the client that screen uses. The shared registration helper adds a second student
 * with a new parent so that tests see one seeded and one registered record. Dates are compared
 * with the current Nepali date, computed once as text.
 */
using System.Net.Http.Json;
using CYRODEX.Client.Services.Examination;
using CYRODEX.Client.Services.General;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Microsoft.AspNetCore.Mvc.Testing;
using NepDate;

namespace Allevik.Scoms.Tests;

/// <summary>The stand-in's answers of the students' and parents' screens, composed from what the app saved, through the app's clients.</summary>
public class ApiStudentsTests : IDisposable
{
    /// <summary>
    /// A new factory for each test instance, so each test starts from the seed.
    /// </summary>
    private readonly WebApplicationFactory<Program> factory = new();
    /// <summary>
    /// Each read builds a new client over the same host.
    /// </summary>
    private HttpClient Http => factory.CreateClient();
    /// <summary>
    /// Computed once when the class loads, so a run that crosses midnight can compare against the
    /// previous day's date.
    /// </summary>
    private static readonly string Today = NepaliDate.Now.ToString();

    /// <summary>
    /// Disposing the factory stops the host built for this test.
    /// </summary>
    public void Dispose() => factory.Dispose();

    /// <summary>Ram registered with a new parent, Hari, whom the form sends with his area ids only.</summary>
    private Task RegisterRamAsync() => new StudentInfoesClient(Http).InsertAsync(new DtoForStudentRegistration
    {
        StudentInfoes = new() { FirstName = "Ram", LastName = "Thapa", OfficeId = 1 },
        StudentDetails = new() { ClassId = 1, SectionId = 1, ShiftId = 1, AYearId = 1 },
        StudentParent = new() { PFirstName = "Hari", PLastName = "Thapa", MobileNo = "9841200001", ZoneID = 3, DistrictID = 27, VdcID = 1, WardNo = 5 },
    });

    /// <summary>
    /// The registered parent is listed after the seeded one, and each address is built from area
    /// names as "local body-ward, district, zone".
    /// </summary>
    [Fact]
    public async Task AParentRegisteredWithAStudentIsListedInItsOfficeAndYearWithTheAddressOfItsAreas()
    {
        await RegisterRamAsync();

        var parents = await new ParentClient(Http).ParentDashboardAsync("C", 1, 1);
        // The new parent's ward 5 and area ids are turned into names; only the ids were sent.
        Assert.Equal([("Pawan Parent", "Kathmandu Metropolitan City-10, Kathmandu, Bagmati Province"), ("Hari Thapa", "Kathmandu Metropolitan City-5, Kathmandu, Bagmati Province")],
            parents.Select(p => (p.FatherName, p.Address)));
    }

    /// <summary>
    /// Every way the app reads a parent (by mobile number, by id, through its student, and the
    /// parent-with-students profile) answers the area names for the stored ids.
    /// </summary>
    [Fact]
    public async Task AParentKeptWithAreaIdsIsAnsweredWithTheirNames()
    {
        await RegisterRamAsync();

        var parents = new DtoForParent[] { await new ParentClient(Http).ParentProfileAsync("9841200001"), await new ParentClient(Http).ParentProfileAsync(2),
            (await new StudentInfoesClient(Http).GetStudentInfoAsync(2)).Parent! };
        var profile = await new ParentClient(Http).ParentWithStudentsProfileAsync(2);
        Assert.All(parents.Select(p => (p.VdcName, p.DistrictName, p.ZoneName)).Append((profile.VdcName, profile.DistrictName, profile.ZoneName)),
            names => Assert.Equal(("Kathmandu Metropolitan City", "Kathmandu", "Bagmati Province"), names));
    }

    /// <summary>
    /// A scan that stores only the class still counts the student in her section's attendance.
    /// </summary>
    [Fact]
    public async Task AStudentScannedInCountsInTheExamAttendanceOfHerSection()
    {
        // The scanner keeps her class and no section.
        await new AttendanceClient(Http).StudentsInAttendance([new DtoForAttendance { StudentID = 1, BsDate = Today, InTime = "08:00:00", ClassId = 1, OfficeId = 1, YearId = 1 }]);

        // Today[..8] + "01" keeps the first eight characters of today's date and sets the day to
        // 01, so the range runs from the start of the month to today when the date ends in a
        // two-digit day.
        var sita = Assert.Single((await new SchoolAttendanceClient(Http).GetSchoolAttendanceAsync(Today[..8] + "01", Today, 1, 1, 1, 1))!);
        // The one scanned day counts as one school day with one day present.
        Assert.Equal((1, 1), (sita.SchoolDays, sita.PresentDays));
    }

    /// <summary>
    /// A stop added to a route is answered with the stop's name under both fields.
    /// </summary>
    [Fact]
    public async Task ARoutesStopsCarryTheirStopsName()
    {
        await Http.PostAsJsonAsync("general/api/1/BusStop/submitbusstop", new DtoForBusStop { BusStopName = "Chabahil" });
        await new BusRouteStopClient(Http).SubmitBusRouteStopAsync([new DtoForBusRouteStop { RouteId = 3, BusStopId = 1 }]);

        // Route 3 must list only the stop just added.
        var stop = Assert.Single((await new BusRouteStopClient(Http).BusStopsByRouteAsync(3))!);
        Assert.Equal(("Chabahil", "Chabahil"), (stop.BusRouteStop, stop.BusStopName));
    }

    /// <summary>
    /// A file uploaded with a student document request is listed among that student's documents,
    /// dated today and naming the staff member who uploaded it.
    /// </summary>
    [Fact]
    public async Task AStudentsDocumentsAreTheFilesUploadedForHerAndHerAcademicDetailsNameTheirYear()
    {
        // Her Documents tab's upload: the file beside its request.
        var form = new MultipartFormDataContent { { new ByteArrayContent([1, 2, 3]), "\"files\"", "birth.pdf" },
            { new StringContent(System.Text.Json.JsonSerializer.Serialize(new DtoForFileUpload { RequestFor = FileRequestFor.Student, SubRequestType = FileSubRequestType.StudentDocuments,
                Value = "1", Description = "Birth certificate", UpdatedBy = 1, ShowStudentProfile = true })), "uploadRequest" } };
        // The upload body holds the file part and the request JSON under "uploadRequest"; Value
        // "1" is the student id.
        await new StorageClient(Http).UploadFileAsync(form);

        var document = Assert.Single(await new StudentInfoesClient(Http).GetDocumentsAsync(1));
        // UpdatedBy 1 is answered as a staff name, and the save date is today's Nepali date.
        Assert.Equal((1, "Birth certificate", Today, "Tara Teacher", true), (document.StudentId, document.Description, document.SaveDate, document.UpdatedBy, document.ShowStudentProfile));
        Assert.EndsWith("/birth.pdf", document.DocUrl);
        // The second student has no documents, so the Value picks the student.
        Assert.Empty(await new StudentInfoesClient(Http).GetDocumentsAsync(2));
        // The academic detail names its year as text resolved from the year id.
        Assert.Equal("2083", Assert.Single(await new StudentInfoesClient(Http).GetAcademicDetailsAsync(1)).Year);
    }

    /// <summary>
    /// The history lists the newest period first; each change closes the open period with today's
    /// date as its ToDate.
    /// </summary>
    [Fact]
    public async Task ADsbrResetComesFirstInTheHistoryAndClosesThePeriodItFollows()
    {
        var students = new StudentInfoesClient(Http);
        foreach (var dsBr in new[] { "Boarder", "Day Scholar" })
            await students.UpdateScholarTypeAsyc(new DtoForUpdateDsBr { StudentId = 1, DsBr = dsBr, LastUpdatedBy = 1, OfficeId = 1, YearId = 1 });

        // The first change closes nothing open and adds an open row that the second change then
        // closes with today's date, so the second change's row is the only one with an empty
        // ToDate; the seeded period stays last.
        Assert.Equal([("Day Scholar", Today, "", "Tara Teacher"), ("Boarder", Today, Today, "Tara Teacher"), ("Day Scholar", "2082-01-01", "2082-03-31", "Asha Admin")],
            (await students.GetDsBrHistoryAsync(1)).Select(h => (h.DsBr, h.FromDate, h.ToDate, h.UpdatedBy)));
    }

    /// <summary>
    /// A status change is stored on the student's detail row for that year.
    /// </summary>
    [Fact]
    public async Task AStatusUpdateIsKeptOnTheDetailsOfItsYear()
    {
        var students = new StudentInfoesClient(Http);
        await students.UpdateStudentStatusAsync(new DtoForUpdateStudentStatus { StudentID = 1, YearId = 1, IsActive = "I", Reason = "Moved away", DropDate = Today });

        // The student has one detail row, and it now carries the status and reason sent.
        var detail = Assert.Single((await students.GetStudentInfoAsync(1)).StudentDetails);
        Assert.Equal(("I", "Moved away"), (detail.IsActive, detail.Reason));
    }

    /// <summary>
    /// The registered student's detail names its class and section from their ids.
    /// </summary>
    [Fact]
    public async Task ARegisteredStudentsDetailsNameHerClassAndSection()
    {
        await RegisterRamAsync();

        // Student id 2 is the one registered by the helper.
        var detail = Assert.Single((await new StudentInfoesClient(Http).GetStudentInfoAsync(2)).StudentDetails);
        Assert.Equal(("One", "A"), (detail.ClassName, detail.SectionName));
    }

    /// <summary>
    /// A scan stored with no section or group still places the student in the daily attendance of
    /// her group.
    /// </summary>
    [Fact]
    public async Task AScannedStudentIsInHerGroupsDailyAttendanceWithHerInTime()
    {
        // The scanner keeps her class and no section or group.
        await new AttendanceClient(Http).StudentsInAttendance([new DtoForAttendance { StudentID = 1, BsDate = Today, InTime = "08:00:00", ClassId = 1, OfficeId = 1, YearId = 1 }]);

        // The stored attendance row has a positive id and keeps the scan's in-time.
        var sita = Assert.Single((await new AttendanceClient(Http).GetDailyAttendanceAsync(1, Today, 1, 1, 1, 1))!);
        Assert.True(sita.AttendanceId > 0);
        Assert.Equal("08:00:00", sita.InTime);
    }

    /// <summary>
    /// Punch In sends every student; a student already scanned keeps the stored time and staff,
    /// while the others are added with the values sent.
    /// </summary>
    [Fact]
    public async Task PunchInKeepsAScannedStudentsDayAsItWasAndAddsTheOthers()
    {
        await RegisterRamAsync();
        var attendance = new AttendanceClient(Http);
        await attendance.StudentsInAttendance([new DtoForAttendance { StudentID = 1, BsDate = Today, InTime = "08:00:00", InBy = 2, Status = AttendanceStatusType.Present, ClassId = 1, OfficeId = 1, YearId = 1 }]);

        // The teacher's Punch In sends the whole list, each row Present with her and the punch-in time.
        var list = (await attendance.GetDailyAttendanceAsync(1, Today, 1, 1, 0, 1))!;
        // Every row of the list, including the scanned one, is changed to the punch-in values
        // before sending.
        list.ForEach(a => (a.Status, a.InTime, a.InBy) = (AttendanceStatusType.Present, "09:00:00", 3));
        await attendance.StudentsInAttendance(list);

        // Student 1 still shows the 08:00 scan by staff 2; student 2 gets 09:00 by staff 3.
        Assert.Equal([(1, "08:00:00", 2), (2, "09:00:00", 3)], (await attendance.GetDailyAttendanceAsync(1, Today, 1, 1, 0, 1))!.Select(a => (a.StudentID, a.InTime, a.InBy)));
    }

    /// <summary>
    /// Setting the status to "D" for the year removes the student from that year's daily attendance
    /// list.
    /// </summary>
    [Fact]
    public async Task AStudentSetInactiveInTheYearIsNotInItsDailyAttendance()
    {
        await new StudentInfoesClient(Http).UpdateStudentStatusAsync(new DtoForUpdateStudentStatus { StudentID = 1, YearId = 1, IsActive = "D", Reason = "Moved away", DropDate = Today });

        Assert.Empty((await new AttendanceClient(Http).GetDailyAttendanceAsync(1, Today, 1, 1, 1, 1))!);
    }
}
