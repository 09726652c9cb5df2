/*
 * Saves the student form once it passes validation. It first title-cases the student and family
 * names, then picks a path from `Id`. An `Id` of zero or less builds a new admission from the
 * selected section, shift, bus stop and parent, and sends it to the add call. Any other `Id` sends
 * only the main student record to the update call. Each outcome is reported through a toast, and
 * the submit button stays disabled from the start of the request until the `finally` block.
 */
using Microsoft.AspNetCore.Components;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using CYRODEX.Shared.Scoms;
using System.Security;
using Microsoft.AspNetCore.Components.Web;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Enums;
using CYRODEX.UI.Components.Interface;
using Microsoft.Extensions.Logging;
using Allevik.Scoms.Shared.Components.Dialog;
using Microsoft.AspNetCore.Components.Rendering;

namespace Allevik.Scoms.Students.Components.StudentProfile
{
    public partial class StudentFormComponent : ComponentBase
    {
        private async Task HandleValidSubmit()
        {
            try
            {
                NextButtonDisabled = true;
                // If `StaffId` or any link before it is null, this cast to `int` throws
                // `InvalidOperationException`, which the general catch below turns into an error
                // toast.
                StudentInfoes.LastUpdatedBy = (int)AuthResponse?.EmployeeInfo?.StaffId;

                StudentInfoes.FirstName = CaseHelper.ToTitleCase(StudentInfoes.FirstName);
                StudentInfoes.LastName = CaseHelper.ToTitleCase(StudentInfoes.LastName);

                ParentDetails.PFirstName = CaseHelper.ToTitleCase(ParentDetails.PFirstName);
                ParentDetails.PLastName = CaseHelper.ToTitleCase(ParentDetails.PLastName);

                ParentDetails.MFirstName = CaseHelper.ToTitleCase(ParentDetails.MFirstName);
                ParentDetails.MLastName = CaseHelper.ToTitleCase(ParentDetails.MLastName);

                ParentDetails.GFLastName = CaseHelper.ToTitleCase(ParentDetails.GFLastName);
                ParentDetails.GMLastName = CaseHelper.ToTitleCase(ParentDetails.GMLastName);

                // A non-positive `Id` means there is no existing student, so the add path runs.
                if (Id <= 0)
                {
                    StudentDetails.OfficeId = ScomsConfig.OfficeId;
                    // When no route, stop, section or shift was selected, each of these ids falls
                    // back to 0.
                    StudentDetails.BusRouteId = BusRouteStop?.RouteId ?? 0;
                    StudentDetails.BusStopId = BusRouteStop?.BusStopId ?? 0;
                    StudentDetails.SectionId = ShiftSection?.SectionId ?? 0;
                    StudentDetails.ShiftId = ShiftSection?.ShiftId ?? 0;
                    // The add request carries the detail record and the parent nested inside the
                    // student object, so both must be filled in before this point.
                    StudentInfoes.StudentDetails = [StudentDetails];
                    StudentInfoes.Parent = ParentDetails;
                    StudentInfoes.ParentId = (int)ParentDetails?.ParentId;
                    StudentInfoes.AdmYearID = YearId;
                    StudentDetails.AYearId = YearId;
                    // A chosen stop, for example `BusStopId` 12, marks transport as `Requested`,
                    // while the fallback 0 gives `NoRequest`.
                    StudentDetails.ChangeStatus = StudentDetails.BusStopId > 0 ?
                        CYRODEX.Shared.Enum.TransportationChangeStatus.Requested :
                        CYRODEX.Shared.Enum.TransportationChangeStatus.NoRequest;
                    StudentDetails.ClassChangeStatus = CYRODEX.Shared.Enum.StudentClassChangeStatus.Pass;
                    var response = await StudentInfoesClient.AddNewStudentAsync(StudentInfoes).ConfigureAwait(false);

                    if (response.IsSuccess)
                    {
                        if (OnboardingStudent != null)
                        {
                            OnboardingStudent.IsAdmitted = true;
                            // `AddStudentEntry` runs on the thread pool and is not awaited, so the
                            // toast and navigation do not wait for it and its exceptions are not
                            // caught here.
                            _ = Task.Run(AddStudentEntry);
                        }
                        ToastService.ShowSuccess("Student Added Successfully");
                        // A positive returned id is saved under the key "studentId" before
                        // navigating to the profile page; otherwise the dialog is closed with
                        // `true`.
                        if (response.Id > 0)
                        {
                            await ContainerService.SetValueAsync("studentId", response?.Id.ToString()).ConfigureAwait(false);
                            NavigationManager.NavigateTo("/students/studentprofile", false);
                        }
                        else
                        {
                            await DialogClose.InvokeAsync(true).ConfigureAwait(false);
                        }
                    }
                    else
                    {
                        ToastService.ShowError(response.Message);
                    }
                }
                else
                {
                    // Nulling these nested members on the shared `StudentInfoes` object keeps the
                    // parent, details and histories out of the update request, and they stay null
                    // on the component afterwards.
                    StudentInfoes.Parent = null;
                    StudentInfoes.StudentDetails = null;
                    StudentInfoes.TransportationHistories = null;
                    StudentInfoes.DsBrHistories = null;
                    var response = await StudentInfoesClient.UpdateStudentMainAsync(StudentInfoes).ConfigureAwait(false);
                    if (response.IsSuccess)
                    {
                        ToastService.ShowSuccess("Student Updated Successfully");
                        await DialogClose.InvokeAsync(true).ConfigureAwait(false);
                    }
                    else
                    {
                        ToastService.ShowError(response.Message);
                    }
                }
            }
            catch (HttpRequestException ex)
            {
                // HTTP failures go to the shared handler, and every other exception shows only its
                // message.
                HandleException.HttpRequestException(ex, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs after success, failure or exception alike, so the button is never left
                // disabled.
                NextButtonDisabled = false;
            }
        }
    }
}
