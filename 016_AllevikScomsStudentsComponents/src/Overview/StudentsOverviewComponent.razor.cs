/*
 * Loads dashboard entries for the year and office held in ScomsConfig, then splits them by their
 * Caption into one combined filter and four chart panels, each showing the entries of one selected
 * caption. OnInitializedAsync first awaits LoadScomsDashboardAsync to fill ScomsDashboard, then
 * builds the caption lists, then the default selections, then the filtered lists, with each step
 * reading the previous one. The change handlers later re-filter the same ScomsDashboard in memory
 * without calling the service again. Failures are reported through the toast service, and
 * ShowSpinner is raised while loading.
 */
using Microsoft.AspNetCore.Components;
using CYRODEX.Client.Interface.Dashboard;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Allevik.Scoms.Students.Components.Overview
{
    public partial class StudentsOverviewComponent : ComponentBase
    {
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string? ApplicationUrl { get; set; }
        [Parameter] public string? MenuUrl { get; set; }

        [Inject] public IDashboardClient DashboardClient { get; set; } = null!;
        [Inject] public IToastService ToastService { get; set; } = null!;

        /// <summary>
        /// Full list returned by the service; every filtered list below is rebuilt from it, so it
        /// must be assigned before any filtering runs.
        /// </summary>
        public List<DtoForScomsDashboard> ScomsDashboard { get; set; } = null!;
        public List<DtoForScomsDashboard> FilteredScomsDashboard { get; set; } = null!;

        public bool ShowSpinner { get; set; }
        public string StudentDashboardFilterType { get; set; } = null;
        public List<string> StudentDashboardFilterTypeList { get; set; } = null!;

        public List<string> FirstStudentDashboardFilterTypeList { get; set; } = null!;
        public string FirstStudentDashboardFilterType { get; set; } = null;

        public List<string> SecondStudentDashboardFilterTypeList { get; set; } = null!;
        public string SecondStudentDashboardFilterType { get; set; } = null;

        public List<string> ThirdStudentDashboardFilterTypeList { get; set; } = null!;
        public string ThirdStudentDashboardFilterType { get; set; } = null;

        public List<string> FourthStudentDashboardFilterTypeList { get; set; } = null!;
        public string FourthStudentDashboardFilterType { get; set; } = null;

        /// <summary>
        /// Each holds the entries of ScomsDashboard whose Caption exactly equals the matching
        /// chart's selected caption.
        /// </summary>
        public List<DtoForScomsDashboard> FirstFilteredScomsDashboard { get; set; } = null!;
        public List<DtoForScomsDashboard> SecondFilteredScomsDashboard { get; set; } = null!;
        public List<DtoForScomsDashboard> ThirdFilteredScomsDashboard { get; set; } = null!;
        public List<DtoForScomsDashboard> FourthFilteredScomsDashboard { get; set; } = null!;

        public string ChartTypeName { get; set; } = null;


        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Awaiting on the render context keeps the code below on the dispatcher, since the
                // framework may render while the load is pending.
                await LoadScomsDashboardAsync();
                ChartTypeName = "bar";

                // Initialize filter lists
                StudentDashboardFilterTypeList = ScomsDashboard.Select(x => x.Caption).Distinct().ToList();

                // Split filter list for all 4 charts
                FirstStudentDashboardFilterTypeList = StudentDashboardFilterTypeList.Take(3).ToList();
                // Example with 11 distinct captions: the first chart gets captions 0–2, the second
                // 3–5, the third 6–8, and the fourth takes all the rest, 9–10, so only the fourth
                // can hold more than three. With fewer than 10 captions the later lists come out
                // short or empty.
                SecondStudentDashboardFilterTypeList = StudentDashboardFilterTypeList.Skip(3).Take(3).ToList();
                ThirdStudentDashboardFilterTypeList = StudentDashboardFilterTypeList.Skip(6).Take(3).ToList();
                FourthStudentDashboardFilterTypeList = StudentDashboardFilterTypeList.Skip(9).ToList();

                // Initialize first selected values for all 4 charts
                StudentDashboardFilterType = StudentDashboardFilterTypeList.FirstOrDefault()!;
                FirstStudentDashboardFilterType = FirstStudentDashboardFilterTypeList.FirstOrDefault()!;
                SecondStudentDashboardFilterType = SecondStudentDashboardFilterTypeList.FirstOrDefault()!;
                ThirdStudentDashboardFilterType = ThirdStudentDashboardFilterTypeList.FirstOrDefault()!;
                FourthStudentDashboardFilterType = FourthStudentDashboardFilterTypeList.FirstOrDefault()!;

                // Apply filter for all 4 charts
                FilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == StudentDashboardFilterTypeList.FirstOrDefault()).ToList();
                FirstFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == FirstStudentDashboardFilterTypeList.FirstOrDefault()).ToList();
                SecondFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == SecondStudentDashboardFilterTypeList.FirstOrDefault()).ToList();
                ThirdFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == ThirdStudentDashboardFilterTypeList.FirstOrDefault()).ToList();
                FourthFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == FourthStudentDashboardFilterTypeList.FirstOrDefault()).ToList();
            }
            catch (HttpRequestException httpEx)
            {
                HandleException.HttpRequestException(httpEx, ToastService);
            }
            catch (Exception ex)
            {
                // Any other failure, including one thrown while building the lists, shows only the
                // exception message.
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // The load method has already cleared the spinner, and this clears it again
                // whether or not initialization succeeded.
                ShowSpinner = false;
            }
        }


        /// <summary>
        /// Retries the service call exactly once after the first HttpRequestException; the catch
        /// does not inspect the status code. A second HttpRequestException goes to HandleException
        /// and ends the loop, and ScomsDashboard is then left unassigned by this call. Any other
        /// exception shows a toast and is not retried.
        /// </summary>
        private async Task LoadScomsDashboardAsync()
        {
            // Records whether the single allowed retry has been used; retry is reset at the top of
            // each pass, so only the HTTP catch can repeat the loop.
            bool hasUnauthorizedRetry = false;
            bool retry;
            do
            {
                retry = false;
                try
                {
                    // Set on every attempt and cleared in the finally below, so the spinner is
                    // already off while OnInitializedAsync builds the filters.
                    ShowSpinner = true;
                    ScomsDashboard = await DashboardClient.ScomsDashboardAsync(ScomsConfig.UserYear!, ScomsConfig.OfficeId);
                }
                catch (HttpRequestException httpEx)
                {
                    if (hasUnauthorizedRetry)
                    {
                        HandleException.HttpRequestException(httpEx, ToastService);
                        // Leaves the loop immediately; retry is still false at this point in the
                        // pass.
                        break;
                    }

                    retry = true;
                    hasUnauthorizedRetry = true;
                }
                catch (Exception ex)
                {
                    ToastService.ShowError(ex.Message);
                }
                finally
                {
                    ShowSpinner = false;
                }
            } while (retry);
        }

        /// <summary>
        /// Filters the full ScomsDashboard rather than the current filtered list, so switching
        /// captions back and forth always starts from all entries.
        /// </summary>
        private void OnStudentDashboardFilterTypeChanged(string value)
        {
            StudentDashboardFilterType = value;
            FilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == value).ToList();
        }

        /// <summary>
        /// Changes only the first chart; the other charts keep their own selections and lists.
        /// </summary>
        private void OnFirstStudentDashboardFilterTypeChanged(string value)
        {
            FirstStudentDashboardFilterType = value;
            FirstFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == value).ToList();
        }

        private void OnSecondStudentDashboardFilterTypeChanged(string value)
        {
            SecondStudentDashboardFilterType = value;
            SecondFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == value).ToList();
        }

        private void OnThirdStudentDashboardFilterTypeChanged(string value)
        {
            ThirdStudentDashboardFilterType = value;
            ThirdFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == value).ToList();
        }

        /// <summary>
        /// The fourth chart may offer more than three captions, but filtering works the same way,
        /// by exact Caption match on the full list.
        /// </summary>
        private void OnFourthStudentDashboardFilterTypeChanged(string value)
        {
            FourthStudentDashboardFilterType = value;
            FourthFilteredScomsDashboard = ScomsDashboard.Where(x => x.Caption == value).ToList();
        }

    }
}
