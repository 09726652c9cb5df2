/*
 * Loads everything the student bulk-modification grid needs before first render: the sub-menu, a
 * page size from JavaScript, the saved office, year and organisation data from local storage, and
 * the master data (levels, classes, sections, group types, houses, optionally exam types). Each
 * list is narrowed to the current office type or selected class, and its first entry becomes the
 * default selection. The student list is then refreshed with those selections. A failed HTTP
 * request restarts the whole sequence once before it is reported.
 */
using Microsoft.AspNetCore.Components.Forms;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using Allevik.Scoms.Shared.Enums;

namespace Allevik.Scoms.Students.Components.Setup
{
    public partial class StudentBulkModificationComponent : ComponentBase
    {
        protected override async Task OnInitializedAsync()
        {
            await InitializeAsync().ConfigureAwait(false);
        }

        private async Task InitializeAsync()
        {
            // Remembers that one HttpRequestException has already happened, so a second one is
            // reported instead of retried.
            bool isHandleException = false;
            bool isRedirect;

            // Each pass repeats every load from the start; at most two passes run, because only
            // the first HTTP failure sets isRedirect.
            do
            {
                isRedirect = false;

                try
                {
                    ShowSpinner = true;
                    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                    // The page size comes from the browser-side "calculatePageSize" function
                    // rather than a fixed number.
                    PageSize = await JSRuntime.InvokeAsync<int>("calculatePageSize").ConfigureAwait(false);
                    AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                    OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                    YearId = await LocalStorageService.GetItemAsync<short>("userYear").ConfigureAwait(false);
                    List<DtoForStudentClasses> students = await MasterDataService.GetClassesAsync().ConfigureAwait(false);
                    OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                    var levels = await MasterDataService.GetLevelsAsync().ConfigureAwait(false);
                    // Only levels of the office's type are kept; with none left, LevelId falls
                    // back to 0.
                    Levels = levels.Where(x => x.TypeId == OfficeDetail?.TypeId).ToList();
                    LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;

                    Classes = students.Where(x => x.TypeId == (int)OfficeDetail.TypeId).ToList();

                    ClassId = await LocalStorageService.GetItemAsync<short>("classId").ConfigureAwait(false);
                    ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;

                    var sections = await MasterDataService.GetSectionsAsync().ConfigureAwait(false);
                    // Sections and group types are narrowed to the class chosen just above, so
                    // this must run after ClassId is set, while UpdateSections keeps the
                    // unfiltered section list.
                    Sections = sections.Where(x => x.ClassID == ClassId).ToList();
                    SectionId = Sections.FirstOrDefault()?.SectionID ?? 0;
                    UpdateSections = sections;

                    var types = await MasterDataService.GetGroupTypesAsync().ConfigureAwait(false);
                    GroupTypes = types.Where(x => x.ClassID == ClassId).ToList();
                    GroupId = GroupTypes.FirstOrDefault()?.GroupID ?? 0;

                    Houses = await MasterDataService.GetHousesAsync().ConfigureAwait(false);

                    // Exam types depend on LevelId, so they must load after the level default is
                    // chosen; with no exam types, ExamTypeId becomes 0.
                    if (ShowAdmitCardGenerationInActionColumn)
                    {
                        ExamTypes = await ExamTypeService.GetAllExamTypesAsync(LevelId).ConfigureAwait(false);
                        ExamTypeId = (short)(ExamTypes.FirstOrDefault()?.ExamTypeId ?? (sbyte)0);
                    }

                    // Students are fetched last, once every filter id has its default.
                    await RefreshStudentInfoesAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException cex)
                {
                    // First failure: flag a retry and loop; second failure: show the error through
                    // HandleException and stop.
                    if (isHandleException)
                    {
                        HandleException.HttpRequestException(cex, ToastService); 
                        return;
                    }
                    else
                    {
                        isRedirect = true;
                        isHandleException = true;
                    }
                } 
                catch (Exception ex)
                {
                    // Any other failure shows its message as a toast and is not retried.
                    ToastService.ShowError(ex.Message, true);
                }
                finally
                {
                    // Runs on every pass, including before a retry and before the early return, so
                    // the spinner is cleared and a re-render is queued each time.
                    ShowSpinner = false;
                    InvokeAsync(StateHasChanged);
                }
            }
            while (isRedirect);
        }
    } 
}
