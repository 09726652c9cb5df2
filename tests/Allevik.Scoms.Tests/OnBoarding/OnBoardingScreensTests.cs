using Allevik.OnBoarding.Components.Students;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using IElement = AngleSharp.Dom.IElement;
using Bunit;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms.StudentEntrance;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace Allevik.Scoms.Tests;

public class OnBoardingScreensTests : SignedInScreenTest
{
    /// <summary>
    /// A single random id shared by the permission tree and the list's parameters, so the list
    /// finds its actions under this submenu.
    /// </summary>
    private static readonly Guid SubMenuId = Guid.NewGuid();

    public OnBoardingScreensTests()
    {
        // The app's master data service: the form offers the classes of the office's type.
        Services.AddScoped<IMasterDataService, MasterDataService>();
        ScomsConfig.OfficeApplicationsPermissions =
        [
            new OfficeApplicationsPermission
            {
                Application = new ApplicationDto { Url = "/onboarding", Key = "onboarding" },
                ApplicationMenus = [new DtoForMainMenus { Url = "/students", Key = "students", IsActive = true, ShowInNavMenu = true,
                    ApplicationSubMenus = [new DtoForSubMenus { SubMenuId = SubMenuId, IsActive = true,
                        Actions = [new DtoForActions { Title = "Add", Function = "OnAddBtnClicked", ButtonClass = "btn-add" }] }] }]
            }
        ];
    }

    [Fact]
    public async Task EntranceFormAsksForTheFirstNameFirst()
    {
        await SignInAsync("admin", "Admin@123");
        // The form reads the stored office details; TypeId selects which classes the Class
        // dropdown offers.
        Store("officeDetails", new { OfficeId = 1, TypeId = 1 });
        bool? closed = null;

        // OnClose reports whether the form saved, so a null afterwards proves the form never
        // closed.
        var empty = Render<OnBoardingForm>(p => p.Add(x => x.OnClose, (bool saved) => closed = saved));
        empty.WaitForAssertion(() => Button(empty, "Save").Click());

        empty.WaitForAssertion(() => Assert.Equal("First Name is required", Toasts.Errors.Single()));
        Assert.Null(closed);
        // No POST shows validation stopped the save on the client.
        Assert.DoesNotContain(Sent, s => s.StartsWith("POST"));
    }

    [Fact]
    public async Task AnApplicantNotFoundBySearchIsEnteredSavedAndListed()
    {
        await SignInAsync("admin", "Admin@123");
        Store("officeDetails", new { OfficeId = 1, TypeId = 1 });
        // Answers arrive off the renderer's thread, as on a device.
        AnswerLater = true;
        // Rendering through DynamicComponent with a parameter dictionary passes the list its
        // parameters the way a page rendered by type gets them.
        var list = Render<DynamicComponent>(p => p.Add(x => x.Type, typeof(OnBoardingList)).Add(x => x.Parameters, new Dictionary<string, object>
            { ["SubMenuId"] = SubMenuId, ["ApplicationUrl"] = "onboarding", ["MenuUrl"] = "students", ["EntranceFormFilterBy"] = EntranceFormFilterBy.All }));

        // Searched by the parent's mobile number and a date of birth picked from the calendar: no such student.
        list.WaitForAssertion(() => list.Find("button.btn-add").Click());
        list.WaitForAssertion(() => list.Find("input[placeholder=\"Parent's Mobile No\"]").Input("9800000001"));
        list.Find(".datepicker input").Click();
        list.FindAll("section h6").First(d => d.TextContent == "1").Click();
        // The date of birth is read back from the input rather than hard-coded, because the
        // calendar opens on a month the test does not fix.
        var dob = list.Find(".datepicker input").GetAttribute("value");
        Button(list, "Search").Click();
        // Clicking Yes after a search that finds no student opens the blank entrance form.
        list.WaitForAssertion(() => Button(list, "Yes").Click());

        // The entrance form, filled as the applicant's parent answers.
        list.WaitForAssertion(() => list.Find("input[placeholder='First Name']").Input("Sita"));
        list.Find("input[placeholder='Last Name']").Input("Rai");
        list.Find("input[placeholder=\"Father's First Name\"]").Input("Hari");
        list.Find("input[placeholder=\"Father's Last Name\"]").Input("Rai");
        Pick(list, "Gender", "Female");
        Pick(list, "Class", "One");
        Pick(list, "Institution", "Shree Janata Secondary School");
        list.Find("input[placeholder='Address']").Input("Kath");
        // Typing into Address sends a search request, which this check waits for before the form's
        // location ids are set by hand.
        list.WaitForAssertion(() => Assert.Contains("GET /general/api/1/Address/GetAddress?searchText=Kath", Sent));
        // This stand-in offers no address to pick yet: the ids that a picked address gives.
        var form = list.FindComponent<OnBoardingForm>().Instance.StudentEntranceForm;
        (form.ZoneId, form.DistrictId, form.VdcId) = (3, 27, 1);
        Button(list, "Save").Click();

        // The form closes and the list shows the applicant with the searched number and date, with no toast of an exception.
        list.WaitForAssertion(() =>
        {
            Assert.Empty(list.FindComponents<OnBoardingForm>());
            var row = list.FindAll("tr").Single(r => r.TextContent.Contains("Sita Rai"));
            Assert.Contains("9800000001", row.TextContent);
            Assert.Contains(dob!, row.TextContent);
        });
        // Exactly one success toast: any repeated save would add a second entry and fail the
        // equality.
        Assert.Equal(["Saved Successfully"], Toasts.Successes);
        Assert.Empty(Toasts.Errors);

        // The Students screen's list of applicants to register hands the applicant on when its row is clicked.
        DtoForStudentEntranceForm? picked = null;
        // This list is filtered to students, hides its actions and reports row clicks, so a click
        // hands back the saved applicant.
        var applicants = Render<OnBoardingList>(p => p.Add(x => x.EnableStatusFilter, false).Add(x => x.EntranceFormFilterBy, EntranceFormFilterBy.Student)
            .Add(x => x.HideDynamicActions, true).Add(x => x.ShowGridAction, false).Add(x => x.OnGridRowClicked, (DtoForStudentEntranceForm f) => picked = f));
        applicants.WaitForAssertion(() => applicants.FindAll("tr").Single(r => r.TextContent.Contains("Sita Rai")).Click());
        Assert.Equal(("Sita", "9800000001", dob), (picked?.FirstName, picked?.ContactNo, picked?.Dob));
        // A positive Id shows the picked applicant came back from the server, not from the unsaved
        // form.
        Assert.True(picked!.Id > 0);
    }

    /// <summary>
    /// Single throws on zero or several matches, so inside WaitForAssertion the lookup retries
    /// until exactly one button has this trimmed text.
    /// </summary>
    private static IElement Button<T>(IRenderedComponent<T> cut, string text) where T : IComponent =>
        cut.FindAll("button").Single(b => b.TextContent.Trim() == text);

    private static void Pick(IRenderedComponent<DynamicComponent> cut, string placeholder, string item)
    {
        // Clicking the input opens the dropdown; the item is then clicked once it has rendered.
        cut.Find($"input[placeholder='{placeholder}']").Click();
        cut.WaitForAssertion(() => cut.FindAll("li.dropdown-li").First(li => li.TextContent.Trim() == item).Click());
    }
}
