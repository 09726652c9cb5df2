/*
 * Shows a list of student classes for one selected level in a sortable, paged grid, and lets the
 * user add or edit a class in a side panel. Start-up reads the menu entry, page size, tenant and
 * office type, loads the levels for that office type, selects the first one and fetches its
 * classes. Choosing another level in the dropdown, or pressing refresh, fetches the grid data
 * again through RefreshStudentClassAsync. The edit button or the add action opens the panel, which
 * loads the record into StudentClass and copies it into ExistingClass so the primary button stays
 * off until something changes. Submitting validates against the loaded list, saves, refreshes the
 * cached list of active classes in local storage, and reloads the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;

namespace Allevik.Scoms.Examination.Components.Setup
{
    /// <summary>
    /// Builds its markup by hand in BuildRenderTree, with no Razor template; all state lives in the
    /// public properties below and any change to them shows only after a re-render.
    /// </summary>
    public class StudentClassComponent( ) : ComponentBase
    {
        [Inject] public ILevelsClient LevelsClient { get; set; }
        [Inject] public JsInteropService JsInteropService { get; set; }
        [Inject] public ILocalStorageService LocalStorageService { get; set; }
        [Inject] public IToastService ToastService { get; set; }
        [Inject] public IStudentClassClient StudentClassClient { get; set; }

        /// <summary>
        /// Together with ApplicationUrl and MenuUrl, this finds the sub-menu entry whose actions
        /// and permissions drive the header buttons and the edit column.
        /// </summary>
        [Parameter] public Guid SubMenuId { get; set; }
        [Parameter] public string ApplicationUrl { get; set; }
        [Parameter] public string MenuUrl { get; set; }
        /// <summary>
        /// When empty or whitespace, start-up fills this from the organisation id held in local
        /// storage, and every submitted class is stamped with it.
        /// </summary>
        [Parameter] public string TenantId { get; set; }
        /// <summary>
        /// True shows fixed Refresh and Add buttons and always allows editing; false builds the
        /// header buttons from the sub-menu's actions and allows editing only with the Edit
        /// permission.
        /// </summary>
        [Parameter] public bool ShowStaticActions { get; set; }
        /// <summary>
        /// When the parent passes no value, start-up asks the browser for one; the grid reads
        /// PageSize.Value, so it must be set before the grid renders.
        /// </summary>
        [Parameter] public int? PageSize { get; set; }

        /// <summary>
        /// While true, the whole list area is replaced by a spinner; the dialog is still rendered.
        /// </summary>
        public bool ShowSpinner { get; set; }
        public List<DtoForLevels> Levels { get; set; }
        /// <summary>
        /// The level whose classes are loaded, and the one given to new classes on submit; 0 when
        /// the office type has no levels.
        /// </summary>
        public short LevelId { get; set; }
        public List<string> ErrorMessage { get; set; } = new();
        public bool ShowPanel { get; set; }
        public bool ShowPanelSpinner { get; set; }
        public string PanelTitle { get; set; }
        public string PrimaryButtonText { get; set; }
        /// <summary>
        /// The record the panel's inputs write into; a new object for Add, the loaded record for
        /// Edit.
        /// </summary>
        public DtoForStudentClasses StudentClass { get; set; }
        /// <summary>
        /// The classes of the selected level only; the grid shows them and validation checks for
        /// duplicate codes and names against them alone.
        /// </summary>
        public List<DtoForStudentClasses> StudentClasses { get; set; }
        public bool DisablePrimaryButton { get; set; }

        /// <summary>
        /// Set by the reference capture in BuildRenderTree once the grid has rendered; the search
        /// box calls into it.
        /// </summary>
        public ScomsGridView<DtoForStudentClasses> StudentClassGrid { get; set; }
        public DtoForSubMenus SubMenu { get; set; }
        public DtosForOrgnAuthResponse AuthResponse { get; set; }
        /// <summary>
        /// A field-by-field snapshot of StudentClass taken when the panel opens, compared with the
        /// live record to tell whether anything has changed.
        /// </summary>
        public DtoForStudentClasses ExistingClass { get; set; }

        /// <summary>
        /// Each step below needs the one before it: the office type from local storage picks the
        /// levels, the first level picks the classes. Any failure shows a toast and leaves the
        /// later steps undone.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            try
            {
                ShowSpinner = true;
                // Paths are given a leading slash before the lookup, so the parameters are
                // expected without one.
                SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
                // Null-coalescing assignment, so a page size passed by the parent is kept and the
                // browser is asked only when none was given.
                PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                AuthResponse = await LocalStorageService.GetItemAsync<DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
                // An explicit TenantId parameter wins; otherwise the organisation id is used, or
                // null if nothing is stored under "orgnInfo".
                if (string.IsNullOrWhiteSpace(TenantId))
                    TenantId = AuthResponse?.OrgnId.ToString();
                var officeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);
                // The office type id is cast to short to match the levels client; if nothing is
                // stored under "officeDetails" this throws and ends in the general catch with a
                // toast.
                Levels = await LevelsClient.GetLevelByTypeAsync((short)officeDetail.TypeId).ConfigureAwait(false);
                // Picks the first returned level as the default, for example levels 4 and 9 give
                // LevelId 4; an empty list gives 0.
                LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
                await RefreshStudentClassAsync().ConfigureAwait(false);
                ShowSpinner = true;
            }
            catch (HttpRequestException hrEx)
            {
                HandleException.HttpRequestException(hrEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on success and failure alike, so the list area always leaves the spinner
                // state once start-up ends.
                ShowSpinner = false;
            }
        }

        /// <summary>
        /// Passes the typed text to the grid's own search; the grid reference exists because the
        /// search box renders only in the same branch as the grid.
        /// </summary>
        public void StudentClassSearch(string value) => StudentClassGrid.Search(value);

        /// <summary>
        /// Opens the panel in one of two modes, chosen by ClassId: above 0 means edit, and the full
        /// record is fetched again from the server; 0 or less means add, with a fresh record. Both
        /// the Edit button and the Add action come through here.
        /// </summary>
        private async Task ShowStudentClassPanelAsync(DtoForStudentClasses studentClass)
        {
            try
            {
                // The panel is shown first with its spinner, so the user sees loading while the
                // record is fetched.
                ShowPanel = true;
                ShowPanelSpinner = true;
                // For example ClassId 12 gives "Update" and "Edit Student Class", while the
                // ClassId 0 passed by the Add action gives "Add" and "Add Student Class".
                PrimaryButtonText = studentClass.ClassId > 0 ? "Update" : "Add";
                PanelTitle = studentClass.ClassId > 0 ? "Edit Student Class" : "Add Student Class";
                StudentClass = studentClass.ClassId > 0
                    ? await StudentClassClient.GetClassByIdAsync(studentClass.ClassId).ConfigureAwait(false)
                    : new DtoForStudentClasses { IsActive = true, GradeType = ResultGradeType.Grade };
                DisablePrimaryButton = false;
                // Copies each compared field one by one, so later edits to StudentClass do not
                // change the snapshot. For a new class the snapshot holds active, Grade and empty
                // texts, so Add stays disabled until some field differs.
                ExistingClass = new DtoForStudentClasses
                {
                    ClassCode = StudentClass?.ClassCode,
                    ClassName = StudentClass?.ClassName,
                    ClassNameDetail = StudentClass?.ClassNameDetail,
                    IsSemsSystem = (bool)StudentClass?.IsSemsSystem,
                    IsActive = (bool)StudentClass?.IsActive,
                    Faculty = StudentClass?.Faculty,
                    Program = StudentClass?.Program,
                    GradeType = StudentClass.GradeType
                };
                ShowPanelSpinner = false;
            }
            catch (HttpRequestException hrEx)
            {
                // On a failed load the panel closes again rather than showing an empty or stale
                // form.
                ShowPanel = false;
                HandleException.HttpRequestException(hrEx, ToastService);
            }
            catch (Exception ex)
            {
                ShowPanel = false;
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Clears the panel spinner on every path; the same reset inside the try only
                // matters for the order of state changes.
                ShowPanelSpinner = false;
            }
        }

        private async Task HandleRowSelectAsync(DtoForStudentClasses studentClass)
            => await ShowStudentClassPanelAsync(studentClass).ConfigureAwait(false);

        /// <summary>
        /// Reloads the grid data for the current LevelId; start-up, the level dropdown, the refresh
        /// button and a successful submit all call it.
        /// </summary>
        private async Task RefreshStudentClassAsync()
        {
            try
            {
                ShowSpinner = true;
                // Replaces the whole list, so the grid and the duplicate checks in validation both
                // see the new level's classes.
                StudentClasses = await StudentClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                // InvokeAsync queues the re-render on the component's dispatcher, because after
                // the ConfigureAwait(false) awaits this code may not be running there.
                InvokeAsync(StateHasChanged);
            }
            catch (HttpRequestException hrEx)
            {
                HandleException.HttpRequestException(hrEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                ShowSpinner = false;
                // Re-renders again after the spinner flag is cleared, so the grid replaces the
                // spinner even when the fetch failed.
                InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Stores the chosen level before reloading, so the refresh and any later Add both use it.
        /// </summary>
        private async Task OnLevelChangedAsync(short levelId)
        {
            LevelId = levelId;
            await RefreshStudentClassAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Receives the dialog's close result: false means the user cancelled and the panel just
        /// closes with nothing saved; true means the primary button was pressed and the record is
        /// saved.
        /// </summary>
        private async Task HandlePanelSubmitAsync(bool status)
        {
            if (!status)
            {
                ShowPanel = false;
                return;
            }

            try
            {
                // Stops at validation and shows only the first message, for example a duplicate
                // code and a duplicate name together give only the code message. The panel stays
                // open.
                ErrorMessage = ValidateStudentClass();
                if (ErrorMessage.Any())
                {
                    ToastService.ShowError(ErrorMessage.FirstOrDefault());
                    return;
                }

                // Turns the button off and shows "Updating..." or "Adding..." while the save runs,
                // so it cannot be pressed twice.
                DisablePrimaryButton = true;
                PrimaryButtonText = StudentClass.ClassId > 0 ? "Updating..." : "Adding...";
                // Only the class name is trimmed before saving; the other text fields go out as
                // typed.
                StudentClass.ClassName = StudentClass?.ClassName?.Trim();
                // LevelId is set only for a new record, so editing a class never moves it to the
                // level currently selected in the dropdown.
                if (StudentClass?.ClassId <= 0)
                {
                    StudentClass.LevelId = LevelId;
                }
                StudentClass.TenantId = TenantId;
                Response response = await StudentClassClient.SubmitClassesAsync(StudentClass).ConfigureAwait(false);
                // A failed response shows the server's message and keeps the panel open with the
                // user's input intact.
                if (!response.IsSuccess)
                {
                    ToastService.ShowError(response.Message);
                    return;
                }
                ToastService.ShowSuccess(StudentClass?.ClassId > 0 ? "Student Class updated successfully" : "Student Class added successfully");
                // Fetches the list for level 0 and caches its active entries under
                // "studentClasses" in local storage, so that cached copy follows each save.
                var allClasses = await StudentClassClient.GetClassesAsync(0).ConfigureAwait(false);
                await LocalStorageService.SetItemAsync("studentClasses", allClasses.Where(x => x.IsActive).ToList())
                                         .ConfigureAwait(false);
                await RefreshStudentClassAsync().ConfigureAwait(false);
                // The panel closes only after a successful save and reload; on any failure or
                // exception it stays open.
                ShowPanel = false;
            }
            catch (HttpRequestException hrEx)
            {
                HandleException.HttpRequestException(hrEx, ToastService);
            }
            catch (Exception ex)
            {
                ToastService.ShowError(ex.Message);
            }
            finally
            {
                // Runs on every path, including the early returns, so the button comes back and
                // its text returns from "Updating..." or "Adding..." to "Update" or "Add".
                DisablePrimaryButton = false;
                PrimaryButtonText = StudentClass?.ClassId > 0 ? "Update" : "Add";
            }
        }


        /// <summary>
        /// Returns all failed rules in order: missing name, then duplicate code, then duplicate
        /// name. An empty list means valid.
        /// </summary>
        private List<string> ValidateStudentClass()
        {
            List<string> errors = [];
            // Whitespace-only names count as missing.
            if(string.IsNullOrWhiteSpace(StudentClass.ClassName))
                errors.Add("Class Name is required");
            // The code is optional, so the duplicate check runs only when one is given.
            if (!string.IsNullOrWhiteSpace(StudentClass?.ClassCode))
            {
                // Leaves out the row with the same ClassId, so a class never clashes with itself.
                // For example, editing class 5 with code "A1" passes, but another row with id 7
                // and code "a1" fails because the compare ignores case. A new class has ClassId 0
                // and is checked against every row.
                bool codeIsExist = StudentClasses.Where(x => x.ClassId != StudentClass.ClassId)
                                                  .Any(x => string.Equals(x.ClassCode, StudentClass.ClassCode,
                                                                              StringComparison
                                                                                  .CurrentCultureIgnoreCase));
                if (codeIsExist)
                    errors.Add("Class code already exist");
            }

            // Compares the name as typed, before the trim done on submit, and only against the
            // classes of the selected level.
            bool nameIsExist = StudentClasses.Where(x => x.ClassId != StudentClass.ClassId)
                                             .Any(x => string.Equals(x.ClassName, StudentClass.ClassName,
                                                                         StringComparison.CurrentCultureIgnoreCase));
            if (nameIsExist)
                errors.Add("Class name already exist");
            return errors;
        }

        /// <summary>
        /// Passes an empty record whose ClassId is 0, which puts the panel in add mode.
        /// </summary>
        private async Task OnAddBtnClickedAsync()
            => await ShowStudentClassPanelAsync(new DtoForStudentClasses()).ConfigureAwait(false);

        /// <summary>
        /// True when nothing differs from the snapshot. Texts are compared after trimming, so
        /// whitespace-only edits do not enable the button. GradeType is part of the comparison.
        /// </summary>
        private bool DisableSubmitBtn()
        {
            return string.Equals(StudentClass?.ClassCode?.Trim(), ExistingClass?.ClassCode?.Trim(),
                                 StringComparison.CurrentCulture) &&
                   string.Equals(StudentClass?.ClassName?.Trim(), ExistingClass?.ClassName?.Trim(),
                                 StringComparison.CurrentCulture) &&
                   string.Equals(StudentClass?.ClassNameDetail?.Trim(), ExistingClass?.ClassNameDetail?.Trim(),
                                 StringComparison.CurrentCulture) &&
                   string.Equals(StudentClass?.Faculty?.Trim(), ExistingClass?.Faculty?.Trim(),
                                 StringComparison.CurrentCulture) &&
                   string.Equals(StudentClass?.Program?.Trim(), ExistingClass?.Program?.Trim(),
                                 StringComparison.CurrentCulture) &&
                   StudentClass?.IsSemsSystem == ExistingClass?.IsSemsSystem &&
                   StudentClass?.IsActive == ExistingClass?.IsActive &&
                   StudentClass?.GradeType == ExistingClass?.GradeType;
        }

        /// <summary>
        /// Blazor compares renders by these sequence numbers, so each place in the code needs its
        /// own fixed number; a new element needs a new unused number, not a renumbering. Numbers
        /// repeated inside the loop are fine because they come from the same place in the code.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The spinner replaces only the list area; the dialog further down is built on both
            // branches, so the panel keeps its state during a reload.
            if (ShowSpinner)
            {
                builder.OpenComponent<ScomsSpinner>(0);
                builder.CloseComponent();
            }
            else
            {
                builder.OpenElement(1, "div");
                builder.AddAttribute(2, "class", "card mt-1");
                builder.AddAttribute(3, "style", "border-top: 3px solid #002a5c");
                builder.OpenElement(4, "div");
                builder.AddAttribute(5, "class", "card-header py-1 px-2");
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "d-flex gap-1 align-items-md-center flex-column flex-md-row");
                builder.OpenElement(8, "div");
                builder.AddAttribute(9, "class", "d-flex gap-1");
                // Fixed buttons bind straight to the refresh and add methods; the other branch
                // builds one button for each action of the sub-menu.
                if (ShowStaticActions)
                {
                    builder.OpenComponent<ScomsButton>(10);
                    builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(12, "Title", "Refresh Classes");
                    builder.AddComponentParameter(13, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, RefreshStudentClassAsync));
                    builder.AddAttribute(14, "ChildContent",
                        (RenderFragment)(content => content.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
                    builder.CloseComponent();

                    builder.OpenComponent<ScomsButton>(17);
                    builder.AddComponentParameter(18, "TooltipPosition", TooltipPosition.Bottom);
                    builder.AddComponentParameter(19, "Title", "Add Class");
                    builder.AddComponentParameter(20, "OnClick",
                        EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                    builder.AddAttribute(21, "ChildContent",
                        (RenderFragment)(content => content.AddMarkupContent(22, "<i class=\"fa fa-plus\"></i>")));
                    builder.CloseComponent();
                }
                else
                {
                    // No sub-menu or no actions gives no buttons. Each click runs the action's
                    // Function through ActionService, and each button's disabled state comes from
                    // its Method. Since foreach makes a new variable each pass, every lambda keeps
                    // its own action.
                    foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                    {
                        builder.OpenComponent<ScomsButton>(23);
                        builder.AddComponentParameter(24, "Title", action.Title);
                        builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(26, "ButtonClass", action.ButtonClass);
                        builder.AddComponentParameter(27, "OnClick",
                            EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                            {
                                ActionService.HandleActionClick(this, action?.Function);
                            }));
                        builder.AddComponentParameter(28, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
                        builder.AddAttribute(29, "ChildContent", (RenderFragment)(content =>
                        {
                            content.OpenElement(30, "i");
                            content.AddAttribute(31, "class", action?.Icon);
                            content.CloseElement();
                        }));
                        builder.CloseComponent();
                    }
                }
                builder.CloseElement();

                // An empty div with auto margins that pushes the level picker and search box to
                // the far side of the header row.
                builder.AddMarkupContent(32, "<div class=\"mx-auto\"></div>");

                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(35);
                builder.AddComponentParameter(36, "EnableFilter", true);
                // The dropdown shows level names and returns the short LevelId; a selection goes
                // to OnLevelChangedAsync, which reloads the grid.
                builder.AddComponentParameter(37, "DataSource", (IEnumerable<DtoForLevels>)Levels);
                builder.AddComponentParameter(38, "SelectedValue", LevelId);
                builder.AddComponentParameter(39, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
                builder.AddComponentParameter(40, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
                builder.AddComponentParameter(41, "SelectedValueChanged",
                    EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                builder.AddComponentParameter(42, "Placeholder", "Levels");
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "flex-grow-1 flex-md-grow-0");
                builder.OpenComponent<ScomsTextBox>(46);
                builder.AddComponentParameter(47, "Placeholder", "Search");
                builder.AddComponentParameter(48, "OnInput", EventCallback.Factory.Create<string>(this, StudentClassSearch));
                builder.CloseComponent();
                builder.CloseElement();

                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenComponent<ScomsGridView<DtoForStudentClasses>>(49);
                builder.AddComponentParameter(50, "DataSource", (IEnumerable<DtoForStudentClasses>)StudentClasses);
                // PageSize.Value is read here, so start-up must have set PageSize; this branch
                // renders only after the spinner is cleared.
                builder.AddComponentParameter(51, "PageSize", PageSize.Value);
                builder.AddComponentParameter(52, "EnablePagination", true);
                builder.AddComponentParameter(53, "EnableSorting", true);
                builder.AddAttribute(54, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<GridColumns>(55);
                    grid.AddAttribute(56, "ChildContent", (RenderFragment)(columns =>
                    {
                        columns.OpenComponent<GridColumn>(57);
                        columns.AddComponentParameter(58, "Field", "ClassCode");
                        columns.AddComponentParameter(59, "Heading", "Class Code");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(61);
                        columns.AddComponentParameter(62, "Field", "ClassName");
                        columns.AddComponentParameter(63, "Heading", "Class Name");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(65);
                        columns.AddComponentParameter(66, "Field", "Faculty");
                        columns.AddComponentParameter(67, "Heading", "Faculty");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(69);
                        columns.AddComponentParameter(70, "Field", "Program");
                        columns.AddComponentParameter(71, "Heading", "Program");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(73);
                        columns.AddComponentParameter(74, "Field", "GradeType");
                        columns.AddComponentParameter(75, "Heading", "Grade Type");
                        // Shows the grade type through its enum description and not the raw member
                        // name; the row comes from the grid as an object and is cast back.
                        columns.AddAttribute(76, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var row = context as DtoForStudentClasses;
                            cell.OpenElement(77, "span");
                            cell.AddContent(78, EnumHelper.GetDescription(row.GradeType));
                            cell.CloseElement();
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(80);
                        columns.AddComponentParameter(81, "Field", "ClassNameDetail");
                        columns.AddComponentParameter(82, "Heading", "Affiliation");
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(84);
                        columns.AddComponentParameter(85, "Heading", "Status");
                        // No Field is set, so this column shows a badge built from IsActive and
                        // not a property value.
                        columns.AddAttribute(86, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var row = context as DtoForStudentClasses;
                            if (row.IsActive)
                                cell.AddMarkupContent(87, "<span class=\"badge bg-primary\">Active</span>");
                            else
                                cell.AddMarkupContent(88, "<span class=\"badge bg-secondary\">Inactive</span>");
                        }));
                        columns.CloseComponent();

                        columns.OpenComponent<GridColumn>(90);
                        columns.AddComponentParameter(91, "Heading", "Action");
                        // The edit button is shown when the sub-menu grants the Edit permission or
                        // when static actions are on; otherwise the cell stays empty.
                        columns.AddAttribute(92, "Template", (RenderFragment<object>)(context => cell =>
                        {
                            var studentClass = context as DtoForStudentClasses;
                            bool canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Edit) == true;
                            if (canEdit || ShowStaticActions)
                            {
                                cell.OpenComponent<ScomsButton>(93);
                                cell.AddComponentParameter(94, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                cell.AddComponentParameter(95, "OnClick",
                                    EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(studentClass)));
                                cell.AddAttribute(96, "ChildContent",
                                    (RenderFragment)(content => content.AddMarkupContent(97, "<i class=\"fa fa-edit\"></i>")));
                                cell.CloseComponent();
                            }
                        }));
                        columns.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                // Keeps a reference to the rendered grid so StudentClassSearch can call its Search
                // method.
                builder.AddComponentReferenceCapture(98,
                    value => StudentClassGrid = (ScomsGridView<DtoForStudentClasses>)value);
                builder.CloseComponent();
            }

            // Built outside the spinner branch, so the panel keeps showing while the list area
            // reloads.
            builder.OpenComponent<ScomsDialog>(99);
            builder.AddComponentParameter(100, "ShowAsPanel", true);
            builder.AddComponentParameter(101, "Width", "300px");
            builder.AddComponentParameter(102, "PrimaryButtonText", PrimaryButtonText);
            // The primary button is off when a save is running, when the class name is empty or
            // whitespace, or when DisableSubmitBtn finds no change from the snapshot. For example,
            // opening an existing class and only ticking and unticking Active leaves it off.
            builder.AddComponentParameter(103, "DisablePrimaryButton",
                DisablePrimaryButton || string.IsNullOrWhiteSpace(StudentClass?.ClassName) || DisableSubmitBtn());
            // The dialog reports both close and confirm through this one callback, told apart by
            // the bool.
            builder.AddComponentParameter(104, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
            builder.AddComponentParameter(105, "ShowDialog", ShowPanel);
            builder.AddAttribute(106, "Title", (RenderFragment)(title => title.AddContent(107, PanelTitle)));
            builder.AddAttribute(108, "ChildContent", (RenderFragment)(panel =>
            {
                // While the record is loading, only a spinner is rendered, so the inputs below
                // never read a record that is still being fetched.
                if (ShowPanelSpinner)
                {
                    panel.OpenComponent<ScomsSpinner>(109);
                    panel.CloseComponent();
                    return;
                }

                panel.OpenElement(110, "div");
                panel.OpenComponent<ScomsTextBox>(111);
                panel.AddComponentParameter(112, "Label", "Class Code");
                panel.AddComponentParameter(113, "Placeholder", "Class Code");
                panel.AddComponentParameter(114, "FloatingLabel", true);
                // Each input writes straight into StudentClass through its ValueChanged callback,
                // and the re-render that follows re-checks the primary button's state.
                panel.AddComponentParameter(115, "Value", StudentClass.ClassCode);
                panel.AddComponentParameter(116, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => StudentClass.ClassCode = value));
                panel.CloseComponent();
                panel.CloseElement();

                panel.OpenElement(117, "div");
                panel.AddAttribute(118, "class", "mt-2");
                panel.OpenComponent<ScomsDropdownList<ResultGradeType, string>>(119);
                panel.AddComponentParameter(120, "EnableFilter", true);
                panel.AddComponentParameter(121, "Label", "Grade Type");
                panel.AddComponentParameter(122, "EnableRequiredSymbol", true);
                panel.AddComponentParameter(123, "FloatingLabel", true);
                // The choices are the enum's member names as strings. Each is parsed back to
                // ResultGradeType for the value and shown by its description, so the dropdown is
                // typed on the enum but fed with strings.
                panel.AddComponentParameter(124, "DataSource", (IEnumerable<string>)Enum.GetNames(typeof(ResultGradeType)));
                panel.AddComponentParameter(125, "GetItemValue",
                    new Func<string, ResultGradeType>(item => Enum.Parse<ResultGradeType>(item)));
                panel.AddComponentParameter(126, "GetItemText",
                    new Func<string, string>(item => EnumHelper.GetDescription(Enum.Parse<ResultGradeType>(item))));
                panel.AddComponentParameter(127, "Placeholder", "Grade Type");
                panel.AddComponentParameter(128, "SelectedValue", StudentClass.GradeType);
                panel.AddComponentParameter(129, "SelectedValueChanged",
                    EventCallback.Factory.Create<ResultGradeType>(this, value => StudentClass.GradeType = value));
                panel.CloseComponent();
                panel.CloseElement();

                panel.OpenElement(130, "div");
                panel.AddAttribute(131, "class", "mt-2");
                panel.OpenComponent<ScomsTextBox>(132);
                panel.AddComponentParameter(133, "FloatingLabel", true);
                panel.AddComponentParameter(134, "Label", "Class Name");
                panel.AddComponentParameter(135, "EnableRequiredSymbol", true);
                panel.AddComponentParameter(136, "Placeholder", "Class Name");
                panel.AddComponentParameter(137, "Value", StudentClass.ClassName);
                panel.AddComponentParameter(138, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => StudentClass.ClassName = value));
                panel.CloseComponent();
                panel.CloseElement();

                panel.OpenElement(140, "div");
                panel.AddAttribute(141, "class", "mt-2");
                panel.OpenComponent<ScomsTextBox>(142);
                panel.AddComponentParameter(143, "FloatingLabel", true);
                panel.AddComponentParameter(144, "Label", "Affiliation");
                panel.AddComponentParameter(145, "Placeholder", "Affiliation");
                panel.AddComponentParameter(146, "Value", StudentClass.ClassNameDetail);
                panel.AddComponentParameter(147, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => StudentClass.ClassNameDetail = value));
                panel.CloseComponent();
                panel.CloseElement();

                panel.OpenElement(149, "div");
                panel.AddAttribute(150, "class", "mt-2");
                panel.OpenComponent<ScomsTextBox>(151);
                panel.AddComponentParameter(152, "FloatingLabel", true);
                panel.AddComponentParameter(153, "Label", "Faculty");
                panel.AddComponentParameter(154, "Placeholder", "Faculty");
                panel.AddComponentParameter(155, "Value", StudentClass.Faculty);
                panel.AddComponentParameter(156, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => StudentClass.Faculty = value));
                panel.CloseComponent();
                panel.CloseElement();

                panel.OpenElement(158, "div");
                panel.AddAttribute(159, "class", "mt-2");
                panel.OpenComponent<ScomsTextBox>(160);
                panel.AddComponentParameter(161, "FloatingLabel", true);
                panel.AddComponentParameter(162, "Label", "Program");
                panel.AddComponentParameter(163, "Placeholder", "Program");
                panel.AddComponentParameter(164, "Value", StudentClass.Program);
                panel.AddComponentParameter(165, "ValueChanged",
                    EventCallback.Factory.Create<string>(this, value => StudentClass.Program = value));
                panel.CloseComponent();
                panel.CloseElement();

                panel.OpenElement(167, "div");
                panel.AddAttribute(168, "class", "my-2");
                panel.OpenElement(169, "input");
                panel.AddAttribute(170, "type", "checkbox");
                panel.AddAttribute(171, "id", "semsystem");
                // The same pattern Razor produces for a checkbox bound with @bind: the value is
                // formatted into "checked", the binder writes the new bool back on change, and
                // SetUpdatesAttributeName tells the renderer that the browser updates "checked"
                // itself.
                panel.AddAttribute(172, "checked", BindConverter.FormatValue(StudentClass.IsSemsSystem));
                panel.AddAttribute(173, "onchange",
                    EventCallback.Factory.CreateBinder(this, value => StudentClass.IsSemsSystem = value, StudentClass.IsSemsSystem));
                panel.SetUpdatesAttributeName("checked");
                panel.CloseElement();
                panel.AddMarkupContent(175, "<label for=\"semsystem\">Semester System</label>");
                panel.CloseElement();

                panel.OpenElement(176, "div");
                panel.AddAttribute(177, "class", "mb-2");
                panel.OpenElement(178, "input");
                panel.AddAttribute(179, "type", "checkbox");
                panel.AddAttribute(180, "id", "isactive");
                // The same checkbox binding as above, here for IsActive. New classes start ticked
                // because the add mode creates them active.
                panel.AddAttribute(181, "checked", BindConverter.FormatValue(StudentClass.IsActive));
                panel.AddAttribute(182, "onchange",
                    EventCallback.Factory.CreateBinder(this, value => StudentClass.IsActive = value, StudentClass.IsActive));
                panel.SetUpdatesAttributeName("checked");
                panel.CloseElement();
                panel.AddMarkupContent(184, "<label for=\"isactive\">Active</label>");
                panel.CloseElement();
            }));
            builder.CloseComponent();
        }
    }
}
