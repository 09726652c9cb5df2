/*
 * Renders a card list of a parent's students. OnInitializedAsync reads the organisation auth data
 * stored under "orgnInfo" in browser local storage and fetches the parent's profile with students
 * only when a positive parent ID is present. Errors become toasts, and the spinner flag is cleared
 * afterwards. BuildRenderTree shows a skeleton while loading. Otherwise it shows one clickable
 * card per distinct student whose latest academic record is marked "C", or a "No Children found"
 * alert for parent-type mobile users when there are no students.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Mobile.Enum;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Persona;
using Allevik.Scoms.Shared.Components.Skeleton;
using Allevik.Scoms.Shared.Helper;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Mobile.Components.Component
{
    public class StudentCardsComponent : ComponentBase
    {
        [Inject]
        public NavigationManager NavigationManager { get; set; } = default!;

        [Inject]
        public IToastService ToastService { get; set; } = default!;

        [Inject]
        public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; } = default!;

        [Inject]
        public IParentClient ParentClient { get; set; } = default!;

        /// <summary>
        /// When true, a "Siblings" header card is rendered above the student cards.
        /// </summary>
        [Parameter]
        public bool ShowHeader { get; set; } = false;

        /// <summary>
        /// Stays null if the "orgnInfo" key holds nothing, in which case no profile is fetched.
        /// </summary>
        private DtosForOrgnAuthResponse? AuthResponse { get; set; }

        private bool ShowSpinner { get; set; } = false;

        private CYRODEX.Shared.Scoms.DtoForParentProfile? Parent { get; set; }

        protected override async Task OnInitializedAsync()
        {
            try
            {
                // Set before the first await so any render during loading shows the skeleton
                // instead of the list.
                ShowSpinner = true;
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo")
                    .ConfigureAwait(false);

                // The lifted comparison is false when AuthResponse, Parent or ParentId is null, so
                // Parent stays null and the empty-state branch renders.
                if (AuthResponse?.Parent?.ParentId > 0)
                {
                    // The null-forgiving operator and .Value cannot fail here because the check
                    // above proved ParentId has a value.
                    Parent = await ParentClient.ParentWithStudentsProfileAsync((AuthResponse?.Parent?.ParentId)!.Value) //Get Parent profile using parent ID
                        .ConfigureAwait(false);
                }
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler; any other exception just shows its
                // message as an error toast.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the skeleton never stays on screen after
                // loading ends.
                ShowSpinner = false;
            }
        }

        private static string FirstLetter(string? name)
        {
            // Returns the first character only, so "Ravi" gives "R"; null or empty gives an empty
            // string.
            return string.IsNullOrEmpty(name) ? string.Empty : name.Substring(0, 1);
        }

        private void NavigateToStudentProfile(string? studentName, int studentId, short officeId, short yearId)
        {
            // A null studentName interpolates as an empty string, so student 5 in office 2, year 3
            // with no name yields "/action/5//2/3".
            NavigationManager.NavigateTo($"/action/{studentId}/{studentName}/{officeId}/{yearId}");
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Returns early so no cards or alert are rendered while the profile is loading.
            if (ShowSpinner)
            {
                builder.OpenElement(0, "div");
                builder.OpenComponent<ScomsSkeleton>(1);
                builder.AddComponentParameter(2, "Height", "80px");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            // Null Parent or null StudentsProfile makes Any() yield null, which ?? turns into
            // false.
            if (Parent?.StudentsProfile?.Any() ?? false)
            {
                if (ShowHeader)
                {
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "card mb-2");
                    // If ColorPalette is null the style ends with "background-color: " and no
                    // colour.
                    builder.AddAttribute(5, "style", "background-color: " + ScomsConfig.ColorPalette?.Primary);
                    builder.AddMarkupContent(6, "<div class=\"card-body p-2\"><p class=\"text-white fw-bold\"><i class=\"fa fa-user-tie\"></i> Siblings</p></div>");
                    builder.CloseElement();
                }

                // DistinctBy keeps the first profile for each StudentID. The chosen record has the
                // highest ClassID, with ties broken by the highest AYearId. Given records (ClassID
                // 3, year 5) and (ClassID 4, year 4), ClassID 4 wins. Only students whose chosen
                // record has IsActive "C" are kept. A student with no histories gets null and is
                // dropped.
                var students = Parent?.StudentsProfile?
                    .DistinctBy(x => x.StudentID)
                    .Select(sp => new
                    {
                        Profile = sp,
                        ActiveAcademic = sp.AcademicHistories
                            .OrderByDescending(x => x.ClassID)
                            .ThenByDescending(x => x.AYearId)
                            .FirstOrDefault()
                    })
                    .Where(x => x.ActiveAcademic?.IsActive == "C");

                if (students != null)
                {
                    foreach (var student in students)
                    {
                        var profile = student.Profile;
                        var academic = student.ActiveAcademic;
                        // An empty URL is passed to the persona when the student has no photo.
                        string imageUrl = string.IsNullOrWhiteSpace(profile?.Photo)
                            ? string.Empty
                            : ScomsConfig.StudentProfilePictureBaseUrl + profile.Photo;
                        // Initials are one letter from the first name and one from the last. If
                        // either name is null it contributes nothing, so "Asha" with no last name
                        // gives "A". An empty first or last name also contributes nothing.
                        string initials = FirstLetter(profile?.FirstName) + FirstLetter(profile?.LastName);

                        // Sequence numbers 7 to 33 repeat for every student so Blazor's diff
                        // matches each card's elements by position.
                        builder.OpenElement(7, "div");
                        builder.AddAttribute(8, "class", "card mb-2 shadow-sm");
                        builder.AddAttribute(9, "style", "background-color: white");
                        // Each lambda captures its own iteration's profile and academic, so every
                        // card navigates to its own student. academic is non-null because the
                        // filter above required IsActive "C".
                        builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                            () => NavigateToStudentProfile(profile?.FirstName, profile!.StudentID, academic!.OfficeId, academic.AYearId)));

                        builder.OpenElement(11, "div");
                        builder.AddAttribute(12, "class", "card-body p-2 d-flex align-items-center gap-2");

                        builder.OpenElement(13, "div");
                        builder.OpenComponent<ScomsPersona>(14);
                        builder.AddComponentParameter(15, "Size", "50px");
                        builder.AddComponentParameter(16, "FontSize", "20px");
                        builder.AddComponentParameter(17, "BackgroundColor", ScomsConfig.ColorPalette?.Primary);
                        builder.AddComponentParameter(18, "Color", "white");
                        builder.AddComponentParameter(19, "ImageUrl", imageUrl);
                        builder.AddComponentParameter(20, "Initials", initials);
                        builder.CloseComponent();
                        builder.CloseElement();

                        builder.OpenElement(21, "div");
                        builder.AddAttribute(22, "class", "flex-grow-1");
                        builder.OpenElement(23, "h6");
                        builder.AddAttribute(24, "class", "fw-bold");
                        // The name renders as first name, a space, then last name; a null part
                        // renders as nothing.
                        builder.AddContent(25, profile?.FirstName);
                        builder.AddContent(26, " ");
                        builder.AddContent(27, profile?.LastName);
                        builder.CloseElement();
                        builder.OpenElement(28, "p");
                        builder.AddContent(29, academic?.ClassName);
                        builder.AddContent(30, " (");
                        builder.AddContent(31, academic?.SectionName);
                        builder.AddContent(32, ")");
                        builder.CloseElement();
                        builder.CloseElement();

                        builder.AddMarkupContent(33, "<div><span><i class=\"fa fa-angle-right\"></i></span></div>");
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                }
            }
            else if (ScomsMobileConfig.MobileUserType == MobileUserType.Parent)
            {
                // Reached only when loading has finished and no students exist; non-parent user
                // types see nothing at all.
                builder.AddMarkupContent(34, "<div class=\"alert alert-danger\"><p>No Children found !!</p></div>");
            }
        }
    }
}
