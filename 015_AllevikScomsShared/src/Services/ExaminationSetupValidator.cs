/*
 * Decides whether mark entry for a year, class and exam type should be blocked, returning true to
 * block and false to allow. Each call loads the caller's roles, then the class-wise examination
 * setup. Org and school admins are allowed whenever the setup request succeeds or returns 404;
 * other users are allowed only inside the setup's review window. Every blocked path except the
 * final fallback shows a toast saying why, and failed requests also block.
 */
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.Examination;
using CYRODEX.UI.Components.Interface;
using Microsoft.AspNetCore.Components.Authorization;
using CYRODEX.Shared.Scoms.Examinations;
using NepDate;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using System.Net;
using System.Net.Http.Json;
using IToastService = CYRODEX.UI.Components.Interface.IToastService;

namespace Allevik.Scoms.Shared.Services
{
    public class ExaminationSetupValidator : IExaminationSetupValidator
    {
        private IToastService toastService { get; set; }
        private AuthenticationStateProvider authenticationStateProvider { get; set; }
        private IExaminationSetupClient _examinationSetupClient;
        private IAuthService _authService;
        public ExaminationSetupValidator(IExaminationSetupClient examinationSetupClient, IToastService toastService, IAuthService authService, AuthenticationStateProvider authenticationStateProvider)
        {
            this.toastService = toastService;
            this.authenticationStateProvider = authenticationStateProvider;
            _examinationSetupClient = examinationSetupClient;
            _authService = authService;
        }

        /// <summary>
        /// Reassigned at the start of each call and read again in the 404 handler, so it must be
        /// loaded before the setup request.
        /// </summary>
        private List<string> UserRoles { get; set; }
        /// <summary>
        /// Example: a non-admin whose current Nepali date lies between ReviewStartDate and
        /// ReviewEndDate, both bounds inclusive, gets false.
        /// </summary>
        public async Task<bool> IsEntryDisableAsync(short yearId, short classId, short examTypeId)
        {
            try
            {
                UserRoles = await _authService.GetRolesFromClaimAsync(authenticationStateProvider).ConfigureAwait(false);
                DtoForExaminationSetup result = await _examinationSetupClient.GetClassWiseExaminationSetupAsync(yearId, classId, examTypeId).ConfigureAwait(false);
                // A missing setup blocks only non-admins; an admin falls through to the role check
                // below, which returns false before any date is parsed.
                if (result is null)
                {
                    if (!UserRoles.Contains("Orgn Admin") && !UserRoles.Contains("School Admin"))
                    {
                        toastService.ShowError("Mark entry examination setup is incomplete. Please configure the examination setup in the configuration section of the Academic Management System before entering data.");
                        return true;
                    }
                }
                // Dates arrive as strings and are parsed as Nepali calendar dates before comparing
                // with NepaliDate.Now.
                if (UserRoles.Contains("Orgn Admin") || UserRoles.Contains("School Admin") || (NepaliDate.Now >= NepaliDate.Parse(result.ReviewStartDate) && NepaliDate.Now <= NepaliDate.Parse(result.ReviewEndDate)))
                {
                    return false;
                }
                // Checked before the review-window message, so a past publication date is the
                // reason reported.
                if (NepaliDate.Parse(result.PublishedDate) < NepaliDate.Now)
                {
                    toastService.ShowError("Result already published, marks cannot be modified after result published.");
                    return true;
                }
                if (result is not null && (NepaliDate.Now < NepaliDate.Parse(result.ReviewStartDate) || NepaliDate.Now > NepaliDate.Parse(result.ReviewEndDate)))
                {
                    toastService.ShowError("The mark entry review period has closed. If you believe changes are necessary, please contact your organization's admin.");
                    return true;
                }
                return true;
            }
            catch (HttpRequestException ex) when (ex.StatusCode is HttpStatusCode.NotFound)
            {
                // A 404 means no setup exists and follows the same role rule as a null result.
                if (UserRoles.Contains("Orgn Admin") || UserRoles.Contains("School Admin"))
                {
                    return false;
                }
                toastService.ShowError("Mark entry examination setup is incomplete. Please configure the examination setup in the configuration section of the Academic Management System before entering data.");
                return true;
            }
            catch (HttpRequestException ex)
            {
                // Other HTTP failures go to the shared helper, then fall through to block entry.
                HandleException.HttpRequestException(ex, toastService);
            }
            catch (Exception ex)
            {
                // Any other error surfaces its own message to the user.
                toastService.ShowError(ex.Message);
            }
            // Reached only after a handled exception, so errors disable entry.
            return true;
        }
    }
}
