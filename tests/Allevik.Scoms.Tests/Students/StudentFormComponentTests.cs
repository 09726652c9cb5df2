/*
 * Walks the admission form tab by tab, through studentInfo, studentAcademicInfo and parentsInfo to
 * the address step whose Next reads Save, and checks that each Next or Save reports the first
 * missing field as the latest error toast. Fields with plain inputs are typed in; the rest are set
 * on the component instance inside InvokeAsync, so the change runs on the renderer's dispatcher.
 * NewStudentFormOfHariAsync fills the personal and academic tabs in one step for the saving tests.
 * The requests recorded in Sent, together with reads back through the API, show what Save stored.
 * Addresses answers the address search from two fixed entries, so each autocomplete pick is known.
 */
using System.Net.Http.Json;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Services;
using Allevik.Scoms.Students.Components.StudentProfile;
using Bunit;
using CYRODEX.Shared.Scoms;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

/// <summary>The admission form: each step checks its fields before the next opens; Save registers the student.</summary>
public class StudentFormComponentTests : SignedInScreenTest
{
    public StudentFormComponentTests()
    {
        // The shared palette is set only when no earlier test has set it.
        ScomsConfig.ColorPalette ??= new ColorPalette();
    }

    [Fact]
    public async Task NextShowsTheFirstMissingFieldOfTheStepAndPrevGoesBack()
    {
        await SignInAsync("admin", "Admin@123");
        var form = Render<StudentFormComponent>(p => p.Add(x => x.DialogTitle, "New Student"));
        form.WaitForAssertion(() => form.Find("input[placeholder='First Name']"));
        // Next on the empty first tab reports First Name, the first field checked.
        Button(form, "Next").Click();
        // LastOrDefault, because no error toast may exist before the check runs.
        form.WaitForAssertion(() => Assert.Equal("First Name is required", Toasts.Errors.LastOrDefault()));

        form.Find("input[placeholder='First Name']").Input("Hari");
        form.Find("input[placeholder='Last Name']").Input("Thapa");
        // The change event is raised after the input event; after it the parent's last name reads
        // Thapa, which is checked once the tab moves on.
        form.Find("input[placeholder='Last Name']").Change("Thapa");
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Assert.Equal("Date of Birth is required", Toasts.Errors.Last()));
        // Date of birth and gender are set on the instance inside InvokeAsync so the re-render
        // runs on the dispatcher.
        await form.InvokeAsync(() => { form.Instance.StudentInfoes.Dob = "2070-01-01"; form.Instance.StudentInfoes.Gender = "Male"; });
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Assert.Equal("Scholarship is required", Toasts.Errors.Last()));
        // Set directly on the instance; the value is read by the next Next click's check.
        form.Instance.StudentDetails.FreeId = 1;
        // The student's own number may stay blank, but not be wrong.
        form.Find("input[placeholder=\"Student's Contact No.\"]").Input("12");
        Button(form, "Next").Click();
        // A two-digit number is refused, while the ten-digit one below passes.
        form.WaitForAssertion(() => Assert.Equal("Phone Number is not valid", Toasts.Errors.Last()));
        form.Find("input[placeholder=\"Student's Contact No.\"]").Input("9812345678");
        Button(form, "Next").Click();
        // Once every check passes, the form moves to the academic tab.
        form.WaitForAssertion(() => Assert.Equal("studentAcademicInfo", form.Instance.ActiveTabId));
        Assert.Equal("Thapa", form.Instance.ParentDetails.PLastName);

        Button(form, "Next").Click();
        // The academic tab checks Class first.
        form.WaitForAssertion(() => Assert.Equal("Class is required", Toasts.Errors.Last()));
        Button(form, "Prev").Click();
        // Back on the first tab, Prev is disabled.
        form.WaitForAssertion(() => Assert.Equal(("studentInfo", true), (form.Instance.ActiveTabId, form.Instance.PrevButtonDisabled)));
    }

    [Fact]
    public async Task SavingTheLastStepRegistersTheStudentWithParentAndAddress()
    {
        var form = await NewStudentFormOfHariAsync();
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Assert.Equal("studentAcademicInfo", form.Instance.ActiveTabId));
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Assert.Equal("parentsInfo", form.Instance.ActiveTabId));
        Button(form, "Next").Click();
        // Empty parent details fail first on the father's first name.
        form.WaitForAssertion(() => Assert.Equal("Father's First Name is required", Toasts.Errors.LastOrDefault()));
        await form.InvokeAsync(() =>
        {
            var p = form.Instance.ParentDetails;
            (p.PFirstName, p.PLastName, p.MobileNo, p.MFirstName, p.MLastName, p.MMobileNo) = ("Ram", "Thapa", "9801234567", "Sita", "Thapa", "9801234568");
        });
        Button(form, "Next").Click();
        // That Next reaches the address step, where the button turns into Save, so the click is
        // retried until Save renders.
        form.WaitForAssertion(() => Button(form, "Save").Click());
        form.WaitForAssertion(() => Assert.Equal("Permanent Address is required", Toasts.Errors.LastOrDefault()));
        // A failed check sends nothing, so no insert request is recorded.
        Assert.DoesNotContain(Sent, s => s.Contains("studentinfoes/insert"));

        // Setting the three permanent address ids satisfies the address check.
        await form.InvokeAsync(() => (form.Instance.ParentDetails.ZoneID, form.Instance.ParentDetails.DistrictID, form.Instance.ParentDetails.VdcID) = ((short)1, (short)2, (short)3));
        Button(form, "Save").Click();
        form.WaitForAssertion(() => Assert.Contains("Student registered successfully", Toasts.Successes));
        // Registration is an insert request to the student info API.
        Assert.Contains("POST /scomsinfo/api/1/studentinfoes/insert", Sent);
    }

    [Fact]
    public async Task AnEditedStudentIsSavedWithTheAddressDetailsOfItsParentsAddress()
    {
        await SignInAsync("admin", "Admin@123");
        // The stubbed address client answers GetAddressAsync with one address, id 1, whose
        // GeneratedNumber 1001 is what the save should store.
        RecordingStub.Add<CYRODEX.Client.Interface.General.IAddressClient>(Services, s => s.Results["GetAddressAsync"] = new List<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress>
        {
            new() { Id = 1, VdcId = 1, DistrictId = 27, ZoneId = 3, DistrictName = "Kathmandu", Address = "Kathmandu Metropolitan City, Kathmandu, Bagmati Province", GeneratedNumber = "1001" },
        });
        // Student 1's parent is stored with zone 3 and district 27, the same as the stubbed
        // address, so the edit form can match the two.
        await Api.CreateClient().PutAsJsonAsync("scomsinfo/api/1/studentinfoes/updateparent", new
        {
            studentId = 1, zone = new[] { new { id = 3 } }, tZone = new[] { new { id = 3 } }, district = new[] { new { id = 27, districtName = "Kathmandu" } },
        });
        var form = Render<StudentFormComponent>(p => p.Add(x => x.Id, 1).Add(x => x.EditStudentFromProfile, true).Add(x => x.DialogTitle, "Edit Student"));
        // The form loads the parent and picks address 1 as the permanent address before any click.
        form.WaitForAssertion(() => Assert.Equal(1, form.Instance.SelectedPermanentAddress?.Id));

        // The profile's edit form: Next past the personal and parent details, then Save.
        form.WaitForAssertion(() => Button(form, "Next").Click());
        form.WaitForAssertion(() => Assert.Equal("parentsInfo", form.Instance.ActiveTabId));
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Button(form, "Save").Click());

        form.WaitForAssertion(() => Assert.Contains("Student updated successfully", Toasts.Successes));
        var parent = await Api.CreateClient().GetFromJsonAsync<DtoForParent>("scomsinfo/api/1/studentinfoes/studentparentdetail?studentId=1");
        // The saved parent keeps the matched address's GeneratedNumber as its address details.
        Assert.Equal("1001", parent!.StudentAddressDetails);
    }

    [Fact]
    public async Task ANewStudentKeepsTheTemporaryAddressDetailsAfterThePermanentAddressIsCorrected()
    {
        // Registered before rendering, so the form resolves this client for its searches.
        Services.AddSingleton<CYRODEX.Client.Interface.General.IAddressClient>(new Addresses());
        var form = await NewStudentFormOfHariAsync();
        await form.InvokeAsync(() =>
        {
            var p = form.Instance.ParentDetails;
            (p.PFirstName, p.PLastName, p.MobileNo, p.MFirstName, p.MLastName, p.MMobileNo) = ("Ram", "Thapa", "9801234599", "Sita", "Thapa", "9801234598");
        });
        // The filled form starts on the first tab; three Next clicks reach the address step.
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Assert.Equal("studentAcademicInfo", form.Instance.ActiveTabId));
        Button(form, "Next").Click();
        form.WaitForAssertion(() => Assert.Equal("parentsInfo", form.Instance.ActiveTabId));
        Button(form, "Next").Click();
        // NextButtonText turns to Save on the last step.
        form.WaitForAssertion(() => Assert.Equal("Save", form.Instance.NextButtonText));

        // Kathmandu picked (the temporary address takes it too), then the permanent address retyped and Lalitpur picked.
        var permanent = form.FindComponents<Allevik.Scoms.Shared.Components.AutoComplete.ScomsAutoComplete<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress, CYRODEX.Shared.Dtos.Address.DtoFoGetAddress>>()[0];
        // Typing Kathmandu leaves a single match, which is picked, and the temporary address takes
        // it as well.
        await form.InvokeAsync(() => permanent.Instance.OnInput.InvokeAsync("Kathmandu"));
        await form.InvokeAsync(() => permanent.Instance.SelectedValueChanged.InvokeAsync(form.Instance.PermanentAddresses.Single()));
        // Typing L, then Lalitpur, narrows the search to the Lalitpur entry alone; picking it
        // changes only the permanent address.
        await form.InvokeAsync(() => permanent.Instance.OnInput.InvokeAsync("L"));
        await form.InvokeAsync(() => permanent.Instance.OnInput.InvokeAsync("Lalitpur"));
        await form.InvokeAsync(() => permanent.Instance.SelectedValueChanged.InvokeAsync(form.Instance.PermanentAddresses.Single()));
        Button(form, "Save").Click();

        form.WaitForAssertion(() => Assert.Contains("Student registered successfully", Toasts.Successes));
        var parents = await Api.CreateClient().GetFromJsonAsync<List<DtoForParent>>("scomsinfo/api/1/Parents/parents");
        // The parent is found among all stored parents by a father's mobile number no other test
        // uses.
        var parent = Assert.Single(parents!, p => p.MobileNo == "9801234599");
        // The permanent address holds Lalitpur's 2002, and the temporary one keeps Kathmandu's
        // 1001.
        Assert.Equal(("2002", "1001"), (parent.StudentAddressDetails, parent.TStudentAddressDetail));
    }

    /// <summary>The admin's New Student form with Hari Thapa's personal and academic details entered.</summary>
    private async Task<IRenderedComponent<StudentFormComponent>> NewStudentFormOfHariAsync()
    {
        await SignInAsync("admin", "Admin@123");
        var form = Render<StudentFormComponent>(p => p.Add(x => x.DialogTitle, "New Student"));
        form.WaitForAssertion(() => form.Find("input[placeholder='First Name']"));
        await form.InvokeAsync(() =>
        {
            // Personal and academic fields are set straight on the instance, skipping the
            // per-field checks the first test walks through.
            var f = form.Instance;
            (f.StudentInfoes.FirstName, f.StudentInfoes.LastName, f.StudentInfoes.Dob, f.StudentInfoes.Gender, f.StudentInfoes.PhoneNo) = ("Hari", "Thapa", "2070-01-01", "Male", "9812345678");
            (f.StudentDetails.FreeId, f.StudentDetails.ClassId, f.StudentDetails.GroupId) = (1, 1, 1);
            // The shift and section are set as one object.
            f.ShiftSection = new DtoForShiftSection { ShiftId = 1, SectionId = 1 };
        });
        return form;
    }

    /// <summary>The address search: a new list of the addresses holding the text at each call.</summary>
    private sealed class Addresses : CYRODEX.Client.Interface.General.IAddressClient
    {
        private static List<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress> All() =>
        [
            new() { Id = 1, VdcId = 1, DistrictId = 27, ZoneId = 3, Address = "Kathmandu Metropolitan City, Kathmandu, Bagmati Province", GeneratedNumber = "1001" },
            new() { Id = 2, VdcId = 2, DistrictId = 25, ZoneId = 3, Address = "Lalitpur Metropolitan City, Lalitpur, Bagmati Province", GeneratedNumber = "2002" },
        ];
        /// <summary>
        /// Contains is ordinal and case-sensitive, so "L" matches only the Lalitpur entry.
        /// </summary>
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress>> GetAddressAsync(string searchText) => Task.FromResult(All().Where(a => a.Address.Contains(searchText)).ToList());
        /// <summary>
        /// Without search text, both entries are returned.
        /// </summary>
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoFoGetAddress>> GetAddressAsync() => Task.FromResult(All());
        /// <summary>
        /// The state, district and municipality lists come back empty.
        /// </summary>
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoForGetAllStates>> GetAllStatesAsync() => Task.FromResult(new List<CYRODEX.Shared.Dtos.Address.DtoForGetAllStates>());
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoForGetAllDistricts>> GetAllDistrictsAsync() => Task.FromResult(new List<CYRODEX.Shared.Dtos.Address.DtoForGetAllDistricts>());
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoForGetDistrictsByState>> GetDistrictsByStateAsync(int stateId) => Task.FromResult(new List<CYRODEX.Shared.Dtos.Address.DtoForGetDistrictsByState>());
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoForGetAllMunicipalities>> GetAllMunicipalitiesAsync() => Task.FromResult(new List<CYRODEX.Shared.Dtos.Address.DtoForGetAllMunicipalities>());
        public Task<List<CYRODEX.Shared.Dtos.Address.DtoForMunicipalitiesByDistrict>> GetMunicipalitiesByDistrictAsync(int districtId) => Task.FromResult(new List<CYRODEX.Shared.Dtos.Address.DtoForMunicipalitiesByDistrict>());
    }

    /// <summary>
    /// Takes the first button with the text, without waiting and without skipping disabled ones;
    /// callers wrap it in WaitForAssertion wherever the button may not have rendered yet.
    /// </summary>
    private static AngleSharp.Dom.IElement Button(IRenderedComponent<StudentFormComponent> form, string text) =>
        form.FindAll("button").First(b => b.TextContent.Trim() == text);
}
