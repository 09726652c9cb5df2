/*
 * Shows a balance sheet report as a Blazor component whose markup is built by hand in
 * BuildRenderTree. OnInitializedAsync loads the sub-menu, the orgnInfo auth response, the user's
 * offices and the saved date range from local storage, then fetches the report once. The office
 * dropdown, the date range picker and the Opening checkbox each update their filter and call
 * GetBalanceSheetListAsync again, which replaces BalanceSheetList and triggers a re-render. Grid
 * rows can open a dialog hosting SubLedgerComponent for one account. The export methods flatten
 * the current list plus a totals row for the shared export service.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using NepDate;
using NepDate.Extensions;
using CYRODEX.Client.Interface.Accounting;
using CYRODEX.Client.Interface.Auth;
using CYRODEX.Shared.Accounting;
using CYRODEX.Shared.Dtos.Auth;
using CYRODEX.Shared.Enum;
using CYRODEX.Shared.Scoms;
using CYRODEX.UI.Components.Interface;
using Allevik.Scoms.Shared;
using Allevik.Scoms.Shared.Components.Button;
using Allevik.Scoms.Shared.Components.Checkbox;
using Allevik.Scoms.Shared.Components.Dialog;
using Allevik.Scoms.Shared.Components.DropdDownList;
using Allevik.Scoms.Shared.Components.Dynamic;
using Allevik.Scoms.Shared.Components.Grid;
using Allevik.Scoms.Shared.Components.Spinner;
using Allevik.Scoms.Shared.Components.TextBox;
using Allevik.Scoms.Shared.Helper;
using Allevik.Scoms.Shared.Interface;
using Allevik.Scoms.Shared.Services;
using System.Globalization;
using System.Net.Http;

namespace Allevik.Scoms.Accounting.Components.Reports
{
	public class BalanceSheetComponent : ComponentBase
	{
		#region Dependency Injections

		[Inject] public IMasterDataService MasterDataService { get; set; }
		[Inject] public IExportService ExportService { get; set; }
		[Inject] public IReportClient ReportClient { get; set; }
		[Inject] public Blazored.LocalStorage.ILocalStorageService LocalStorageService { get; set; }
		[Inject] public IToastService ToastService { get; set; }

		#endregion Dependency Injections

		#region Parameters

		[Parameter] public Guid SubMenuId { get; set; }
		[Parameter] public string ApplicationUrl { get; set; }
		[Parameter] public string MenuUrl { get; set; }

		#endregion Parameters

		#region Properties

		public List<DtoForUserOffice> UserOffices { get; set; }
		public List<RepBalancesheetDto> BalanceSheetList { get; set; }
		public ScomsGridView<RepBalancesheetDto> BalanceSheetGrid { get; set; }
		public bool ShowSpinner { get; set; }
		public short OfficeId { get; set; }
		public string FromDate { get; set; }
		public string ToDate { get; set; }

		public CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse AuthResponse { get; set; }
		public CYRODEX.Shared.Dtos.Auth.DtoForSubMenus SubMenu { get; set; }
		public bool ShowLedgerDialog { get; set; }
		public int AccountId { get; set; }
		public bool IsOpening { get; set; }

		#endregion Properties

		#region Content Initialization

		/// <summary>
		/// Steps run in order because GetBalanceSheetListAsync reads AuthResponse, OfficeId and the
		/// dates set above it. If "orgnInfo" is absent, AuthResponse stays null, which counts as
		/// non-Nepal both here and in the render tree. The "acFromDate" and "acToDate" keys are the
		/// ones OnDateRangeChangedAsync writes, so a chosen range survives reloads; without them
		/// the range defaults to the first of the current Nepali month through today.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			try
			{
				ShowSpinner = true;
				SubMenu = MenuService.GetSubMenu("/" + ApplicationUrl, "/" + MenuUrl, SubMenuId);
				OfficeId = ScomsConfig.VOfficeId;
				AuthResponse = await LocalStorageService.GetItemAsync<CYRODEX.Shared.Dtos.Auth.DtosForOrgnAuthResponse>("orgnInfo").ConfigureAwait(false);
				UserOffices = await MasterDataService.GetUserOfficesAsync().ConfigureAwait(false);
				FromDate = await LocalStorageService.GetItemAsync<string>("acFromDate").ConfigureAwait(false) ?? StringHelper.FirstDateOfCurrentMonthInNepali().ToString();
				ToDate  = await LocalStorageService.GetItemAsync<string>("acToDate").ConfigureAwait(false) ?? DateTime.Now.ToNepaliDate().ToString();
				// The nested call's finally already sets ShowSpinner to false and requests a
				// render; the finally below only covers failures before this point.
				await GetBalanceSheetListAsync().ConfigureAwait(false);
			}
			catch (HttpRequestException ex)
			{
				HandleException.HttpRequestException(ex, ToastService, null);
			}
			catch (Exception ex)
			{
				ToastService.ShowError(ex.Message);
			}
			finally
			{
				ShowSpinner = false;
			}
		}

		/// <summary>
		/// Shared refresh path for every filter change. Errors are reported as toasts and not
		/// rethrown, so on failure BalanceSheetList keeps its previous contents.
		/// </summary>
		private async Task GetBalanceSheetListAsync()
		{
			try
			{	
				ShowSpinner = true;
				// A null AuthResponse or profile also takes this branch, so the dates loaded from
				// storage are overwritten by the English date properties on every call.
				if (AuthResponse?.TenantOfficesProfile?.CountryId != (int)Countries.Nepal)
				{
					// Outside the Nepali path the From and To dates come from the English date
					// inputs, converted here to Nepali date strings, so the report call always
					// receives Nepali-formatted dates.
					FromDate = FromEnglishDate.ToNepaliDate().ToString();
					ToDate = ToEnglishDate.ToNepaliDate().ToString();
				}
				// IsOpening is passed through unchanged; the server call is the only place the
				// flag affects the data.
				BalanceSheetList = await ReportClient.GetBalanceSheetReportsAsync(FromDate, ToDate, OfficeId, IsOpening).ConfigureAwait(false);
				}
			catch (HttpRequestException ex)
			{
				HandleException.HttpRequestException(ex, ToastService, null);
			}
			catch (Exception ex)
			{
				ToastService.ShowError(ex.Message);
			}
			finally
			{
				ShowSpinner = false;
				// Not awaited. After ConfigureAwait(false) the code may be running off the
				// renderer's context, so InvokeAsync hands StateHasChanged to the component's
				// dispatcher rather than calling it directly.
				InvokeAsync(StateHasChanged);
			}
		}

		#endregion Content Initialization

		#region Methods

		private async Task OnDateRangeChangedAsync(Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRange dateRange)
		{
			// The grid reference only exists once the grid has rendered, which needs ShowSpinner
			// to be false; during the first load it is null and its spinner is skipped.
			BalanceSheetGrid?.ShowSpinner = true;
			// The picker's strings are stored as given and persisted before fetching, so a failed
			// fetch still leaves the new range saved in local storage.
			this.FromDate = dateRange.FromDate;
			this.ToDate = dateRange.ToDate;
			await LocalStorageService.SetItemAsync<string>("acFromDate", FromDate).ConfigureAwait(false);
			await LocalStorageService.SetItemAsync<string>("acToDate", ToDate).ConfigureAwait(false);
			await GetBalanceSheetListAsync().ConfigureAwait(false);
			BalanceSheetGrid?.ShowSpinner = false;
		}

		/// <summary>
		/// A blank To date clears the current rows in place and skips the server call; any other
		/// value triggers a full refresh with the existing From date.
		/// </summary>
		private async Task OnToDateChangedAsync(string toDate)
		{
			ToDate = toDate;
			if (string.IsNullOrWhiteSpace(toDate))
			{
				BalanceSheetList?.Clear();
				return;
			}
			await GetBalanceSheetListAsync().ConfigureAwait(false);
		}

		#endregion Methods

		#region Export

		/// <summary>
		/// Returns parallel shapes: the column captions follow the anonymous object's property
		/// order, so reordering one without the other would mislabel exported columns.
		/// </summary>
		private (List<string> columns, List<object> data, object totalRow) PrepareExportData()
		{
			List<object> data = BalanceSheetList.Select(x => new { x.Code, x.MainLedger, x.SubLedger, x.Opening, x.DrAmount, x.CrAmount, x.Closing }).ToList<object>();
			List<string> columns = new List<string> { "Code", "Main Ledger", "Sub Ledger", "Opening", "Dr. Amount", "Cr. Amount", "Closing" };
			// With an empty list each Sum yields 0, giving a Total row of zeros; Code carries the
			// "Total" caption and the ledger fields stay blank.
			var totalRow = new
			{
				Code = "Total",
				MainLedger = "",
				SubLedger = "",
				Opening = BalanceSheetList?.Sum(x => x.Opening),
				DrAmount = BalanceSheetList?.Sum(x => x.DrAmount),
				CrAmount = BalanceSheetList?.Sum(x => x.CrAmount),
				Closing = BalanceSheetList?.Sum(x => x.Closing)
			};

			return (columns, data, totalRow);
		}

		/// <summary>
		/// Evaluates to true when the list is null or empty: for null, the ?.Any() result is null,
		/// and null != true holds.
		/// </summary>
		private bool DisableExportBtn()
		{
			return BalanceSheetList?.Any() != true;
		}

		private async Task ExportToPdfAsync()
		{
			var (columns, data, totalRow) = PrepareExportData();
			await ExportService.ExportToPdfAsync(columns, data, totalRow, "Balance Sheet Report").ConfigureAwait(false);
		}

		private async Task ExportToExcelAsync()
		{
			var (columns, data, totalRow) = PrepareExportData();
			// The Excel file name embeds the current To date string, for example "BalanceSheet_"
			// followed by that Nepali date.
			await ExportService.ExportToExcelAsync(columns, data, "BalanceSheet_" + ToDate, totalRow).ConfigureAwait(false);
		}

		#endregion Export

		/// <summary>
		/// Only stores the id and flips the flag; the dialog in BuildRenderTree reads AccountId on
		/// the next render to pass it to SubLedgerComponent.
		/// </summary>
		private void OpenLedgerDialog(int accountId)
		{
			this.AccountId = accountId;
			this.ShowLedgerDialog = true;
		}

		private async Task OnOfficeChangedAsync(short officeId) 
		{
			OfficeId = officeId;
			await GetBalanceSheetListAsync().ConfigureAwait(false);
		}
		/// <summary>
		/// Used only outside the Nepali path; both start at the current UTC date until the HTML
		/// date inputs change them.
		/// </summary>
		public DateTime ToEnglishDate { get; set; } = DateTime.UtcNow;
		public DateTime FromEnglishDate { get; set; } = DateTime.UtcNow;

		/// <summary>
		/// The From date is reset to the value NepDate's FiscalYearStartDate(0) returns for the
		/// current From date whether the box is being checked or unchecked. The new range then goes
		/// through OnDateRangeChangedAsync so it is persisted and refetched like a picker change.
		/// </summary>
		private async Task OnOpeningCheckedChangedAsync(bool isChecked) 
		{
			IsOpening = isChecked;
			Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRange dateRange = new Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRange();
			dateRange.FromDate = NepaliDate.Parse(FromDate).FiscalYearStartDate(0).ToString();
			dateRange.ToDate = ToDate;
			await OnDateRangeChangedAsync(dateRange).ConfigureAwait(false);
		}

		#region Render Tree

		/// <summary>
		/// Sequence numbers are fixed per source position so Blazor's diff can match frames between
		/// renders; the Nepali and non-Nepali date branches use disjoint numbers for that reason.
		/// </summary>
		protected override void BuildRenderTree(RenderTreeBuilder builder)
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "card mt-1");
			builder.AddAttribute(2, "style", "border-top: 3px solid #002a5c");
			builder.OpenElement(3, "div");
			builder.AddAttribute(4, "class", "card-header py-1 px-2");
			builder.OpenElement(5, "div");
			builder.AddAttribute(6, "class", "d-flex gap-1 flex-column flex-md-row align-items-md-center");

			builder.OpenElement(7, "div");
			builder.OpenComponent<DynamicActions>(8);
			builder.AddComponentParameter(9, "Actions", SubMenu?.Actions);
			// Both delegates pass this component to ActionService, so the dynamic toolbar works on
			// this instance's state.
			builder.AddComponentParameter(10, "IsActionDisable", new Func<DtoForActions, bool>(action => ActionService.DisableBtn(this, action?.Method)));
			builder.AddComponentParameter(11, "OnActionClicked", EventCallback.Factory.Create<DtoForActions>(this, action => ActionService.HandleActionClick(this, action?.Function)));
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(13, "div");
			builder.OpenComponent<ScomsDropdownList<short, DtoForUserOffice>>(14);
			builder.AddComponentParameter(15, "Label", "Office");
			builder.AddComponentParameter(16, "Placeholder", "Office");
			builder.AddComponentParameter(17, "FloatingLabel", true);
			builder.AddComponentParameter(18, "EnableFilter", true);
			builder.AddComponentParameter(19, "GetItemValue", new Func<DtoForUserOffice, short>(item => item.OfficeId));
			builder.AddComponentParameter(20, "GetItemText", new Func<DtoForUserOffice, string>(item => item.OfficeName));
			// OfficeId starts from ScomsConfig.VOfficeId, so the dropdown opens on that office
			// before the user changes it.
			builder.AddComponentParameter(21, "SelectedValue", OfficeId);
			builder.AddComponentParameter(22, "Clearable", true);
			builder.AddComponentParameter(23, "SelectedValueChanged", EventCallback.Factory.Create<short>(this, OnOfficeChangedAsync));
			builder.AddComponentParameter(24, "DataSource", (IEnumerable<DtoForUserOffice>)UserOffices);
			builder.CloseComponent();
			builder.CloseElement();

			builder.OpenElement(26, "div");
			builder.AddAttribute(27, "class", "flex-grow-1 flex-md-grow-0");
			// Must agree with the country test in GetBalanceSheetListAsync: Nepal uses the Nepali
			// range picker and its strings, all others use the English inputs below.
			if (AuthResponse?.TenantOfficesProfile?.CountryId == (int)Countries.Nepal)
			{
				builder.OpenComponent<Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRangePicker>(28);
				builder.AddComponentParameter(29, "OnDateRangeChanged", EventCallback.Factory.Create<Allevik.Scoms.Shared.Components.DateRangePicker.CYRODEXDateRange>(this, OnDateRangeChangedAsync));
				builder.AddComponentParameter(30, "Width", "400px");
				builder.AddComponentParameter(31, "MobileWidth", "100%");
				builder.AddComponentParameter(32, "FromDate", FromDate);
				builder.AddComponentParameter(33, "ToDate", ToDate);
				builder.CloseComponent();
			}
			else
			{
				builder.OpenElement(34, "div");
				builder.AddAttribute(35, "class", "d-flex gap-1");

				builder.OpenElement(36, "div");
				builder.AddAttribute(37, "class", "flex-grow-1");
				builder.OpenElement(38, "input");
				builder.AddAttribute(39, "type", "date");
				builder.AddAttribute(40, "class", "form-control form-control-sm");
				builder.AddAttribute(41, "value", BindConverter.FormatValue(FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
				// The binder only assigns FromEnglishDate in yyyy-MM-dd invariant format. The
				// report is refetched only when another handler later calls
				// GetBalanceSheetListAsync.
				builder.AddAttribute(42, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => FromEnglishDate = value, FromEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
				// Marks "value" as the attribute this onchange updates, so the renderer keeps the
				// DOM value in step with the bound property.
				builder.SetUpdatesAttributeName("value");
				builder.CloseElement();
				builder.CloseElement();

				builder.OpenElement(44, "div");
				builder.AddAttribute(45, "class", "flex-grow-1");
				builder.OpenElement(46, "input");
				builder.AddAttribute(47, "type", "date");
				builder.AddAttribute(48, "class", "form-control form-control-sm");
				builder.AddAttribute(49, "value", BindConverter.FormatValue(ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
				// Same binding as the From input; a To date change alone does not reload the
				// report.
				builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, (DateTime value) => ToEnglishDate = value, ToEnglishDate, "yyyy-MM-dd", CultureInfo.InvariantCulture));
				builder.SetUpdatesAttributeName("value");
				builder.CloseElement();
				builder.CloseElement();

				builder.CloseElement();
			}
			builder.CloseElement();

			builder.OpenElement(52, "div");
			builder.OpenComponent<ScomsCheckbox>(53);
			builder.AddComponentParameter(54, "Checked", IsOpening);
			builder.AddComponentParameter(55, "CheckedChanged", EventCallback.Factory.Create<bool>(this, OnOpeningCheckedChangedAsync));
			builder.AddComponentParameter(56, "Label", "Opening");
			builder.CloseComponent();
			builder.CloseElement();

			builder.AddMarkupContent(57, "<div class=\"mx-auto\"></div>");

			builder.OpenElement(58, "div");
			builder.AddAttribute(59, "class", "flex-grow-1 flex-md-grow-0");
			builder.OpenComponent<ScomsTextBox>(60);
			builder.AddComponentParameter(61, "Label", "Search");
			builder.AddComponentParameter(62, "FloatingLabel", true);
			builder.AddComponentParameter(63, "Placeholder", "Search");
			// BalanceSheetGrid is set by the reference capture below and only once the grid has
			// rendered, that is, while the spinner is not showing.
			builder.AddComponentParameter(64, "OnInput", EventCallback.Factory.Create<string>(this, (string value) => BalanceSheetGrid.Search(value)));
			builder.CloseComponent();
			builder.CloseElement();

			builder.CloseElement();
			builder.CloseElement();
			builder.CloseElement();

			// The spinner replaces the grid entirely, so while data loads the grid component, and
			// the reference to it, are not part of the tree.
			if (ShowSpinner)
			{
				builder.OpenComponent<ScomsSpinner>(65);
				builder.CloseComponent();
			}
			else
			{
				builder.OpenComponent<ScomsGridView<RepBalancesheetDto>>(66);
				builder.AddComponentParameter(67, "DataSource", (IEnumerable<RepBalancesheetDto>)BalanceSheetList);
				builder.AddComponentParameter(68, "MaxHeight", "60vh");
				builder.AddComponentParameter(69, "EnableSorting", true);
				builder.AddAttribute(70, "ChildContent", (RenderFragment)(gridBuilder =>
				{
					gridBuilder.OpenComponent<GridColumns>(71);
					gridBuilder.AddAttribute(72, "ChildContent", (RenderFragment)(columnsBuilder =>
					{
						columnsBuilder.OpenComponent<GridColumn>(73);
						columnsBuilder.AddComponentParameter(74, "Field", "Code");
						columnsBuilder.AddComponentParameter(75, "Heading", "Code");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(77);
						columnsBuilder.AddComponentParameter(78, "Field", "MainLedger");
						columnsBuilder.AddComponentParameter(79, "Heading", "Main Ledger");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(81);
						columnsBuilder.AddComponentParameter(82, "Field", "SubLedger");
						columnsBuilder.AddComponentParameter(83, "Heading", "Sub Ledger");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(85);
						columnsBuilder.AddComponentParameter(86, "Field", "Opening");
						columnsBuilder.AddComponentParameter(87, "Heading", "Opening");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(89);
						columnsBuilder.AddComponentParameter(90, "Field", "DrAmount");
						columnsBuilder.AddComponentParameter(91, "Heading", "Dr. Amount");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(93);
						columnsBuilder.AddComponentParameter(94, "Field", "CrAmount");
						columnsBuilder.AddComponentParameter(95, "Heading", "Cr. Amount");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(97);
						columnsBuilder.AddComponentParameter(98, "Field", "Closing");
						columnsBuilder.AddComponentParameter(99, "Heading", "Closing");
						columnsBuilder.CloseComponent();

						columnsBuilder.OpenComponent<GridColumn>(101);
						columnsBuilder.AddComponentParameter(102, "Heading", "Action");
						// The template receives each row as object and casts it back. The button
						// appears only when the sub-menu's permissions include View, and its
						// closure captures that row's AccountId.
						columnsBuilder.AddAttribute(103, "Template", (RenderFragment<object>)(context => templateBuilder =>
						{
							RepBalancesheetDto report = context as RepBalancesheetDto;
							if (SubMenu?.OperationPermissions?.Contains(PermissionType.View) == true)
							{
								templateBuilder.OpenComponent<ScomsButton>(104);
								templateBuilder.AddComponentParameter(105, "Title", "Sub Ledgers");
								templateBuilder.AddComponentParameter(106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenLedgerDialog(report.AccountId)));
								templateBuilder.AddComponentParameter(107, "ButtonClass", "border-0 p-0 m-0 brand-color");
								templateBuilder.AddAttribute(108, "ChildContent", (RenderFragment)(iconBuilder => iconBuilder.AddMarkupContent(109, "<i class=\"fa fa-file\"></i>")));
								templateBuilder.CloseComponent();
							}
						}));
						columnsBuilder.CloseComponent();
					}));
					gridBuilder.CloseComponent();
				}));
				// Runs after each render of the grid, keeping BalanceSheetGrid pointing at the
				// live instance used by search and by the date-range spinner toggling.
				builder.AddComponentReferenceCapture(110, value => BalanceSheetGrid = (ScomsGridView<RepBalancesheetDto>)value);
				builder.CloseComponent();
			}

			// The dialog is always in the tree; ShowLedgerDialog only toggles visibility, and
			// OnClose resets the flag so the next row click can reopen it.
			builder.OpenComponent<ScomsDialog>(111);
			builder.AddComponentParameter(112, "ShowDialog", ShowLedgerDialog);
			builder.AddComponentParameter(113, "ShowFooter", false);
			builder.AddComponentParameter(114, "Width", "800px");
			builder.AddComponentParameter(115, "OnClose", EventCallback.Factory.Create<bool>(this, () => ShowLedgerDialog = false));
			builder.AddAttribute(116, "Title", (RenderFragment)(titleBuilder => titleBuilder.AddContent(117, "Sub Ledger")));
			builder.AddAttribute(118, "ChildContent", (RenderFragment)(dialogBuilder =>
			{
				string applicationUrl = MenuService.GetApplicationUrl("accounting");
				string menuUrl = MenuService.GetMainMenuUrl("accounting", "accountingReports");
				dialogBuilder.OpenComponent<SubLedgerComponent>(119);
				// Substring(1) drops the first character of each URL from MenuService, matching
				// how this component receives its own ApplicationUrl and MenuUrl and prefixes "/"
				// itself in OnInitializedAsync.
				dialogBuilder.AddComponentParameter(120, "ApplicationUrl", applicationUrl.Substring(1));
				dialogBuilder.AddComponentParameter(121, "MenuUrl", menuUrl.Substring(1));
				dialogBuilder.AddComponentParameter(122, "SubMenuId", MenuService.GetSubMenuIdFromKey("accounting", "accountingReports", "subLedgerComponent"));
				// Cast to int? to match the nullable parameter type; with
				// DisableAccountSelectionDropDown set, the sub-ledger view stays fixed on the
				// clicked account.
				dialogBuilder.AddComponentParameter(123, "AccountId", (int?)AccountId);
				dialogBuilder.AddComponentParameter(124, "DisableAccountSelectionDropDown", true);
				dialogBuilder.CloseComponent();
			}));
			builder.CloseComponent();
		}

		#endregion Render Tree
	}
}
