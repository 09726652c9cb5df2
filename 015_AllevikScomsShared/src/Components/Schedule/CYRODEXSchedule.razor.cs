/*
 * Schedule view that groups DataSource items by day. Each item's date is read by reflection from
 * the property named by the Date parameter. It is parsed either as a Nepali date converted to the
 * Gregorian calendar or as a plain DateTime. On every parameter set, FilterDataSource can keep
 * only the items between FromDate and ToDate, inclusive. It rebuilds GroupedDataByDate, records
 * the largest group size and schedules a delayed re-render. Search regroups from scratch and then
 * swaps in a dictionary that holds only items with a matching property. Colours come from evenly
 * spaced HSL hues, cached by palette size.
 */
using Microsoft.AspNetCore.Components;
using NepDate;
using NepDate.Extensions;
using Allevik.Scoms.Shared.Components.DateRangePicker;
using System.Collections.Concurrent;
using System.Reflection;

namespace Allevik.Scoms.Shared.Components.Schedule
{
    public partial class CYRODEXSchedule<TValue> : ComponentBase
    {
        [Parameter]
        public IEnumerable<TValue> DataSource { get; set; } = [];

        [Parameter]
        public RenderFragment<TValue>? Template { get; set; }

        [Parameter]
        public RenderFragment? HeaderItemsTemplate { get; set; }

        [Parameter]
        public RenderFragment? HeaderTemplate { get; set; }

        [Parameter]
        public bool HideEmptyRows { get; set; }


        [Parameter]
        public string? CssClass { get; set; }

        /// <summary>
        /// This holds the name of a property on TValue, not a date value. GetValue looks it up by
        /// reflection.
        /// </summary>
        [Parameter]
        public string? Date { get; set; }

        [Parameter]
        public string? Title { get; set; }

        [Parameter]
        public string? Description { get; set; }

        [Parameter]
        public EventCallback<CYRODEXDateRange> DateRangeChanged { get; set; }

        [Parameter]
        public EventCallback<TValue> OnClick { get; set; }

        [Parameter]
        public string MaxHeight { get; set; } = "auto";

        [Parameter]
        public string Height { get; set; } = "auto";

        [Parameter]
        public bool EnableDateRange { get; set; } = false;
        /// <summary>
        /// When true, date strings go through NepaliDate.Parse and then to the English date. When
        /// false, they go through Convert.ToDateTime using the current culture.
        /// </summary>
        [Parameter]
        public bool NepaliDateDataSource { get; set; } = true;
        [Parameter]
        public bool EnableSearch { get; set; } = false;

        [Parameter]
        public RenderFragment<DateTime>? DateTemplate { get; set; }

        /// <summary>
        /// These defaults are computed when the component is constructed. They are Nepali date
        /// strings and are parsed only when EnableDateRange is true.
        /// </summary>
        [Parameter]
        public string FromDate { get; set; } = NepaliDate.Now.ToString();
        [Parameter]
        public string ToDate { get; set; } = NepaliDate.Now.ToString();
        [Parameter]
        public int ColumnsPerRow { get; set; } = 1;

        [Parameter]
        public bool ShowTopBorder { get; set; } = false;

        [Parameter]
        public string TopBorderColor { get; set; } = "blue";

        [Parameter]
        public string EmptyMessage { get; set; }

        public bool ShowSpinner { get; set; } = false;

        /// <summary>
        /// Keys are taken at day precision through .Date, so items at different times on the same
        /// day share one group.
        /// </summary>
        private ConcurrentDictionary<DateTime, List<TValue>> GroupedDataByDate { get; set; } = new();

        /// <summary>
        /// Palettes are cached by size, so GenerateColorSet builds each size only once for the
        /// component's lifetime.
        /// </summary>
        private Dictionary<int, List<string>> _colorSets = [];
        private int _maxGroupCount = 0;
        /// <summary>
        /// Grouping is redone on every parameter update, so changes to DataSource, the range or
        /// Date take effect on the next render.
        /// </summary>
        protected override void OnParametersSet()
        {
            FilterDataSource();
        }
        private void FilterDataSource()
        {
            if (DataSource == null || !DataSource.Any())
            {
                GroupedDataByDate.Clear(); // Reset if DataSource is empty
            }
            else
            {
                var filteredData = EnableDateRange
                    ? FilterByDateRange()  // Apply date range filtering
                    : DataSource.ToList(); // No filtering needed

                GroupedDataByDate.Clear(); // Reset grouping

                // Returning here prevents the Max call below from running on an empty sequence,
                // which would throw.
                if (filteredData.Count == 0) return;

                foreach (var item in filteredData)
                {
                    DateTime itemDate = GetDateValue(item); // Convert Date to DateTime

                    // Example: three items all dated the same day produce one key whose list holds
                    // three items.
                    if (!GroupedDataByDate.TryGetValue(itemDate, out var group))
                    {
                        group = [];
                        GroupedDataByDate[itemDate] = group;
                    }
                    group.Add(item);
                }
                // Example: groups of sizes 2, 5 and 1 give 5.
                _maxGroupCount = GroupedDataByDate.Values.Max(x => x.Count);
                DebouncedStateChange();
            }
        }

