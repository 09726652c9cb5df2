using Allevik.OnBoarding.Components.Students;
using Bunit;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.Shared.Scoms.StudentEntrance;

namespace Allevik.Scoms.Tests;

public class OnBoardingScreensTests : SignedInScreenTest
{
    [Fact]
    public async Task EntranceFormChecksRequiredFieldsSavesAndTheListShowsTheApplicant()
    {
        await SignInAsync("admin", "Admin@123");
        Store("officeDetails", new DtoForOfficeDetail());
        bool? closed = null;

        var empty = Render<OnBoardingForm>(p => p.Add(x => x.OnClose, (bool saved) => closed = saved));
        Loaded(empty);
        Save(empty);
        empty.WaitForAssertion(() => Assert.Equal("First Name is required", Toasts.Errors.Single()));
        Assert.Null(closed);

        var applicant = new DtoForStudentEntranceForm
        {
            FirstName = "Sita", LastName = "Rai", FFirstName = "Hari", FLastName = "Rai", Gender = GenderTypes.Female,
            ClassId = 3, InstitutionId = 1,
        };
        var filled = Render<OnBoardingForm>(p => p
            .Add(x => x.StudentEntranceForm, applicant)
            .Add(x => x.Dob, "2075-01-15")
            .Add(x => x.MobileNo, "9800000001")
            .Add(x => x.OnClose, (bool saved) => closed = saved));
        // The stand-in has no addresses to pick from: the ids a picked address gives are set directly.
        Loaded(filled);
        (applicant.ZoneId, applicant.DistrictId, applicant.VdcId) = (1, 2, 4);
        Save(filled);
        filled.WaitForAssertion(() => Assert.True(closed, string.Join(";", Toasts.Errors)));
        filled.WaitForAssertion(() => Assert.Equal("Saved Successfully", Toasts.Successes.Single()));

        var list = Render<OnBoardingList>(p => p.Add(x => x.HideDynamicActions, true).Add(x => x.EntranceFormFilterBy, EntranceFormFilterBy.All));
        list.WaitForAssertion(() => Assert.Contains("9800000001", list.Markup));
        Assert.Contains("Sita", list.Markup);
    }

    private static void Loaded(IRenderedComponent<OnBoardingForm> form) =>
        form.WaitForAssertion(() => Assert.Contains("Contact No.", form.Markup));

    private static void Save(IRenderedComponent<OnBoardingForm> form) =>
        form.WaitForElements("button").First(b => b.TextContent.Trim() == "Save").Click();
}
