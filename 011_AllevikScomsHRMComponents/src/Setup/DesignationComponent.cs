/*
 * Shows staff designations in a searchable, sortable, paged grid and lets the user add or edit one
 * in a side panel. On initialization it resolves the submenu and page size, loads the list through
 * the designation client and copies it into local storage under "designations". The add button and
 * each row's edit button both call ShowDesignationPanelAsync, which fills Designation. The
 * dialog's close callback, HandlePanelSubmitAsync, then submits that record and reloads the list.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Client.Interface.HRM;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Dtos.Response;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Enums;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Services;
using Blazored.LocalStorage;

namespace Allevik.Scoms.HRM.Components.Setup;

#pragma warning disable S1075
public class DesignationComponent : ComponentBase
{
	/// <summary>
	/// Set by the reference capture in BuildRenderTree. It stays null until the grid has rendered,
	/// which only happens once ShowSpinner is false.
	/// </summary>
	private ScomsGridView<DtoForStaffDesignation>? DesignationGrid;
	public List<DtoForStaffDesignation>? Designations { get; set; }
	public DtoForStaffDesignation? Designation { get; set; }
	public bool ShowPanel { get; set; } = false;
	public string? PanelTitle { get; set; }
	public string? PrimaryButtonText { get; set; }
	/// <summary>
	/// Set only while a submit is in progress. The dialog button is also disabled whenever
	/// DisablePrimaryBtn returns true.
	/// </summary>
	public bool DisablePrimaryButton { get; set; } = false;
	public bool ShowPanelSpinner { get; set; } = false;
	public bool ShowSpinner { get; set; } = false;

	[Inject]
	public JsInteropService? JsInteropService { get; set; }

	[Inject]
	public IToastService? ToastService { get; set; }

	[Inject]
	public IDesignationClient? DesignationClient { get; set; }

	[Inject]
	public ILocalStorageService? LocalStorageService { get; set; }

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
	/// <summary>
	/// Supplies the toolbar actions and the Update permission that decides whether the edit column
	/// shows a button.
	/// </summary>
	public DtoForSubMenus? SubMenu { get; set; }
	/// <summary>
	/// The name as loaded when the panel opened. DisablePrimaryBtn compares the typed name against
	/// it.
	/// </summary>
	public string? ExistingDesignationName { get; set; }

	protected override async Task OnInitializedAsync()
	{
		try
		{
			ShowSpinner = true;
			// A leading slash is added to both route parameters before the lookup, so "hrm" is
			// looked up as "/hrm".
			SubMenu = MenuService.GetSubMenu($"/{ApplicationUrl}", $"/{MenuUrl}", SubMenuId);
			// An explicit PageSize parameter takes priority. Otherwise the size is computed in the
			// browser. When neither is available, BuildRenderTree leaves the grid's own page
			// size in place.
			PageSize ??= await JsInteropService!.GetDynamicPageSize().ConfigureAwait(false);
			// RefreshDesignationsAsync also clears ShowSpinner and asks for a rerender in its own
			// finally block, so both happen even if this call fails.
			await RefreshDesignationsAsync().ConfigureAwait(false);
		}
		catch (HttpRequestException ex)
		{
			HandleException.HttpRequestException(ex, ToastService!);
		}
		catch (Exception ex)
		{
			ToastService?.ShowError(ex.Message);
		}
		finally
		{
			ShowSpinner = false;
		}
	}

	private async Task RefreshDesignationsAsync()
	{
		try
		{
			// If this call throws, Designations keeps its previous value and local storage is left
			// untouched.
			Designations = await DesignationClient!.DesignationsAsync().ConfigureAwait(false);
			// The key is removed and then written again. If the write fails after the removal, the
			// key is left missing until the next successful refresh.
			await LocalStorageService!.RemoveItemAsync("designations").ConfigureAwait(false);
			await LocalStorageService!.SetItemAsync("designations", Designations).ConfigureAwait(false);
		}
		catch (HttpRequestException ex)
		{
			HandleException.HttpRequestException(ex, ToastService!);
		}
		catch (Exception ex)
		{
			ToastService?.ShowError(ex.Message);
		}
		finally
		{
			ShowSpinner = false;
			// Not awaited. After ConfigureAwait(false) the continuation may run off the
			// component's dispatcher, so the rerender goes through InvokeAsync rather than a
			// direct StateHasChanged call.
			InvokeAsync(StateHasChanged);
		}
	}

	private async Task ShowDesignationPanelAsync(DtoForStaffDesignation designation)
	{
		try
		{
			ShowPanel = true;
			ShowPanelSpinner = true;
			// A PositionId of zero or less means a new record. For example, PositionId 0 gives
			// "Add" with a blank DTO and no server call, while PositionId 7 gives "Update" and
			// loads record 7.
			PrimaryButtonText = designation.PositionId <= 0 ? "Add" : "Update";
			PanelTitle = designation.PositionId <= 0 ? "Add Designation" : "Edit Designation";
			DisablePrimaryButton = false;
			Designation = designation.PositionId <= 0 ? new DtoForStaffDesignation() : await DesignationClient!.DesignationAsync(designation.PositionId).ConfigureAwait(false);
			// For a new record this is null, so any non-blank name enables the primary button.
			ExistingDesignationName = Designation?.PositionName;
		}
		catch (HttpRequestException ex)
		{
			// A failed load closes the panel again, so it never shows a stale or empty edit form.
			ShowPanel = false;
			HandleException.HttpRequestException(ex, ToastService!);
		}
		catch (Exception ex)
		{
			ShowPanel = false;
			ToastService?.ShowError(ex.Message);
		}
		finally
		{
			ShowPanelSpinner = false;
		}
	}

	/// <summary>
	/// Both sides are trimmed before comparing. With a loaded name "Manager", typing "Manager "
	/// keeps the button disabled, and a blank or whitespace-only name is always rejected.
	/// </summary>
	private bool DisablePrimaryBtn()
		=> string.IsNullOrWhiteSpace(Designation?.PositionName) || Designation?.PositionName?.Trim() == ExistingDesignationName?.Trim();

	private async Task HandleRowSelectAsync(DtoForStaffDesignation designation)
	{
		await ShowDesignationPanelAsync(designation).ConfigureAwait(false);
	}

	private async Task HandlePanelSubmitAsync(bool status)
	{
		// A false status means the dialog was closed without the primary action. The panel is
		// hidden and Designation is left as it was.
		if (!status)
		{
			ShowPanel = false;
			return;
		}

		try
		{
			// The trimmed name is what gets sent and stored.
			Designation!.PositionName = Designation?.PositionName?.Trim();
			DisablePrimaryButton = true;
			PrimaryButtonText = Designation!.PositionId > 0 ? "Updating..." : "Adding...";
			Response response = await DesignationClient!.SubmitDesignationAsync(Designation!).ConfigureAwait(false);
			// On a rejected save the panel stays open with the typed value so it can be corrected.
			// The finally block still restores the button text and state.
			if (!response.IsSuccess)
			{
				ToastService!.ShowError(response.Message);
				return;
			}

			ShowPanel = false;
			ToastService!.ShowSuccess("Designation saved successfully");
			// The list and the local storage copy are reloaded only after a successful save.
			await RefreshDesignationsAsync().ConfigureAwait(false);
		}
		catch (HttpRequestException ex)
		{
			HandleException.HttpRequestException(ex, ToastService!);
		}
		catch (Exception ex)
		{
			ToastService!.ShowError(ex.Message);
		}
		finally
		{
			DisablePrimaryButton = false;
			PrimaryButtonText = Designation!.PositionId > 0 ? "Update" : "Add";
		}
	}

	private async Task OnAddBtnClickedAsync()
	{
		await ShowDesignationPanelAsync(new DtoForStaffDesignation()).ConfigureAwait(false);
	}

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// While loading, the spinner replaces the toolbar and grid. The dialog below is rendered
		// in both cases, so its state does not depend on the spinner.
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
			builder.AddAttribute(7, "class", "d-flex gap-1 flex-wrap align-items-center");
			// In static mode the toolbar has fixed refresh and add buttons. Otherwise one button
			// is built per submenu action, and the click is passed to ActionService with the
			// action's Function value.
			if (ShowStaticActions)
			{
				builder.OpenComponent<ScomsButton>(8);
				builder.AddComponentParameter(9, "TooltipPosition", TooltipPosition.Bottom);
				builder.AddComponentParameter(10, "Title", "Refresh Designations");
				// Called directly, this does not set ShowSpinner, so the grid stays visible during
				// a manual refresh.
				builder.AddComponentParameter(11, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshDesignationsAsync));
				builder.AddAttribute(12, "ChildContent", (RenderFragment)(content =>
				{
					content.AddMarkupContent(13, "<i class=\"fa fa-refresh\"></i>");
				}));
				builder.CloseComponent();
				builder.AddMarkupContent(14, "\n                    ");
				builder.OpenComponent<ScomsButton>(15);
				builder.AddComponentParameter(16, "TooltipPosition", TooltipPosition.Bottom);
				builder.AddComponentParameter(17, "Title", "Add Designation");
				builder.AddComponentParameter(18, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAddBtnClickedAsync));
				builder.AddAttribute(19, "ChildContent", (RenderFragment)(content =>
				{
					content.AddMarkupContent(20, "<i class=\"fa fa-plus\"></i>");
				}));
				builder.CloseComponent();
			}
			else
			{
				// With no submenu resolved, the toolbar shows no action buttons, only the search
				// box.
				foreach (DtoForActions action in SubMenu?.Actions ?? new List<DtoForActions>())
				{
					builder.OpenComponent<ScomsButton>(21);
					builder.AddComponentParameter(22, "Title", action.Title);
					builder.AddComponentParameter(23, "TooltipPosition", TooltipPosition.Bottom);
					builder.AddComponentParameter(24, "ButtonClass", action.ButtonClass);
					// A foreach loop variable is fresh on each iteration, so every button's lambda
					// keeps its own action.
					builder.AddComponentParameter(25, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ActionService.HandleActionClick(this, action?.Function)));
					builder.AddComponentParameter(26, "IsDisabled", ActionService.DisableBtn(this, action?.Method));
					builder.AddAttribute(27, "ChildContent", (RenderFragment)(content =>
					{
						content.OpenElement(28, "i");
						content.AddAttribute(29, "class", action?.Icon);
						content.CloseElement();
					}));
					builder.CloseComponent();
				}
			}

			builder.AddMarkupContent(30, "<div class=\"mx-auto\"></div>\n                ");
			builder.OpenComponent<ScomsTextBox>(31);
			builder.AddComponentParameter(32, "Width", "200px");
			builder.AddComponentParameter(33, "Placeholder", "Search");
			// Each keystroke is forwarded to the grid's own search. This depends on
			// DesignationGrid having been captured.
			builder.AddComponentParameter(34, "OnInput", EventCallback.Factory.Create<string>(this, (string text) => DesignationGrid!.Search(text)));
			builder.CloseComponent();
			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			builder.OpenComponent<ScomsGridView<DtoForStaffDesignation>>(35);
			builder.AddComponentParameter(36, "DataSource", Designations);
			// When PageSize has no value the parameter is not set at all, so the grid keeps its
			// default.
			if (PageSize.HasValue) builder.AddComponentParameter(37, "PageSize", PageSize.Value);
			builder.AddComponentParameter(38, "EnablePagination", true);
			builder.AddComponentParameter(39, "EnableSorting", true);
			builder.AddAttribute(40, "ChildContent", (RenderFragment)(grid =>
			{
				grid.OpenComponent<GridColumns>(41);
				grid.AddAttribute(42, "ChildContent", (RenderFragment)(columns =>
				{
					columns.OpenComponent<GridColumn>(43);
					columns.AddComponentParameter(44, "Field", "PositionName");
					columns.AddComponentParameter(45, "Heading", "Designation");
					columns.CloseComponent();
					columns.AddMarkupContent(46, "\n            ");
					columns.OpenComponent<GridColumn>(47);
					columns.AddComponentParameter(48, "Heading", "Action");
					// The grid passes each row as an object, so it is cast back to the DTO before
					// being used in the edit callback.
					columns.AddAttribute(49, "Template", (RenderFragment<object>)(context => cell =>
					{
						DtoForStaffDesignation? designation = context as DtoForStaffDesignation;
						// Only an explicit Update permission on the submenu counts. A null submenu
						// or null permission list hides the edit button unless static actions are
						// on.
						bool canEdit = SubMenu?.OperationPermissions?.Contains(PermissionType.Update) == true;
						if (canEdit || ShowStaticActions)
						{
							cell.OpenComponent<ScomsButton>(50);
							cell.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => HandleRowSelectAsync(designation!)));
							cell.AddComponentParameter(52, "ButtonClass", "p-0 m-0 border-0 brand-color");
							cell.AddAttribute(53, "ChildContent", (RenderFragment)(icon =>
							{
								icon.AddMarkupContent(54, "<i class=\"fa fa-edit\"></i>");
							}));
							cell.CloseComponent();
						}
					}));
					columns.CloseComponent();
				}));
				grid.CloseComponent();
			}));
			// Runs after the grid renders and gives the search box its target.
			builder.AddComponentReferenceCapture(55, value => DesignationGrid = (ScomsGridView<DtoForStaffDesignation>)value);
			builder.CloseComponent();
		}

		builder.OpenComponent<ScomsDialog>(56);
		builder.AddComponentParameter(57, "ShowAsPanel", true);
		builder.AddComponentParameter(58, "Width", "300px");
		builder.AddComponentParameter(59, "PrimaryButtonText", PrimaryButtonText);
		// The button is disabled while a save is running or while the typed name is blank or
		// unchanged.
		builder.AddComponentParameter(60, "DisablePrimaryButton", DisablePrimaryButton || DisablePrimaryBtn());
		builder.AddComponentParameter(61, "OnClose", EventCallback.Factory.Create<bool>(this, HandlePanelSubmitAsync));
		builder.AddComponentParameter(62, "ShowDialog", ShowPanel);
		builder.AddAttribute(63, "Title", (RenderFragment)(title =>
		{
			title.AddContent(64, PanelTitle);
		}));
		builder.AddAttribute(65, "ChildContent", (RenderFragment)(panel =>
		{
			if (ShowPanelSpinner)
			{
				panel.OpenComponent<ScomsSpinner>(66);
				panel.CloseComponent();
			}
			else
			{
				panel.OpenElement(67, "div");
				panel.AddAttribute(68, "class", "mb-2");
				panel.OpenComponent<ScomsTextBox>(69);
				panel.AddComponentParameter(70, "AlphabetsOnly", true);
				panel.AddComponentParameter(71, "Placeholder", "Position Name");
				panel.AddComponentParameter(72, "Label", "Position Name");
				panel.AddComponentParameter(73, "FloatingLabel", true);
				panel.AddComponentParameter(74, "EnableRequiredSymbol", true);
				// Designation is null until a panel has been opened and loaded. If the record load
				// in ShowDesignationPanelAsync fails, the panel is closed and no value is shown.
				panel.AddComponentParameter(75, "Value", Designation?.PositionName);
				// The typed value is written straight into Designation. Because the callback
				// targets this component, each change rerenders it, and DisablePrimaryBtn is
				// checked again.
				panel.AddComponentParameter(76, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => Designation!.PositionName = value));
				panel.CloseComponent();
				panel.CloseElement();
			}
		}));
		builder.CloseComponent();
	}
}
