/*
 * Loads the signed-in parent's profile with its students and renders one clickable card for each
 * student whose first academic history has IsActive set to "C". OnInitializedAsync reads the
 * user's roles, then the auth response stored under "orgnInfo", and fetches the parent through
 * ParentClient. A failed HTTP request is retried once, with a client built from the stored token.
 * BuildRenderTree renders nothing while ShowSpinner is set, and a card click routes to the
 * student's action page.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Students;
using CYRODEX.Client.Services.Students;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Mobile.Config;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System.Net.Http.Headers;

namespace Allevik.Scoms.Mobile.Components.Component
{

    public class ParentHomeComponent : ComponentBase
    {
        [Inject] public NavigationManager NavigationManager { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IParentClient ParentClient { get; set; }
        [Inject] public IHttpClientHelper HttpClientHelper { get; set; }
        [Inject] public IAuthService AuthService { get; set; }
        [Inject] public AuthenticationStateProvider AuthenticationStateProvider { get; set; }

        /// <summary>
        /// Filled once in OnInitializedAsync; BuildRenderTree uses it only to decide whether to
        /// show the no-children message.
        /// </summary>
        public List<string> Roles { get; set; } = new List<string>();
        /// <summary>
        /// Read from local storage; it supplies the parent ID and, on the retry pass, the bearer
        /// token.
        /// </summary>
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        public bool ShowSpinner { get; set; }
        public DtoForParentProfile Parent { get; set; }

        protected override async Task OnInitializedAsync()
        {
            Roles = await AuthService.GetRolesFromClaimAsync(AuthenticationStateProvider).ConfigureAwait(false);
            // Allows exactly one retry: the first HttpRequestException sets it, and a second one
            // ends initialization with an error message instead of looping again.
            bool hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                // Reset on each pass so that only the HttpRequestException handler can ask for
                // another iteration; any other exception ends the loop after its toast.
                retry = false;
                try
                {
                    ShowSpinner = true;
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    // With no stored profile, or a ParentId of zero or less, no request is made
                    // and Parent stays null, so the page shows either nothing or the no-children
                    // message.
                    if (AuthResponse?.ParentProfile?.ParentId > 0)
                    {
                        // The retry pass keeps the client the catch block built.
                        if (!hasUnauthorizedRetry)
                        {
                            var httpClient = await HttpClientHelper.GetHttpClient(Apis.Info).ConfigureAwait(false);
                            ParentClient = new ParentClient(httpClient);
                        }
                        Parent = await this.ParentClient.ParentWithStudentsProfileAsync((int)AuthResponse?.ParentProfile?.ParentId).ConfigureAwait(false);
                    }
                }
                catch (HttpRequestException hre)
                {
                    // A failure on the retry pass is reported through HandleException and
                    // initialization stops; the finally block still clears the spinner.
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(hre, ToastService);
                        return;
                    }
                    retry = true;
                    hasUnauthorizedRetry = true;
                    // The retry client is built by hand from the configured student info API
                    // address and the stored token, instead of coming from HttpClientHelper.
                    var retryClient = new HttpClient();
                    retryClient.BaseAddress = new Uri(ScomsMobileConfig.ApiUrls.StudentInfoApi);
                    retryClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", AuthResponse?.Token);
                    ParentClient = new ParentClient(retryClient, LocalStorageService);
                }
                catch (Exception ae)
                {
                    ToastService.ShowError(ae.Message);
                }
                finally
                {
                    // Runs on every pass, including the one that sets retry, so the next pass sets
                    // the spinner again before its fetch.
                    ShowSpinner = false;
                }
            } while (retry);
        }

        /// <summary>
        /// Route segments are inserted as given: for studentId 12, name "Xa" and officeId 3 the
        /// target is /action/12/Xa/3.
        /// </summary>
        private void NavigateToStudentProfile(string studentName, int studentId, short officeId)
        {
            NavigationManager.NavigateTo($"/action/{studentId}/{studentName}/{officeId}");
        }

        /// <summary>
        /// Sequence numbers are fixed for each code position so the renderer can diff frames, and
        /// the loop reuses the same numbers for every student card.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            if (ShowSpinner)
            {
                return;
            }

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "row");

            // The ?? false covers both a null Parent and a null StudentsProfile and sends them to
            // the no-children branch.
            if (Parent?.StudentsProfile?.Any() ?? false)
            {
                // A student with no academic histories is dropped, because the null from
                // FirstOrDefault never equals "C".
                var currentStudents = Parent.StudentsProfile
                    .Where(x => x.AcademicHistories.FirstOrDefault()?.IsActive == "C");

                foreach (var studentsProfile in currentStudents)
                {
                    builder.OpenElement(3, "div");
                    builder.AddAttribute(4, "class", "col-md-3 col-6 mb-3");

                    string photoUrl = ScomsConfig.StudentProfilePictureBaseUrl + studentsProfile?.Photo;

                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "card rounded-3 border-0 ");
                    builder.AddAttribute(8, "style", "background-color:" + ScomsMobileConfig.AppColors?.Secondary + "; height: 160px; width: 100%; ");
                    // The lambda captures this iteration's studentsProfile, since a foreach
                    // variable is new on each iteration, so each card navigates to its own
                    // student.
                    builder.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                        NavigateToStudentProfile(
                            studentsProfile?.FirstName,
                            (int)studentsProfile?.StudentID,
                            (short)studentsProfile?.AcademicHistories?.FirstOrDefault()?.OfficeId)));

                    if (string.IsNullOrWhiteSpace(studentsProfile?.Photo))
                    {
                        // Initials take the first character of each name; an empty or missing
                        // name contributes no letter.
                        string initials = (string.IsNullOrEmpty(studentsProfile?.FirstName) ? "" : studentsProfile.FirstName.Substring(0, 1))
                            + (string.IsNullOrEmpty(studentsProfile?.LastName) ? "" : studentsProfile.LastName.Substring(0, 1));
                        builder.OpenElement(11, "center");
                        builder.OpenElement(13, "div");
                        builder.AddAttribute(14, "class", "name-initials mt-2 text-center");
                        builder.AddAttribute(15, "style", "background-color:" + ScomsMobileConfig.AppColors?.Primary);
                        builder.OpenElement(17, "span");
                        builder.AddAttribute(18, "style", "font-size:30px");
                        builder.AddContent(20, initials);
                        builder.CloseElement();
                        builder.CloseElement();
                        builder.CloseElement();
                    }
                    else
                    {
                        builder.OpenElement(21, "center");
                        builder.OpenElement(23, "img");
                        builder.AddAttribute(24, "src", photoUrl);
                        builder.AddAttribute(25, "class", "mt-2");
                        builder.AddAttribute(26, "style", "height: 90px;width: 90px; object-fit: cover;  border-radius: 50%;");
                        builder.AddAttribute(27, "width", "100");
                        builder.AddAttribute(28, "alt");
                        builder.CloseElement();
                        builder.CloseElement();
                    }

                    builder.OpenElement(30, "div");
                    builder.AddAttribute(31, "class", "card-body text-center");
                    builder.OpenElement(33, "p");
                    builder.AddAttribute(34, "class", "mb-0 fw-bold");
                    builder.AddAttribute(35, "style", "padding-left:2px; padding-right:2px; font-size:12px !important");
                    builder.AddContent(37, studentsProfile?.FirstName);
                    builder.AddContent(38, " ");
                    builder.AddContent(39, studentsProfile?.LastName);
                    builder.CloseElement();
                    builder.CloseElement();

                    // Closes the card div, then the column div opened at the top of the loop body.
                    builder.CloseElement();
                    builder.CloseElement();
                }
            }
            else if (Roles.Count == 1 && Roles.FirstOrDefault() == "Parent")
            {
                // Reached only when no students are loaded and the user holds exactly one role,
                // "Parent". If students exist but none pass the filter, the first branch runs and
                // the row stays empty instead.
                builder.AddMarkupContent(40, "<p>No Children found !!</p>");
            }

            builder.CloseElement();
        }
    }
    
}
