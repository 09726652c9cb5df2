/*
 * Renders a page for viewing, adding and editing group types for the office whose id and details
 * are read from browser local storage. Startup loads the levels for the office's type, the classes
 * of the first level and every group type, then shows only the group types of the selected class.
 * Changing the level fetches its classes and the group types again, while changing the class only
 * re-filters the list already held. The add button and the per-row edit button both open a side
 * panel that fills GroupType and the Existing* baseline values, and the panel's submit sends
 * GroupType to the API and reloads the list. All markup comes from BuildRenderTree, driven by the
 * ShowSpinner, ShowPanel and ShowDialogSpinner flags.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using CYRODEX.Client.Interface.General;
using CYRODEX.Shared.Dtos.Auth;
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
    /// Blazor component written without Razor markup. Its state lives in public properties, and
    /// each event handler changes that state before the next render.
    /// </summary>
    public class GroupTypesComponent : ComponentBase
    {
        #region Injections

            [Inject]
            public ILevelsClient LevelsClient { get; set; } = null!;

            [Inject]
            public IStudentClassClient StudentClassClient { get; set; } = null!;

            [Inject]
            public JsInteropService JsInteropService { get; set; } = null!;

            [Inject]
            public IJSRuntime JsRuntime { get; set; } = null!;

            [Inject]
            public IToastService ToastService { get; set; } = null!;

            [Inject]
            public IGroupTypeClient GroupTypeClient { get; set; } = null!;

            [Inject]
            public ILocalStorageService LocalStorageService { get; set; } = null!;

        #endregion Injections

        #region Parameters

            [Parameter]
            public Guid SubMenuId { get; set; }

            [Parameter]
            public string? ApplicationUrl { get; set; }

            [Parameter]
            public string? MenuUrl { get; set; }

            [Parameter]
            public string? TenantId { get; set; }

            [Parameter]
            public bool ShowStaticActions { get; set; }

            [Parameter]
            public int? PageSize { get; set; }

        #endregion Parameters

        #region Properties

            /// <summary>
            /// Every group type returned by the API, across all classes. OnClassChange filters this
            /// list locally without another request.
            /// </summary>
            public List<DtoForGroupType> GroupTypes { get; set; } = null!;

            /// <summary>
            /// The subset of GroupTypes whose ClassID equals ClassId. This list is what the grid
            /// shows.
            /// </summary>
            public List<DtoForGroupType> FilteredGroupTypes { get; set; } = null!;

            public List<DtoForStudentClasses> Classes { get; set; } = null!;

            public List<DtoForLevels> Levels { get; set; } = null!;

            /// <summary>
            /// The record being edited in the panel. The panel's inputs write straight into it, and
            /// HandlePanelSubmitAsync sends it as is.
            /// </summary>
            public DtoForGroupType GroupType { get; set; } = null!;

            public DtoForOfficeDetail OfficeDetail { get; set; } = null!;

            public bool ShowSpinner { get; set; }

            public bool ShowDialogSpinner { get; set; }

            public bool ShowPanel { get; set; }

            public string? PanelTitle { get; set; }

            public string? PrimaryButtonText { get; set; }

            public bool DisablePrimaryButton { get; set; }

            /// <summary>
            /// The class filter for the grid. It is 0 when the selected level has no classes, and
            /// then only group types with ClassID 0 are listed.
            /// </summary>
            public short ClassId { get; set; }

            /// <summary>
            /// The selected level. It is 0 when the office type has no levels.
            /// </summary>
            public short LevelId { get; set; }

            /// <summary>
            /// Read from local storage at startup and stamped onto GroupType before each submit.
            /// </summary>
            public short OfficeId { get; set; }

            public DtoForSubMenus SubMenu { get; set; } = null!;

            /// <summary>
            /// The group name as it was when the panel opened. DisablePrimaryBtn compares the
            /// edited name against it.
            /// </summary>
            public string? ExistingGroupName { get; set; }

            /// <summary>
            /// The class id as it was when the panel opened. It is the class half of the
            /// unchanged-form check in DisablePrimaryBtn.
            /// </summary>
            public short ExistingClassId { get; set; }

        #endregion Properties

        #region Grid View Instances

            /// <summary>
            /// Filled by the reference capture when the grid renders. It stays unset while the
            /// spinner branch is shown, so GroupTypesSearch relies on the grid having rendered at
            /// least once.
            /// </summary>
            private ScomsGridView<DtoForGroupType> GroupTypesGrid = null!;

        #endregion Grid View Instances

        #region Events

            /// <summary>
            /// Loads everything in dependency order: office details give the type for the levels,
            /// the first level gives the classes, and the first class sets the filter that
            /// RefreshGroupTypesAsync applies. Any failure stops the chain at that step and is
            /// reported as a toast. HTTP errors go to HandleException and all other errors show
            /// their message.
            /// </summary>
            protected override async Task OnInitializedAsync()
            {
                try
                {
                    ShowSpinner = true;

                    SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);

                    // A PageSize supplied by the parent wins. The size computed through JS interop
                    // is used only when the parameter is null.
                    PageSize ??= await JsInteropService.GetDynamicPageSize().ConfigureAwait(false);
                    OfficeId = await LocalStorageService.GetItemAsync<short>("officeId").ConfigureAwait(false);
                    OfficeDetail = await LocalStorageService.GetItemAsync<DtoForOfficeDetail>("officeDetails").ConfigureAwait(false);

                    // The levels are chosen by the office's TypeId, which is narrowed to short for
                    // the client call.
                    Levels = await LevelsClient.GetLevelByTypeAsync((short)OfficeDetail.TypeId).ConfigureAwait(false);
                    // Defaults to the first level, or 0 when the list is empty. For example, with
                    // levels [5, 7] LevelId becomes 5 and the classes of level 5 are loaded next.
                    LevelId = Levels.FirstOrDefault()?.LevelId ?? 0;
                    Classes = await StudentClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                    ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;

                    // RefreshGroupTypesAsync has its own catch blocks, so its failures show their
                    // own toast and do not reach the handlers below.
                    await RefreshGroupTypesAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException exception)
                {
                    HandleException.HttpRequestException(exception, ToastService);
                }
                catch (Exception exception)
                {
                    ToastService.ShowError(exception.Message);
                }
                finally
                {
                    ShowSpinner = false;
                }
            }

            /// <summary>
            /// Shared by startup, level change, the refresh button and a successful submit. It
            /// fetches the full list, re-applies the current ClassId filter and writes the full
            /// list to local storage under "groupTypes".
            /// </summary>
            private async Task RefreshGroupTypesAsync()
            {
                try
                {
                    ShowSpinner = true;
                    GroupTypes = await GroupTypeClient.GetGroupsAsync().ConfigureAwait(false);

                    // The filter uses the page's ClassId, not the class of a group just saved. A
                    // group added under another class in the panel is stored, but it is not listed
                    // until that class is selected.
                    FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == ClassId).ToList();

                    // The stored entry is removed and then written again, so local storage holds
                    // the latest full list.
                    await LocalStorageService.RemoveItemAsync("groupTypes").ConfigureAwait(false);
                    await LocalStorageService.SetItemAsync("groupTypes", GroupTypes).ConfigureAwait(false);

                    // The awaits above use ConfigureAwait(false), so the render request is sent
                    // through InvokeAsync to reach the component's dispatcher.
                    InvokeAsync(StateHasChanged);
                }
                catch (HttpRequestException exception)
                {
                    HandleException.HttpRequestException(exception, ToastService);
                }
                catch (Exception exception)
                {
                    ToastService.ShowError(exception.Message);
                }
                finally
                {
                    // Clearing the spinner here also ends the spinner that a calling method set.
                    // The caller's own finally then sets it to false again.
                    ShowSpinner = false;
                    InvokeAsync(StateHasChanged);
                }
            }

            /// <summary>
            /// Passes the text to the grid's own search. Only the grid instance captured at render
            /// time is searched, and FilteredGroupTypes is left unchanged.
            /// </summary>
            public void GroupTypesSearch(string value) => GroupTypesGrid.Search(value);

            /// <summary>
            /// Opens the panel first with its spinner showing, then fills GroupType and the
            /// baseline values that DisablePrimaryBtn compares against.
            /// </summary>
            private async Task ShowGroupTypesPanelAsync(DtoForGroupType groupType)
            {
                try
                {
                    ShowPanel = true;
                    ShowDialogSpinner = true;
                    // Re-enables the primary button, which a previous submit may have left
                    // disabled.
                    DisablePrimaryButton = false;
                    // A GroupID above zero means an existing record that is edited. Any other
                    // value, such as the empty object from the add button, is treated as a new
                    // record.
                    PrimaryButtonText = groupType.GroupID > 0 ? "Update" : "Add";
                    PanelTitle = groupType.GroupID > 0 ? "Edit Group Type" : "Add Group Type";
                    // An existing record is fetched fresh from the API rather than taken from the
                    // grid row. A new record starts with the page's current class, so adding while
                    // viewing class 12 pre-selects class 12.
                    GroupType = groupType.GroupID > 0 ? await GroupTypeClient.GetGroupAsync(groupType.GroupID).ConfigureAwait(false) : new DtoForGroupType() { ClassID = ClassId };
                    // Captures the loaded name and class as the baseline. For a new record the
                    // baseline is the blank object's values, so the name has to change before
                    // submit is allowed.
                    ExistingGroupName = GroupType?.GroupType;
                    ExistingClassId = (short)GroupType?.ClassID!;
                }
                catch (Exception exception)
                {
                    // Only the general Exception is caught here, so HTTP failures also just show
                    // their message and close the panel.
                    ShowPanel = false;
                    ToastService.ShowError(exception.Message);
                }
                finally
                {
                    // The dialog spinner is cleared on every path. A failed load closes the panel
                    // instead of showing the form.
                    ShowDialogSpinner = false;
                }
            }

            /// <summary>
            /// The grid's edit button passes the row object, and its GroupID makes
            /// ShowGroupTypesPanelAsync load it for editing.
            /// </summary>
            private async Task HandleRowSelectAsync(DtoForGroupType groupType) => await ShowGroupTypesPanelAsync(groupType).ConfigureAwait(false);

            /// <summary>
            /// Receives the dialog's close result. False means cancel and only closes the panel.
            /// True runs the save.
            /// </summary>
            private async Task HandlePanelSubmitAsync(bool status)
            {
                if (!status)
                {
                    ShowPanel = false;
                    return;
                }
                // Thrown exceptions leave this false, so the finally block closes the panel on
                // success and on exceptions alike.
                bool keepPanelOpen = false;
                try
                {
                    // The primary button stays disabled from here on. It is re-enabled when the
                    // API rejects the save or when the panel is next opened in
                    // ShowGroupTypesPanelAsync.
                    DisablePrimaryButton = true;
                    // The dialog reads this label on the next render, so the user sees the save in
                    // progress.
                    PrimaryButtonText = GroupType.GroupID > 0 ? "Updating..." : "Adding...";
                    GroupType.OfficeId = OfficeId;

                    var response = await GroupTypeClient.SubmitGroupAsync(GroupType).ConfigureAwait(false);
                    if (!response.IsSuccess)
                    {
                        ToastService.ShowError(response.Message);
                        // A rejected submission returns here and keeps the panel open with the
                        // user's input.
                        keepPanelOpen = true;
                        DisablePrimaryButton = false;
                        PrimaryButtonText = GroupType.GroupID > 0 ? "Update" : "Add";
                        return;
                    }

                    // The message is chosen by the same GroupID test used when the panel opened.
                    ToastService.ShowSuccess(GroupType.GroupID > 0 ? "Group type updated successfully" : "New group type added successfully");

                    ShowPanel = false;
                    // The list is reloaded from the API so that the saved row appears under the
                    // current class filter.
                    await RefreshGroupTypesAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException exception)
                {
                    HandleException.HttpRequestException(exception, ToastService);
                }
                catch (Exception exception)
                {
                    ToastService.ShowError(exception.Message);
                }
                finally
                {
                    ShowPanel = keepPanelOpen;
                }
            }

            /// <summary>
            /// Returns true when the form holds what it was opened with: the trimmed names are
            /// equal under the current culture and the class is unchanged. For example, a baseline
            /// of "Alpha" and an edit to "Alpha " still counts as unchanged, while "alpha" differs.
            /// </summary>
            private bool DisablePrimaryBtn() => string.Equals((ExistingGroupName?.Trim()), GroupType?.GroupType?.Trim(), StringComparison.CurrentCulture) && ExistingClassId == GroupType?.ClassID;

            /// <summary>
            /// Setting a new level fetches its classes and selects the first one, then reloads
            /// every group type. The result is filtered to that class.
            /// </summary>
            private async Task OnLevelChangedAsync(short levelId)
            {
                try
                {
                    ShowSpinner = true;
                    LevelId = levelId;
                    Classes = await StudentClassClient.GetClassesAsync(LevelId).ConfigureAwait(false);
                    // When the new level has no classes, ClassId falls to 0.
                    ClassId = Classes.FirstOrDefault()?.ClassId ?? 0;
                    await RefreshGroupTypesAsync().ConfigureAwait(false);
                }
                catch (HttpRequestException exception)
                {
                    HandleException.HttpRequestException(exception, ToastService);
                }
                catch (Exception exception)
                {
                    ToastService.ShowError(exception.Message);
                }
                finally
                {
                    ShowSpinner = false;
                }
            }

            /// <summary>
            /// Uses only the list already held, with no request. The grid picks up the new list on
            /// the render that follows the callback.
            /// </summary>
            private void OnClassChange(short classId)
            {
                ClassId = classId;
                FilteredGroupTypes = GroupTypes.Where(x => x.ClassID == classId).ToList();
            }

            /// <summary>
            /// Passes a blank object, so ShowGroupTypesPanelAsync takes its add path.
            /// </summary>
            private async Task OnAddBtnClickedAsync() => await ShowGroupTypesPanelAsync(new()).ConfigureAwait(false);

        #endregion Events

        #region Layout

            protected override void BuildRenderTree(RenderTreeBuilder builder)
            {
                // While loading, the spinner takes the place of the whole toolbar and grid. The
                // dialog below is rendered in both branches.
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
                    builder.AddAttribute(7, "class", "d-flex align-items-md-center gap-1 flex-column flex-md-row");

                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "d-flex gap-1");
                    // ShowStaticActions selects two fixed buttons, refresh and add. Otherwise the
                    // buttons come from the actions configured on SubMenu.
                    if (ShowStaticActions)
                    {
                        builder.OpenComponent<ScomsButton>(10);
                        builder.AddComponentParameter(11, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(12, "Title", "Refresh Group Types");
                        // Refresh keeps the current level and class and re-fetches only the group
                        // types.
                        builder.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshGroupTypesAsync));
                        builder.AddAttribute(14, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(15, "<i class=\"fa fa-refresh\"></i>")));
                        builder.CloseComponent();

                        builder.OpenComponent<ScomsButton>(17);
                        builder.AddComponentParameter(18, "TooltipPosition", TooltipPosition.Bottom);
                        builder.AddComponentParameter(19, "Title", "Add Group Type");
                        builder.AddComponentParameter(20, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
                        builder.AddAttribute(21, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(22, "<i class=\"fa fa-plus\"></i>")));
                        builder.CloseComponent();
                    }
                    else
                    {
                        // A missing SubMenu yields no buttons. Each action reuses the same
                        // sequence numbers, which the renderer matches by position in the loop.
                        foreach (var action in SubMenu?.Actions ?? new List<DtoForActions>())
                        {
                            builder.OpenComponent<ScomsButton>(23);
                            builder.AddComponentParameter(24, "Title", action.Title);
                            builder.AddComponentParameter(25, "TooltipPosition", TooltipPosition.Bottom);
                            builder.AddComponentParameter(26, "ButtonClass", action.ButtonClass);
                            // The click passes this component and the action's Function value to
                            // ActionService.
                            builder.AddComponentParameter(27, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, (Action)(() => ActionService.HandleActionClick(this, action?.Function))));
                            // Whether the button is disabled is decided by ActionService from the
                            // action's Method value.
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

                    // An empty auto-margin div that pushes the filters and search box to the far
                    // side of the header.
                    builder.AddMarkupContent(32, "<div class=\"mx-auto\"></div>");

                    builder.OpenElement(33, "div");
                    builder.AddAttribute(34, "class", "d-flex gap-1");

                    builder.OpenElement(35, "div");
                    builder.AddAttribute(36, "class", "flex-grow-1 flex-md-grow-0");
                    builder.OpenComponent<ScomsDropdownList<short, DtoForLevels>>(37);
                    builder.AddComponentParameter(38, "FloatingLabel", true);
                    builder.AddComponentParameter(39, "Label", "Level");
                    builder.AddComponentParameter(40, "EnableFilter", true);
                    builder.AddComponentParameter(41, "GetItemValue", new Func<DtoForLevels, short>(item => item.LevelId));
                    builder.AddComponentParameter(42, "GetItemText", new Func<DtoForLevels, string>(item => item.LevelName));
                    builder.AddComponentParameter(43, "Placeholder", "Level");
                    // Bound to LevelId. A change runs OnLevelChangedAsync, which reloads classes
                    // and group types.
                    builder.AddComponentParameter(44, "SelectedValue", LevelId);
                    builder.AddComponentParameter(45, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnLevelChangedAsync));
                    builder.AddComponentParameter(46, "DataSource", (IEnumerable<DtoForLevels>)Levels);
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.OpenElement(48, "div");
                    builder.AddAttribute(49, "class", "flex-grow-1 flex-md-grow-0");
                    builder.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(50);
                    builder.AddComponentParameter(51, "FloatingLabel", true);
                    builder.AddComponentParameter(52, "Label", "Class");
                    builder.AddComponentParameter(53, "EnableFilter", true);
                    builder.AddComponentParameter(54, "DataSource", (IEnumerable<DtoForStudentClasses>)Classes);
                    builder.AddComponentParameter(55, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                    builder.AddComponentParameter(56, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
                    // Bound to ClassId. A change runs OnClassChange, which only re-filters the
                    // list already held.
                    builder.AddComponentParameter(57, "SelectedValue", ClassId);
                    builder.AddComponentParameter(58, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnClassChange));
                    builder.AddComponentParameter(59, "Placeholder", "Class");
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();

                    builder.OpenElement(61, "div");
                    builder.AddAttribute(62, "class", "flex-grow-1 flex-md-grow-0");
                    builder.OpenComponent<ScomsTextBox>(63);
                    builder.AddComponentParameter(64, "FloatingLabel", true);
                    builder.AddComponentParameter(65, "Label", "Search");
                    builder.AddComponentParameter(66, "Placeholder", "Search");
                    // Each input event goes to GroupTypesSearch and the grid's own search.
                    builder.AddComponentParameter(67, "OnInput", EventCallback.Factory.Create<string>(this, GroupTypesSearch));
                    builder.CloseComponent();
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenComponent<ScomsGridView<DtoForGroupType>>(68);
                    // The grid receives the filtered list, so paging and sorting apply only within
                    // the selected class.
                    builder.AddComponentParameter(69, "DataSource", (IEnumerable<DtoForGroupType>)FilteredGroupTypes);
                    // The non-null access relies on PageSize having been set during
                    // OnInitializedAsync.
                    builder.AddComponentParameter(70, "PageSize", PageSize!.Value);
                    builder.AddComponentParameter(71, "EnablePagination", true);
                    builder.AddComponentParameter(72, "EnableSorting", true);
                    builder.AddAttribute(73, "ChildContent", (RenderFragment)(grid =>
                    {
                        grid.OpenComponent<GridColumns>(74);
                        grid.AddAttribute(75, "ChildContent", (RenderFragment)(columns =>
                        {
                            columns.OpenComponent<GridColumn>(76);
                            columns.AddComponentParameter(77, "Field", "GroupType");
                            columns.AddComponentParameter(78, "Heading", "Group Type");
                            columns.CloseComponent();

                            columns.OpenComponent<GridColumn>(80);
                            columns.AddComponentParameter(81, "Heading", "Action");
                            // The template receives each row as an object and casts it back to
                            // DtoForGroupType for the edit callback.
                            columns.AddAttribute(82, "Template", (RenderFragment<object>)(context => cell =>
                            {
                                var groupType = context as DtoForGroupType;
                                // The edit button appears only when the submenu grants Update
                                // permission or static actions are on. Otherwise the cell stays
                                // empty.
                                if (SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true || ShowStaticActions)
                                {
                                    cell.OpenComponent<ScomsButton>(83);
                                    cell.AddComponentParameter(84, "ButtonClass", "p-0 m-0 border-0 brand-color");
                                    cell.AddComponentParameter(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(groupType!)));
                                    cell.AddAttribute(86, "ChildContent", (RenderFragment)(content => content.AddMarkupContent(87, "<i class=\"fa fa-edit\"></i>")));
                                    cell.CloseComponent();
                                }
                            }));
                            columns.CloseComponent();
                        }));
                        grid.CloseComponent();
                    }));
                    // Stores the grid instance for GroupTypesSearch. The capture runs again on
                    // each render that creates the grid.
                    builder.AddComponentReferenceCapture(88, value => GroupTypesGrid = (ScomsGridView<DtoForGroupType>)value);
                    builder.CloseComponent();
                }

                // The panel dialog is always in the tree, and ShowPanel controls whether it is
                // visible. Its OnClose result drives HandlePanelSubmitAsync.
                builder.OpenComponent<ScomsDialog>(89);
                builder.AddComponentParameter(90, "ShowAsPanel", true);
                builder.AddComponentParameter(91, "Width", "300px");
                builder.AddComponentParameter(92, "PrimaryButtonText", PrimaryButtonText);
                // Submit is blocked in four cases: while a save is running, when the name is
                // blank, when no class is chosen (ClassID 0), or when nothing differs from the
                // baseline.
                builder.AddComponentParameter(93, "DisablePrimaryButton", DisablePrimaryButton || string.IsNullOrWhiteSpace(GroupType?.GroupType) || GroupType?.ClassID == 0 || DisablePrimaryBtn());
                builder.AddComponentParameter(94, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
                builder.AddComponentParameter(95, "ShowDialog", ShowPanel);
                builder.AddAttribute(96, "Title", (RenderFragment)(title => title.AddContent(97, PanelTitle)));
                builder.AddAttribute(98, "ChildContent", (RenderFragment)(content =>
                {
                    // The spinner shows while ShowGroupTypesPanelAsync is still loading the
                    // record.
                    if (ShowDialogSpinner)
                    {
                        content.OpenComponent<ScomsSpinner>(99);
                        content.CloseComponent();
                    }
                    else
                    {
                        content.OpenElement(100, "div");
                        content.AddAttribute(101, "class", "mb-2");
                        content.OpenComponent<ScomsDropdownList<short, DtoForStudentClasses>>(102);
                        content.AddComponentParameter(103, "DataSource", (IEnumerable<DtoForStudentClasses>)Classes);
                        content.AddComponentParameter(104, "Label", "Class");
                        content.AddComponentParameter(105, "Placeholder", "Class");
                        content.AddComponentParameter(106, "FloatingLabel", true);
                        // The class is locked when editing an existing record, so the class input
                        // matters only when adding.
                        content.AddComponentParameter(107, "ReadOnly", GroupType.GroupID > 0);
                        content.AddComponentParameter(108, "EnableFilter", true);
                        content.AddComponentParameter(109, "GetItemText", new Func<DtoForStudentClasses, string>(item => item.ClassName));
                        content.AddComponentParameter(110, "GetItemValue", new Func<DtoForStudentClasses, short>(item => item.ClassId));
                        content.AddComponentParameter(111, "SelectedValue", GroupType.ClassID);
                        // Writes straight into GroupType. The next render then re-checks the
                        // submit conditions against ExistingClassId.
                        content.AddComponentParameter(112, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, (short value) => GroupType.ClassID = value));
                        content.CloseComponent();
                        content.CloseElement();

                        content.OpenElement(114, "div");
                        content.OpenComponent<ScomsTextBox>(115);
                        content.AddComponentParameter(116, "Label", "Group Type");
                        content.AddComponentParameter(117, "Placeholder", "Group Type");
                        content.AddComponentParameter(118, "FloatingLabel", true);
                        content.AddComponentParameter(119, "EnableRequiredSymbol", true);
                        content.AddComponentParameter(120, "Value", GroupType.GroupType);
                        // Each change of value updates GroupType.GroupType, which feeds both the
                        // blank-name check and DisablePrimaryBtn.
                        content.AddComponentParameter(121, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => GroupType.GroupType = value));
                        content.CloseComponent();
                        content.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }

        #endregion Layout
    }
}
