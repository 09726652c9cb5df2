/*
 * Filters a student grid by year, status, scholarship, scholar type and bus stop, with
 * IsBusStopOnly as a separate flag. The grid columns start as an empty list, and YearId and
 * BusStopId are shorts, so they cannot hold values above 32767.
 */
using CYRODEX.Shared.Enum;
using Allevik.Scoms.Shared.Components.Grid;

namespace Allevik.Scoms.Shared.Dtos
{
    public class StudentGridFilterDto
    {
        public short YearId { get; set; }
        public string Status { get; set; }
        public ScholarShips ScholarShip { get; set; }
        public string ScholarType { get; set; }
        public short BusStopId { get; set; }
        public bool IsBusStopOnly { get; set; }
        
        public List<GridColumn> Columns { get; set; } = new List<GridColumn>();
    }
}