        private List<TValue> FilterByDateRange()
        {
            // Both ends are cut to midnight and compared inclusively. Example: a range from one
            // day to the same day keeps every item on that day.
            DateTime fromDate = NepaliDate.Parse(FromDate).EnglishDate.Date;
            DateTime toDate = NepaliDate.Parse(ToDate).EnglishDate.Date;
            return DataSource
                .Where(x =>
                {
                    DateTime itemDate = GetDateValue(x); // Convert Date to DateTime
                    return itemDate >= fromDate && itemDate <= toDate;
                })
                .ToList();
        }

        private DateTime GetDateValue(TValue item)
        {
            // If no property has the name in Date, GetValue returns null. On the Gregorian path,
            // Convert.ToDateTime of a null string gives DateTime.MinValue.
            string date = GetValue(item, Date)?.ToString();
            return NepaliDateDataSource ?
                NepaliDate.Parse(date).EnglishDate.Date :
                Convert.ToDateTime(date).Date;
        }

        private object? GetValue(TValue item, string propertyName)
        {
            // The lookup uses the runtime type, so properties declared on a derived type are
            // found. Reflection matches the public property name with case sensitivity.
            return item.GetType().GetProperty(propertyName)?.GetValue(item, null);
        }

        /// <summary>
        /// Grouping is not redone here. FilterDataSource next runs when new parameters arrive in
        /// OnParametersSet.
        /// </summary>
        private void OnDateRangeApplied(CYRODEXDateRange dateRange)
        {
            FromDate = dateRange.FromDate;
            ToDate = dateRange.ToDate;
            if (DateRangeChanged.HasDelegate)
            {
                DateRangeChanged.InvokeAsync(dateRange);
            }
        }
        private void TodayBtnClicked()
        {
            // Today is written in the same Nepali string form as the FromDate and ToDate defaults.
            var today = NepaliDate.Now.ToString();
            FromDate = today;
            ToDate = today;
            OnDateRangeApplied(new CYRODEXDateRange
            {
                FromDate = today,
                ToDate = today,
            });
            StateHasChanged();
        }

        /// <summary>
        /// Example: a count of 3 gives a step of 120 and hues 0, 120 and 240, all at 70% saturation
        /// and 50% lightness.
        /// </summary>
        private List<string> GenerateColorSet(int count)
        {
            if (_colorSets.TryGetValue(count, out var colors)) return colors;

            List<string> generatedColors = [];
            // Integer division leaves a gap at the end of the wheel. For example, a count of 7
            // gives a step of 51, so the hues stop at 306.
            int step = 360 / count; // Ensure colors are well-spaced

            for (int i = 0; i < count; i++)
            {
                int hue = (i * step) % 360; // Cycle through hues
                generatedColors.Add($"hsl({hue}, {70}%, {50}%)"); // 50% Lightness
            }
            _colorSets[count] = generatedColors;

            return generatedColors;
        }

        /// <summary>
        /// The index wraps through the palette with a modulo. Example: item 4 with a palette of 3
        /// gets colour 1.
        /// </summary>
        private string GetColorForItem(int itemIndex, int groupMaxCount)
        {
            List<string> colorPalette = GenerateColorSet(groupMaxCount); // Generate set based on max count
            return colorPalette[itemIndex % colorPalette.Count];
        }
        private void Search(string searchValue)
        {
            if (string.IsNullOrWhiteSpace(searchValue))
            {
                FilterDataSource();
                return;
            }
            // Grouping is rebuilt first, so each search starts from the full data rather than from
            // the last search result.
            FilterDataSource();
            var filteredGroupedDataByDate = new ConcurrentDictionary<DateTime, List<TValue>>();
            foreach (var (date, items) in GroupedDataByDate)
            {
                // An item matches when any public property's ToString contains the term, ignoring
                // case. Null property values never match.
                var filteredItems = items.Where(x => x.GetType()
                         .GetProperties()
                         .Any(p => p.GetValue(x)?.ToString()?.Contains(searchValue, StringComparison.OrdinalIgnoreCase) ?? false))
                         .ToList();

                if (filteredItems.Any())
                {
                    filteredGroupedDataByDate[date] = filteredItems;
                }
            }

            // Swapping the dictionary removes empty days from the view. The next FilterDataSource
            // clears and refills this dictionary with all the data, which drops the search.
            GroupedDataByDate = filteredGroupedDataByDate;
        }
        /// <summary>
        /// The caller continues straight away. StateHasChanged runs 50 milliseconds later, after
        /// the parameter pass has finished.
        /// </summary>
        private async void DebouncedStateChange()
        {
            await Task.Delay(50);
            StateHasChanged();
        }

    }
}
